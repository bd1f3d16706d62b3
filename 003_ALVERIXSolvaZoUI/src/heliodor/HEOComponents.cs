using System;
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Components;
using static HEOExporter.HEOComponent;
using UnityEditor;
using UnityEngine;

namespace heliodor
{
    /// <summary>
    /// Node settings the HEO export reads from the scene; the inspectors of 003 edit them.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOShadow : MonoBehaviour
    {
        public bool IsShadowCaster = true;
        public bool IsShadowReceiver = true;
    }

    /// <summary>
    /// Scrolls the node's UV by each step in turn: wait, then scroll over ScrollTime. Its scene preview
    /// moves the renderer's texture offset that way in the editor and puts it back when it ends.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOUVScroller : MonoBehaviour, IScenePreviewHandler
    {
        public float WaitTime;
        public float ScrollTime = 1f;
        public List<Vector2> StepUVList = new List<Vector2>();
        public bool ScenePreview;

        [NonSerialized] private Material _previewMaterial;
        [NonSerialized] private Vector2 _previewOffset;
        [NonSerialized] private double _previewStart;

        bool IScenePreviewHandler.Drawing => _previewMaterial != null;

        void IScenePreviewHandler.CreateScenePreviewIfNeeded()
        {
            var renderer = GetComponent<Renderer>();
            if (_previewMaterial != null || renderer == null || renderer.sharedMaterial == null) return;
            _previewMaterial = renderer.sharedMaterial;
            _previewOffset = _previewMaterial.mainTextureOffset;
            _previewStart = EditorApplication.timeSinceStartup;
            EditorApplication.update += ((IScenePreviewHandler)this).ForceDrawScenePreview;
        }

        void IScenePreviewHandler.DestroyScenePreview()
        {
            if (_previewMaterial == null) return;
            EditorApplication.update -= ((IScenePreviewHandler)this).ForceDrawScenePreview;
            _previewMaterial.mainTextureOffset = _previewOffset;
            _previewMaterial = null;
        }

        /// <summary>
        /// Sets the offset for the time since the preview began: each step waits WaitTime, then moves
        /// by its UV over ScrollTime; after the last step the list begins again where it ended.
        /// </summary>
        void IScenePreviewHandler.ForceDrawScenePreview()
        {
            var stepTime = WaitTime + ScrollTime;
            if (_previewMaterial == null || StepUVList.Count == 0 || stepTime <= 0f) return;
            var time = (float)(EditorApplication.timeSinceStartup - _previewStart);
            var steps = Mathf.FloorToInt(time / stepTime);
            var offset = _previewOffset + StepUVList.Aggregate(Vector2.zero, (a, b) => a + b) * (steps / StepUVList.Count)
                + StepUVList.Take(steps % StepUVList.Count).Aggregate(Vector2.zero, (a, b) => a + b);
            var scrolled = Mathf.Clamp01((time - steps * stepTime - WaitTime) / ScrollTime);
            _previewMaterial.mainTextureOffset = offset + StepUVList[steps % StepUVList.Count] * scrolled;
        }

        private void OnDestroy() => ((IScenePreviewHandler)this).DestroyScenePreview();
    }

    /// <summary>
    /// Renames blend shapes on export: each SrcName is written as its DestName.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOInfo : MonoBehaviour
    {
        [Serializable]
        public class BlendShapeTransName
        {
            public string SrcName;
            public string DestName;
        }

        public List<BlendShapeTransName> blendShapeTransNameTable = new List<BlendShapeTransName>();
    }

    [DisallowMultipleComponent]
    public class HEOLODLevel : MonoBehaviour
    {
        public LODLevel ExportLODLevel = LODLevel.ALL;
    }

    [DisallowMultipleComponent]
    public class HEOMirror : MonoBehaviour
    {
        public bool enableMirror = true;
        public bool ScenePreview;
    }

    [DisallowMultipleComponent]
    public class HEOObjectType : MonoBehaviour
    {
        public enum ObjectType
        {
            Static,
            Dynamic,
        }

        public ObjectType objectType = ObjectType.Static;
    }

    /// <summary>
    /// Exports the node's mesh as a cylinder collider.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOCylinderCollider : MonoBehaviour
    {
    }

    /// <summary>
    /// Exports the node's own mesh as its collider.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOMeshCollider : MonoBehaviour
    {
    }
}
