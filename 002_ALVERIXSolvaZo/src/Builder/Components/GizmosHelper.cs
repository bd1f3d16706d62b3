using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Draws an item's scene icon (the gizmo named after its component type) with its load
    /// priority beside it.
    /// </summary>
    public static class GizmosHelper
    {
        public static void DrawGizmosIcon(MonoBehaviour item, int priority)
        {
            var position = item.transform.position;
            Gizmos.DrawIcon(position, item.GetType().Name + ".png", true);
            Handles.Label(position, priority.ToString());
        }
    }
}
