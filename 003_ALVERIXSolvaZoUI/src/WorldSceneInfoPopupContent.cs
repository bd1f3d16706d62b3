/*
 * Draws an editor popup listing every information type of the module, each row an optional icon
 * and a translated toggle whose changes go back through SetVisibility.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class WorldSceneInfoPopupContent : PopupWindowContent
    {
        private readonly WorldSceneInfoModule _module;
        
        public WorldSceneInfoPopupContent(WorldSceneInfoModule module)
        {
            _module = module;
        }
        
        public override Vector2 GetWindowSize() => new(210f, 45f);
        
        public override void OnGUI(Rect rect)
        {
            // Counted before any row is drawn so each row knows whether it holds the only visible
            // type.
            var visibleCount = 0;
            foreach (WorldSceneInfoModule.InformationType infoType in
                     System.Enum.GetValues(typeof(WorldSceneInfoModule.InformationType)))
            {
                if (_module.IsVisible(infoType))
                {
                    visibleCount++;
                }
            }

            foreach (WorldSceneInfoModule.InformationType infoType in
                     System.Enum.GetValues(typeof(WorldSceneInfoModule.InformationType)))
            {
                bool isActive = _module.IsVisible(infoType);
                EditorGUILayout.BeginHorizontal();
                var iconTexture = _module.GetIcon(infoType);
                if (iconTexture != null)
                {
                    GUILayout.Label(new GUIContent(iconTexture), GUILayout.Width(20f), GUILayout.Height(20f));
                }
                // With exactly one visible type, its toggle is greyed out and any change to it is
                // ignored, so the user cannot hide the last one.
                bool isSingleActive = visibleCount == 1 && isActive;
                EditorGUI.BeginDisabledGroup(isSingleActive);
                bool isToggled = EditorGUILayout.Toggle(
                    TranslationDatabase.GetTranslation($"DebugLogSystem_ShowOption_{infoType}"),
                    isActive);
                EditorGUI.EndDisabledGroup();
                if (isToggled != isActive && !isSingleActive)
                {
                    _module.SetVisibility(infoType, isToggled);
                    // Keeps the count current within this pass: with two visible, unchecking the
                    // first drops it to one, so the second visible row is disabled in the same
                    // frame.
                    visibleCount += isToggled ? 1 : -1;
                }
                EditorGUILayout.EndHorizontal();
            }
        }
    }
}
