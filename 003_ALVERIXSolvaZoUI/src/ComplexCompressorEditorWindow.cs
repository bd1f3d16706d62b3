/*
 * Editor window that edits the compression queue as a ReorderableList of CompressorTarget items.
 * Each group item gets its own nested ReorderableList, stored in _subLists under the item's index.
 * OnEnable loads the saved list and toggles from WindowState, runs AutoFill, builds the sublists
 * and then the main list. OnDisable and the Start button save the state again. AutoFill runs on
 * enable, on every hierarchy change and on demand: it turns HEOField objects in the scene into
 * .heo paths and adds the ones not yet listed as one new group. Start is enabled only when at
 * least one target is valid, and it hands the whole list to ComplexCompressor.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    public class ComplexCompressorEditorWindow : EditorWindow
    {
        [LocalizedMenuItem("SolvaZo/", "AutoTextureCompressor_Title", "", false, 21)]
        public static void ShowWindow()
        {
            // Width and height are reset to 32 line heights each time the menu item is used, also
            // when the window is already open.
            var window = GetWindow<ComplexCompressorEditorWindow>(Localization.WindowTitle);
            var position = window.position;
            position.width = Design.DefaultWindowWidth;
            position.height = Design.DefaultWindowHeight;
            window.position = position;
        }

        private void OnEnable()
        {
            // WindowState.Load returns a fresh list, so _items is replaced here before _mainList
            // is bound to it below.
            var (items, removingFlag, foldout) = WindowState.Load();
            _items = items;
            _removeExistingFields = removingFlag;
            _foldout = foldout;

            // AutoFill runs before the loop so that its new group, already registered, is
            // registered again along with the loaded groups. With the removal flag on, it first
            // clears the loaded items.
            AutoFill();
            // The handler is removed in OnDisable, so reopening the window does not stack
            // duplicate subscriptions.
            EditorApplication.hierarchyChanged += AutoFill;
            for (var index = 0; index < _items.Count; index++)
            {
                if (!_items[index].isGroup) continue;
                
                RegisterNewSublistById(index, _items[index].files);
            }
            
            // Dragging is turned off (third argument false), so items keep the indices that
            // _subLists and the sublist closures depend on.
            _mainList = new ReorderableList(_items, typeof(CompressorTarget), false, true, true, true)
            {
                drawHeaderCallback = DrawHeaderCallback,
                drawElementCallback = DrawElementCallback,
                elementHeightCallback = ElementHeightCallback,
                onAddCallback = OnAddCallback,
                onRemoveCallback = OnRemoveCallback
            };
        }
        
        private void OnDisable()
        {
            EditorApplication.hierarchyChanged -= AutoFill;
            // State is saved when the window closes or is disabled, so edits survive editor
            // restarts.
            WindowState.Save(_items, _removeExistingFields, _foldout);
        }

        private void OnGUI()
        {
            GUILayout.Space(10f);

            _mainList.DoLayoutList();

            _foldout = EditorGUILayout.Foldout(_foldout, Localization.LabelAutoAdd);
            if (_foldout)
            {   
                EditorGUI.indentLevel += 1;
                _removeExistingFields = EditorGUILayout.Toggle(Localization.CheckboxRemovingExistingFields, _removeExistingFields);
                if (GUILayout.Button(Localization.ButtonAutoAdd))
                {
                    AutoFill();
                }
                EditorGUI.indentLevel -= 1;
            }

            GUILayout.Space(30f);
            // GUI.enabled greys out the Start button when no target is valid, and it is reset
            // afterwards so the rest of the GUI stays enabled.
            GUI.enabled = IsAllowedToStart();
            if (GUILayout.Button(Localization.ButtonStart))
            {
                // State is saved first, so the list that was run is also the one restored later.
                WindowState.Save(_items, _removeExistingFields, _foldout);
                ComplexCompressor.Run(_items);
            }
            GUI.enabled = true;
        }

        private void AutoFill()
        {
            // Clear() empties the list in place, so _mainList stays bound to _items. Manually
            // added items are removed as well.
            if (_removeExistingFields)
            {
                _items.Clear();
                Repaint();
            }
            
            // Only the names of the HEOField objects are used; two objects with the same name give
            // the same path twice.
            var listOfFields = FindObjectsOfType<HEOField>()?
                .Select(field => field.gameObject.name)
                .ToList();
            // When there are no fields the method returns at once; with the removal flag on, the
            // list stays empty.
            if (listOfFields is null or { Count : 0 })
            {
                return;
            }
            
            // Each name becomes a path under the release folder. For example, a field named Forest
            // becomes <release>/Forest/Forest.heo. A path is dropped when it already appears, as
            // an exact case-sensitive match, in any group's files or as any single path.
            var filteredListOfFields = listOfFields
                .Select(field => string.Join(Path.DirectorySeparatorChar.ToString(), PathManager.GetReleaseFieldFolderPath, field, $"{field}.heo"))
                .Where(field => _items.Where(item => item.isGroup).SelectMany(group => group.files).Count(file => file.Equals(field)) == 0)
                .Where(field => _items.Where(item => !item.isGroup).Select(i => i.path).Count(file => file.Equals(field)) == 0)
                .ToList();
            
            // When every field is already listed, nothing is added, so repeated hierarchy changes
            // do not pile up empty groups.
            if (filteredListOfFields.Count == 0)
            {
                return;
            }
            
            // The group name comes from the first DalnevikCloudSetting found in the scene, or is
            // empty when there is none.
            var autoAdded = new CompressorTarget()
            {
                isGroup = true,
                groupName = (FindObjectOfType<DalnevikCloudSetting>())?.worldname ?? string.Empty,
                exportPath = PathManager.GetReleaseFieldFolderPath ?? string.Empty,
                files = filteredListOfFields
            };

            // The sublist is registered under _items.Count before Add, which is exactly the index
            // the new group takes.
            RegisterNewSublistById(_items.Count, filteredListOfFields);
            _items.Add(autoAdded);
        }

        private void DrawElementCallback(Rect rect, int index, bool isActive, bool isFocused)
        {
            // CompressorTarget is a class, so the field edits below write straight into the item
            // in _items.
            var element = _items[index];
            
            var verticalSpacing = EditorGUIUtility.standardVerticalSpacing;
            var horizontalSpacing = EditorGUIUtility.standardVerticalSpacing;
            var toggle = EditorGUIUtility.singleLineHeight;
            var toggleHeight = EditorGUIUtility.singleLineHeight;
            var labelSize = EditorGUIUtility.singleLineHeight * 4f;

            var rectFullWidth = rect.width;

            rect.y += verticalSpacing;
            // The toggle sits in a square cell one line high at the left edge, and it switches the
            // item between single-file and group mode.
            var groupState = EditorGUI.Toggle(new Rect(rect.x, rect.y, toggle, toggleHeight), element.isGroup);
            // Switching modes moves data across. Single to group wraps path into a one-entry files
            // list, even when path is empty. Group to single keeps only the first file and drops
            // the rest.
            if (groupState != element.isGroup) // To reset options when checkbox is changed
            {
                element.isGroup = groupState;

                if (element.isGroup)
                {
                    // A new list is created so that the sublist registered next is bound to this
                    // list.
                    element.files = new List<string> { element.path };
                    element.path = string.Empty;
                    
                    RegisterNewSublistById(index, element.files);
                }
                else
                {
                    element.path = element.files.FirstOrDefault() ?? string.Empty;
                    element.files.Clear();
                    
                    if (_subLists.ContainsKey(index))
                    {
                        // A single item has no sublist, so its entry is removed to keep _subLists
                        // holding groups only.
                        _subLists.Remove(index);
                    }
                }

                _items[index] = element;
                Repaint();
            }

            rect.x += toggle + horizontalSpacing;
            rectFullWidth -= toggle + horizontalSpacing;

            if (element.isGroup)
            {
                // GROUP NAME
                EditorGUI.LabelField(new Rect(rect.x, rect.y, labelSize, EditorGUIUtility.singleLineHeight), Localization.InputFieldGroupName);
                // Labels are four line heights wide. rectFullWidth tracks the width left to the
                // right of the current x.
                rect.x += labelSize + horizontalSpacing;
                rectFullWidth -= labelSize + horizontalSpacing;

                element.groupName = EditorGUI.TextField(new Rect(rect.x, rect.y, rectFullWidth, EditorGUIUtility.singleLineHeight), element.groupName);
                
                // EXPORT PATH
                rect.y += EditorGUIUtility.singleLineHeight;
                rect.y += verticalSpacing;
                // Subtracting the width used so far moves x back to the element's left edge. For
                // example, with width 400, a 20 px toggle step and a 74 px label step,
                // rectFullWidth is 306, so x moves back by 94.
                rect.x -= rect.width - rectFullWidth;
                rectFullWidth = rect.width;

                // Indenting past the toggle column again lines up the export path row under the
                // group name row.
                rect.x += toggle + horizontalSpacing;
                rectFullWidth -= toggle + horizontalSpacing;
                
                EditorGUI.LabelField(new Rect(rect.x, rect.y, labelSize, EditorGUIUtility.singleLineHeight), Localization.InputFieldExportPath);
                rect.x += labelSize + horizontalSpacing;
                rectFullWidth -= labelSize + horizontalSpacing;

                element.exportPath = EditorGUI.TextField(new Rect(rect.x, rect.y, rectFullWidth, EditorGUIUtility.singleLineHeight), element.exportPath);

                // FILE LIST
                rect.y += EditorGUIUtility.singleLineHeight;
                // A gap of four spacings keeps the nested list clear of the export path field;
                // ElementHeightCallback reserves room for it.
                rect.y += verticalSpacing * 4;
                rect.x -= rect.width - rectFullWidth;
                rectFullWidth = rect.width;

                rect.x += toggle + horizontalSpacing;
                rectFullWidth -= toggle + horizontalSpacing;
                
                // A group without a registered sublist draws only its name and export path.
                if (_subLists.TryGetValue(index, out var subList))
                {
                    subList.DoList(new Rect(rect.x, rect.y, rectFullWidth, subList.GetHeight()));
                }
            }
            else
            {
                EditorGUI.LabelField(new Rect(rect.x, rect.y, labelSize, EditorGUIUtility.singleLineHeight), Localization.InputFieldSingleFile);
                rect.x += labelSize + horizontalSpacing;
                rectFullWidth -= labelSize + horizontalSpacing;
                
                element.path = EditorGUI.TextField(new Rect(rect.x, rect.y, rectFullWidth, EditorGUIUtility.singleLineHeight), element.path);
            }
        }

        private void DrawHeaderCallback(Rect rect)
        {
            EditorGUI.LabelField(rect, Localization.LabelTargetFiles);
        }

        private float ElementHeightCallback(int index)
        {
            // The base is one line plus spacing above and below. A group with a sublist adds the
            // sublist height plus two lines for its name and export path rows.
            var singleLineHeight = EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing * 2;
            var element = _items[index];

            if (element.isGroup && _subLists.TryGetValue(index, out var subList))
            {
                singleLineHeight += subList.GetHeight() + EditorGUIUtility.singleLineHeight * 2;
            }
            
            return singleLineHeight;
        }

        private void OnAddCallback(ReorderableList list)
        {
            // New items start as single-file targets with an empty path, so they need no sublist.
            var newAddition = new CompressorTarget();
            _items.Add(newAddition);
        }

        /// <summary>
        /// The callbacks capture index and read _items[index].files on each call, so the sublist
        /// must be registered again whenever items shift position.
        /// </summary>
        private void RegisterNewSublistById(int index, List<string> files)
        {
            var subList = new ReorderableList(files, typeof(string), false, true, true, true)
            {
                drawHeaderCallback = rect =>
                {
                    EditorGUI.LabelField(rect, Localization.LabelFilesInGroup);
                },
                drawElementCallback = (rect, i, isActive, isFocused) =>
                {
                    var verticalSpacing = EditorGUIUtility.standardVerticalSpacing;
                    var horizontalSpacing = EditorGUIUtility.standardVerticalSpacing;
                    var labelSize = EditorGUIUtility.singleLineHeight * 4f;
                    var rectFullWidth = rect.width;

                    rect.y += verticalSpacing;
                    
                    EditorGUI.LabelField(new Rect(rect.x, rect.y, labelSize, EditorGUIUtility.singleLineHeight), Localization.InputFieldSingleFile);
                    rect.x += labelSize + horizontalSpacing;
                    rectFullWidth -= labelSize + horizontalSpacing;
                    
                    // The edited text is written by position into the group's files list, which is
                    // also the list this sublist displays.
                    _items[index].files[i] = EditorGUI.TextField(new Rect(rect.x, rect.y, rectFullWidth, EditorGUIUtility.singleLineHeight), _items[index].files[i]);
                },
                elementHeightCallback = _ => EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing * 2,
                onAddCallback = lst =>
                {
                    // New file entries start empty and are saved as empty strings until filled in.
                    _items[index].files.Add(string.Empty);
                },
                onRemoveCallback = lst =>
                {
                    // lst.index is the selected row of the sublist, so the remove button deletes
                    // that file.
                    _items[index].files.RemoveAt(lst.index);
                },
            };

            // Any sublist already stored at this index is replaced.
            _subLists[index] = subList;
        }

        /// <summary>
        /// After the item is removed, the sublists are registered again so that each group's key
        /// matches its new index.
        /// </summary>
        private void OnRemoveCallback(ReorderableList list)
        {
            _subLists.Remove(list.index);
            // list.index is the selected item in the main list, and every item after it moves down
            // by one.
            _items.RemoveAt(list.index);
            _subLists.Clear();
            for (var index = 0; index < _items.Count; index++)
            {
                if (!_items[index].isGroup) continue;

                RegisterNewSublistById(index, _items[index].files);
            }
        }

        private bool IsAllowedToStart()
        {
            // && binds tighter than ||. A single item counts when its path is an existing file. A
            // group counts when at least one of its files exists, its export directory exists and
            // its name is not empty. One valid item is enough, and invalid ones are still passed
            // to Run. File.Exists runs on every OnGUI call.
            return _items.Count(x => !x.isGroup && File.Exists(x.path) || x.isGroup && x.files.Any(File.Exists) && Directory.Exists(x.exportPath) && !string.IsNullOrEmpty(x.groupName)) > 0;
        }

        /// <summary>
        /// Keyed by item index; only group items have entries.
        /// </summary>
        private readonly Dictionary<int, ReorderableList> _subLists = new();
        private ReorderableList _mainList;
        /// <summary>
        /// Shared by reference with _mainList, so adding to or removing from this list changes what
        /// the main list shows.
        /// </summary>
        private List<CompressorTarget> _items = new();
        private bool _foldout;
        private bool _removeExistingFields;
    }
}
