using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Base of the component inspectors: a login alert, the title with a help button that opens the
    /// component's page in the docs, the component's own controls, then the optional clone,
    /// HeliScript-template and footer buttons.
    /// </summary>
    public abstract class CustomBaseEditor : UnityEditor.Editor
    {
        private const string BASE_URL = "https://sdk-docs.example/docs/";

        protected abstract void DrawCustomInspector();

        protected virtual string HelpButtonURL_Path => "";
        protected virtual string ComponentTitle => "";
        protected virtual bool IsFooterButtonVisible => false;
        protected virtual bool IsCloneButtonVisible => false;
        protected virtual bool IsHeliScriptTemplateButtonVisible => false;

        public override void OnInspectorGUI()
        {
            if (LoginManager.getLogin() == false)
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            DrawHeaderToolbar();
            DrawCustomInspector();

            if (IsCloneButtonVisible)
            {
                DrawCloneButton();
            }

            if (IsHeliScriptTemplateButtonVisible)
            {
                if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Button"))))
                {
                    HeliScriptTemplateWindow.ShowWindow();
                }
            }

            if (IsFooterButtonVisible)
            {
                EditorGUILayout.Space();
                if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("Help_Title"))))
                {
                    OnHelpButtonClicked();
                }
            }
        }

        private void DrawHeaderToolbar()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(ComponentTitle, EditorStyles.boldLabel);
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("Help_Title"))))
            {
                OnHelpButtonClicked();
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Opens the docs page of the installed release line (major.minor); Japanese uses the base
        /// path, every other language the "/en/" one.
        /// </summary>
        protected virtual void OnHelpButtonClicked()
        {
            var version = UnityEditor.PackageManager.PackageInfo.FindForAssembly(typeof(CustomBaseEditor).Assembly).version;
            var parts = version.Split('.');
            var versionString = parts.Length > 2 ? parts[0] + "." + parts[1] : version;
            var language = TranslationSettings.instance.Language == SystemLanguage.Japanese ? "/" : "/en/";
            Application.OpenURL(BASE_URL + versionString + language + HelpButtonURL_Path);
        }

        /// <summary>
        /// Places a clone of each edited object next to it: a new object with an HEOClone whose
        /// source is the edited object.
        /// </summary>
        private void DrawCloneButton()
        {
            if (!GUILayout.Button(new GUIContent(TranslationDatabase.GetTranslation("HEOClone_Title")))) return;

            foreach (var t in targets)
            {
                var source = (t as Component)?.gameObject;
                if (source == null) continue;
                var clone = new GameObject(source.name + "_Clone");
                Undo.RegisterCreatedObjectUndo(clone, "Create Clone");
                clone.transform.SetParent(source.transform.parent, false);
                clone.transform.position = source.transform.position;
                clone.transform.rotation = source.transform.rotation;
                clone.transform.localScale = source.transform.localScale;
                clone.AddComponent<HEOClone>().ApplyCloneSource(source);
                Selection.activeGameObject = clone;
            }
        }
    }
}
