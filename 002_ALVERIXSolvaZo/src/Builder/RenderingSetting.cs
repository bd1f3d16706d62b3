/*
 * A scene component that stores a `Rendering` object for JSON export and draws a light-direction
 * gizmo in the Scene view. The gizmo takes its direction and color from `LightInEditor` when one
 * is assigned, and otherwise from `LightColorDir` and `LightColor`. It draws eight lines along
 * that direction plus a wire disc, all sized by the editor's current gizmo icon size.
 */
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine;
using ALVERIX.SolvaZo.Builder.Components;

namespace ALVERIX.SolvaZo.Builder
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder", "ALVERIX.SolvaZo.Builder.Components")]
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    public class RenderingSetting :
        MonoBehaviour,
        IJsonable
    {
        /// <summary>
        /// Unity serializes this backing field but hides it from the Inspector; the `rendering`
        /// property exposes the same object to the JSON layer.
        /// </summary>
        [SerializeField] [HideInInspector] private Rendering _rendering = new Rendering();
        [JsonableProperty]
        public Rendering rendering
        {
            get => _rendering;
            set => _rendering = value;
        }

        public void SetLatestJsonableValue(bool isUpload)
        {
        }

        //---------インスペクターで表示したいのでここから----
        [HideInInspector] public Light LightInEditor;
        [HideInInspector] public Color LightColor = Color.white;
        [HideInInspector] public Vector3 LightColorDir = new Vector3(-1, -2, -1);
        [HideInInspector] public Color AmbientColor = Color.white;

        //---------ここまで-----------------------------
        private static readonly float s_radius = 0.5f;
        private static readonly int s_lineCount = 8;
        /// <summary>
        /// Looks up the public static `iconSize` property of `UnityEditor.AnnotationUtility` by
        /// name, through reflection, once when the type is initialized.
        /// </summary>
        private static PropertyInfo s_iconSizeProperty = typeof(UnityEditor.Editor).Assembly.GetType("UnityEditor.AnnotationUtility")
            .GetProperty("iconSize", BindingFlags.Static | BindingFlags.Public);

        /// <summary>
        /// Reads the property again on every access, so each gizmo draw follows the current
        /// icon-size setting.
        /// </summary>
        private static float s_iconSize => (float) s_iconSizeProperty.GetValue(null, new object[] { });
        private static float s_gizmosSize = 22.258f;

        private void OnDrawGizmos()
        {
            Vector3 dir = LightColorDir.normalized;
            Color color = LightColor;
            // Unity's object-to-bool conversion is false for a null or destroyed `Light`, so the
            // fallback values stay in use.
            if (LightInEditor)
            {
                dir = LightInEditor.transform.forward;
                color = LightInEditor.color;
            }

            // For example, an icon size of 0.1 gives 0.5 × 0.1 × 22.258 ≈ 1.113 world units.
            var size = s_radius * s_iconSize * s_gizmosSize;

            Handles.color = color;
            // The matrix aims local +Z along `dir` and scales by `size`, so the unit-circle points
            // below land on a circle of radius `size` around the object.
            var dirMatrix = Matrix4x4.TRS(transform.position, Quaternion.LookRotation(dir), Vector3.one * size);
            for (int i = 0; i < s_lineCount; ++i)
            {
                // The angle steps by 2π/8 (45°). For i = 2 it is π/2, so the line runs from local
                // (0,1,0) to (0,1,2), which is two sizes forward along `dir`.
                float rad = i * Mathf.PI / s_lineCount * 2.0f;
                float cos = Mathf.Cos(rad);
                float sin = Mathf.Sin(rad);
                Vector3 from = new Vector3(cos, sin, 0.0f);
                Vector3 to = new Vector3(cos, sin, 2.0f);
                Vector3 fromWorld = dirMatrix.MultiplyPoint(from);
                Vector3 toWorld = dirMatrix.MultiplyPoint(to);

                Handles.DrawLine(fromWorld, toWorld);
            }

            // The disc has radius `size` and normal `dir`, so it traces the ring where all eight
            // lines start.
            Handles.DrawWireDisc(transform.position, dir, size);
        }
    }
}
