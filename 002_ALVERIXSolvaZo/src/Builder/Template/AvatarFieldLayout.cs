/*
 * Draws an editable list of `AvatarBlock` entries with IMGUI, boxing each entry's own layout and
 * placing an Add/Delete button row below them. It calls `EditorGUILayout`, so it must run inside
 * editor GUI drawing, and each Begin call is paired with its End call.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Model;
using UnityEditor;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Template
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Template", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarFieldLayout : MonoBehaviour
    {
        public static void ShowVariableAvatarField(List<AvatarBlock> avatars)
        {
            for(var i = 0; i < avatars.Count; i++)
            {
                EditorGUILayout.BeginVertical(GUI.skin.box);
                avatars[i].ShowComponentLayout();
                EditorGUILayout.EndVertical();
            }
            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add")))
            {
            }

            // Delete is greyed out while the list is empty, so the `RemoveAt` below never receives
            // index -1 from this button.
            EditorGUI.BeginDisabledGroup(avatars.Count < 1);
            if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete")))
            {
                // Only the last entry is removed; earlier entries keep their order.
                avatars.RemoveAt(avatars.Count - 1);
            }
            EditorGUI.EndDisabledGroup();
            EditorGUILayout.EndHorizontal();
        }
    }
}
