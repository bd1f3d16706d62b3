/*
 * Shows a window listing every asset found by an AssetDatabase search for "t:avatarfile", each
 * with a collapsible inspector and a select button. OnEnable builds the list once, creating one
 * AvatarFileEditor per loaded asset, and OnGUI draws them inside a scroll view. Pressing a select
 * button passes that asset to SelectedCallback, if one is set, and then closes the window, so the
 * caller has to assign the callback before the user clicks.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
namespace ALVERIX.SolvaZo.UI
{
    public class AvatarFileSelectDialog : EditorWindow
    {
        /// <summary>
        /// Pairs each inspector with its own foldout flag so the expanded state survives between
        /// OnGUI calls.
        /// </summary>
        [Serializable]
        private class AvatarFileFolder
        {
            public AvatarFileEditor AvatarEditor;
            public bool Foldout;
        }

        private static class LayoutComponent
        {
            public static readonly GUIContent SELECT_CONTENT =
                new GUIContent(TranslationDatabase.GetTranslation("General_Select"));
        }

        /// <summary>
        /// Filled once in OnEnable, in the order FindAssets returns the results.
        /// </summary>
        private List<AvatarFileFolder> _editors;
        private Vector2 _scroll;

        /// <summary>
        /// アバターが選択されたときのコールバック
        /// </summary>
        public Action<UnityEngine.Object> SelectedCallback;

        public void OnEnable()
        {
            _editors = new List<AvatarFileFolder>();
            // FindAssets returns GUIDs, not paths, so the loop variable holds a GUID that
            // GUIDToAssetPath turns into a path.
            var guids = AssetDatabase.FindAssets("t:avatarfile");
            foreach (var path in guids)
            {
                var avatarFile = AssetDatabase.LoadAssetAtPath<AvatarFile>(AssetDatabase.GUIDToAssetPath(path));
                _editors.Add(new AvatarFileFolder()
                {
                    AvatarEditor = UnityEditor.Editor.CreateEditor(avatarFile) as AvatarFileEditor,
                    Foldout = false
                });
            }
        }
        public void OnGUI()
        {
            using (var scope = new EditorGUILayout.ScrollViewScope(_scroll))
            {
                // The new scroll position is stored so it carries over to the next repaint.
                _scroll = scope.scrollPosition;
                foreach (var avatarEditor in _editors)
                {
                    using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            // Passing true as the third argument lets a click on the label toggle
                            // the foldout as well as a click on the arrow.
                            avatarEditor.Foldout = EditorGUILayout.Foldout(avatarEditor.Foldout, avatarEditor.AvatarEditor.target.name, true);
                            if(GUILayout.Button(LayoutComponent.SELECT_CONTENT)) 
                            {
                                // The callback runs before Close, so it still receives the target
                                // while the window is open.
                                SelectedCallback?.Invoke(avatarEditor.AvatarEditor.target);
                                Close();
                            }
                        }
                        if (avatarEditor.Foldout)
                        {
                            // The full inspector is drawn only while the entry is expanded.
                            avatarEditor.AvatarEditor.OnInspectorGUI();
                        }
                    }
                }
            }
        }
    }
}
