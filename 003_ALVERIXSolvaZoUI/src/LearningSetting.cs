/*
 * A settings page that hands all its work to a LearningLayout: OnEnable and OnGUI forward to it,
 * and the layout's resource-button drawer is registered as this page's GUIAction.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class LearningSetting : Setting
    {
        private readonly Pane _rightPane;
        private readonly LearningLayout _layout;

        public LearningSetting(Pane rightPane)
        {
            // The layout must exist before the GUIAction line, because that line takes a method
            // from it.
            _layout = new LearningLayout();
            Title = TranslationDatabase.GetTranslation("Setting_Learning");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_learning@2x.png");
            GUIActions.Add(new GUIAction("Learning, learning resources, 学習、ラーニングリソース", _layout.DrawLearningResourcesButtons));
            _rightPane = rightPane;
        }

        public override void OnEnable()
        {
            _layout.OnEnable();
        }

        public override void OnDisable()
        {
        }

        public override void OnGUI()
        {
            _layout.OnGUI();
        }
    }
}
