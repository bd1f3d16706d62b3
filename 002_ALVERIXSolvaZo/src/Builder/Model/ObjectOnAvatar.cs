/*
 * Describes one object placed on an avatar, such as a heo or hep text asset or an audio clip, with
 * a position, rotation and target. Asset references and editor vectors are left out of JSON. They
 * are exported instead as `filename`, which is resolved through `PathManager` using the scene's
 * `DalnevikCloudSetting`, and as plain `pos` and `rotate` arrays. `ShowComponentLayout` is an
 * auto-layout editor for the same fields, without the select buttons.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Model
{
    [System.Serializable]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class ObjectOnAvatar : IExportable
    {
        /// <summary>
        /// Holds the file for both the heo and the hep type. It is kept when the type changes, and
        /// `filename` picks which field to use from the current type.
        /// </summary>
        [ExportableField]
        [JsonIgnore]
        public TextAsset heoOrHep;
        [ExportableField]
        [JsonIgnore]
        public AudioClip audioClip;
        /// <summary>
        /// Exported through `pos`.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        public Vector3 posInEditor;

        [JsonIgnore]
        [SerializeField]
        public Vector3 rotateInEditor;

        public string name;

        /// <summary>
        /// Written as the enum member name, not its number.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ObjectType objecttype;
        public string target;

        [JsonIgnore]
        string worldname
        {
            get
            {
                // Needs a DalnevikCloudSetting in the open scene; if there is none, reading worldname
                // throws.
                return GameObject.FindObjectOfType<DalnevikCloudSetting>().worldname;
            }
        }

        /// <summary>
        /// When `isDirWorldName` is set, the world name is passed on to `PathManager`; heo and hep
        /// use `heoOrHep`, and every other type uses `audioClip`.
        /// </summary>
        public string filename
        {
            get
            {
                // As with worldname, this needs a DalnevikCloudSetting in the scene.
                var sceneSetting = GameObject.FindObjectOfType<DalnevikCloudSetting>();
                if (objecttype == ObjectType.heo || objecttype == ObjectType.hep)
                {
                    if (sceneSetting.isDirWorldName) return PathManager.GeneratePath(heoOrHep, sceneSetting.worldname);
                    else return PathManager.GeneratePath(heoOrHep);
                }
                else
                {
                    if (sceneSetting.isDirWorldName) return PathManager.GeneratePath(audioClip, sceneSetting.worldname);
                    else return PathManager.GeneratePath(audioClip);
                }
            }
        }
        /// <summary>
        /// A new array on each read. For example, `posInEditor` (1, 2, 3) gives [1, 2, 3].
        /// </summary>
        public float[] pos
        {
            get { return new float[] { posInEditor.x, posInEditor.y, posInEditor.z }; }
        }
        public float[] rotate
        {
            get { return new float[] { rotateInEditor.x, rotateInEditor.y, rotateInEditor.z }; }
        }

        /// <summary>
        /// New objects start as heo, so their file field accepts text assets.
        /// </summary>
        public ObjectOnAvatar()
        {
            objecttype = ObjectType.heo; //デフォルトをheo
        }

        public void SetFilePath(bool isUpload)
        {
        }

        /// <summary>
        /// Must run inside an editor OnGUI pass, since it uses EditorGUILayout. As in the list row,
        /// heo and hep share the text asset field.
        /// </summary>
        public void ShowComponentLayout()
        {
            using (new EditorGUILayout.VerticalScope(GUI.skin.box))
            {
                name = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name"), name);
                objecttype = (ObjectType)EditorGUILayout.EnumPopup(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"), objecttype);
                if (objecttype == ObjectType.heo || objecttype == ObjectType.hep)
                {
                    heoOrHep = EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), heoOrHep, typeof(TextAsset), false) as TextAsset;
                }
                else
                {
                    audioClip = EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File"), audioClip, typeof(AudioClip), false) as AudioClip;
                }
                posInEditor = EditorGUILayout.Vector3Field(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos"), posInEditor);
                rotateInEditor = EditorGUILayout.Vector3Field(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate"), rotateInEditor);
                target = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target"), target);
            }
        }
    }
}
