/*
 * Adds a localized row of SolvaZo build and cache controls to the right side of the Unity editor's
 * main toolbar. InitializeOnLoad subscribes OnUpdate to the editor loop, which polls until a
 * toolbar instance is found. AddHandler then reaches the toolbar's private root by reflection and
 * appends an IMGUI container. From then on, OnToolbarGUI draws the controls on each GUI pass, but
 * only while LoginManager reports a login. It folds button groups into popups as the zone narrows,
 * and the popups reuse the same button-set drawers as the inline layout.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

#pragma warning disable CS0618

namespace ALVERIX.SolvaZo.UI
{
    public class CustomToolbar
    {
        /// <summary>
        /// Pixel thresholds for the right zone's width. Below 420 everything folds into one popup,
        /// below 690 the build group becomes a popup, and below 720 the cache group does.
        /// </summary>
        private static readonly int s_allButtonMinWidth = 720;
        private static readonly int s_tripleButtonMinWidth = 690;
        private static readonly int s_doubleButtonMinWidth = 420;

        /// <summary>
        /// Resolved by name from the editor assembly and used only as the search key in OnUpdate.
        /// </summary>
        private static readonly System.Type s_toolbarType =
            typeof(UnityEditor.Editor).Assembly.GetType("UnityEditor.Toolbar");

        /// <summary>
        /// Stays null until OnUpdate finds a toolbar. Once set, it stops further searching, so the
        /// handler is attached a single time.
        /// </summary>
        private static ScriptableObject s_currentToolbar = null;
        /// <summary>
        /// Set by AddHandler and read on every GUI pass, so OnToolbarGUI and RepaintToggle depend
        /// on AddHandler having run.
        /// </summary>
        private static VisualElement s_toolbarZone;

        [InitializeOnLoadMethod]
        private static void InitializeOnLoad()
        {
            EditorApplication.update -= OnUpdate;
            EditorApplication.update += OnUpdate;
        }

        private static void OnUpdate()
        {
            if (s_currentToolbar != null)
            {
                return;
            }

            // When no instance is found, the field stays null and the search repeats on the next
            // editor update.
            var toolbars = Resources.FindObjectsOfTypeAll(s_toolbarType);
            if (toolbars.Length > 0)
            {
                s_currentToolbar = (ScriptableObject) toolbars[0];
            }
            else
            {
                s_currentToolbar = null;
            }

            if (s_currentToolbar != null)
            {
                AddHandler(s_currentToolbar);
            }
        }

        /// <summary>
        /// Requests a repaint so that toggle labels and colors drawn by OnToolbarGUI refresh.
        /// </summary>
        public static void RepaintToggle()
        {
            s_toolbarZone.MarkDirtyRepaint();
        }

        private static void AddHandler(ScriptableObject toolbar)
        {
            // Reads the non-public instance field m_Root through reflection and casts the value to
            // VisualElement.
            var toolbarRoot = toolbar.GetType().GetField("m_Root",
                                      System.Reflection.BindingFlags.Instance |
                                      System.Reflection.BindingFlags.NonPublic)
                                 ?.GetValue(toolbar) as VisualElement;

            // 右側のToolbar要素を取得
            s_toolbarZone = toolbarRoot.Q("ToolbarZoneRightAlign");
            // RowReverse lays out the children from right to left, and flexGrow lets the container
            // fill the zone's free space.
            VisualElement container = new VisualElement()
            {
                name = "SDKToolBar",
                style =
                {
                    flexGrow = 1,
                    flexDirection = FlexDirection.RowReverse,
                },
            };
            IMGUIContainer handler = new IMGUIContainer();
            handler.onGUIHandler += OnToolbarGUI;
            container.Add(handler);
            // 右側に要素を追加
            s_toolbarZone.Add(container);
        }

        private static void OnToolbarGUI()
        {
            // The popup contents are created anew on every GUI pass, before the login check. Until
            // clicked, each one draws only its trigger button.
            var vkc_popup = new VKCButton_Popup();
            var build_popup = new Build_Popup();
            var clear_popup = new ClearCash_Popup();
            // Example: at a width of 700, the build buttons draw inline because 700 ≥ 690, while
            // the cache group becomes a popup because 700 < 720.
            float width = s_toolbarZone.contentRect.width;
            if (!LoginManager.getLogin())
            {
                return;   
            }
            using (new GUILayout.HorizontalScope())
            {
                // Narrowest layout: a single menu button whose popup holds both sets. The return
                // disposes the open scopes, which closes both horizontal groups.
                if (width < s_doubleButtonMinWidth)
                {
                    using var box = new GUILayout.HorizontalScope(GUI.skin.box);
                    vkc_popup.show();
                    return;
                }
                using (new GUILayout.HorizontalScope(GUI.skin.box))
                {
                    if (width < s_tripleButtonMinWidth)
                    {
                        build_popup.show();
                    }
                    else
                    {
                        BuildButtonSet();
                    }
                }
                // This box scope lasts until the end of the outer block, so the cache popup or the
                // inline cache buttons are drawn inside it.
                using var box1 = new GUILayout.HorizontalScope(GUI.skin.box);
                if (width < s_allButtonMinWidth)
                {
                    clear_popup.show();
                    return;
                }
                ClearCacheButtonSet();
            }
        }

        private class VKCButton_Popup : PopupWindowContent
        {
            public override Vector2 GetWindowSize()
            {
                // The popup has a fixed 180-pixel width. Its height is five single-line heights
                // plus nine vertical spacings.
                return new Vector2(180f, EditorGUIUtility.singleLineHeight * 5f +
                                         EditorGUIUtility.standardVerticalSpacing * 9f);
            }

            public void show()
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("ToolBar_VKCMenu")))
                {
                    // GetLastRect gives the button just drawn. Shifting it down one line height
                    // anchors the popup below that button.
                    var bounds = GUILayoutUtility.GetLastRect();
                    bounds.y += EditorGUIUtility.singleLineHeight;
                    PopupWindow.Show(bounds, this);
                }
            }

            public override void OnGUI(Rect rect)
            {
                VKCMenuButtonSet();
            }
        }

        private class Build_Popup : PopupWindowContent
        {
            public override Vector2 GetWindowSize()
            {
                return new Vector2(180f, EditorGUIUtility.singleLineHeight * 3f +
                                         EditorGUIUtility.standardVerticalSpacing * 6f);
            }

            public void show()
            {
                // GUIユーティリティーのボタンを作成し、押されたらポップアップを表示
                if (GUILayout.Button(TranslationDatabase.GetTranslation("ToolBar_BuildMenu")))
                {
                    var bounds = GUILayoutUtility.GetLastRect();
                    bounds.y += EditorGUIUtility.singleLineHeight;
                    PopupWindow.Show(bounds, this);
                }
            }

            public override void OnGUI(Rect rect)
            {
                BuildButtonSet();
            }
        }

        private class ClearCash_Popup : PopupWindowContent
        {
            public override Vector2 GetWindowSize()
            {
                return new Vector2(140f, EditorGUIUtility.singleLineHeight * 2f +
                                         EditorGUIUtility.standardVerticalSpacing * 4f);
            }

            public void show()
            {
                // GUIユーティリティーのボタンを作成し、押されたらポップアップを表示
                if (GUILayout.Button(TranslationDatabase.GetTranslation("ToolBar_CacheMenu")))
                {
                    var bounds = GUILayoutUtility.GetLastRect();
                    bounds.y += EditorGUIUtility.singleLineHeight;
                    PopupWindow.Show(bounds, this);
                }
            }

            public override void OnGUI(Rect rect)
            {
                ClearCacheButtonSet();
            }
        }

        private static void VKCMenuButtonSet()
        {
            BuildButtonSet();
            ClearCacheButtonSet();
        }

        /// <summary>
        /// Draws the build-and-run, build-only and upload buttons plus a ForceKeepPort toggle. Each
        /// action runs in the same GUI pass as its click.
        /// </summary>
        private static void BuildButtonSet()
        {
            if (GUILayout.Button(TranslationDatabase.GetTranslation("BuidAndRun_Title")))
            {
                BuildAndRun.ComposeProject();
            }

            if (GUILayout.Button(TranslationDatabase.GetTranslation("BuildOnly_Title")))
            {
                BuildAndRun.BuildOnly();
            }

            if (GUILayout.Button(TranslationDatabase.GetTranslation("UploadToRemoteServer_Title")))
            {
                HostingUpload.Upload();
            }

            string ForceKeepPortLabel = TranslationDatabase.GetTranslation("BuildOption_ForceKeepPortLabel");
            // Removes the " Build Option/" segment when the translation contains it, so only the
            // remainder shows on the button.
            if (ForceKeepPortLabel.Contains(" Build Option/"))
            {
                ForceKeepPortLabel = ForceKeepPortLabel.Replace(" Build Option/", "");
            }

            // The color is saved so the green tint affects only the toggle button, and it is
            // restored afterwards.
            Color defaultBackground = GUI.backgroundColor;
            if (LocalServerLauncher.ForceKeepPort)
            {
                ForceKeepPortLabel = "[✓] " + ForceKeepPortLabel;
                GUI.backgroundColor = Color.green;
            }
            else
            {
                ForceKeepPortLabel = "[　] " + ForceKeepPortLabel;
                GUI.backgroundColor = defaultBackground;
            }

            if (GUILayout.Button(ForceKeepPortLabel))
            {
                LocalServerLauncher.ToggleForcePortMode();
            }

            GUI.backgroundColor = defaultBackground;
        }

        /// <summary>
        /// Draws a clear-cache button and an autoClearCacheMode toggle, using the same save, tint
        /// and restore pattern as BuildButtonSet.
        /// </summary>
        private static void ClearCacheButtonSet()
        {
            if (GUILayout.Button(TranslationDatabase.GetTranslation("ClearCache_MenuLabel")))
            {
                ClearDataCache.clearCache();
            }

            string autoClearCacheLabel = TranslationDatabase.GetTranslation("ToolBar_AutoClearCash");
            Color defaultBackground = GUI.backgroundColor;
            if (BuildAndRun.autoClearCacheMode)
            {
                autoClearCacheLabel = "[✓]" + autoClearCacheLabel;
                GUI.backgroundColor = Color.green;
            }
            else
            {
                autoClearCacheLabel = "[　]" + autoClearCacheLabel;
                GUI.backgroundColor = defaultBackground;
            }

            if (GUILayout.Button(autoClearCacheLabel))
            {
                ClearDataCache.autoClearCache();
            }

            GUI.backgroundColor = defaultBackground;
        }
    }
}
