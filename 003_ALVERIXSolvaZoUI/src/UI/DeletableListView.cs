using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Draws a list of scene objects one row each, an object field with a "-" button that removes
    /// the row, and returns the list with the edits made.
    /// </summary>
    public static class DeletableListView
    {
        public static List<T> ShowList<T>(List<T> list) where T : Object
        {
            int removeIndex = -1;
            for (int i = 0; i < list.Count; i++)
            {
                using (new EditorGUILayout.HorizontalScope())
                {
                    list[i] = (T)EditorGUILayout.ObjectField(i.ToString(), list[i], typeof(T), true);
                    if (GUILayout.Button("-", GUILayout.Width(EditorGUIUtility.singleLineHeight)))
                    {
                        removeIndex = i;
                    }
                }
            }

            if (removeIndex >= 0)
            {
                list.RemoveAt(removeIndex);
            }
            return list;
        }
    }
}
