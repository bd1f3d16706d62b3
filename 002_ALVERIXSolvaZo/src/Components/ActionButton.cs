/*
 * Lets each configured UI button set an integer parameter on the animator held by the scene's
 * PlayObjectContainer, then clears that parameter back to -1 on a later frame so the action is
 * only requested briefly. PlayEmoto writes the value and records the parameter name, index and
 * click time. Update reads that shared state, waits until Time.time has moved past the click time,
 * then writes -1 to the same parameter and marks nothing as pending.
 */
using System;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.SolvaZo.Components
{
    [Serializable]
    public class ActionButtonData
    {
        public Button SrcButton;
        public string ParamName;
        public uint ActionIndex;
    }
    
    public class ActionButton : MonoBehaviour
    {
        public ActionButtonData[] ActionButtons; 
        
        private int _currentActionIndex = -1;
        private string _currentParamName = "";
        private float _clickTime = 0;

        public void Start()
        {
            foreach (var actionButton in ActionButtons)
            {
                // Each foreach iteration has its own actionButton variable, so every listener
                // passes the name and index of its own entry.
                actionButton.SrcButton.onClick.AddListener(() => PlayEmoto(actionButton.ParamName, actionButton.ActionIndex));
            }
        }

        private void PlayEmoto(string paramName, uint actionIndex)
        {
            var animatorContainer = FindObjectOfType<PlayObjectContainer>();
            if (animatorContainer == null) return;
            var animator = animatorContainer.ObjectAnimator;
            if(animator == null) return;
            
            // 再生中のアニメーションをキャンセルできるので、他が動画中でも関係ない
            animator.SetInteger(paramName, (int)actionIndex);
            
            // Recording the name and index is what makes Update write the reset; -1 here means no
            // action is pending.
            _currentActionIndex = (int)actionIndex;
            _currentParamName = paramName;
            _clickTime = Time.time;
        }

        public void Update()
        {
            if(_currentActionIndex == -1) return;
            // Time.time does not change within a frame, so a reset in the click's own frame is
            // skipped.
            if(Mathf.Approximately(Time.time - _clickTime, 0)) return;
            
            var animatorContainer = FindObjectOfType<PlayObjectContainer>();
            if (animatorContainer == null) return;
            var animator = animatorContainer.ObjectAnimator;
            if(animator == null) return;
            // 現在再生中のアニメーションを外す
            _currentActionIndex = -1;
            animator.SetInteger(_currentParamName, _currentActionIndex);
        }
    }
}
