/*
 * A text-type nameplate model that is edited in an inspector popup and exported through JSON.
 * Unity values such as Vector2, Color and Vector3 live in private serialized fields, reached
 * through JsonIgnore'd "InEditor" properties. Read-only float-array properties expose the same
 * values as plain arrays for JSON. ShowComponentLayout draws nine rows and writes each edited
 * value back at once. PropertyHeight reports 180 or 240, and the layout stretches its vector rows,
 * depending on whether an Inspector window narrower than 331 is found.
 */
using System;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// テキスト型ネームプレート
    /// </summary>
    [System.Serializable]
    [Nameplate("Text")]
    public class NameplateText : INameplate
    {
        [JsonIgnore]
        public Vector2 texturesizeInEditor
        {
            get { return _texturesizeInEditor; }
            set { _texturesizeInEditor = value; }
        }
        /// <summary>
        /// A new array is built on each read, so a size of (256, 64) is exported as [256, 64];
        /// writing into the array does not change the stored value.
        /// </summary>
        public float[] texturesize => new float[] { texturesizeInEditor.x, texturesizeInEditor.y };

        [JsonIgnore]
        public Color colorInEditor
        {
            get { return _colorInEditor; }
            set { _colorInEditor = value; }
        }
        /// <summary>
        /// Channels are exported in r, g, b, a order.
        /// </summary>
        public float[] color => new float[] { colorInEditor.r, colorInEditor.g, colorInEditor.b, colorInEditor.a };

        [JsonIgnore]
        public Vector3 posInEditor
        {
            get { return _posInEditor; }
            set { _posInEditor = value; }
        }
        public float[] pos => new float[] { posInEditor.x, posInEditor.y, posInEditor.z };

        [JsonIgnore]
        public Vector3 scaleInEditor
        {
            get { return _scaleInEditor; }
            set { _scaleInEditor = value; }
        }
        public float[] scale => new float[] { scaleInEditor.x, scaleInEditor.y, scaleInEditor.z };


        /// <summary>
        /// A getter-only property with a fixed value, so every instance reports "text" as its type.
        /// </summary>
        public string type => "text";

        public string name;
        public float fontsize;
        /// <summary>
        /// These fields are private, so Json.NET skips them by default, but SerializeField still
        /// lets Unity store them; the public array properties export their values.
        /// </summary>
        [SerializeField] Vector2 _texturesizeInEditor;
        [SerializeField] Color _colorInEditor;
        public string text;
        [SerializeField] Vector3 _posInEditor;
        [SerializeField] Vector3 _scaleInEditor;

        
        public float z;


        [JsonIgnore]
        public int fieldLength => 8;

        int INameplate.PropertyHeight
        {
            get
            {
                // 180 covers nine rows of 20: the label plus eight fields.
                var height = 180;
                #region SmallerFieldsInInspector
                var narrowInspectorWidth = 331f;
                // Windows are matched by their type's name, and the loop stops at the first
                // inspector found, so that window alone decides the height.
                foreach (var window in Resources.FindObjectsOfTypeAll<EditorWindow>())
                    if (window.GetType().Name == "InspectorWindow")
                    {
                        if (window.position.width < narrowInspectorWidth)
                            height = 240;
                        break;
                    }
                #endregion
                return height;
            }
        }

        // ネームプレート編集画面
        public void ShowComponentLayout(Rect rect)
        {
            // Rows start every 20 units but are 18 tall, which leaves a 2-unit gap between fields.
            var labelRect = new Rect(rect.x, rect.y, rect.width, 20);
            var nameRect = new Rect(rect.x, rect.y + 20, rect.width, 18);
            var fontSizeRect = new Rect(rect.x, rect.y + 40, rect.width, 18);
            var textureSizeRect = new Rect(rect.x, rect.y + 60, rect.width, 18);
            var colorRect = new Rect(rect.x, rect.y + 80, rect.width, 18);
            var textRect = new Rect(rect.x, rect.y + 100, rect.width, 18);
            var posRect = new Rect(rect.x, rect.y + 120, rect.width, 18);
            var scaleRect = new Rect(rect.x, rect.y + 140, rect.width, 18);
            var zRect = new Rect(rect.x, rect.y + 160, rect.width, 18);
            #region SmallerFieldsInInspector
            var narrowInspectorWidth = 331f;
            // Unlike PropertyHeight, this loop goes past wide inspectors and stops only at the
            // first narrow one.
            foreach (var window in Resources.FindObjectsOfTypeAll<EditorWindow>())
                if (window.GetType().Name == "InspectorWindow")
                    if (window.position.width < narrowInspectorWidth)
                    {
                        labelRect = new Rect(rect.x, rect.y, rect.width, 20);
                        nameRect = new Rect(rect.x, rect.y + 20, rect.width, 18);
                        fontSizeRect = new Rect(rect.x, rect.y + 40, rect.width, 18);
                        // Texture size, position and scale get 36-unit rows, and each later row
                        // moves down 20; for example, color goes from 80 to 100 and z ends at 220
                        // + 18 = 238, inside the 240 height.
                        textureSizeRect = new Rect(rect.x, rect.y + 60, rect.width, 36);
                        colorRect = new Rect(rect.x, rect.y + 100, rect.width, 18);
                        textRect = new Rect(rect.x, rect.y + 120, rect.width, 18);
                        posRect = new Rect(rect.x, rect.y + 140, rect.width, 36);
                        scaleRect = new Rect(rect.x, rect.y + 180, rect.width, 36);
                        zRect = new Rect(rect.x, rect.y + 220, rect.width, 18);
                        break;
                    }
            #endregion
            // Each field's result is written straight back to the model, so edits take effect
            // while drawing.
            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEONameplate_Text_Label"));
            name = EditorGUI.TextField(nameRect, TranslationDatabase.GetTranslation("HEONameplate_Name"), name);
            fontsize = EditorGUI.FloatField(fontSizeRect, TranslationDatabase.GetTranslation("HEONameplate_FontSize"), fontsize);
            texturesizeInEditor = EditorGUI.Vector2Field(textureSizeRect, TranslationDatabase.GetTranslation("HEONameplate_TextureSize"), texturesizeInEditor);
            colorInEditor = EditorGUI.ColorField(colorRect, TranslationDatabase.GetTranslation("HEONameplate_Color"), colorInEditor);
            text = EditorGUI.TextField(textRect, TranslationDatabase.GetTranslation("HEONameplate_Text"), text);
            posInEditor = EditorGUI.Vector3Field(posRect, TranslationDatabase.GetTranslation("HEONameplate_Pos"), posInEditor);
            scaleInEditor = EditorGUI.Vector3Field(scaleRect, TranslationDatabase.GetTranslation("HEONameplate_Scale"), scaleInEditor);
            // The Z label is a literal and does not go through TranslationDatabase.
            z = EditorGUI.FloatField(zRect, "Z", z);
        }
        public void OnUpdate(VersionInfo info)
        {
            // Version updates leave this nameplate unchanged.
            return;
        }
    }
}
