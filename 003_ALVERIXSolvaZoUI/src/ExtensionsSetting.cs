/*
 * Offers buttons that add external packages to the project through the Unity Package Manager. Four
 * buttons each start a git-based Client.Add request. The fifth registers a scoped registry and
 * then installs a package from it, asynchronously. Both OnGUI and the registered GUIAction call
 * DrawExtensionsButtons, so the buttons work from either place.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class ExtensionsSetting : Setting
    {
        private Vector2 _scrollPosition = Vector2.zero;
        /// <summary>
        /// Holds the most recent Client.Add request, and each new click replaces it. The field is
        /// static and shared by all instances.
        /// </summary>
        private static AddRequest _request;

        public ExtensionsSetting()
        {
            Title = TranslationDatabase.GetTranslation("HEOPreferences_Extensions");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_extension@2x.png");
            // Pairs a keyword list with DrawExtensionsButtons so the buttons can be drawn apart
            // from OnGUI.
            GUIActions.Add(new GUIAction("extensions, 拡張, import, インポート, VRMShader, GLTF, VRM, Package", DrawExtensionsButtons));
        }

        public override void OnEnable()
        {
        }

        public override void OnDisable()
        {
        }

        public override void OnGUI()
        {
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = scrollScope.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("HEOPreferences_Extensions"));
                DrawExtensionsButtons();
                EditorGUILayout.Space();
            }
        }

        /// <summary>
        /// The method is async void so that the last button can await the registry and install
        /// steps. The other buttons return right after Client.Add starts its request, which the
        /// Package Manager carries on in the background.
        /// </summary>
        public async void DrawExtensionsButtons()
        {
            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_Extensions_ExternalPackages"));
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_ImportVRMShaderPackage")))
                _request = Client.Add("https://github.com/vrm-c/UniVRM.git?path=/Assets/VRMShaders#latest");
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_ImportGLTFPackage")))
                _request = Client.Add("https://github.com/vrm-c/UniVRM.git?path=/Assets/UniGLTF#latest");
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_ImportVRMPackage")))
                _request = Client.Add("https://github.com/vrm-c/UniVRM.git?path=/Assets/VRM#latest");
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_ImportUniTaskPackage")))
                _request = Client.Add("https://github.com/Cysharp/UniTask.git?path=src/UniTask/Assets/Plugins/UniTask");
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_ImportGUIToolsPackage")))
            {
                await InstallGUITools();
            }
        }

        /// <summary>
        /// Adds the scoped registry first and installs only if that step returns true. Any
        /// exception from either step is caught and logged with its message and stack trace, so it
        /// never reaches the GUI caller.
        /// </summary>
        private async Task InstallGUITools()
        {
            try
            {
                // Scoped Registry(ID: SolvaZo_GUITools)を追加
                bool registryAdded = await ScopedRegistryAdder.AddScopedRegistry(new ScopedRegistryInfo(
                    "SolvaZo_GUITools",
                    "https://registry.npmjs.com",
                    new List<string> { "com.alverix.vketcloudguitools" },
                    "com.alverix.vketcloudguitools",
                    "13.0.0"
                ));

                // 追加に成功した場合のみパッケージをインストール
                if (registryAdded)
                {
                    await ScopedRegistryAdder.InstallPackageIfNeeded("com.alverix.vketcloudguitools");
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"InstallGUITools処理中にエラーが発生しました: {ex.Message}\n{ex.StackTrace}");
            }
        }
    }
}
