/*
 * Editor window that lets the user pick one string from a list passed to Set, with a search box
 * and ascending and descending sort buttons. Set copies and sorts the caller's list and stores the
 * callback. OnGUI rebuilds _filteredList from _list on each event and draws a read-only row per
 * match. Choosing a row passes its string to the callback and closes the window, and losing focus
 * also closes it.
 */
#region Source: FilteredSelector.cs

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
	public class FilteredSelector : EditorWindow
	{
		private List<string> _list          = new List<string>();
		private List<string> _filteredList = new List<string>();
		private readonly int FilesInPage    = 20;

		/// <summary>
		/// Copies the strings into _list, so later sorting never reorders the caller's list. A null
		/// FilteredList makes AddRange throw.
		/// </summary>
		public void Set(OnSelectObject<string> onSelectGameObject, List<string> FilteredList)
		{
			_list.Clear();
			_list.AddRange(FilteredList);
			_list = _list.OrderBy(x => x).ToList();
			_pageCount  = (_list.Count + FilesInPage - 1) / FilesInPage;
			_onSelectGameObject = onSelectGameObject;
		}

		public void OnGUI()
		{
			using (new GUILayout.HorizontalScope())
			{
				GUILayout.Label("Search", GUILayout.Width(60));
				var controlName = $"{GetType().Name}_{GUIUtility.GetControlID(FocusType.Passive)}";
				GUI.SetNextControlName(controlName);
				var newManualFilterText = GUILayout.TextField(_manualFilterText);
				if (newManualFilterText != _manualFilterText)
				{
					_manualFilterText = newManualFilterText;
				}
				// Recomputed on every OnGUI event, so a sort button pressed below takes effect on
				// the next pass.
				RefreshManualFilter();
				if (GUI.GetNameOfFocusedControl() == string.Empty)
				{
					EditorGUI.FocusTextInControl(controlName);
				}
			}
			using (new GUILayout.HorizontalScope())
			{
				var alphabetText = Core.TranslationDatabase.GetTranslation("FILTERED_SELECTOR_ALPHABET");
				GUILayout.Label(alphabetText, GUILayout.Width(120));

				if (GUILayout.Button("↑"))
				{
					_list = _list.OrderBy(x => x).ToList();
				}

				if (GUILayout.Button("↓"))
				{
					_list = _list.OrderByDescending(x => x).ToList();
				}
			}
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
			for (int i = 0; i < _filteredList.Count; i++)
			{
				var obj = _filteredList[i];			
				using (new GUILayout.HorizontalScope())
				{
					using (new EditorGUI.DisabledGroupScope(true))
					{
						// Disabled so each entry can be read but not edited.
						EditorGUILayout.TextField(_filteredList[i]);
					}
					if (GUILayout.Button("Select", GUILayout.Width(60)))
					{
						_onSelectGameObject?.Invoke(obj);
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
				_filteredList = _list;
			}
			else
			{
				// Lower-cases both sides for a case-insensitive substring match. An empty filter
				// shares _list instead of copying it.
				_filteredList = _list.Where(obj_info => obj_info.ToLower().Contains(_manualFilterText.ToLower())).ToList();
			}
			_pageCount = (_filteredList.Count + FilesInPage - 1) / FilesInPage;
		}
		public delegate void OnSelectObject<in T>(T target);

		private int _pageCount;

		private OnSelectObject<string> _onSelectGameObject;

		private string _manualFilterText;
		private Vector2 _scrollPosition;
		
		/// <summary>
		/// Losing focus closes the window without calling the callback.
		/// </summary>
		private void OnLostFocus()
		{
			Close();
		}
	}
}

#endregion
