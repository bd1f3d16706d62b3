/*
 * Lets an editor user pick an AudioClip and, when SetFilePath runs, records a path generated from
 * that clip in filename. Only type and filename are left for JSON, and the clip itself is ignored.
 * The Overrides attribute names the static DrowLayoutSerializedObject. That method forwards to the
 * instance version, which draws one 20-unit object field bound to the AudioClip property.
 */
using System;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Serializable]
    [Overrides(20, "DorwLayoutSerializedObject", PropertyHeight = 20, SerializedMethodName = "DrowLayoutSerializedObject")]
    public class AudioOverrides : IOverRides, IExportable
    {
        public string type = "sound";
        public string filename = "";
        [ExportableField, JsonIgnore]
        public AudioClip AudioClip;

        [JsonIgnore]
        public int PropertyHeight => 20;

        public static void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive, bool isFocused)
        {
            // The temporary instance only gives access to the drawing code; all reads and writes
            // go through prop, not through its fields.
            new AudioOverrides().DrowLayoutSerializedObject(prop, rect, isActive, isFocused, null);
        }

        public void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive, bool isFocused, IOverRides content)
        {
            var row = new Rect(rect.x, rect.y, rect.width, 20);
            var label = TranslationDatabase.GetTranslation("HEOAudio_Override_AudioFile");
            var property = prop.FindPropertyRelative(nameof(AudioClip));
            EditorGUI.PropertyField(row, property, new GUIContent(label));
        }

        public void SetFilePath(bool isUpload)
        {
            // The isUpload flag is not used; the path depends only on the current clip.
            filename = PathManager.GeneratePath(AudioClip);
        }

        void IOverRides.DorwLayout(Rect rect, int index, bool isActive, bool isFocused, IOverRides content)
        {
            var Row0 = new Rect(rect.x, rect.y, rect.width, 12);
            AudioClip = (AudioClip)EditorGUI.ObjectField(Row0, TranslationDatabase.GetTranslation("HEOAudio_Override_AudioFile"), AudioClip, typeof(AudioClip), false);
        }
    }
}
