/*
 * Shows an inspector for HEOPlayer, marked obsolete, once the login check passes. It edits
 * component fields directly instead of going through SerializedProperty. It shows read-only world
 * position and rotation, editable jump and speed values, and, in an advanced foldout, the TPS
 * rotation and crpmode. Before drawing it snapshots six values; after a change it copies to every
 * selected player only those values that differ from the snapshot, marking each player dirty.
 */
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOPlayer))]
    [CanEditMultipleObjects]
    [System.Obsolete]
    public class HEOPlayerEditor : UnityEditor.Editor
    {
        private static readonly string ICON_NAME = "TabKnob.png";
        /// <summary>
        /// Cache for TabKnobIcon. The getter loads it from the icon folder path plus ICON_NAME on
        /// first access, and again whenever the cached reference is null.
        /// </summary>
        private static Texture2D _tabKnobIcon;
        private static Texture2D TabKnobIcon
        {
            get
            {
                if (_tabKnobIcon == null)
                {
                    _tabKnobIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetIconFolderPath + ICON_NAME);
                }
                return _tabKnobIcon;
            }
        }
        public override void OnInspectorGUI()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            HEOPlayer heoPlayer = (HEOPlayer)target;
            // Takes a named tuple of the six editable values before any control can change them.
            // The comparisons after the change check read them as old.jump, old.movespeed and so
            // on.
            var old = (heoPlayer.tpsRotateInEditor, heoPlayer.player.jump, heoPlayer.player.jumpvelocity, heoPlayer.player.crpmode, heoPlayer.player.movespeed, heoPlayer.player.movespeedupratio);
            EditorGUI.BeginChangeCheck();
            // Records every selected player for undo on every pass, before any field is written,
            // so one edit can be undone across the whole selection.
            Undo.RecordObjects(targets, TranslationDatabase.GetTranslation("HEOPlayer_SetValue"));
            // Position and rotation are shown as text only and can't be edited here.
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPlayer_WorldPosition") + " " + heoPlayer.transform.position.x + ", " + heoPlayer.transform.position.y + ", " + heoPlayer.transform.position.z);
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPlayer_WorldRotation") + " " + heoPlayer.transform.eulerAngles.x + ", " + heoPlayer.transform.eulerAngles.y + ", " + heoPlayer.transform.eulerAngles.z);

            heoPlayer.player.jump = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOPlayer_Jump"), heoPlayer.player.jump);
            heoPlayer.player.jumpvelocity = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPlayer_JumpVelocity"), heoPlayer.player.jumpvelocity);
            heoPlayer.player.movespeed = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPlayer_MoveSpeed"), heoPlayer.player.movespeed);
            heoPlayer.player.movespeedupratio = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPlayer_MoveSpeedUpRatio"), heoPlayer.player.movespeedupratio);

            heoPlayer.isAdvancedFoldout = EditorGUILayout.Foldout(heoPlayer.isAdvancedFoldout, TranslationDatabase.GetTranslation("HEOTextPlane_Advanced"));
            if (heoPlayer.isAdvancedFoldout)
            {
                ++EditorGUI.indentLevel;

                heoPlayer.tpsRotateInEditor = EditorGUILayout.Vector3Field(TranslationDatabase.GetTranslation("HEOPlayer_TPSRotate"), heoPlayer.tpsRotateInEditor);
                heoPlayer.player.crpmode = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOPlayer_CRPMode"), heoPlayer.player.crpmode);

                --EditorGUI.indentLevel;
            }

            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(heoPlayer);
                // Only the values edited on the drawn player are copied to all selected players;
                // their other fields keep their own values.
                foreach (var item in targets.OfType<HEOPlayer>())
                {
                    // Example: A has jump true and movespeed 3, B has jump false and movespeed 5.
                    // Changing A's movespeed to 4 sets B's movespeed to 4, while B's jump stays
                    // false.
                    if (heoPlayer.tpsRotateInEditor != old.tpsRotateInEditor) item.tpsRotateInEditor = heoPlayer.tpsRotateInEditor;
                    if (heoPlayer.player.jump != old.jump) item.player.jump = heoPlayer.player.jump;
                    if (heoPlayer.player.jumpvelocity != old.jumpvelocity) item.player.jumpvelocity = heoPlayer.player.jumpvelocity;
                    if (heoPlayer.player.crpmode != old.crpmode) item.player.crpmode = heoPlayer.player.crpmode;
                    if (heoPlayer.player.movespeed != old.movespeed) item.player.movespeed = heoPlayer.player.movespeed;
                    if (heoPlayer.player.movespeedupratio != old.movespeedupratio) item.player.movespeedupratio = heoPlayer.player.movespeedupratio;
                    EditorUtility.SetDirty(item);
                }
            }
        }
    }
}
