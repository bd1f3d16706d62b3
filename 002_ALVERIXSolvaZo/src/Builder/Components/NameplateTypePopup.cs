/*
 * A popup that lists every loaded type marked with NameplateAttribute as a button. Clicking one
 * adds a new instance of that type to the caller's nameplate list, raises the static
 * NameplateSelected event, and closes the popup. GetWindowSize and OnGUI both read lists that
 * start null and are filled by InitializeNameplateTypes, which OnOpen calls. The type list and
 * label list are filled together, so index i in one matches index i in the other. When an
 * attribute's MaxCount is reached, the add is refused with a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// ネームプレートタイプを設定するポップアップ
    /// </summary>
    public class NameplateTypePopup : PopupWindowContent
    {
        public delegate void NameplateSelectedDelegate();
        /// <summary>
        /// The event is static, so handlers stay attached across popup instances, and they are not
        /// told which type was chosen.
        /// </summary>
        public static event NameplateSelectedDelegate NameplateSelected;

        /// <summary>
        /// This is the caller's own list, so additions show up there directly.
        /// </summary>
        private readonly List<INameplate> target;

        private List<Type> _nameplatesTypes = null;
        private List<string> _nameplatesTypesName = null;

        /// <summary>
        /// Keeps the scroll position between OnGUI calls.
        /// </summary>
        private Vector2 sc = Vector2.zero;

        public NameplateTypePopup(List<INameplate> nameplates)
        {
            target = nameplates;
        }

        // ポップアップを閉じるとき
        public override void OnClose()
        {

        }
        // ポップアップのサイズ指定
        public override Vector2 GetWindowSize()
        {
            // Buttons take 21 units each, with a minimum of 70: two types give 42, raised to 70,
            // and five types give 105.
            var ydist = Mathf.Max(21 * _nameplatesTypes.Count, 70);

            return new Vector2(300, ydist);
        }
        // ポップアップの描画
        public override void OnGUI(Rect rect)
        {
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(sc))
            {
                sc = scrollScope.scrollPosition;
                for (var i = 0; i < _nameplatesTypes.Count; i++)
                {
                    var _NameplateType = _nameplatesTypes[i];
                    var _NameplateName = _nameplatesTypesName[i];
                    if (GUILayout.Button(_NameplateName))
                    {
                        // The event and the close below run whether or not the add was refused for
                        // reaching the maximum.
                        AddModelFromNameplateType(_NameplateType);
                        // ネームプレートが選択されたイベントを発火
                        OnNameplateSelected();
                        editorWindow.Close();
                    }
                }
            }
        }

        // ネームプレートが選択されたイベントを発火
        private void OnNameplateSelected()
        {
            NameplateSelected?.Invoke();
        }

        public override void OnOpen()
        {
            InitializeNameplateTypes();
        }

        public void InitializeNameplateTypes()
        {
            _nameplatesTypesName = new List<string>();
            _nameplatesTypes = new List<Type>();

            // Scans every type in every loaded assembly, so the button order follows assembly and
            // type enumeration order.
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes())
                .Where(y => y.GetCustomAttribute<NameplateAttribute>() != null);

            foreach (var type in types)
            {
                var attribute = type.GetCustomAttribute<NameplateAttribute>();
                _nameplatesTypes.Add(type);
                _nameplatesTypesName.Add(TranslationDatabase.GetTranslation("HEONameplateLabel_" + attribute.NameplateType));
            }
        }

        private void AddModelFromNameplateType(Type type)
        {
            var attribute = type.GetCustomAttribute<NameplateAttribute>();

            // 最大追加数の確認
            if (IsMaxCountCheck(attribute, type))
                return;

            // 以下追加時の処理
            target.Add(Activator.CreateInstance(type) as INameplate);
        }

        private bool IsMaxCountCheck(NameplateAttribute nameplate, Type srcType)
        {
            var MaxCount = 0;

            if (nameplate == null)
                return false;

            // アトリビュートから最大追加数が記載されている場合は取得
            MaxCount = nameplate.MaxCount;
            // A MaxCount of 0 means the type has no limit.
            if (MaxCount == 0)
                return false;

            // Only exact type matches are counted, not subclasses; with MaxCount 1 and one
            // instance present, 1 >= 1 blocks the add.
            var CurrentComponentsCount = target.Count(x => x.GetType() == srcType);

            if (!(CurrentComponentsCount >= MaxCount))
                return false;

            // 警告文の作成
            var translatedComponentName = TranslationDatabase.GetTranslation("HEONameplateLabel_" + nameplate.NameplateType); // ネームプレート型名称(テキスト型など)
            var dialogMessage = TranslationDatabase.GetTranslation("NameplateTypePopup_MaxCount_info"); // ネームプレートは最大{0}個まで（以下略）
            var dialogTitle = TranslationDatabase.GetTranslation("NameplateTypePopup_MaxCount_Title"); // 追加制限確認
            // The message gets the translated type name as {0} and the limit as {1}; the title
            // gets only the name.
            dialogMessage = string.Format(dialogMessage, translatedComponentName, MaxCount);
            dialogTitle = string.Format(dialogTitle, translatedComponentName);
            // 警告文を表示
            EditorUtility.DisplayDialog(dialogTitle, dialogMessage, "OK");

            return true;
        }
    }
}
