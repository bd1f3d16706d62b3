/*
 * Builds an editor-only preview of an activity, described by a JSON text asset, under the
 * HEOActivity's transform, and tears it down again. SetPreiewObjectState is the entry point. It
 * destroys a preview built from a JSON that is no longer assigned, and it starts
 * CreatePreviewObjectAsync when preview is on and no root exists. That method records a DontSave
 * root and the shown JSON in the serialized object, deserializes ActivityJson and fills the
 * HeliScripts and Motions arrays. For each item it builds a child by type, then gives the newest
 * child copied properties, an HEOScript and an HEOProperty. Relative paths in the JSON resolve
 * against the JSON asset's folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.FileManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;
using TextAlignment = ALVERIX.SolvaZo.Builder.Components.TextAlignment;

namespace ALVERIX.SolvaZo.UI
{
    public class HEOActivityEditorPreviewHelper
    {
        /// <summary>
        /// Item types are lower-cased before they are compared with these constants, so the
        /// constants must stay lower case; CreateFieldOrObject compares the raw type, so there only
        /// an exact match adds HEOObject or HEOField.
        /// </summary>
        private const string c_field = "field";
        private const string c_object = "object";
        private const string c_plane = "plane";
        private const string c_textPlane = "textplane";
        private const string c_areaCollider = "areacollider";

        /// <summary>
        /// Expects the serialized target to be an HEOActivity. Depending on its flags it clears a
        /// stale preview, starts a build, or destroys the preview when preview is off or no JSON is
        /// assigned.
        /// </summary>
        public static void SetPreiewObjectState(SerializedObject obj)
        {
            var previewRootProperty = obj.FindProperty("PreviewObjectRoot");
            var jsonProperty = obj.FindProperty("json");
            var scenePreviewProperty = obj.FindProperty("ScenePreview");

            // シーンがアクティブじゃなければしない
            var activity = obj.targetObject as HEOActivity;
            // The flag is only changed here, not applied, and the method returns before any
            // preview is touched.
            if (activity.gameObject.scene.rootCount == 0)
            {
                scenePreviewProperty.boolValue = false;
                return;
            }

            // CurrentShowJson remembers which asset the current preview came from. When the json
            // field changes, the old root is destroyed and nulled and the change is applied, so
            // the check below sees no root and rebuilds.
            var showJsonProperty = obj.FindProperty("CurrentShowJson");
            if (showJsonProperty.objectReferenceValue != jsonProperty.objectReferenceValue && previewRootProperty.objectReferenceValue != null)
            {
                showJsonProperty.objectReferenceValue = null;
                Object.DestroyImmediate(previewRootProperty.objectReferenceValue as GameObject);
                previewRootProperty.objectReferenceValue = null;
                obj.ApplyModifiedProperties();
            }

            if (scenePreviewProperty.boolValue && jsonProperty.objectReferenceValue != null)
            {
                if (previewRootProperty.objectReferenceValue == null)
                {
                    // Not awaited. The root is stored and applied before the first await inside,
                    // so a repeated call already sees a root and does not start a second build.
                    CreatePreviewObjectAsync(obj);
                }
            }
            else if (previewRootProperty.objectReferenceValue != null)
            {
                UnityEngine.Object.DestroyImmediate(previewRootProperty.objectReferenceValue);
                previewRootProperty.objectReferenceValue = null;
            }
        }

        private static async Task CreatePreviewObjectAsync(SerializedObject obj)
        {
            var previewRootProperty = obj.FindProperty("PreviewObjectRoot");
            var jsonProperty = obj.FindProperty("json");
            var currentShowJsonProperty = obj.FindProperty("CurrentShowJson");

            
            var textAsset = jsonProperty.objectReferenceValue as TextAsset;
            // DontSave keeps the preview objects out of the saved scene.
            var rootObject = new GameObject("PreviewObjectRoot")
            {
                hideFlags = HideFlags.DontSave
            };
            rootObject.transform.SetParent((obj.targetObject as HEOActivity).transform);
            rootObject.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            rootObject.transform.localScale = Vector3.one;
            previewRootProperty.objectReferenceValue = rootObject;
            currentShowJsonProperty.objectReferenceValue = textAsset;

            // Applied before parsing, so a build that fails still leaves an empty root recorded.
            // It is not rebuilt until the json changes or preview is toggled off and on.
            obj.ApplyModifiedProperties();
            // Ignoring nulls keeps JSON null values from overwriting the defaults of ActivityJson
            // members.
            var serializeSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            try
            {
                var jsonObject = JsonConvert.DeserializeObject<ActivityJson>(textAsset.text, serializeSettings);
                // With no items the root stays empty and the scripts and motions are not read
                // either.
                if (jsonObject.items == null)
                {
                    return;
                }
                // The folder of the JSON asset is the base for every item file, script and motion
                // path below.
                var folderPath = Path.GetDirectoryName(AssetDatabase.GetAssetPath(jsonProperty.objectReferenceValue));
                ReadHeliScriptActivitySerializer(obj, jsonObject, folderPath);
                ReadMotion(obj, jsonObject, folderPath);
                foreach (var item in jsonObject.items)
                {
                    // Unknown types create no child, so the childCount check below skips them.
                    var type = item.type.ToLower();
                    var childCountBefore = rootObject.transform.childCount;
                    if (type == c_field || type == c_object)
                    {
                        // Awaited so items are built in JSON order and the step below finds the
                        // finished child as the last one.
                        await CreateFieldOrObject(rootObject, folderPath, item);
                    }
                    else if (type == c_plane)
                    {
                        CreateActivityPlane(rootObject, folderPath, item);
                    }
                    else if (type == c_textPlane)
                    {
                        CreateActivityTextPlane(rootObject, folderPath, item);
                    }
                    else if (type == c_areaCollider)
                    {
                        CreateActivityAreaCollider(rootObject,folderPath,item);
                    }
                    // The item just built is taken to be the last child; an item that adds no child
                    // gets no properties or components.
                    if (rootObject.transform.childCount > childCountBefore)
                    {
                        var childTransform = rootObject.transform.GetChild(rootObject.transform.childCount - 1);
                        if (childTransform != null)
                        {
                            UpdateProperty(childTransform.gameObject.GetComponent<IItem>(), item);
                            AddComponent(childTransform.gameObject, item.components, jsonObject.scripts, folderPath);
                            AddPropertiesComponent(childTransform.gameObject,item.GetPropertiesAsDict());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception stops the loop; children built so far stay under the root.
                Debug.LogError(e);
            }
        }


        /// <summary>
        /// For each JsonableProperty-marked property of the item with a non-null value, copies the
        /// same-named fields of item.properties into that value object. It then assigns the object
        /// through the same property onto the component.
        /// </summary>
        private static void UpdateProperty(IItem itemComp, ActivityJson.SerializedItem item)
        {
            var itemPropertyInfos = item.GetType().GetProperties();
        
            foreach (var itemPropertyInfo in itemPropertyInfos)
            {
                var attribute = itemPropertyInfo.GetCustomAttribute<JsonableProperty>();
                if (attribute is null) continue;

                var itemPropertyValue = itemPropertyInfo.GetValue(item);
                // A null property value has nothing to copy into, so it is skipped.
                if (itemPropertyValue == null) continue;
                var className = itemPropertyValue.GetType();

                // Fields are matched by name across public and non-public instance fields; a field
                // that the value's type lacks is skipped.
                foreach (var fieldInfo in item.properties.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    var classField = className.GetField(fieldInfo.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (classField == null)
                    {
                        continue;
                    }

                    // An array source going into an IList target other than one named properties
                    // is appended. Elements already in the list stay, so a list of one plus a
                    // source array of two gives three. Every other field is overwritten.
                    if (classField.Name != "properties" && classField.FieldType.GetInterface("IList") != null && fieldInfo.FieldType.IsArray)  // List型のフィールドかどうか
                    {
                        var oldList = (Array)fieldInfo.GetValue(item.properties);
                        var newList = (System.Collections.IList)classField.GetValue(itemPropertyValue);

                        foreach (var jtoken in oldList)
                        {
                            newList.Add(jtoken);
                        }
                        classField.SetValue(itemPropertyValue, newList);
                    }
                    else
                    {
                        classField?.SetValue(itemPropertyValue, fieldInfo.GetValue(item.properties));
                    }
                }


                if (itemPropertyValue != null)
                {
                    itemPropertyInfo.SetValue(itemComp, itemPropertyValue);
                }
            }
        }

        /// <summary>
        /// Adds an HEOScript listing every script known to the world settings, with the item's
        /// named components selected; without a DalnevikCloudSetting in the scene nothing is added.
        /// </summary>
        private static void AddComponent(GameObject go, string[] components,string[] scriptPathes,string rootPath)
        {
            if (components == null)
            {
                return;
            }
            // Searches the open scene for the setting component.
            var setting = Object.FindObjectOfType<DalnevikCloudSetting>();
            if (setting == null)
            {
                return;
            }
            
            // Kept parallel to scriptPathes so a match by file name maps back to its full path by
            // index.
            var names = scriptPathes.Select(x => Path.GetFileNameWithoutExtension(x)).ToArray();
            var settingHsList = setting.BaseSetting.heoScripts;
            var heoScript = go.AddComponent<HEOScript>();
            // The EditorOnly tag keeps this object out of player builds.
            go.tag = "EditorOnly";
            // Cleared because each entry's position in hsComponents is used as its index below.
            heoScript.hsComponents.Clear();
            foreach (var component in components)
            {
                // A component already listed in the settings is kept as is. Otherwise its script
                // is looked up by exact, case-sensitive file name and, if the asset loads, added
                // to the settings list.
                var index = settingHsList.Find(x => x.name == component);
                if (index == null)
                {
                    var nameIndex = Array.IndexOf(names, component);
                    if (nameIndex != -1)
                    {
                        var scriptPath = scriptPathes[nameIndex];
                        // Every "./" in the path is removed, so "./scripts/a.hs" resolves as
                        // "scripts/a.hs" under rootPath.
                        scriptPath = scriptPath.Replace("./", "");
                        var fullPath = Path.Combine(rootPath, scriptPath);

                        var asset = AssetDatabase.LoadAssetAtPath<TextAsset>(fullPath);
                        if (asset == null)
                        {
                            Debug.LogError("Script not found: " + fullPath);
                        }
                        else
                        {
                            setting.BaseSetting.heoScripts.Add(asset);
                        }
                    }
                }
            }
            WorldSettingHSHelper.GetAssets(true);

            // settingHsList is the same list object as heoScripts, so scripts added above are
            // included; each entry records its own position as its index.
            settingHsList.ForEach(hs => 
                {
                    var data = new HsComponentData(hs.name, heoScript.hsComponents.Count);
                    heoScript.hsComponents.Add(data);
                }
            );
            var count = heoScript.hsComponents.Count();
            // One zero per entry, and each requested component's slot is set to its own index.
            // With scripts A, B, C and components [C], this gives [0, 0, 2] and hsComponent "C".
            // With several matches, hsComponent ends as the last one.
            heoScript.selectedIndexes = Enumerable.Repeat(0, count).ToList();
            foreach (var component in components)
            {
                var index = heoScript.hsComponents.FindIndex(hsCompData => hsCompData.componentName == component);
                if (index != -1)
                {
                    heoScript.selectedIndexes[index] = index;
                    heoScript.hsComponent = component;
                }
            }
        }

        /// <summary>
        /// Adds one Property per dictionary entry in the dictionary's enumeration order.
        /// </summary>
        public static void AddPropertiesComponent(GameObject go, System.Collections.Generic.Dictionary<string, string> properties)
        {
            HEOProperty heoProperty = go.AddComponent<HEOProperty>();
            foreach (var property in properties)
            {
                var prop = new Property
                {
                    Key = property.Key,
                    Value = property.Value
                };
                heoProperty.properties.Add(prop);
            }
        }

        /// <summary>
        /// An empty file name, a missing file or a null load returns without a child, so the caller
        /// decorates nothing for this item.
        /// </summary>
        private static async Task CreateFieldOrObject(GameObject rootObject, string folderPath,
            ActivityJson.SerializedItem item)
        {
            if (string.IsNullOrEmpty(item.fileName))
            {
                return;
            }
            // For example "./models\\a.heo" becomes "models/a.heo" before it is joined to the
            // folder.
            var fileRelativePath = item.fileName.Replace("./", "").Replace("\\", "/");
            var path = Path.Combine(folderPath, fileRelativePath);
            if (!File.Exists(path))
            {
                Debug.LogError($"File not found: {path}");
                return;
            }

            var go = await new HEOPreview().ReadHEOFile(path);
            if (go == null)
            {
                return;
            }
            go.hideFlags = HideFlags.DontSave;

            go.transform.SetParent(rootObject.transform);
            go.transform.localPosition = item.pos.FloatArrayToVector3();
            go.transform.localScale = item.scale.FloatArrayToVector3();
            // The rotation goes through the RotateAsDalnevikCloudEuler extension, whereas the
            // plane builders set localEulerAngles directly.
            go.transform.RotateAsDalnevikCloudEuler(item.rotate);
            var t = go.transform;
            // プロパティのタイプに合ったコンポーネントを追加
            if (item.type == c_object)
            {
                if (t.gameObject.GetComponent<HEOObject>() == null)
                {
                    var comp = t.gameObject.AddComponent<HEOObject>();
                    // The HEOObject points at the same file, loaded as a TextAsset from its
                    // project path.
                    comp.heoOrVrm = AssetDatabase.LoadAssetAtPath<TextAsset>(path);
                }
            }
            else if (item.type == c_field)
            {
                if (t.gameObject.GetComponent<HEOField>() == null)
                {
                    t.gameObject.AddComponent<HEOField>();
                }
            }
        }

        /// <summary>
        /// Unlike fields and objects, this reads the file without checking that fileName is set or
        /// that the file exists.
        /// </summary>
        private static void CreateActivityPlane(GameObject rootObject, string folderPath, ActivityJson.SerializedItem item)
        {
            var fileRelativePath = item.fileName.Replace("./", "").Replace("\\", "/");
            var path = Path.Combine(folderPath, fileRelativePath);

            var obj = new GameObject(item.name)
            {
                hideFlags = HideFlags.DontSave
            };
            obj.transform.SetParent(rootObject.transform);
            obj.transform.localPosition = item.pos.FloatArrayToVector3();
            obj.transform.localEulerAngles = item.rotate.FloatArrayToVector3();
            obj.transform.localScale = item.scale.FloatArrayToVector3();
            var heoPlane = obj.AddComponent<HEOPlane>();

            var textData = File.ReadAllBytes(path);
            // LoadImage replaces the 2x2 placeholder with the decoded PNG or JPEG size. Any other
            // extension is fed as raw pixel data into the 2x2 texture.
            var texture = new Texture2D(2, 2);
            if (new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(path).ToLowerInvariant()))
            {
                texture.LoadImage(textData);
            }
            else
            {
                texture.LoadRawTextureData(textData);
            }

            // One texture serves both language slots.
            heoPlane.textureInEN = texture;
            heoPlane.textureInJP = texture;
            heoPlane.plane.lookatcamera = item.lookatcamera;
            heoPlane.plane.alphablending = item.alphablending;

            ((IScenePreviewHandler)heoPlane).CreateScenePreviewIfNeeded();
            // If the editor created for HEOPlane is not an HEOPlaneEditor, the cast yields null
            // and the call throws, which the caller logs before it stops the loop.
            var editor = UnityEditor.Editor.CreateEditor(heoPlane) as HEOPlaneEditor;
            editor.OnInspectorGUI();
        }

        public static void CreateActivityTextPlane(GameObject root, string sourcePath, ActivityJson.SerializedItem item)
        {
            var obj = new GameObject(item.name)
            {
                hideFlags = HideFlags.DontSave
            };
            obj.transform.SetParent(root.transform);

            obj.transform.localPosition = item.pos.FloatArrayToVector3();
            obj.transform.localEulerAngles = item.rotate.FloatArrayToVector3();
            obj.transform.localScale = item.scale.FloatArrayToVector3();
            var heoPlane = obj.AddComponent<HEOTextPlane>();
            heoPlane.texturesize = item.texturesize.FloatArrayToVector2();
            heoPlane.textPlane.overflowwrap = item.overflowwrap;
            // Enum.Parse is case-sensitive and throws on a null or unknown name, which ends the
            // build through the caller's catch.
            heoPlane.textPlane.alignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), item.textalignment);
            heoPlane.textPlane.fontsize = item.fontsize;
            heoPlane.textPlane.text = item.text;
            heoPlane.color = item.color.FloatArrayToColor();
            ((IScenePreviewHandler)heoPlane).CreateScenePreviewIfNeeded();
            var editor = UnityEditor.Editor.CreateEditor(heoPlane) as HEOTextPlaneEditor;
            editor.OnInspectorGUI();
        }
        
        /// <summary>
        /// The type guard repeats the caller's dispatch, which has already lower-cased the type.
        /// </summary>
        public static void CreateActivityAreaCollider(GameObject root, string sourcePath, ActivityJson.SerializedItem item)
        {
            if (item.type != c_areaCollider)
            {
                return;
            }
            var obj = new GameObject(item.name)
            {
                hideFlags = HideFlags.DontSave
            };
            obj.transform.SetParent(root.transform);
            // Sets world position and rotation, so the object sits at the world origin rather than
            // the preview root's origin. The item's pos, rotate and scale are not used.
            obj.transform.SetPositionAndRotation(Vector3.zero,Quaternion.identity);
            obj.AddComponent<HEOAreacollider>();
        }

        /// <summary>
        /// Replaces HeliScripts with one entry per script path. A null path becomes the folder
        /// itself, and an unresolvable path leaves a null element, so positions still line up with
        /// json.scripts.
        /// </summary>
        private static void ReadHeliScriptActivitySerializer(SerializedObject obj, ActivityJson json, string folderPath)
        {
            var scripts = json.scripts;
            if (scripts is null)
            {
                return;
            }
            var sp = obj.FindProperty("HeliScripts");
            sp.ClearArray();
            foreach (var item in scripts)
            {
                var fileRelativePath = (item ?? "").Replace("./", "");
                var fullPath = Path.Combine(folderPath, fileRelativePath);
                var asset = AssetDatabase.LoadAssetAtPath(fullPath, typeof(TextAsset)) as TextAsset;
                sp.arraySize++;
                sp.GetArrayElementAtIndex(sp.arraySize - 1).objectReferenceValue = asset;
            }
        }

        /// <summary>
        /// Rebuilds Motions with one row per motion key. Each row holds the key as motionName and
        /// the asset found under the JSON folder's "data" subfolder.
        /// </summary>
        private static void ReadMotion(SerializedObject obj, ActivityJson json, string folderPath)
        {
            if (json.motions == null)
            {
                return;
            }
            var keys = json.motions.Keys;
            var motionsProperty = obj.FindProperty("Motions");
            motionsProperty.ClearArray();
            foreach (var key in keys)
            {
                var motionData = json.motions[key];
                // The value is turned back into text and parsed as a JObject to read "filename",
                // so each motion value must be a JSON object.
                var filename = JObject.Parse(motionData.ToString())["filename"].Value<string>();
                var fullPath = Path.Combine(folderPath, "data", filename);
                var asset = AssetDatabase.LoadAssetAtPath(fullPath, typeof(TextAsset)) as TextAsset;
                motionsProperty.arraySize++;
                var row = motionsProperty.GetArrayElementAtIndex(motionsProperty.arraySize - 1);
                row.FindPropertyRelative("motionName").stringValue = key;
                row.FindPropertyRelative("hem").objectReferenceValue = asset;
            }
        }
    }
}
