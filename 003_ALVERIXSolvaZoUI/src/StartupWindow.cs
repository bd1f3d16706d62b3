/*
 * Editor window showing a banner, two community link buttons and a bottom bar with a logo and a
 * show-at-startup popup. After each script load, Initialized reads the saved choice from
 * PlayerPrefs and, unless it is Never or asks for a newer version that is not found, hooks a
 * one-shot update callback that opens the window. The popup writes its index back under the same
 * key, so Initialized sees it on the next load. OnGUI rebuilds its translated texts on every pass
 * and draws the three sections top to bottom.
 */
using System;
using System.Net.Http;

using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class StartupWindow : EditorWindow
    {
        private static readonly string discordURL = "https://chat.example/invite";
        private static readonly string twitterURL = "https://social.example/account";
        /// <summary>
        /// PlayerPrefs key shared by Initialized, OnEnable, OnDisable and the popup; its stored int
        /// is a ShowOption index.
        /// </summary>
        private static readonly string SHOW_OPTION = "SHOW_OPTION";
        private static readonly string TOPIMAGE_NAME = "ControlPanelTop.png";
        private static readonly string LOGOIMAGE_NAME = "ALVERIX_logo.png";
        private static readonly string LOGOIMAGE_LIGHT_NAME = "ALVERIX_logo_light.png";

        private Texture2D discordLogo;
        private Texture2D twitterLogo;


        private static GUIContent communityTitle;

        public enum ShowOption
        {
            Always,
            OnNewVersionAvailable,
            Never
        }

        private static ShowOption showOption;
        private Texture webIcon;

        /// <summary>
        /// Popup selection, kept as an int so it can be stored directly; 0, 1 and 2 match the
        /// ShowOption members in declaration order.
        /// </summary>
        private int _optionIndex;

        private GUIContent discordButton;
        private GUIContent twitterButton;

        private RenderTexture rt;

        private GUIStyle labelStyle;

        private static readonly string version;


        private Texture2D logoLightImage;
        private Texture2D topImage;

        private Texture2D logoImage;

        private static readonly PackageInfo packageInfo;

        public static void ShowStartup()
        {
            // GetWindow returns the open window if there is one, otherwise creates one with the
            // translated title; equal min and max sizes fix it at 650 by 325.
            var inspector = (StartupWindow)GetWindow(typeof(StartupWindow), true, TranslationDatabase.GetTranslation("Startup_WindowTitle"));
            inspector.minSize = new Vector2(650, 325);
            inspector.maxSize = new Vector2(650, 325);

            if (HasOpenInstances<StartupWindow>())
            {
                return;
            }

            inspector.Show();
        }

        /// <summary>
        /// Runs when the editor loads scripts, so after every recompile as well as at startup. With
        /// no saved value the window is shown, since the default here is Always.
        /// </summary>
        [InitializeOnLoadMethod]
        private static void Initialized()
        {
            showOption = (ShowOption)PlayerPrefs.GetInt(SHOW_OPTION, (int)ShowOption.Always);
            if (showOption == ShowOption.Never)
            {
                return;
            }
            else if ((showOption == ShowOption.OnNewVersionAvailable) && !GetIsAvailableLatestVersion())
            {
                return;
            }
            // Opening is deferred to the first editor update instead of happening during load; the
            // callback removes itself so the window opens once per load.
            EditorApplication.update += ShowStartupWindowOnStart;
        }

        private void Awake()
        {
            topImage = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetIconFolderPath + TOPIMAGE_NAME);
            logoImage = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetIconFolderPath + LOGOIMAGE_NAME);
            logoLightImage = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetIconFolderPath + LOGOIMAGE_LIGHT_NAME);
        }

        void OnEnable()
        {
            // The fallback here differs from Initialized: with no saved value the popup shows the
            // second option while startup behaves as Always.
            _optionIndex = PlayerPrefs.GetInt(SHOW_OPTION, (int)ShowOption.OnNewVersionAvailable);

            // Created here and released and destroyed in OnDisable, so each enable and disable
            // pair leaves no texture behind.
            rt = new RenderTexture(16, 16, 0);
            rt.Create();

            webIcon = EditorGUIUtility.IconContent("BuildSettings.Web.Small").image;

            discordLogo = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetExternalIconFolderPath + "Discord/discord-mark-white.png");
            twitterLogo = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetExternalIconFolderPath + "Twitter/X-logo-white.png");

            discordButton = new GUIContent(" Discord", discordLogo);
            twitterButton = new GUIContent(" X(Twitter)", twitterLogo);

            logoImage = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetIconFolderPath + LOGOIMAGE_NAME);
            logoLightImage = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetIconFolderPath + LOGOIMAGE_LIGHT_NAME);

            // Reopens the window when the language changes; the handler is removed in OnDisable so
            // a closed window stops receiving it.
            TranslationSettings.LanguageChanged += ShowStartup;
        }

        void OnDisable()
        {
            PlayerPrefs.SetInt(SHOW_OPTION, _optionIndex);
            PlayerPrefs.Save();

            if (rt != null)
            {
                rt.Release();
                DestroyImmediate(rt);
            }

            TranslationSettings.LanguageChanged -= ShowStartup;
        }

        public void OnGUI()
        {
            // Rebuilt on every GUI pass so a language change shows up without reopening the
            // window.
            communityTitle = new GUIContent(TranslationDatabase.GetTranslation("ControlPanel_Community"), "Need help? Reach us through our discord server!");
            // Built lazily inside OnGUI, where the named skin style can be looked up, then reused.
            if (labelStyle == null)
            {
                labelStyle = new GUIStyle("BoldLabel")
                {
                    margin = new RectOffset(4, 4, 4, 4),
                    padding = new RectOffset(2, 2, 2, 2),
                    fontSize = 13
                };
            }
            //Draw image using Awake()-time image.
            using (new EditorGUILayout.VerticalScope(GUIStyle.none, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
            {
                DrawTopImage();
                DrawCommunityButtons();
                DrawBottomBar();
            }
        }

        private void DrawTopImage()
        {
            using (new EditorGUILayout.HorizontalScope(GUIStyle.none, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
            {
                GUILayout.FlexibleSpace();
                EditorGUILayout.LabelField(new GUIContent(topImage), GUILayout.Height(250), GUILayout.Width(650));
                GUILayout.FlexibleSpace();
            }
        }

        private void DrawCommunityButtons()
        {
            using (new EditorGUILayout.VerticalScope(GUIStyle.none, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
            {
                GUILayout.Label(communityTitle, labelStyle);
                EditorGUILayout.BeginHorizontal();
                if (buttonStyle == null)
                {
                    buttonStyle = new GUIStyle(GUI.skin.button);
                    buttonStyle = new GUIStyle(GUI.skin.button)
                    {
                        padding = new RectOffset(2, 2, 2, 2),
                        alignment = TextAnchor.MiddleCenter,

                    };
                }

                if (GUILayout.Button(discordButton, buttonStyle, GUILayout.Width(320), GUILayout.Height(EditorGUIUtility.singleLineHeight)))
                {
                    Application.OpenURL(discordURL);
                }
                if (GUILayout.Button(twitterButton, buttonStyle, GUILayout.Width(320), GUILayout.Height(EditorGUIUtility.singleLineHeight)))
                {
                    Application.OpenURL(twitterURL);
                }
                EditorGUILayout.EndHorizontal();
            }
        }

        private GUIStyle buttonStyle;

        // bottom bar: show logo, copyright, and the show-at-startup option on the right.
        private void DrawBottomBar()
        {
            using (new EditorGUILayout.HorizontalScope(EditorStyles.toolbar, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
            {
                // The dark editor skin gets logoImage and the light skin gets logoLightImage, both
                // loaded from the icon folder.
                if (EditorGUIUtility.isProSkin)
                {
                    EditorGUILayout.LabelField(new GUIContent(logoImage), GUILayout.Height(18), GUILayout.Width(81));
                }
                else
                {
                    EditorGUILayout.LabelField(new GUIContent(logoLightImage), GUILayout.Height(18), GUILayout.Width(81));
                }

                GUILayout.Label("©ALVERIX All rights reserved.");

                GUILayout.FlexibleSpace();
                // labelWidth is shared editor state; it is narrowed for the popup label and
                // restored below so later controls keep their width.
                var prevWidth = EditorGUIUtility.labelWidth;
                EditorGUIUtility.labelWidth = 100;
                // Order must stay Always, OnNewVersionAvailable, Never because Initialized casts
                // the saved index straight to ShowOption.
                var showAtStartupContent = new string[]{
                    TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup_Always"),
                    TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup_WhenNewVersionAvailable"),
                    TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup_Never"),};

                EditorGUI.BeginChangeCheck();
                _optionIndex = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup"), _optionIndex, showAtStartupContent, GUILayout.Width(300));
                // Saves only when the user changed the selection, not on every repaint.
                if (EditorGUI.EndChangeCheck())
                {
                    PlayerPrefs.SetInt(SHOW_OPTION, _optionIndex);
                    PlayerPrefs.Save();
                }

                EditorGUIUtility.labelWidth = prevWidth;
            }
        }

        private static void ShowStartupWindowOnStart()
        {
            ShowStartup();
            EditorApplication.update -= ShowStartupWindowOnStart;
        }

        private static bool GetIsAvailableLatestVersion()
        {
            // FindForAssembly returns null when the assembly is not part of a package, and no
            // newer version is then known.
            var info = PackageInfo.FindForAssembly(typeof(StartupWindow).Assembly);
            if (info == null)
            {
                return false;
            }
            // System.Version accepts only numeric dotted parts, so a version string with a text
            // suffix throws FormatException here.
            var version = new System.Version(info.version);
            // An empty latest field falls back to a fixed version instead of parsing an empty
            // string, which would throw.
            System.Version serverversion = info.versions.latest == "" ?  new System.Version("4.2.0") : new System.Version(info.versions.latest); // Master is Not Found Latest Version

            // CompareTo gives -1 when the installed version is older: 1.2.0 against 1.3.0 yields
            // -1 and the method returns true, while equal or newer installs return false.
            if (version.CompareTo(serverversion) == -1)
            {
                return true;
            }

            return false;
        }
    }
}
