/*
 * Works with open editor windows that are not in the built-in editor namespaces.
 * UpdateWindowStatusAndReopen rebuilds a serializable list of their type names and gives known
 * windows a translated title, while CloseAllWindows closes them. Both methods scan the same set
 * and skip any window whose type namespace starts with "UnityEditor", so built-in windows are
 * never recorded, retitled or closed. Titles are chosen by the end of the namespace, not by the
 * type name.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Serializable so that instances held in the ScriptableObject's public list are included in
    /// Unity serialization.
    /// </summary>
    [Serializable]
    public class EditorWindowData
    {
        /// <summary>
        /// Assembly-qualified type name, as recorded by UpdateWindowStatusAndReopen.
        /// </summary>
        public string windowTypeName;
        public bool isOpen;
        public EditorWindowData(string windowTypeName, bool isOpen)
        {
            this.windowTypeName = windowTypeName;
            this.isOpen = isOpen;
        }
    }
    public class EditorWindowManager : ScriptableObject
    {
        public List<EditorWindowData> editorWindowDataList = new List<EditorWindowData>();
        public void UpdateWindowStatusAndReopen()
        {
            // Cleared first so the list holds only the windows found by this scan, with no entries
            // left from earlier calls.
            editorWindowDataList.Clear();

            // Finds every loaded EditorWindow instance, not only the focused one.
            var openEditorWindowList = Resources.FindObjectsOfTypeAll<EditorWindow>();

            foreach (var editor in openEditorWindowList)
            {
                var type = editor.GetType();
                // Type.Namespace is null for types in the global namespace, so it is checked
                // before use.
                if (type.Namespace != null && type.Namespace.StartsWith("UnityEditor"))
                    continue;

                // Windows in the global namespace are still recorded, but they have no namespace
                // to match below and so keep their title.
                editorWindowDataList.Add(new EditorWindowData(editor.GetType().AssemblyQualifiedName, true));
                if (type.Namespace == null)
                    continue;

                // A namespace ending in "Preferences", for example, gets the
                // "HEOPreferences_Title" translation; a namespace that matches none of the
                // suffixes keeps its current title.
                if(type.Namespace.EndsWith("Preferences"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("HEOPreferences_Title"));
                else if (type.Namespace.EndsWith("StartupWindow"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("Startup_WindowTitle"));
                else if (type.Namespace.EndsWith("LoginSystem"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("LoginSystem_Account"));
                else if (type.Namespace.EndsWith("TextureImportViewer"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("TextureImportViewer"));
                else if (type.Namespace.EndsWith("ComplexCompressor"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("COMPLEX_COMPRESSOR_WINDOW_TITLE"));
                else if (type.Namespace.EndsWith("DebugLogConsoleWindow"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("DebugConsole_Title"));
                else if (type.Namespace.EndsWith("DebugLogConsole"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("DebugConsole_Settings"));
                else if (type.Namespace.EndsWith("AssetUploaderWindow"))
                    editor.titleContent = new GUIContent(TranslationDatabase.GetTranslation("WorldUpload_WindowTitle"));
            }
        }

        public void CloseAllWindows()
        {
            var openEditorWindowList = Resources.FindObjectsOfTypeAll<EditorWindow>();

            foreach (var editor in openEditorWindowList)
            {
                var type = editor.GetType();
                if (type.Namespace != null && type.Namespace.StartsWith("UnityEditor"))
                    continue;
                // Each remaining window is closed; editorWindowDataList is not changed here.
                editor.Close();
            }
        }
    }
}
