/*
 * Edits a call-script action that names a scene item or canvas layer and packs a component,
 * function and string argument into one comma-joined text value. The category is kept as "scene"
 * or "canvas", and each draw maps it to a popup index and back. The three parts live only in
 * JsonIgnore fields. They are split out of text on the first draw, edited, and joined back into
 * text at the end of every draw, so text is the form that gets written out.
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
    [Action("CallScript", ActionCategory = "Heliscript")]
    public class CallScript : IAction
    {
        /// <summary>
        /// Popup position. It is set again from category whenever category matches an entry of
        /// categoryOptions.
        /// </summary>
        [JsonIgnore]
        public int categoryIndex = 0;
        [JsonIgnore]
        public string[] categoryOptions = { "scene", "canvas" };
        public string name;
        public string text;
        public string category;


        [JsonIgnore]
        public string[] categorylabels;
        [JsonIgnore]
        public string componentName;
        [JsonIgnore]
        public string functionName;
        [JsonIgnore]
        public string stringArg;

        

        public string type { get { return "callscript"; }}
        [JsonIgnore]
        public int fieldLength
        {
            get { return 2; }
        }

        int IAction.PropertyHeight
        {
            get
            {
                // Six 20-pixel rows: heading, category, name, component, function and argument.
                return 120;
            }
        }

        public void ShowComponentLayout(Rect rect)
        {
            categorylabels = new string[] { "Scene", "Canvas" };
            Rect label_rect1 = new Rect(rect.x, rect.y, rect.width, 20);
            Rect txt_rect1 = new Rect(rect.x, rect.y + 20, rect.width, 18);
            Rect txt_rect2 = new Rect(rect.x, rect.y + 40, rect.width, 18);
            Rect txt_component = new Rect(rect.x, rect.y + 60, rect.width, 18);
            Rect txt_function = new Rect(rect.x, rect.y + 80, rect.width, 18);
            Rect txt_sarg = new Rect(rect.x, rect.y + 100, rect.width, 18);

            EditorGUI.LabelField(label_rect1, TranslationDatabase.GetTranslation("HEOActionLabel_CallScript"));
            // IndexOf returns -1 when category is null or unknown, and the current index is then
            // kept. A new action with no category therefore shows index 0 and is stored as
            // "scene".
            int storedIndex = Array.IndexOf(this.categoryOptions, category);
            if (storedIndex >= 0) this.categoryIndex = storedIndex;

            categoryIndex =
                EditorGUI.Popup(txt_rect1, "Category", this.categoryIndex, this.categorylabels);
            category = this.categoryOptions[this.categoryIndex];

            this.name = EditorGUI.TextField(txt_rect2,
            TranslationDatabase.GetTranslation(
                this.categoryIndex == 1
                    ? "HEOAction_LayerName"
                    : "HEOAction_ItemName"),
            name);

            // Parsing runs only while all three parts are still unset. The split is capped at
            // three pieces so the argument may hold commas: "Door,Open,a,b" gives "Door", "Open"
            // and "a,b", while "Door" alone gives an empty function and argument.
            if (componentName == null && functionName == null && stringArg == null && !string.IsNullOrEmpty(text))
            {
                string[] parts = text.Split(new[] { ',' }, 3);
                componentName = parts[0];
                functionName = parts.Length > 1 ? parts[1] : "";
                stringArg = parts.Length > 2 ? parts[2] : "";
            }
            componentName = EditorGUI.TextField(txt_component, TranslationDatabase.GetTranslation("HEOAction_ComponentName"), componentName);
            functionName = EditorGUI.TextField(txt_function, TranslationDatabase.GetTranslation("HEOAction_FunctionName"), functionName);
            stringArg = EditorGUI.TextField(txt_sarg, TranslationDatabase.GetTranslation("HEOAction_StringArgument"), stringArg);

            // Null parts concatenate as empty strings, so with nothing entered text becomes ",,".
            text = componentName + "," + functionName + "," + stringArg;
        }

        public void onUpdate(VersionInfo info)
        {
        }

        /// <summary>
        /// Copies the parsed parts too, so the copy shows the same edits without splitting text
        /// again.
        /// </summary>
        public IAction clone()
        {
            CallScript tmp = new CallScript()
            {
                name = name,
                text = text,
                category = category,
                categoryIndex = categoryIndex,
                componentName = componentName,
                functionName = functionName,
                stringArg = stringArg
            };
            return tmp;
        }
        
    }
}
