using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Inspector for HEOPlayer that edits fields directly on the component, without a
    /// SerializedObject.
    /// </summary>
    [CustomEditor(typeof(HEOPlayer))]
    [CanEditMultipleObjects]
    [System.Obsolete]
    public class HEOPlayerEditor : UnityEditor.Editor
    {
        private static readonly string ICON_NAME = "TabKnob.png";
        private static Texture2D _tabKnobIcon;
        /// <summary>
        /// Loaded once on first use and loaded again if the cached texture is destroyed.
        /// </summary>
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
            EditorGUI.BeginChangeCheck();
            Undo.RecordObjects(targets, TranslationDatabase.GetTranslation("HEOPlayer_SetValue"));
            // Position and rotation are only shown here and cannot be edited.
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
                // Every editable value is copied to all selected players, so a single edit
                // overwrites all fields on each of them, including ones that were not touched.
                foreach (var item in targets.OfType<HEOPlayer>())
                {
                    item.tpsRotateInEditor = heoPlayer.tpsRotateInEditor;
                    item.player.jump = heoPlayer.player.jump;
                    item.player.jumpvelocity = heoPlayer.player.jumpvelocity;
                    item.player.crpmode = heoPlayer.player.crpmode;
                    item.player.movespeed = heoPlayer.player.movespeed;
                    item.player.movespeedupratio = heoPlayer.player.movespeedupratio;
                    EditorUtility.SetDirty(item);
                }
            }
        }
    }
}
