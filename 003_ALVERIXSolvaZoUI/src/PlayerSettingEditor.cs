/*
 * Inspector for PlayerSetting, drawn only when logged in. It shows the object's world position and
 * rotation as labels and edits the jump, speed and advanced camera fields of the first selected
 * object. When any field changes, it copies those values onto every selected PlayerSetting. Undo
 * records all targets before any edit.
 */
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;
using UnityEditor;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.UI;
using UnityEditorInternal;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(PlayerSetting))]
    public class PlayerSettingEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("PlayerSetting_Title");
        private static readonly string ICON_NAME = "TabKnob.png";
        private static Texture2D _tabKnobIcon;
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/PlayerSettings";
        /// <summary>
        /// Loads the icon on first access and caches it in a static field. It reloads if the cached
        /// texture has been destroyed, since a destroyed asset compares equal to null.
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
        /// <summary>
        /// Hides the base editor's footer buttons for this component.
        /// </summary>
        protected override bool IsFooterButtonVisible => false;

        protected override void DrawCustomInspector()
        {
            // When not logged in, the method shows an alert and returns before Undo is recorded or
            // any field is drawn.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            // target is the first selected object, so every field shows and edits its values.
            PlayerSetting setting = target as PlayerSetting;

            // ===============================
            //		スプレビジュアルエディタ
            // ===============================

            // UndoにUIを登録
            Undo.RecordObjects(targets, TranslationDatabase.GetTranslation("HEOPlayer_SetValue"));

            // Pairs with EndChangeCheck below; any field edited in between sets the change flag.
            EditorGUI.BeginChangeCheck();

            // Read-only labels showing world-space coordinates from the transform.
            EditorGUILayout.LabelField($"{TranslationDatabase.GetTranslation("HEOPlayer_WorldPosition")} {setting.transform.position.x}, {setting.transform.position.y}, {setting.transform.position.z}");

            EditorGUILayout.LabelField($"{TranslationDatabase.GetTranslation("HEOPlayer_WorldRotation")} {setting.transform.eulerAngles.x}, {setting.transform.eulerAngles.y}, {setting.transform.eulerAngles.z}");

            setting.player.jump = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOPlayer_Jump"), setting.player.jump);
            setting.player.jumpvelocity = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPlayer_JumpVelocity"), setting.player.jumpvelocity);
            setting.player.movespeed = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPlayer_MoveSpeed"), setting.player.movespeed);
            setting.player.movespeedupratio = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPlayer_MoveSpeedUpRatio"), setting.player.movespeedupratio);

            // The assignment inside the condition stores the foldout state on the component and
            // uses it to decide whether the advanced fields are drawn.
            if (setting.isAdvancedFoldout = EditorGUILayout.Foldout(setting.isAdvancedFoldout, TranslationDatabase.GetTranslation("HEOTextPlane_Advanced")))
            {
                EditorGUI.indentLevel++;
                setting.tpsRotateInEditor = EditorGUILayout.Vector3Field(TranslationDatabase.GetTranslation("HEOPlayer_TPSRotate"), setting.tpsRotateInEditor);
                setting.player.crpmode = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOPlayer_CRPMode"), setting.player.crpmode);
                EditorGUI.indentLevel--;
            }

            // 変更を保存
            if (EditorGUI.EndChangeCheck())
            {
                // Copies all six values from the first target, not just the edited one. For
                // example, with two objects at movespeed 3 and 5, toggling jump also sets both to
                // movespeed 3. isAdvancedFoldout is not copied.
                EditorUtility.SetDirty(setting);
                foreach (var hs in targets.OfType<PlayerSetting>())
                {
                    hs.tpsRotateInEditor = setting.tpsRotateInEditor;
                    hs.player.jump = setting.player.jump;
                    hs.player.jumpvelocity = setting.player.jumpvelocity;
                    hs.player.crpmode = setting.player.crpmode;
                    hs.player.movespeed = setting.player.movespeed;
                    hs.player.movespeedupratio = setting.player.movespeedupratio;
                    EditorUtility.SetDirty(hs);
                }
            }
        }
    }
}
