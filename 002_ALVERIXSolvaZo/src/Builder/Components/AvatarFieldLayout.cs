/*
 * Draws a boxed editor section for each avatar by delegating to AvatarBlock.ShowComponentLayout,
 * followed by a row of Add and Delete buttons in which Delete removes the last avatar from the
 * list in place.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Template", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarFieldLayout : MonoBehaviour
    {
        public static void ShowVariableAvatarField(List<AvatarBlock> avatars)
        {
            for (int i = 0; i < avatars.Count; i++)
            {
                EditorGUILayout.BeginVertical(GUI.skin.box);
                avatars[i].ShowComponentLayout();
                EditorGUILayout.EndVertical();
            }

            EditorGUILayout.BeginHorizontal();
            GUILayout.Button(TranslationDatabase.GetTranslation("General_Add"));
            // Delete is disabled on an empty list, so RemoveAt never receives -1. The disabled
            // group closes before the horizontal row that contains it.
            EditorGUI.BeginDisabledGroup(avatars.Count < 1);
            if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete")))
            {
                avatars.RemoveAt(avatars.Count - 1);
            }

            EditorGUI.EndDisabledGroup();
            EditorGUILayout.EndHorizontal();
        }
    }
}
