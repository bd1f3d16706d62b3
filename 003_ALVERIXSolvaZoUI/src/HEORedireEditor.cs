/*
 * Re-fits a HEORedire's linked object after its transform is edited in the inspector. Awake
 * records the local position, Euler rotation and scale when the editor is created. OnDestroy
 * compares them with the current values and, only if one differs, passes the HEORedire to the
 * ITransformAdjust component on its RedireObject.
 */
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEORedire))]
    public class HEORedireEditor : UnityEditor.Editor
    {
        private Vector3 _sourcePosition;
        private Vector3 _sourceRotation;
        private Vector3 _sourceScale;

        public void Awake()
        {
            var redireObject = (HEORedire)target;
            _sourcePosition = redireObject.transform.localPosition;
            _sourceRotation = redireObject.transform.localEulerAngles;
            _sourceScale = redireObject.transform.localScale;
        }

        public void OnDestroy()
        {
            var redireObject = (HEORedire)target;
            if (_sourcePosition != redireObject.transform.localPosition ||
                _sourceRotation != redireObject.transform.localEulerAngles ||
                _sourceScale != redireObject.transform.localScale)
            {
                redireObject.RedireObject.GetComponent<ITransformAdjust>().AdjustTransform(redireObject);
            }
        }
    }
}
