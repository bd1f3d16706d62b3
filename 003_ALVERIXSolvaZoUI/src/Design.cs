/*
 * Layout constants for the editor UI; the default window size is 32 single-line heights each way,
 * computed again from the current line height on every read.
 */
namespace ALVERIX.SolvaZo.UI
{
    using UnityEditor;
    
    public static class Design
    {
        public const float SpaceBetweenElements = 3f;
        public const float SpaceBetweenAreas = 10f;
        public const float ButtonWidthMedium = 60f;
        public const float ButtonWidthLarge = 100f;
        public const float CheckboxWidth = 16f;
        public static float DefaultWindowWidth => EditorGUIUtility.singleLineHeight * 32;
        public static float DefaultWindowHeight => EditorGUIUtility.singleLineHeight * 32;
    }
}
