// Stand-in for Unity's SceneView: one scene view whose camera lives outside the open scenes; nothing is drawn.
using System;
using UnityEngine;

namespace UnityEditor
{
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
