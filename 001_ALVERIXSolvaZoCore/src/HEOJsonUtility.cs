/*
 * Serializes any object to indented JSON with null members left out and writes it to the given
 * path, replacing the file. It then refreshes the AssetDatabase and, if asked, shows a translated
 * dialog that names the path.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using UnityEditor;
using UnityEngine;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;
namespace ALVERIX.SolvaZo.Core
{
    public class HEOJsonUtility
    {
        public static void WriteJson<T>(T objects, string path, bool isShowDialog)
        {
            try
            {
                // Json data written to the file overwrites existing data
                using (StreamWriter file = new StreamWriter(File.Create(path)))
                {
                    var setting = new JsonSerializerSettings();
                    setting.NullValueHandling = NullValueHandling.Ignore;
                    var json = JsonConvert.SerializeObject(objects, Formatting.Indented, setting);
                    file.WriteLine(json);
                    file.Flush();
                    file.Close();
                }
            }
            finally
            {
                // Because this runs in finally, the refresh happens even when writing throws; the
                // exception still reaches the caller afterward.
                AssetDatabase.Refresh();

                if (isShowDialog)
                    EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("Dialog_SceneFileBuilder"), TranslationDatabase.GetTranslation("Dialog_SceneFileBuilder_SucessBuild")+path, "Close");
            }

        }

    }
}
