// Stand-in for UnityEngine.Events (UnityAction, UnityEvent) and the parts of UnityEngine.UI / EventSystems the SDK uses:
// events that really invoke their listeners, a Button whose onClick fires on Press, and mesh effects over a VertexHelper's vertex lists.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();
        /// <summary>
        /// Always 0 in this stub, which keeps no inspector-set listeners; Unity returns the number
        /// of persistent listeners configured on the event.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        public void RemoveAllListeners() => listeners.Clear();
        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        protected void Fire(params object[] args) { foreach (var d in listeners.ToArray()) d.DynamicInvoke(args); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>
        /// Calls only listeners added through AddListener; Unity's Invoke also calls the persistent
        /// listeners set in the inspector.
        /// </summary>
        public void Invoke() { foreach (var d in listeners.ToArray()) ((UnityAction)d)(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in listeners.ToArray()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// selections.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        protected override void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Disabling the current system leaves current null here, while Unity falls back to another
        /// enabled EventSystem if one exists.
        /// </summary>
        protected override void OnDisable() { if (current == this) current = null; }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0, uv1, uv2, uv3;
        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    /// <summary>Vertex and index lists that mesh effects read and rebuild.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public VertexHelper() { }
        public VertexHelper(Mesh m)
        {
            var p = m.vertices; var c = m.colors; var uv = m.uv; var n = m.normals; var t = m.tangents;
            for (int i = 0; i < p.Length; i++)
                verts.Add(new UIVertex { position = p[i], color = i < c.Length ? (Color32)c[i] : new Color32(255, 255, 255, 255), uv0 = i < uv.Length ? (Vector4)uv[i] : Vector4.zero, normal = i < n.Length ? n[i] : Vector3.back, tangent = i < t.Length ? t[i] : new Vector4(1, 0, 0, -1) });
            indices.AddRange(m.triangles);
        }
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void Dispose() => Clear();
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) => verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1) });
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void AddUIVertexQuad(UIVertex[] verts4)
        {
            int b = verts.Count;
            verts.AddRange(verts4.Take(4));
            AddTriangle(b, b + 1, b + 2); AddTriangle(b + 2, b + 3, b);
        }
        /// <summary>One vertex per triangle corner, in index order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(indices.Select(i => verts[i])); }
        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            int b = verts.Count;
            verts.AddRange(stream);
            for (int i = 0; i < stream.Count; i++) indices.Add(b + i);
        }
        public void AddUIVertexStream(List<UIVertex> v, List<int> ind) { int b = verts.Count; verts.AddRange(v); indices.AddRange(ind.Select(i => i + b)); }
        /// <summary>
        /// No vertex limit is checked here, whereas Unity throws when the helper holds 65000 or
        /// more vertices; only uv0 reaches the mesh, while Unity also writes the uv1 to uv3
        /// channels.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.vertices = verts.Select(v => v.position).ToArray();
            mesh.colors32 = verts.Select(v => v.color).ToArray();
            mesh.uv = verts.Select(v => new Vector2(v.uv0.x, v.uv0.y)).ToArray();
            mesh.normals = verts.Select(v => v.normal).ToArray();
            mesh.tangents = verts.Select(v => v.tangent).ToArray();
            mesh.triangles = indices.ToArray();
            mesh.RecalculateBounds();
        }
    }

    public interface IMeshModifier { void ModifyMesh(Mesh mesh); void ModifyMesh(VertexHelper verts); }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected BaseMeshEffect() { }
        public void ModifyMesh(Mesh mesh)
        {
            using (var vh = new VertexHelper(mesh)) { ModifyMesh(vh); vh.FillMesh(mesh); }
        }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool IsInteractable() => m_Interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>What a click does: fires onClick when the button is active and interactable.</summary>
        public void Press() { if (IsInteractable()) m_OnClick.Invoke(); }
    }
}
