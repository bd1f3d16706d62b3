/*
 * Provides the multi-object inspector for HEOActivity, drawn only after a login check. It shows
 * the show and preview toggles, a JSON asset field with a filtered picker, a list of per-item
 * overrides, advanced options and an edit section supplied by ActivityEditObject. Choosing a JSON
 * asset clears the overrides and rebuilds them from the file's items: each item name becomes one
 * entry, and its properties become editable key/value rows. Two JSON shapes are accepted. Every
 * draw refreshes preview state on each selected object and copies each object's world position and
 * Euler angles into its serialized pos and rotate arrays. OverideJson writes the transforms of the
 * preview's children back into the JSON file.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [DisallowMultipleComponent]
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOActivity))]
    public class HEOActivityEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOActivity_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCItemActivity"; }
        }

        protected override bool IsCloneButtonVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Rebuilt by InitializeOverrides whenever the overrides array is reloaded from JSON, so
        /// the list always draws the current array.
        /// </summary>
        ReorderableList _reorderableList;
        SerializedProperty _activity;
        SerializedProperty _json;
        /// <summary>
        /// Array under _activity; each element holds an itemname string and a dict array of
        /// Key/Value string pairs.
        /// </summary>
        SerializedProperty _overridesInEditor;
        ActivityEditObject _editObject;


        void OnEnable()
        {
            _activity = serializedObject.FindProperty("_activity");
            _json = serializedObject.FindProperty("json");

            _overridesInEditor = _activity.FindPropertyRelative("overridesInEditor");
            InitializeOverrides();
        }

        private void InitializeOverrides()
        {
            var headerLabel = TranslationDatabase.GetTranslation("Overrides_List_Header");
            // Dragging and a header are enabled, but the add and remove buttons are not, so
            // entries can only come from a JSON file.
            _reorderableList = new ReorderableList(serializedObject, _overridesInEditor, true, true, false, false)
            {
                elementHeight = 20,
                elementHeightCallback = CalculateElementHeight,
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, headerLabel),
                drawElementCallback = DrawElement
            };
        }

        protected override void DrawCustomInspector()
        {
            if (!Core.LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            // Refreshes the serialized copy first, so the fields below read the current component
            // values.
            serializedObject.Update();
            EditorGUI.BeginChangeCheck();

            DrawShowToggle();
            DrawPreviewToggle();
            DrawJsonProperty();
            DrawOverrides();
            DrawAdvancedOptions();

            // Preview state is set through a separate SerializedObject per target, so each
            // selected activity is handled, not just the primary one.
            foreach (var t in targets)
            {
                SerializedObject so = new SerializedObject(t);
                HEOActivityEditorPreviewHelper.SetPreiewObjectState(so);
                so.ApplyModifiedProperties();
            }
            
            // The edit section stays visible but is locked for prefab assets.
            using (new EditorGUI.DisabledGroupScope(IsPrefab()))
            {
                UpdateEdit();
            }
            
            // The change check covers everything drawn above, and any edit is applied to the
            // component.
            if (EditorGUI.EndChangeCheck())
            {
                OnChanged();
            }

            // Runs on every draw, even without an edit, so the serialized pos and rotate track the
            // scene transform.
            SyncTransform();
        }

        private bool IsPrefab()
        {
            // An object whose scene reports no root objects, such as one inside a prefab asset
            // rather than an open scene, counts as a prefab.
            return (target as HEOActivity).gameObject.scene.rootCount == 0;
        }

        private void DrawShowToggle()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_activity, "show", "HEOItem_Show");
        }

        private void DrawPreviewToggle()
        {
            SerializedProperty previewProperty = serializedObject.FindProperty("ScenePreview");
            var label = TranslationDatabase.GetTranslation("HEOObject_ShowPreview");
            
            SerializedProperty isEditingProperty = serializedObject.FindProperty("IsEditting");

            // The preview toggle is locked while editing is on or for a prefab asset.
            using (EditorGUI.DisabledScope scope = new EditorGUI.DisabledScope(isEditingProperty.boolValue || IsPrefab()))
            {
                EditorGUILayout.PropertyField(previewProperty, new GUIContent(label));
            }

        }

        private void DrawJsonProperty()
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                using (var cc = new EditorGUI.ChangeCheckScope())
                {
                    EditorGUILayout.PropertyField(_json, new GUIContent(".json"));
                    if (cc.changed)
                    {
                        // A new JSON asset reloads the overrides, and the list is rebuilt so it
                        // binds to the refreshed array.
                        ReadJsonAndAssignValue();
                        InitializeOverrides();
                    }
                }

                if (VKCEditorUIHelper.ChangelessButton(() => OnChanged()))
                {
                    var tf = TranslationDatabase.GetTranslation("General_Select");
                    var selector = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, tf);
                    // The picker accepts only asset paths that start with "Assets/" and end in
                    // ".json": "Assets/Data/room.json" matches, while "Packages/x.json" does not.
                    var fileNameFilter = new FileNameFilter((s) => { return Regex.IsMatch(s, @"^Assets/.*\.json$"); });
                    // The selector calls this back after the window's draw, so the serialized copy
                    // is refreshed, the asset assigned and applied, and then the overrides are
                    // reloaded.
                    var onSelectFile = new OnSelectFile((UnityEngine.Object asset) => {
                        serializedObject.Update();
                        serializedObject.FindProperty("json").objectReferenceValue = asset;
                        serializedObject.ApplyModifiedProperties();

                        ReadJsonAndAssignValue();
                        InitializeOverrides();
                    });

                    selector.Set(fileNameFilter, onSelectFile);
                }
            }
        }

        private void DrawOverrides()
        {
            using (new EditorGUILayout.VerticalScope())
            {
                _reorderableList.DoLayoutList();
            }
        }

        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            var element = _overridesInEditor.GetArrayElementAtIndex(index);
            // Each element is drawn in 20-pixel rows: the item name on the first row and dict
            // entry i on row i + 1, with the key as label and the value editable. This layout must
            // match CalculateElementHeight.
            var itemNameElementRect = new Rect(rect.x, rect.y, rect.width, 20f);
            var itemNameProperty = element.FindPropertyRelative("itemname");
            EditorGUI.LabelField(itemNameElementRect, itemNameProperty.stringValue);

            var dictProperty = element.FindPropertyRelative("dict");
            using (new EditorGUI.IndentLevelScope())
            {
                for (int i = 0; i < dictProperty.arraySize; i++)
                {
                    var item = dictProperty.GetArrayElementAtIndex(i);
                    var key = item.FindPropertyRelative("Key");
                    var value = item.FindPropertyRelative("Value");
                    var elementRect = new Rect(rect.x, rect.y + itemNameElementRect.height * (i + 1), rect.width, 20f);
                    value.stringValue = EditorGUI.TextField(elementRect, key.stringValue, value.stringValue);
                }
            }
        }

        private float CalculateElementHeight(int index)
        {
            var dictProperty = _overridesInEditor.GetArrayElementAtIndex(index).FindPropertyRelative("dict");
            if (dictProperty == null)
            {
                return 20f;
            }

            // One row for the name plus one per entry: three entries give (3 + 1) * 20 = 80
            // pixels.
            return (dictProperty.arraySize + 1) * 20;
        }

        private void DrawAdvancedOptions()
        {
            var foldoutLabel = TranslationDatabase.GetTranslation("HEOTextPlane_Advanced");
            var foldoutProperty = serializedObject.FindProperty("_isAdvancedFoldout");
            // The foldout result is written back to the stored flag and also used as the
            // condition, so the open state persists on the component.
            if (foldoutProperty.boolValue = EditorGUILayout.Foldout(foldoutProperty.boolValue, foldoutLabel))
            {
                EditorGUI.indentLevel++;
                VKCEditorUIHelper.DrawPropertyRelative(_activity, "clickable", "HEOObject_Clickable");
                VKCEditorUIHelper.DrawPropertyRelative(_activity, "autoloading", "HEOObject_AutoLoading");
                // Priority is held between 0 and int.MaxValue.
                VKCEditorUIHelper.DrawLimitedIntProperty(serializedObject, "_Priority", "HEOItem_Priority", 0, int.MaxValue);
                VKCEditorUIHelper.DrawPropertyRelative(_activity, "collisiondetection", "HEOItem_CollisionDetection");
                VKCEditorUIHelper.DrawPropertyRelative(_activity, "showphotomode", "HEOItem_ShowPhotoMode");
                VKCEditorUIHelper.DrawPropertyRelative(_activity, "forceraycastcheckcolliderdisable", "HEOItem_ForceRaycastCheckColliderDisable");
                EditorGUI.indentLevel--;
            }
        }

        private void OnChanged()
        {
            serializedObject.ApplyModifiedProperties();
        }

        private void ReadJsonAndAssignValue()
        {
            // Clearing first means that removing the JSON asset leaves an empty overrides list.
            _overridesInEditor.ClearArray();

            if (_json.objectReferenceValue == null)
            {
                return;
            }

            _overridesInEditor.ClearArray();
            serializedObject.ApplyModifiedProperties();

            var activity = target as HEOActivity;

            TextAsset textAsset = _json.objectReferenceValue as TextAsset;

            try
            {
                // The first attempt reads properties as a list of dictionaries, for example
                // {"items":[{"name":"A","properties":[{"k":"v"}]}]}.
                var json = JsonConvert.DeserializeObject<JsonRoot>(textAsset.text);
                ProcessJsonData(json.items, activity);
            }
            catch (JsonSerializationException)
            {
                try
                {
                    // Only a JsonSerializationException leads here; the second attempt reads
                    // properties as one dictionary, for example
                    // {"items":[{"name":"A","properties":{"k":"v"}}]}. A second failure is logged
                    // and leaves the list empty.
                    var json = JsonConvert.DeserializeObject<JsonRootAlt>(textAsset.text);
                    ProcessJsonDataAlt(json.items, activity);
                }
                catch (JsonSerializationException e)
                {
                    Debug.LogError("Failed to deserialize JSON: " + e.Message);
                }
            }
        }

        private void ProcessJsonData(List<JsonItem> items, HEOActivity activity)
        {
            // Items without properties are skipped; every pair from every dictionary is paired
            // with its item name in file order, so the same key in two dictionaries of one item
            // gives two rows.
            var results = items.Where(x => x.properties != null)
                .SelectMany(item => item.properties.SelectMany(map => map.Select(pair => new { item.name, pair })));

            foreach (var result in results)
            {
                AddActivityOverrides(result.name, result.pair);
            }

            serializedObject.ApplyModifiedProperties();
        }

        private void ProcessJsonDataAlt(List<JsonItemAlt> items, HEOActivity activity)
        {
            // Same flattening as ProcessJsonData for the single-dictionary shape.
            var results = items.Where(x => x.properties != null)
                .SelectMany(item => item.properties.Select(pair => new { item.name, pair }));

            foreach (var result in results)
            {
                AddActivityOverrides(result.name, result.pair);
            }

            serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// Appends one key/value row to the entry with the matching item name, creating that entry
        /// if none exists. Because an entry is created only when no name matches, names stay unique
        /// and Single below finds exactly one. For example, items A{x,y}, B{z} and A{w} give entry
        /// A with x, y, w and entry B with z.
        /// </summary>
        private void AddActivityOverrides(string itemName, KeyValuePair<string, string> pair)
        {
            // 同じitemnameを持つ要素がすでに含まれていればそれを使う
            var overrides = Enumerable.Range(0, _overridesInEditor.arraySize)
                .Select(x => _overridesInEditor.GetArrayElementAtIndex(x))
                .Select(x => new { itemname = x.FindPropertyRelative("itemname").stringValue, property = x })
                .ToList();

            void SetKeyValuePair(SerializedProperty property)
            {
                var dictProperty = property.FindPropertyRelative("dict");
                // The postfix increment returns the old size, which is the index of the slot just
                // added: a size of 2 gives index 2 and a new size of 3.
                var index = dictProperty.arraySize++;

                var element = dictProperty.GetArrayElementAtIndex(index);
                element.FindPropertyRelative("Key").stringValue = pair.Key;
                element.FindPropertyRelative("Value").stringValue = pair.Value;
            }

            var src = overrides.Where(x => x.itemname == itemName);
            if (src.Any())
            {
                SerializedProperty property = src.Single().property;
                SetKeyValuePair(property);
                return;
            }

            _overridesInEditor.arraySize++;

            var newIndex = _overridesInEditor.arraySize - 1;
            var newProperty = _overridesInEditor.GetArrayElementAtIndex(newIndex);

            // The elements are managed references, so a new slot needs an ActivityOverrides
            // instance before its itemname and dict can be found.
            newProperty.managedReferenceValue = new ActivityOverrides();

            newProperty.FindPropertyRelative("itemname").stringValue = itemName;
            SetKeyValuePair(newProperty);
        }

        private void SyncTransform()
        {
            // Each selected activity gets its own SerializedObject, so every one receives its own
            // transform, not the primary target's.
            foreach (var activity in targets.OfType<HEOActivity>())
            {
                var serializedObj = new SerializedObject(activity);
                var serializedProperty = serializedObj.FindProperty("_activity");

                SetVector3PropertyRelative(serializedProperty, "pos", activity.transform.position);
                SetVector3PropertyRelative(serializedProperty, "rotate", activity.transform.eulerAngles);

                serializedObj.ApplyModifiedProperties();
            }
        }

        private static void SetVector3PropertyRelative(SerializedProperty serializedProperty, string propertyName, Vector3 transform)
        {
            var pos = serializedProperty.FindPropertyRelative(propertyName);
            // Expects the named property to be an array with at least three float elements, filled
            // as x, y, z.
            pos.GetArrayElementAtIndex(0).floatValue = transform.x;
            pos.GetArrayElementAtIndex(1).floatValue = transform.y;
            pos.GetArrayElementAtIndex(2).floatValue = transform.z;
        }

        public void UpdateEdit()
        {
            // Created once and bound to this editor's serializedObject, then drawn on each call.
            if (_editObject == null)
            {
                _editObject = new ActivityEditObject(serializedObject);
            }
            _editObject.ActivityEditorUIPart();
        }

        public void RePreviewObject(HEOActivity activity)
        {
            // Recomputes the preview state through this editor's serializedObject and applies it.
            HEOActivityEditorPreviewHelper.SetPreiewObjectState(serializedObject);
            serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// Writes each named child's world position and Euler angles into the parsed JSON, adding
        /// zeroed pos or rotate arrays where they are missing. Items whose name has no matching
        /// child under the preview root are skipped. The JSON asset is then written back and
        /// reimported.
        /// </summary>
        public void OverideJson(HEOActivity activity)
        {
            if (activity.json == null) return;
            GameObject activityRoot = activity.PreviewObjectRoot;

            var root = JObject.Parse(activity.json.text);
            var jarray = root["items"] as JArray;
            if (jarray == null) return;

            for (int i = 0; i < jarray.Count; i++)
            {
                var jobject = jarray[i] as JObject;

                string name = jobject["name"]?.Value<string>();
                if (name != null)
                {
                    // Transform.Find treats the name as a path below the preview root, so
                    // "Group/Chair" finds a grandchild, and it does not search above the root.
                    var child = activityRoot.transform.Find(name);
                    if (child == null) continue;
                    if (jobject["pos"] == null) jobject["pos"] = new JArray(0, 0, 0);
                    if (jobject["rotate"] == null) jobject["rotate"] = new JArray(0, 0, 0);

                    (jobject["pos"] as JArray)[0] = (child.position.x);
                    (jobject["pos"] as JArray)[1] = (child.position.y);
                    (jobject["pos"] as JArray)[2] = (child.position.z);

                    (jobject["rotate"] as JArray)[0] = (child.eulerAngles.x);
                    (jobject["rotate"] as JArray)[1] = (child.eulerAngles.y);
                    (jobject["rotate"] as JArray)[2] = (child.eulerAngles.z);
                }
            }

            var path = AssetDatabase.GetAssetPath(activity.json);
            // The file is written straight to disk, and ImportAsset makes Unity reload it so the
            // TextAsset shows the new text.
            System.IO.File.WriteAllText(path, root.ToString());
            AssetDatabase.ImportAsset(path);
        }
    }

    /// <summary>
    /// One item of the list-of-dictionaries shape read by ProcessJsonData.
    /// </summary>
    public class JsonItem
    {
        public string name { get; set; }
        public List<Dictionary<string, string>> properties { get; set; }
    }

    /// <summary>
    /// One item of the single-dictionary shape, used when the first shape fails to deserialize.
    /// </summary>
    public class JsonItemAlt
    {
        public string name { get; set; }
        public Dictionary<string, string> properties { get; set; }
    }

    public class JsonRoot
    {
        public List<JsonItem> items { get; set; }
    }

    public class JsonRootAlt
    {
        public List<JsonItemAlt> items { get; set; }
    }
}
