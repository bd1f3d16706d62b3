// Stand-in for Unity's SceneView: a scene view whose camera lives outside the open scenes; nothing is drawn, but a repaint raises its events.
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
        public static SceneView lastActiveSceneView => main ??= CreateInstance<SceneView>();
        public static SceneView currentDrawingSceneView => lastActiveSceneView;
        public static event Action<SceneView> beforeSceneGui;
        public static event Action<SceneView> duringSceneGui;
        public Camera camera => camera_;
        public static void RepaintAll() { }

        void OnEnable()
        {
            main = this;
            var go = new GameObject("SceneCamera") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.SceneManagement.SceneManager.Detach(go);
            go.scene = default;
            camera_ = go.AddComponent<Camera>();
            go.transform.position = new Vector3(0, 1, -10);
        }

        /// <summary>Each repaint of the view (`window SceneView`) raises beforeSceneGui, then duringSceneGui.</summary>
        void OnGUI()
        {
            beforeSceneGui?.Invoke(this);
            duringSceneGui?.Invoke(this);
        }
    }
}
