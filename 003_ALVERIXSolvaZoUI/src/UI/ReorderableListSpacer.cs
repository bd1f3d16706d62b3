using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Lays out the rows of a reorderable list element top to bottom: each row starts two standard
    /// vertical spacings below the previous one.
    /// </summary>
    public static class ReorderableListSpacer
    {
        /// <summary>
        /// The y where the row after the given one starts.
        /// </summary>
        public static float GetNextHeight(Rect rect)
        {
            return rect.yMax + EditorGUIUtility.standardVerticalSpacing * 2;
        }

        /// <summary>
        /// A row of the same x, width and height right below the given one.
        /// </summary>
        public static Rect GetNextRect(Rect rect)
        {
            return new Rect(rect.x, GetNextHeight(rect), rect.width, rect.height);
        }
    }
}
