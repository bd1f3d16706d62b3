// Stand-in for Unity's SceneView: one scene view whose camera lives outside the open scenes; nothing is drawn.
using System;
using UnityEngine;

namespace UnityEditor
{
    /// <summary>The scene view's gizmo settings (internal in Unity, read by reflection): the icon-size slider.</summary>
    internal static class AnnotationUtility
    {
        public static float iconSize { get; set; } = 0.0316f;
    }

    public class SceneView : EditorWindow
    {
        static SceneView main;
        Camera camera_;
        public static SceneView lastActiveSceneView => main ??= CreateMain();
        public static SceneView currentDrawingSceneView => lastActiveSceneView;
        public static event Action<SceneView> beforeSceneGui;
        public static event Action<SceneView> duringSceneGui;
        public Camera camera => camera_;
        public static void RepaintAll() { }

        static SceneView CreateMain()
        {
            var view = CreateInstance<SceneView>();
            var go = new GameObject("SceneCamera") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.SceneManagement.SceneManager.Detach(go);
            go.scene = default;
            view.camera_ = go.AddComponent<Camera>();
            go.transform.position = new Vector3(0, 1, -10);
            return view;
        }
    }
}
