/*
 * Copies this GameObject's world transform into a Clone data object that is exposed for JSON
 * export through IItem. SetLatestInfo fills in the name, position, Euler rotation, lossy scale and
 * the clone source's name. The clone source comes from the inspector or from ApplyCloneSource and
 * must be set before SetLatestInfo runs.
 */
using System.Collections.Generic;
using HEOExporter;
using ALVERIX.SolvaZo;
using ALVERIX.SolvaZo.Core;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [DisallowMultipleComponent]
    [AddComponentMenu("VKC Item/VKC Item Clone")]
    public class HEOClone : MonoBehaviour, IItem
    {
        int IItem.Priority { get => _priority; set => _priority = value; }
        private int _priority;

        [JsonableProperty]
        public Clone Clone => _clone;
        private readonly Clone _clone = new Clone();

        [SerializeField] private GameObject _cloneSource;

        void IItem.SetLatestInfo(bool isUpload)
        {
            _clone.name = gameObject.name;
            var position = transform.position;
            _clone.pos = new[] { position.x, position.y, position.z };
            var rotate = transform.eulerAngles;
            _clone.rotate = new[] { rotate.x, rotate.y, rotate.z };
            // Uses world (lossy) scale, so parent scaling is included.
            var lossyScale = transform.lossyScale;
            _clone.scale = new[] { lossyScale.x, lossyScale.y, lossyScale.z };

            // Only the source's name is stored, and a null _cloneSource makes this line throw.
            _clone.clonesource = _cloneSource.name;
        }

        List<string> IItem.GetComponentsInModel()
        {
            // Returns the Clone's own list rather than a copy, so any changes the caller makes go
            // straight into the exported data.
            return _clone.components;
        }

        public void ApplyCloneSource(GameObject go)
        {
            _cloneSource = go;
        }
    }
}
