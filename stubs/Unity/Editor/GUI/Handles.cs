// Stand-in for Unity's Handles and HandleUtility: scene-view drawing is a no-op and handles return the values they were given.
using UnityEngine;

namespace UnityEditor
{
    public sealed class Handles
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static bool lighting { get; set; } = true;
        public static UnityEngine.Rendering.CompareFunction zTest { get; set; } = UnityEngine.Rendering.CompareFunction.Always;
        public static void BeginGUI() { }
        public static void EndGUI() { }
        public static void Label(Vector3 position, string text) { }
        public static void Label(Vector3 position, Texture image) { }
        public static void Label(Vector3 position, GUIContent content) { }
        public static void Label(Vector3 position, string text, GUIStyle style) { }
        public static void Label(Vector3 position, GUIContent content, GUIStyle style) { }
        public static void DrawLine(Vector3 p1, Vector3 p2) { }
        public static void DrawLine(Vector3 p1, Vector3 p2, float thickness) { }
        public static void DrawLines(Vector3[] lineSegments) { }
        public static void DrawPolyLine(params Vector3[] points) { }
        public static void DrawDottedLine(Vector3 p1, Vector3 p2, float screenSpaceSize) { }
        public static void DrawWireDisc(Vector3 center, Vector3 normal, float radius) { }
        public static void DrawWireDisc(Vector3 center, Vector3 normal, float radius, float thickness) { }
        public static void DrawSolidDisc(Vector3 center, Vector3 normal, float radius) { }
        public static void DrawWireArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius) { }
        public static void DrawWireArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius, float thickness) { }
        public static void DrawSolidArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSolidRectangleWithOutline(Rect rectangle, Color faceColor, Color outlineColor) { }
        public static void DrawSolidRectangleWithOutline(Vector3[] verts, Color faceColor, Color outlineColor) { }
        /// <summary>
        /// These handles never move, so code waiting for a drag edit never sees a change; Unity's
        /// handles return the dragged value.
        /// </summary>
        public static Vector3 PositionHandle(Vector3 position, Quaternion rotation) => position;
        public static Quaternion RotationHandle(Quaternion rotation, Vector3 position) => rotation;
        public static Vector3 ScaleHandle(Vector3 scale, Vector3 position, Quaternion rotation, float size) => scale;
        public static float RadiusHandle(Quaternion rotation, Vector3 position, float radius) => radius;
    }

    public static class HandleUtility
    {
        /// <summary>
        /// Fixed at 1 here; Unity scales the size with the handle's distance from the scene camera.
        /// </summary>
        public static float GetHandleSize(Vector3 position) => 1f;
        public static void Repaint() { }
        public static void AddDefaultControl(int controlId) { }
        /// <summary>
        /// Drops z with no camera projection, unlike Unity, so the distance helpers below compare
        /// the mouse position with raw x and y.
        /// </summary>
        public static Vector2 WorldToGUIPoint(Vector3 world) => new Vector2(world.x, world.y);
        public static float DistanceToLine(Vector3 p1, Vector3 p2)
        {
            var p = Event.current.mousePosition;
            Vector2 a = p1, b = p2, ab = b - a;
            var t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0;
            return (p - (a + ab * t)).magnitude;
        }
        public static float DistanceToCircle(Vector3 position, float radius) => Mathf.Max(0, (Event.current.mousePosition - (Vector2)position).magnitude - radius);
    }
}
