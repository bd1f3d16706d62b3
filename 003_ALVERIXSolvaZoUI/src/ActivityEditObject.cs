/*
 * Draws the inspector edit-mode panel for an HEOActivity through a SerializedObject, and moves the
 * activity's objects between PreviewObjectRoot and the activity itself while editing. Each
 * ActivityEditorUIPart call removes leftover selector components, then draws either the Start
 * button or the Discard and Apply buttons. On the pass where editing begins it raises two one-shot
 * flags, which SetExpandedRecursive and SetObjectHierarchy act on once at the end of that same
 * call. Apply and Discard both first return objects under the preview root through
 * ResetObjectHierarchy. Apply then writes the Heli Scripts list into the shown JSON file, while
 * Discard reloads the list from that file. The two ReorderableLists are built on the first editing
 * pass and reused after that.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using Newtonsoft.Json;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;
using static ALVERIX.SolvaZo.Builder.Components.MotionFieldLayout;
using static ALVERIX.SolvaZo.Core.TranslationDatabase;

namespace ALVERIX.SolvaZo.UI
{
    public class ActivityEditObject
    {
        /// <summary>
        /// Raised on the pass where editing starts; SetExpandedRecursive acts on it once and clears
        /// it, so the Hierarchy is expanded only on entry and not on every repaint.
        /// </summary>
        private bool _needExpand = false;
        /// <summary>
        /// Raised together with _needExpand; SetObjectHierarchy acts on it once and clears it, so
        /// objects are lifted out of the preview root only once per editing session.
        /// </summary>
        private bool _needSetHierarchy = false;
        /// <summary>
        /// Null until InitializeEditorMode builds it on the first editing pass; later draws reuse
        /// the same list.
        /// </summary>
        private ReorderableList _heliScriptsList;
        private ReorderableList _motionList;
        private readonly SerializedObject _serObj;
        /// <summary>
        /// Paths of the PNG files written by TryWriteTexture, which TryDeleteTexture later removes;
        /// stays null until the first write.
        /// </summary>
        private List<string> _writeList;

        public ActivityEditObject(SerializedObject serObj)
        {
            _serObj = serObj;
        }
        /// <summary>
        /// Runs on each inspector draw. Only Discard and the Select callback call
        /// ApplyModifiedProperties here; every other property change made in this method stays
        /// pending on _serObj.
        /// </summary>
        public void ActivityEditorUIPart()
        {
            HEOActivity activity = (HEOActivity)_serObj.targetObject;

            SerializedProperty jsonRef = _serObj.FindProperty("json");

            SerializedProperty isEditting = _serObj.FindProperty("IsEditting");
            // Editing is forced off when the activity's scene has no root objects or no JSON is
            // assigned, so in those cases the panel always falls back to the Start button.
            if (activity.gameObject.scene.rootCount == 0 || !jsonRef.objectReferenceValue)
            {
                isEditting.boolValue = false;
            }
            var previewObj = _serObj.FindProperty("PreviewObjectRoot").objectReferenceValue as GameObject;
            if (previewObj)
            {
                // Hidden from the Hierarchy and left out of scene saves; the flag is set again on
                // every draw.
                previewObj.hideFlags = HideFlags.HideAndDontSave;
            }
            // Any HEOSelectingObject and RootSelector components on the activity or its children
            // are destroyed immediately on every draw.
            var electedObjs = activity.GetComponentsInChildren<FileManagement.HEOSelectingObject>();
            foreach (var selected in electedObjs)
            {
                Object.DestroyImmediate(selected);
            }
            var rootSelectors = activity.GetComponentsInChildren<RootSelector>();
            foreach (var rootSelector in rootSelectors)
            {
                Object.DestroyImmediate(rootSelector);
            }

            var editMode = GetTranslation("HEOActivity_EditMode");
            using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    EditorGUILayout.LabelField(editMode, EditorStyles.boldLabel);
                }

                // Read before the Start button is drawn, so the pass where the button is pressed
                // sees false here and true below. That is the only case that raises the one-shot
                // flags; an activity already saved in edit mode does not raise them.
                bool isPreviously = isEditting.boolValue;

                if (!isEditting.boolValue && GUILayout.Button(GetTranslation("HEOActivity_EditStartButton")))
                {
                    isEditting.boolValue = true;
                }

                using (new EditorGUI.IndentLevelScope())
                {
                    if (isEditting.boolValue)
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            // Discard and Apply set IsEditting to false, but the rest of this
                            // block still runs on that pass; InitializeEditorMode checks
                            // IsEditting again so that ScenePreview is not switched back on.
                            DrawDiscardButton(activity, isEditting);
                            DrawApplyButton(activity, isEditting);
                        }

                        InitializeEditorMode();

                        _heliScriptsList.DoLayoutList();
                        _motionList.DoLayoutList();

                        if (!isPreviously)
                        {
                            _needExpand = true;
                            _needSetHierarchy = true;
                        }
                    }
                }
            }

            // Both return at once unless their flag was raised above and PreviewObjectRoot is
            // assigned.
            SetExpandedRecursive();
            SetObjectHierarchy();
        }
        /// <summary>
        /// Rewrites the scripts array of the CurrentShowJson file from the HeliScripts property and
        /// writes the rest back through ActivityJson. Null JSON members are skipped on read, so
        /// those fields keep their ActivityJson defaults; for example, a null pos is written back
        /// as [0,0,0].
        /// </summary>
        private void DrawApplyButton(HEOActivity activity, SerializedProperty isEdittingProp)
        {
            if (GUILayout.Button(GetTranslation("HEOActivity_ApplyButton")))
            {
                // Objects go back under PreviewObjectRoot before edit mode ends.
                ResetObjectHierarchy();
                var previewFlag = _serObj.FindProperty("ScenePreview");
                previewFlag.boolValue = false;
                isEdittingProp.boolValue = false;

                var tex = _serObj.FindProperty("CurrentShowJson").objectReferenceValue as TextAsset;
                if (tex != null)
                {
                    var path = AssetDatabase.GetAssetPath(tex);

                    JsonSerializerSettings settings = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };
                    var temp = JsonConvert.DeserializeObject<ActivityJson>(tex.text, settings);

                    var heliProp = _serObj.FindProperty("HeliScripts");
                    var num = heliProp.arraySize;
                    // The array is sized to the inspector list, so a slot that holds no TextAsset
                    // stays null in the written JSON.
                    temp.scripts = new string[num];
                    var root = Path.GetDirectoryName(path);
                    for (int i = 0; i < num; i++)
                    {
                        if (heliProp.GetArrayElementAtIndex(i).objectReferenceValue is TextAsset script)
                        {
                            var tempPath = AssetDatabase.GetAssetPath(script);
                            // Stores a path relative to the JSON folder, e.g. root "Assets/A" and
                            // "Assets/A/s/x.hs" give "./s/x.hs". A script outside that folder
                            // gets a path that steps up with "../".
                            temp.scripts[i] =
                                "./" + Path.GetRelativePath(root, tempPath).Replace("\\", "/");
                        }
                    }

                    var result = JsonConvert.SerializeObject(temp, Formatting.Indented);

                    // The file is written straight to disk, so ImportAsset is needed for the
                    // TextAsset to pick up the new text.
                    File.WriteAllText(path, result);
                    AssetDatabase.ImportAsset(path);
                }
            }
        }

        /// <summary>
        /// Restores the HeliScripts property from the scripts stored in CurrentShowJson, dropping
        /// any inspector edits made to that list.
        /// </summary>
        private void DrawDiscardButton(HEOActivity activity, SerializedProperty isEdittingProp)
        {
            if (GUILayout.Button(GetTranslation("HEOActivity_DiscardButton")))
            {
                ResetObjectHierarchy();
                var previewFlag = _serObj.FindProperty("ScenePreview");
                previewFlag.boolValue = false;
                var tex = _serObj.FindProperty("CurrentShowJson").objectReferenceValue as TextAsset;
                if (tex != null)
                {
                    JsonSerializerSettings settings = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };
                    var temp = JsonConvert.DeserializeObject<ActivityJson>(tex.text, settings);
                    var heliProp = _serObj.FindProperty("HeliScripts");
                    // The list is cleared and refilled in file order; each element is assigned
                    // right after it is inserted, so whatever value Unity gives a new element does
                    // not matter.
                    heliProp.ClearArray();
                    var path = AssetDatabase.GetAssetPath(tex);
                    var root = Path.GetDirectoryName(path);
                    if (temp.scripts != null)
                    {
                        for (var i = 0; i < temp.scripts.Length; i++)
                        {
                            // A null entry is treated as an empty string. The "./" written by
                            // Apply is removed and the rest is joined to the JSON folder; for
                            // example, root "Assets/A" and "./s/x.hs" give "Assets/A/s/x.hs".
                            var hs = (temp.scripts[i] ?? "").Replace("./", "");
                            var obj = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(root, hs));
                            heliProp.InsertArrayElementAtIndex(i);
                            heliProp.GetArrayElementAtIndex(i).objectReferenceValue = obj;
                        }
                    }
                    // IsEditting is changed after this call, so that one change stays pending on
                    // _serObj.
                    _serObj.ApplyModifiedProperties();
                }
                isEdittingProp.boolValue = false;
            }
        }

        /// <summary>
        /// Lifts every child of PreviewObjectRoot up to the activity and then removes one wrapper
        /// level. An activity child with exactly one child of the same name loses that inner
        /// object, and the inner object's own children move up; for example, Car/Car/{Wheel, Body}
        /// becomes Car/{Wheel, Body}.
        /// </summary>
        public void SetObjectHierarchy()
        {
            if (!_needSetHierarchy)
            {
                return;
            }
            if (!_serObj.FindProperty("PreviewObjectRoot").objectReferenceValue)
            {
                return;
            }
            var activity = (HEOActivity)_serObj.targetObject;
            var childCount = activity.PreviewObjectRoot.transform.childCount;
            // Children are gathered into a list first, because reparenting inside the index loop
            // would shift the indices and skip objects.
            var transforms = new List<Transform>();
            for (var i = 0; i < childCount; i++)
            {
                var child = activity.PreviewObjectRoot.transform.GetChild(i);
                if (child == null)
                {
                    continue;
                }
                transforms.Add(child);
            }
            foreach (var trans in transforms)
            {
                trans.SetParent(activity.transform);
            }
            transforms.Clear();
            childCount = activity.transform.childCount;
            for (var i = 0; i < childCount; i++)
            {
                var child = activity.transform.GetChild(i);
                if (child.childCount == 1 && child.name == child.GetChild(0).name)
                {
                    transforms.Add(child.GetChild(0));
                }
            }

            foreach (var trans in transforms)
            {
                var expandCount = trans.childCount;
                // The inner object's children are listed before any of them is moved, for the same
                // index reason.
                var duplicated = new List<Transform>();
                for (var i = 0; i < expandCount; i++)
                {
                    var subChild = trans.GetChild(i);
                    duplicated.Add(subChild);
                }

                foreach (var t in duplicated)
                {
                    t.SetParent(trans.parent);
                }
            }

            // Inner objects are destroyed only after all their children have moved out, so only
            // the emptied wrappers go.
            foreach (var t in transforms)
            {
                Object.DestroyImmediate(t.gameObject);
            }
            _needSetHierarchy = false;
        }
        /// <summary>
        /// Builds the two lists once, and turns ScenePreview on during every pass while editing.
        /// </summary>
        private void InitializeEditorMode()
        {
            // Heli Script UI part
            if (_heliScriptsList == null)
            {
                var heliProp = _serObj.FindProperty("HeliScripts");
                // The four flags enable dragging, the header, and the add and remove buttons.
                _heliScriptsList = new ReorderableList(_serObj, heliProp, true, true, true, true)
                {
                    drawHeaderCallback = rect => { EditorGUI.LabelField(rect, "Heli Scripts"); },
                    drawNoneElementCallback = rect => { EditorGUI.LabelField(rect, "None"); },
                    drawElementCallback = (rect, index, isActive, isFocused) =>
                    {
                        var idx = index;
                        if (idx < 0)
                        {
                            return;
                        }
                        var script = heliProp.GetArrayElementAtIndex(idx);

                        // Each row is split 20/60/20 into a label, an object field and a Select
                        // button; for example, a 300-pixel row gives widths of 60, 180 and 60.
                        Rect t_rect = new Rect(rect.x, rect.y, rect.width * 0.2f, rect.height);
                        if (script != null)
                        {
                            var name = script.FindPropertyRelative("name");
                            if (name != null)
                            {
                                EditorGUI.LabelField(t_rect, $"Index: {idx}", name.stringValue);
                            }
                        }
                        else
                        {
                            EditorGUI.LabelField(t_rect, $"Index: {idx}", "None");
                        }
                        t_rect = new Rect(rect.x + rect.width * 0.2f, rect.y, rect.width * 0.6f, rect.height);
                        EditorGUI.PropertyField(t_rect, script, GUIContent.none);
                        t_rect = new Rect(rect.x + rect.width * 0.8f, rect.y, rect.width * 0.2f, rect.height);
                        if (GUI.Button(t_rect, "Select"))
                        {
                            FilteredObjectSelector w = EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, "Select") as FilteredObjectSelector;
                            // The selector lists only assets whose path ends in ".hs"; the chosen
                            // asset is put into this row's element and applied to _serObj right
                            // away.
                            w!.Set((s) => s.EndsWith(".hs"),
                                (asset) =>
                                {
                                    script.objectReferenceValue = asset;

                                    _serObj.ApplyModifiedProperties();
                                });
                        }
                    }
                };
            }

            // Motion Part
            if (_motionList == null)
            {
                InitialzeMotionList(out _motionList, _serObj, "Motions");
            }

            // Checked again because Discard or Apply may have cleared IsEditting earlier in this
            // same pass.
            if (_serObj.FindProperty("IsEditting").boolValue)
            {
                _serObj.FindProperty("ScenePreview").boolValue = true;
            }
        }
        /// <summary>
        /// Finds Texture2D textures on the activity's renderer materials that have no asset path
        /// and writes each one as Assets/&lt;name&gt;.png, recording the paths. It then points
        /// every material slot whose texture name matches a written file at the imported asset. A
        /// texture used by several materials is written only once.
        /// </summary>
        private void TryWriteTexture()
        {
            var render = _serObj.targetObject as HEOActivity;
            var mats = render!.GetComponentsInChildren<Renderer>().SelectMany(r => r.sharedMaterials);
            var texAssets = new List<Texture2D>();
            foreach(var material in mats)
            {
                var ids = material.GetTexturePropertyNameIDs();
                var textures = ids.Select(id => material.GetTexture(id));
                foreach (var t in textures)
                {
                    if (t == null) continue;
                    if (texAssets.Contains(t as Texture2D)) continue;
                    // Textures that already exist as assets are skipped.
                    if (!string.IsNullOrEmpty(AssetDatabase.GetAssetPath(t))) continue;
                    texAssets.Add(t as Texture2D);
                }
            }
            _writeList = new();
            foreach(var tex in texAssets)
            {
                var outByte = tex.EncodeToPNG();
                File.WriteAllBytes($"Assets/{tex.name}.png", outByte);
                _writeList.Add($"Assets/{tex.name}.png");
            }
            // Refresh imports the new PNGs so that LoadAssetAtPath below can find them.
            AssetDatabase.Refresh();

            foreach(var material in mats)
            {
                foreach(var id in material.GetTexturePropertyNameIDs())
                {
                    if(material.GetTexture(id) is {} tex)
                    {
                        // The match is by texture name only.
                        var t = AssetDatabase.LoadAssetAtPath<Texture2D>($"Assets/{tex.name}.png");
                        if (t == null) continue;
                        material.SetTexture(id, t);
                    }
                }
            }

        }

        /// <summary>
        /// Deletes the files listed by the last TryWriteTexture call; does nothing if
        /// TryWriteTexture never ran.
        /// </summary>
        public void TryDeleteTexture()
        {
            if (_writeList is null) return;
            foreach (var path in _writeList)
            {
                File.Delete(path);
            }
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Undoes the first step of SetObjectHierarchy by moving every activity child except
        /// PreviewObjectRoot back under it. It does not recreate the wrapper level that
        /// SetObjectHierarchy removed. Returns at once if no preview root is assigned.
        /// </summary>
        public void ResetObjectHierarchy()
        {
            if (!_serObj.FindProperty("PreviewObjectRoot").objectReferenceValue)
            {
                return;
            }
            var activity = (HEOActivity)_serObj.targetObject;
            var childCount = activity.transform.childCount;
            var transforms = new List<Transform>();
            for (var i = 0; i < childCount; i++)
            {
                var child = activity.transform.GetChild(i);
                if (child.gameObject == activity.PreviewObjectRoot)
                {
                    continue;
                }
                transforms.Add(child);
            }

            foreach (var trans in transforms)
            {
                trans.SetParent(activity.PreviewObjectRoot.transform);
            }
        }

        /// <summary>
        /// Opens the Hierarchy window so that it becomes the focused window. It then calls that
        /// window's public SetExpandedRecursive method by reflection, passing each object's
        /// instance ID and true.
        /// </summary>
        public void SetExpandedRecursive()
        {
            if (!_needExpand)
            {
                return;
            }
            if (!_serObj.FindProperty("PreviewObjectRoot").objectReferenceValue)
            {
                return;
            }

            var activity = (HEOActivity)_serObj.targetObject;
            EditorApplication.ExecuteMenuItem("Window/General/Hierarchy");
            var hierarchy = EditorWindow.focusedWindow;
            var method = hierarchy.GetType().GetMethod("SetExpandedRecursive",
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            // By default GetComponentsInChildren skips inactive objects, so those are not
            // expanded; the activity's own transform is included.
            foreach (var trans in activity.GetComponentsInChildren<Transform>())
            {
                method.Invoke(hierarchy, new object[]
                {
                    trans.gameObject.GetInstanceID(), true
                });
            }
            _needExpand = false;
        }
    }
}
