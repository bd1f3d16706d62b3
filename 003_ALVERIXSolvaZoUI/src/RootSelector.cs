/*
 * RootSelector holds the activity it came from and the name of one JSON item. When its editor is
 * destroyed, the editor writes the object's local position, rotation and scale back into that item
 * in the activity's JSON file, unless they already match.
 */
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.Builder.Components;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class RootSelector : MonoBehaviour
    {
        [HideInInspector] public HEOActivity SourceActivity;
        [HideInInspector] public string JsonDataPath;
    }
    
    [CustomEditor(typeof(RootSelector))]
    public class RootSelectorEditor : UnityEditor.Editor
    {
        /// <summary>
        /// Reads the activity's JSON file fresh on each call; with no source activity nothing is
        /// read or written.
        /// </summary>
        public void OnDestroy()
        {
            var rootSelector = (RootSelector)target;
            if (!rootSelector.SourceActivity) return;
            
            var jsonPath = AssetDatabase.GetAssetPath(rootSelector.SourceActivity.json);
            var obj = JObject.Parse(File.ReadAllText(jsonPath));
            var items = obj["items"]?.ToArray();
            if (items != null)
            {
                // Only the first item whose "name" equals JsonDataPath is updated.
                var target = items.FirstOrDefault(token =>
                {
                    var nameToken = token["name"];
                    if (nameToken == null) return false;
                
                    var heoPath = nameToken.Value<string>();
                    return heoPath == rootSelector.JsonDataPath;
                });
                if (target != null)
                {
                    var posJarray = target["pos"] as JArray;
                    var rotateJarray = target["rotate"] as JArray;
                    var scaleJarray = target["scale"] as JArray;
                    Vector3? pos = posJarray?.ConvertToArray<float>().ToVector3();
                    Vector3? rotate = rotateJarray?.ConvertToArray<float>().ToVector3();
                    Vector3? scale = scaleJarray?.ConvertToArray<float>().ToVector3();

                    // A missing pos, rotate or scale array gives null, which never equals a
                    // vector, so the file is rewritten. Vector3 equality is approximate, so tiny
                    // float differences do not trigger a write.
                    if (pos == rootSelector.transform.localPosition &&
                        rotate == rootSelector.transform.localEulerAngles &&
                        scale == rootSelector.transform.localScale)
                    {
                        return;
                    }

                    target["pos"] = new JArray(rootSelector.transform.localPosition.ToArray());
                    target["rotate"] = new JArray(rootSelector.transform.localEulerAngles.ToArray());
                    target["scale"] = new JArray(rootSelector.transform.localScale.ToArray());
                    // The whole document is re-serialized, so the file's original formatting is
                    // replaced.
                    File.WriteAllText(jsonPath, obj.ToString());
                }
            }
        }
    }
}
