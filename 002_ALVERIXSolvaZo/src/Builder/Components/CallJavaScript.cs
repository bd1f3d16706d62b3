/*
 * Holds a JavaScript-call action for the builder's editor: a name and a free text value, edited
 * through a heading and two text rows and duplicated by clone. The type string "calljs" is written
 * out with the two fields, while fieldLength is marked JsonIgnore.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{

    [Serializable]
    public class CallJavaScript : IAction
    {

        public string name;
        public string text;

        public string type { get { return "calljs"; }}
        [JsonIgnore]
        public int fieldLength
        {
            get { return 2; }
        }

        int IAction.PropertyHeight
        {
            get
            {
                return 60;
            }
        }


        /// <summary>
        /// Rows sit at y, y+20 and y+40, which is why PropertyHeight reports 60. Each text field
        /// writes the edited value straight back into its field on every draw.
        /// </summary>
        public void ShowComponentLayout(Rect rect)
        {
            Rect label_rect1 = new Rect(rect.x, rect.y, rect.width, 20);
            Rect txt_rect1 = new Rect(rect.x, rect.y + 20 , rect.width, 18);
            Rect txt_rect2 = new Rect(rect.x, rect.y + 40, rect.width, 18);
            EditorGUI.LabelField(label_rect1, TranslationDatabase.GetTranslation("HEOActionLabel_CallJavaScript"));
            name = EditorGUI.TextField(txt_rect1, TranslationDatabase.GetTranslation("HEOAction_Name"), name);
            text = EditorGUI.TextField(txt_rect2, TranslationDatabase.GetTranslation("HEOAction_Text"), text);
        }

        void IAction.onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            CallJavaScript tmp = new CallJavaScript() { name = name, text = text };
            return tmp;
        }
    }
}
