/*
 * Base nameplate setting with one show toggle, exported with the fixed type "base"; the editor
 * draws a label row and then the toggle.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Nameplate("Base")]
    [System.Serializable]
    public class NameplateBase : INameplate
    {
        public string type => "base";
        public bool show;

        int INameplate.PropertyHeight
        {
            get
            {
                // Covers the 20-pixel label and the 18-pixel toggle placed at offset 20, leaving 2
                // pixels below.
                return 40;
            }
        }

        [JsonIgnore] public int fieldLength => 1;


        public void ShowComponentLayout(Rect rect)
        {
           
            // Rects are rebuilt locally on each call, unlike the avatar-icon nameplate, because
            // this layout never changes.
            var labelRect = new UnityEngine.Rect(rect.x, rect.y, rect.width, 20);
            var showRect = new UnityEngine.Rect(rect.x, rect.y + 20, rect.width, 18f);

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEONameplate_Base_Label"));
            show = EditorGUI.Toggle(showRect, TranslationDatabase.GetTranslation("HEONameplate_Show"), show);
        }

        public void OnUpdate(VersionInfo info)
        {
        }
    }
}
