/*
 * Shows the DotNetZip and ZXing license texts in one expanding text box. OnEnable reads both files
 * from paths given by PathManager. DrawLicenseTextArea joins the two texts with a newline, and it
 * is also registered as a GUIAction.
 */
using ALVERIX.SolvaZo.Core;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class LicenseSetting : Setting
    {
        private Vector2 _scrollPosition =  Vector2.zero;
        private Vector2 _licenseScrollPosition = Vector2.zero;

        private string _licenseDotNetZipText;
        private string _licenseZXingText;

        public LicenseSetting()
        {
            Title = TranslationDatabase.GetTranslation("Setting_License");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_license@2x.png");
            GUIActions.Add(new GUIAction("License, ライセンス, DotNetZip, ZXing", DrawLicenseTextArea));
        }

        public override void OnEnable()
        {
            // File.ReadAllText throws if a file is missing, so OnEnable fails rather than leaving
            // the text empty. The texts are read once per enable, not on every repaint.
            _licenseDotNetZipText = File.ReadAllText(PathManager.GetDotNetZipLicenseTextFile);
            _licenseZXingText = File.ReadAllText(PathManager.GetZXingLicenseTextFile);
        }

        public override void OnDisable()
        {
        }

        public override void OnGUI()
        {
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = scrollScope.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("Setting_License"));
                DrawLicenseTextArea();
                EditorGUILayout.Space();
            }
        }

        public void DrawLicenseTextArea()
        {
            // The ExpandHeight and ExpandWidth options let the box fill the space the layout gives
            // it.
            Label.LabelTextbox(_licenseDotNetZipText + "\n" + _licenseZXingText,
                GUILayout.ExpandHeight(true),
                GUILayout.ExpandWidth(true));
        }
    }
}
