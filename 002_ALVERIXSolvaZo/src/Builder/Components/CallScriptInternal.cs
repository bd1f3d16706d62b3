/*
 * Edits "callscript" action data like CallScript, but keeps its category state private and has no
 * Action attribute. A category popup maps between "scene" or "canvas" and an index, and the name
 * row always uses the item-name label. Component, function and argument are split from text once
 * and rejoined into it after every draw, so text alone carries them out.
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
    public class CallScriptInternal : IAction
    {
        [JsonIgnore]
        private int categoryIndex = 0;
        [JsonIgnore]
        private readonly string[] categoryOptions = {"scene", "canvas"};
        public string name;
        public string text;
        public string category;


        [JsonIgnore]
        private string[] categorylabels;
        [JsonIgnore]
        public string componentName;
        [JsonIgnore]
        public string functionName;
        [JsonIgnore]
        public string stringArg;

        

        public string type { get { return "callscript"; } }
        [JsonIgnore]
        public int fieldLength
        {
            get { return 2; }
        }

        int IAction.PropertyHeight
        {
            get
            {
                // Height for six 20-pixel rows: heading, category, name, component, function and
                // argument.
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

            // An unknown or null category leaves categoryIndex as it is (0 on a new instance), and
            // the lines after the popup then store "scene".
            int storedIndex = Array.IndexOf(this.categoryOptions, category);
            if (storedIndex >= 0) categoryIndex = storedIndex;
            categoryIndex =
                EditorGUI.Popup(txt_rect1, "Category", this.categoryIndex, this.categorylabels);
            category = this.categoryOptions[this.categoryIndex];

            this.name = EditorGUI.TextField(txt_rect2,
            TranslationDatabase.GetTranslation(
                "HEOAction_ItemName"),
            name);

            // Runs only while no part has been set. The three-way split keeps later commas inside
            // the argument, so "Panel,Show,x,y" yields "Panel", "Show" and "x,y".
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

            // Rejoined on every draw. Null parts become empty text, so the shortest possible
            // result is ",,".
            text = componentName + "," + functionName + "," + stringArg;
        }

        public void onUpdate(VersionInfo info)
        {
        }

        /// <summary>
        /// Because the initializer is inside the class, it can set the private categoryIndex.
        /// Copying the parts stops the copy from splitting text again.
        /// </summary>
        public IAction clone()
        {
            CallScriptInternal tmp = new CallScriptInternal()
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
