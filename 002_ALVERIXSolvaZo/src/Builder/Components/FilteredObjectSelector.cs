/*
 * Editor popup that lists project assets, lets the user narrow them by name and hands the chosen
 * asset to a callback. One of three Set overloads fills _list and sorts it by name. They select
 * assets by a predicate on path and object, by a predicate on path alone, or by an
 * AssetDatabase.FindAssets search string. OnGUI runs each frame: it reads the search box, rebuilds
 * _filteredList from _list, offers ascending and descending sorts, and shows one row per filtered
 * asset with a Select button. Choosing a row invokes the callback and closes the window, and
 * losing focus closes it as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HEOExporter;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class FilteredObjectSelector : EditorWindow
    {
        private List<SearchedFileInfo<UnityEngine.Object>> _list = new List<SearchedFileInfo<UnityEngine.Object>>();
        private List<SearchedFileInfo<UnityEngine.Object>> _filteredList = new List<SearchedFileInfo<UnityEngine.Object>>();
        private OnSelectFile _onSelectFile;
        
        private readonly int FilesInPage = 20;
        private int _pageCount = 0;

        private string _manualFilterText;

        public void Set(FileFilter filter, OnSelectFile onSelectFile)
        {
            // Each call starts from an empty list, so calling Set again replaces the earlier
            // results instead of adding to them.
            _list.Clear();
            var filePaths = AssetDatabase.GetAllAssetPaths();
            foreach (var path in filePaths)
            {
                var obj = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(path);
                // Paths that load no object are skipped before the filter sees them; a null filter
                // keeps every loaded asset.
                if (obj != null)
                {
                    if (filter == null || filter(path, obj))
                    {
                        _list.Add( new SearchedFileInfo<UnityEngine.Object>() { obj = obj, path = path});
                    }
                }
            }

            // Rounds up to whole pages: 41 items at 20 per page give (41 + 19) / 20 = 3.
            _pageCount = (_list.Count + FilesInPage - 1) / FilesInPage;
            _onSelectFile = onSelectFile;
            _list = _list.OrderBy(x => x.obj.name).ToList();
        }

        public void Set(FileNameFilter filter, OnSelectFile onSelectFile)
        {
            _list.Clear();
            var filePaths = AssetDatabase.GetAllAssetPaths();
            foreach (var path in filePaths)
            {
                // Here the filter runs on the path before loading, so only paths that match are
                // loaded from the AssetDatabase.
                if (filter == null || filter(path))
                {
                    var obj = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(path);
                    _list.Add( new SearchedFileInfo<UnityEngine.Object>() { obj = obj, path = path});
                }
            }
            RefreshManualFilter();
            _onSelectFile = onSelectFile;
            _list = _list.OrderBy(x => x.obj.name).ToList();
        }

        public void Set(string typeFilter, OnSelectFile onSelectFile)
        {
            _list.Clear();
            // typeFilter uses AssetDatabase.FindAssets search syntax and yields GUIDs, which are
            // turned back into asset paths below.
            string[] guids = AssetDatabase.FindAssets(typeFilter);
            
            foreach (var guid in guids) 
            {
                var path = AssetDatabase.GUIDToAssetPath(guid);
                var obj = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(path);
                if(obj)
                {
                    _list.Add( new SearchedFileInfo<UnityEngine.Object>() { obj = obj , path = path});
                }
            }
            RefreshManualFilter();
            _pageCount = (_list.Count + FilesInPage - 1) / FilesInPage;
            _onSelectFile = onSelectFile;
            _list = _list.OrderBy(x => x.obj.name).ToList();
        }
        public void OnGUI()
        {
            using(new GUILayout.HorizontalScope())
            {
                GUILayout.Label("Search", GUILayout.Width(60f));
                // seemly, there is no way to get controlID by control name
                int controlID = GUIUtility.GetControlID(FocusType.Passive);
                // But you can cache and reuse it like this :)
                string controlName = $"{this.GetType().Name}_{controlID}";
                GUI.SetNextControlName(controlName);

                // The text field is drawn every frame, and the filter is rebuilt right after it,
                // so the rows below match what was just typed.
                string filterText = GUILayout.TextField(_manualFilterText);
                if (filterText != _manualFilterText)
                {
                    _manualFilterText = filterText;
                }

                // Rebuilding on every pass also picks up a re-sorted _list, since _filteredList
                // may still refer to the list object that a sort button has since replaced.
                RefreshManualFilter();


                // check focused control name to avoid auto focusing every frame
                if(GUI.GetNameOfFocusedControl() == string.Empty)
                {
                    EditorGUI.FocusTextInControl(controlName);
                }
            }

            using(new GUILayout.HorizontalScope())
            {
	            string alphabetLabel = TranslationDatabase.GetTranslation("FILTERED_SELECTOR_ALPHABET");
	            GUILayout.Label(alphabetLabel, GUILayout.Width(120f));
				// Sorting replaces _list with a new list; the visible rows follow once
				// RefreshManualFilter runs in the next OnGUI.
				if (GUILayout.Button("↑"))
				{
					_list = _list.OrderBy(x => x.obj.name).ToList();
				}
				if (GUILayout.Button("↓"))
				{
					_list = _list.OrderByDescending(x=>x.obj.name).ToList();
				}
			}
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            for(int i = 0; i < _filteredList.Count; i++)
            {
	            var info = _filteredList[i];
                // Each row shows a disabled object field, which displays the asset's icon and name
                // but cannot be edited, next to a Select button.
                using(new GUILayout.HorizontalScope())
                {
                    _ = EditorGUIUtility.ObjectContent(info.obj,typeof(UnityEngine.Object));
                    using(new EditorGUI.DisabledGroupScope(true))
                    {
                        _ = EditorGUILayout.ObjectField(_filteredList[i].obj, typeof(UnityEngine.Object), false);
                    }
                    if(GUILayout.Button("Select", GUILayout.Width(60f)))
                    {
                        // The callback may be null; the window closes after the callback returns.
                        _onSelectFile?.Invoke(info.obj);
                        Close();
                    }
                }
            }
            GUILayout.EndScrollView();
        }

        private void RefreshManualFilter()
        {
            if (string.IsNullOrEmpty(_manualFilterText))
            {
                // With an empty search, the filtered list is the very same list object as _list,
                // not a copy.
                _filteredList = _list;
            }
            else
            {
                // Case-insensitive substring match on the asset name, so "tree" matches
                // "PineTree".
                _filteredList = _list.Where(x => x.obj.name.ToLower().Contains(_manualFilterText.ToLower()))
                                    .ToList();
            }
            _pageCount = (_filteredList.Count + FilesInPage - 1) / FilesInPage;
        }

        private Vector2 _scrollPosition;

        /// <summary>
        /// フォーカスが外れたら閉じる
        /// </summary>
        void OnLostFocus()
        {
            Close();
        }
    }
}
