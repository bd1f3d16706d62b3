using System;
using System.Collections.Generic;
using static HEOExporter.HEOComponent;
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
    /// Scrolls the node's UV by each step in turn: wait, then scroll over ScrollTime.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOUVScroller : MonoBehaviour
    {
        public float WaitTime;
        public float ScrollTime = 1f;
        public List<Vector2> StepUVList = new List<Vector2>();
        public bool ScenePreview;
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
