/*
 * An inspector action that shows a chosen scene object: its layout draws a label row and then an
 * object field with a Select button beside it. The button opens a filtered scene object picker,
 * and the callback passed to the picker writes the chosen object into target. Newtonsoft.Json
 * skips target because of [JsonIgnore]. name gives the target's name, or an empty string when
 * there is no target.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Shows an item; the counterpart of HideItem.
    /// </summary>
    [System.Serializable]
    public class ShowItem : IAction
    {
        public string type { get => "showitem"; }
        [JsonIgnore]
        public int fieldLength { get => 1; }
        /// <summary>
        /// 40 pixels is two 20-pixel rows: the label at rect.y and the field row at rect.y + 20.
        /// </summary>
        int IAction.PropertyHeight { get => 20 * 2; }
        [JsonIgnore]
        public GameObject target;

        public string name => target == null ? "" : target.name;

        public void ShowComponentLayout(Rect rect)
        {
            Rect labelRect = new Rect(rect.x, rect.y, rect.width, 20);
            // The field is 64 pixels narrower than rect so the 60-pixel button and 2-pixel gaps
            // fit; for width 300 the field ends at x+236 and the button spans x+238 to x+298.
            Rect ItemNameRect = new Rect(rect.x, rect.y + 20, rect.width - 60 - 4, 18);
            Rect ItemSelectRect = new Rect(rect.x + rect.width - 60 - 2, rect.y + 20, 60, 18);

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEOActionLabel_ShowItem"));
            target = (GameObject)EditorGUI.ObjectField(ItemNameRect, TranslationDatabase.GetTranslation("HEOAction_TargetItem"), target, typeof(GameObject), true);
            if (GUI.Button(ItemSelectRect, TranslationDatabase.GetTranslation("General_Select")))
            {
                var window = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                window.Set<HEOObject, HEOParticle>((asset) =>
                {
                    target = asset;
                });
            }
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            ShowItem clone = new ShowItem();
            // The copy holds the same GameObject reference, so both actions point at one scene
            // object.
            clone.target = target;
            return clone;
        }
    }
}
