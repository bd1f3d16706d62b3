/*
 * Describes an add-variable action for the builder's editor. It holds a variable name and an
 * integer value, draws a heading and two input rows for them, and hands out separate copies
 * through clone. The public fields and the type string "addvar" are what a Json writer picks up;
 * fieldLength is kept out by JsonIgnore.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Serializable]
    [Action("Addvar",ActionCategory = "Operation")]
    public class AddVar : IAction
    {

        public string name;
        public int nvalue;

        public string  type { get { return "addvar"; }}
        [JsonIgnore]
        public int fieldLength
        {
            get { return 2; }
        }

        /// <summary>
        /// Sixty pixels fits the three 20-pixel rows drawn in ShowComponentLayout.
        /// </summary>
        int IAction.PropertyHeight
        {
            get
            {
                return 60;
            }
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect label_rect1 = new Rect(rect.x,rect.y,rect.width,20);
            Rect txt_rect1 = new Rect(rect.x, rect.y + 20 , rect.width, 18);
            Rect txt_rect2 = new Rect(rect.x, rect.y + 40, rect.width, 18);
            EditorGUI.LabelField(label_rect1, TranslationDatabase.GetTranslation("HEOActionLabel_Addvar"));
            name = EditorGUI.TextField(txt_rect1, TranslationDatabase.GetTranslation("HEOAction_Name"), name);
            nvalue = EditorGUI.IntField(txt_rect2, TranslationDatabase.GetTranslation("HEOAction_Value"), nvalue);
        }

        void IAction.onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            AddVar tmp = new AddVar() { name = name, nvalue = nvalue };
            return tmp;
        }
    }
}
