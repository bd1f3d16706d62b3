/*
 * Holds the ShowFlag data for a GameObject. SetLatestInfo stamps it with the object's name, and
 * Reset removes the component when no login is active. Condition lists six values: constant true
 * and false, and paired checks on Japanese language and on login state.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [AddComponentMenu("VKC Attribute/VKC Attribute Show Flag")]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOShowFlag : MonoBehaviour
    {
        public enum Condition
        {
            True,
            False,
            isLangJa,
            isNotLangJa,
            isLogined,
            isNotLogined
        }

        [HideInInspector]
        [SerializeField]
        private ShowFlag _showFlag;
        public ShowFlag showFlag
        {
            get => _showFlag;
            set { _showFlag = value; }
        }

        void Reset()
        {
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }
        }
        public void SetLatestInfo()
        {
            showFlag.name = gameObject.name;
        }
    }
}
