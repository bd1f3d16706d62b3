/*
 * Editor window that lists scene components gathered by one of the Set overloads and hands the
 * chosen component's GameObject to a callback. Set must run before the window draws, because it
 * fills _components and stores the callback. On every event, OnGUI rebuilds _filteredComponents
 * from _components, lets the name and hierarchy buttons reorder _components, and draws one row per
 * filtered entry. Choosing a row or losing focus closes the window.
 */
#region Source: FilteredSceneObjectSelector.cs

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
	public class FilteredSceneObjectSelector : EditorWindow
	{
		/// <summary>
		/// Replaces any previous list with the active instances of T1 that FindObjectsOfType
		/// returns and sorts them by object name. The page count rounds up, so 41 entries at 20 per
		/// page give (41 + 19) / 20 = 3.
		/// </summary>
		public void Set<T1>(OnSelectObject<GameObject> onSelectObject) where T1 : Component
		{
			_components.Clear();
			_components.AddRange(FindObjectsOfType<T1>());
			_components = _components.OrderBy(x => x.name).ToList();
			_pageCount  = (_components.Count + FilesInPage - 1) / FilesInPage;
			_onSelectObject = onSelectObject;
		}

		/// <summary>
		/// Results for each type are appended without removing duplicates, so a GameObject carrying
		/// both a T1 and a T2 gets two rows.
		/// </summary>
		public void Set<T1, T2>(OnSelectObject<GameObject> onSelectObject) where T1 : Component where T2 : Component
		{
			_components.Clear();
			_components.AddRange(FindObjectsOfType<T1>());
			_components.AddRange(FindObjectsOfType<T2>());
			_components = _components.OrderBy(x => x.name).ToList();
			_pageCount  = (_components.Count + FilesInPage - 1) / FilesInPage;
			_onSelectObject = onSelectObject;
		}

		public void Set<T1, T2, T3>(OnSelectObject<GameObject> onSelectObject) where T1 : Component
			where T2 : Component where T3 : Component
		{
			_components.Clear();
			_components.AddRange(FindObjectsOfType<T1>());
			_components.AddRange(FindObjectsOfType<T2>());
			_components.AddRange(FindObjectsOfType<T3>());
			_components = _components.OrderBy(x => x.name).ToList();
			_pageCount  = (_components.Count + FilesInPage - 1) / FilesInPage;
			_onSelectObject = onSelectObject;
		}

		public void Set<T1, T2, T3, T4>(OnSelectObject<GameObject> onSelectObject) where T1 : Component
			where T2 : Component where T3 : Component where T4 : Component
		{
			_components.Clear();
			_components.AddRange(FindObjectsOfType<T1>());
			_components.AddRange(FindObjectsOfType<T2>());
			_components.AddRange(FindObjectsOfType<T3>());
			_components.AddRange(FindObjectsOfType<T4>());
			_components = _components.OrderBy(x => x.name).ToList();
			_pageCount  = (_components.Count + FilesInPage - 1) / FilesInPage;
			_onSelectObject = onSelectObject;
		}

		/// <summary>
		/// Limits the search to root and its descendants instead of the whole scene. Root itself is
		/// included when it carries a T1.
		/// </summary>
		public void Set<T1>(OnSelectObject<GameObject> onSelectObject, GameObject root) where T1 : Component
		{
			_components.Clear();
			_components.AddRange(root.GetComponentsInChildren<T1>());
			_components = _components.OrderBy(x => x.name).ToList();
			_pageCount  = (_components.Count + FilesInPage - 1) / FilesInPage;
			_onSelectObject = onSelectObject;
		}

		/// <summary>
		/// _components is the ordered source, set by Set and by the sort buttons.
		/// _filteredComponents is the view drawn each frame and may be the very same list instance.
		/// </summary>
		private List<Component> _components         = new List<Component>();
		private List<Component> _filteredComponents = new List<Component>();
		private readonly int    FilesInPage         = 20;

		public void OnGUI()
		{
			using (new GUILayout.HorizontalScope())
			{
				GUILayout.Label("Search", GUILayout.Width(60));
				// Appending a control ID gives the search field a name that FocusTextInControl can
				// target below.
				var controlName = $"{GetType().Name}_{GUIUtility.GetControlID(FocusType.Passive)}";
				GUI.SetNextControlName(controlName);
				var newManualFilterText = GUILayout.TextField(_manualFilterText);
				if (newManualFilterText != _manualFilterText)
				{
					_manualFilterText = newManualFilterText;
				}
				// Runs on every OnGUI event, not only when the text changes, so a reordering from
				// the buttons below shows up on the following pass.
				RefreshManualFilter();
				// Takes focus only when no named control holds it. This puts the caret in the
				// search box on open without pulling focus from other fields.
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
					_components = _components.OrderBy(x => x.name).ToList();
				}

				if (GUILayout.Button("↓"))
				{
					_components = _components.OrderByDescending(x => x.name).ToList();
				}
			}
			using (new GUILayout.HorizontalScope())
			{
				var hierarchyText = Core.TranslationDatabase.GetTranslation("FILTERED_SELECTOR_HIERARCHY");
				GUILayout.Label(hierarchyText, GUILayout.Width(120));
				if (GUILayout.Button("↑"))
				{
					// Groups keep the order in which each parent first appears, and only the
					// members within a group are sorted by sibling index. For example, with A
					// (parent P, index 2), B (parent Q, index 0) and C (parent P, index 0), the
					// ascending result is C, A, B.
					_components = _components.GroupBy(x => x.transform.parent).SelectMany(x => x.OrderBy(y => y.transform.GetSiblingIndex())).ToList();
				}

				if (GUILayout.Button("↓"))
				{
					_components = _components.GroupBy(x => x.transform.parent).SelectMany(x => x.OrderByDescending(y => y.transform.GetSiblingIndex())).ToList();
				}
			}
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
			for (int i = 0; i < _filteredComponents.Count; i++)
			{
				// Objects tagged EditorOnly still pass the filter but are not drawn.
				if (_filteredComponents[i].gameObject.CompareTag("EditorOnly")) continue;
				var component = _filteredComponents[i];
				using (new GUILayout.HorizontalScope())
				{
					EditorGUIUtility.ObjectContent(component.gameObject, typeof(GameObject));
					using (new EditorGUI.DisabledGroupScope(true))
					{
						// Disabled so the row shows the GameObject reference without letting it be
						// reassigned.
						EditorGUILayout.ObjectField(_filteredComponents[i].gameObject, typeof(GameObject), true);
					}
					if (GUILayout.Button("Select", GUILayout.Width(60)))
					{
						// The callback runs before Close, so it receives the GameObject while the
						// window is still open.
						_onSelectObject?.Invoke(component.gameObject);
						Close();
					}
				}
			}
			GUILayout.EndScrollView();
		}
		/// <summary>
		/// Matches the filter as a case-insensitive substring of the component's object name. An
		/// empty or null filter reuses _components itself rather than copying it.
		/// </summary>
		private void RefreshManualFilter()
		{
			if (string.IsNullOrEmpty(_manualFilterText))
			{
				_filteredComponents = _components;
			}
			else
			{
				_filteredComponents = _components.Where(x => x.name.ToLower().Contains(_manualFilterText.ToLower())).ToList();
			}
			_pageCount = (_filteredComponents.Count + FilesInPage - 1) / FilesInPage;
		}
		public delegate void OnSelectObject<in T>(T target);

		private int _pageCount;

		private OnSelectObject<GameObject> _onSelectObject;

		private string _manualFilterText;
		private Vector2 _scrollPosition;
		
		/// <summary>
		/// Clicking outside the window dismisses it without invoking the callback.
		/// </summary>
		private void OnLostFocus()
		{
			Close();
		}
	}
}

#endregion
