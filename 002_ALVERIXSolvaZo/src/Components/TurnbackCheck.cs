/*
 * An animator state behaviour that fires a turn-back trigger at most once per entry into its
 * state. Each update compares the animator's facing with the direction given by its XVelocity and
 * ZVelocity parameters. It fires when that angle reaches TurnbackAngleThreshold while the
 * controller is moving at SpeedThreshold or faster.
 */
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public class TurnbackCheck : StateMachineBehaviour
    {
        public float TurnbackAngleThreshold = 145;
        public string TurnbackTrigger = "TurnBack";
        public float SpeedThreshold = 3f;

        private bool _setTrigger = false;
        
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // Clearing the flag here lets the trigger fire again on each new entry to the state.
            _setTrigger = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_setTrigger) return;
            if (!animator.TryGetComponent(out AnimatorInstance animatorInstance)) return;
            var controller = animatorInstance.Controller;
            if (controller == null) return;

            var x = animator.GetFloat("XVelocity");
            var z = animator.GetFloat("ZVelocity");
            
            var forward = animator.transform.forward;
            // When both parameters are 0, normalized gives a zero vector and Vector3.Angle returns
            // 0, so no trigger fires.
            var normalized = new Vector3(x, 0, z).normalized;
            
            var angle = Vector3.Angle(forward, normalized);
            var speed = controller.velocity.magnitude;

            // For example, facing (0,0,1) with parameters x=0, z=-1 gives an angle of 180, which
            // is at least 145, so the trigger fires only if speed is at least 3.
            if (speed < SpeedThreshold) return ;

            if (angle >= TurnbackAngleThreshold)
            {
                animator.SetTrigger(TurnbackTrigger);
                // Setting the flag stops the trigger from being set again during this state visit.
                _setTrigger = true;
            }
        }
    }
}
