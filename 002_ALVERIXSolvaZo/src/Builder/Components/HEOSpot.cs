/*
 * Attaches spot item data to a GameObject. Update keeps its position and rotation in step with the
 * transform, and SetLatestInfo also writes the object's name and HEOProperty pairs before output.
 * GetComponentsInModel returns the spot's own components list, which HEOScript adds to in place.
 * Reset only removes the component when no login is active; unlike the other items, it does not
 * assign a new Spot.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    // VKC Item
    [System.Serializable]
    [AddComponentMenu("VKC Item/VKC Item Spot")]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOSpot : MonoBehaviour, IItem
    {

        [HideInInspector]
        [SerializeField]
        private int _Priority = 0;
        public int Priority { get => _Priority;
            set {
                // Negative values clamp to zero before the gizmo icon uses them.
                _Priority = value < 0 ? 0 : value;
            } 
        }
        [HideInInspector]
        [SerializeField]
        private Spot _spot;

        [JsonableProperty]
        public Spot spot
        {
            get => _spot;
            set
            {
                _spot = value;
            }
        }
        
        [HideInInspector]
        [SerializeField]
        private bool _isAdvancedFoldout;
        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set { _isAdvancedFoldout = value; }
        }

        /// <summary>
        /// Without ExecuteInEditMode, Unity calls Update only in play mode, so in the editor the
        /// data follows the transform only through SetLatestInfo.
        /// </summary>
        public void Update()
        {
            spot.pos[0] = transform.position.x;
            spot.pos[1] = transform.position.y;
            spot.pos[2] = transform.position.z;
            spot.rotate[0] = transform.eulerAngles.x;
            spot.rotate[1] = transform.eulerAngles.y;
            spot.rotate[2] = transform.eulerAngles.z;
        }
        /* Build */
        public void SetLatestInfo(bool isUpload)
        {
            spot.name = gameObject.name;
            spot.pos[0] = transform.position.x;
            spot.pos[1] = transform.position.y;
            spot.pos[2] = transform.position.z;
            spot.rotate[0] = transform.eulerAngles.x;
            spot.rotate[1] = transform.eulerAngles.y;
            spot.rotate[2] = transform.eulerAngles.z;

            HEOProperty heoProperty;
            // --- 属性データ --- //
            if (gameObject.TryGetComponent<HEOProperty>(out heoProperty))
            {
                // Cleared only when an HEOProperty exists; each pair becomes its own one-entry
                // dictionary, so repeated keys are kept.
                spot.properties.Clear();
                foreach (var property in heoProperty.properties)
                {
                    spot.properties.Add(new Dictionary<string, string> { { property.Key, property.Value } });
                }
            }
        }
        public List<string> GetComponentsInModel()
        {
            return _spot.components;
        }

        void Reset()
        {
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }
        }

        // ============================ GUI部分 ============================
        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }
    }
}
