/*
 * An animator state behaviour that turns root motion on while its state is active. On entry it
 * finds the AnimatorInstance on the animated object and the PlayObjectContainer on that instance's
 * Controller, passes RotateFix on, and enables root motion in all three places.
 */
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public class RootMotionEnable : StateMachineBehaviour
    {
        private PlayObjectContainer _container;
        private AnimatorInstance _animatorInstance;
        public float RotateFix = 0.5f;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Both lookups are cached here and reused in OnStateExit, so exit depends on entry
            // having run first; a missing component throws.
            _animatorInstance = animator.GetComponent<AnimatorInstance>();
            _container = _animatorInstance.Controller.GetComponent<PlayObjectContainer>();
            _animatorInstance.RotateFix = RotateFix;
            
            _animatorInstance.UseRootMotion = true;
            _container.UseRootMotion = true;
            animator.applyRootMotion = true;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Exit undoes all three flags that entry set.
            _animatorInstance.UseRootMotion = false;
            _container.UseRootMotion = false;
            animator.applyRootMotion = false;
        }
    }
}
