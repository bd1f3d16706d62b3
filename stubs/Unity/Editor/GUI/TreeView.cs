// Stand-in for Unity's IMGUI TreeView, TreeViewItem, TreeViewState, MultiColumnHeader and SearchField: rows are built from BuildRoot and drawn through RowGUI, each row a line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEditor.IMGUI.Controls
{
    [Serializable]
    public class TreeViewState
    {
        public Vector2 scrollPos;
        [SerializeField] List<int> m_SelectedIDs = new List<int>();
        [SerializeField] List<int> m_ExpandedIDs = new List<int>();
        [SerializeField] string m_SearchString = "";
        public List<int> selectedIDs { get => m_SelectedIDs; set => m_SelectedIDs = value ?? new List<int>(); }
        public List<int> expandedIDs { get => m_ExpandedIDs; set => m_ExpandedIDs = value ?? new List<int>(); }
        public int lastClickedID { get; set; }
        public string searchString { get => m_SearchString; set => m_SearchString = value ?? ""; }
    }

    public class TreeViewItem : IComparable<TreeViewItem>
    {
        public int id { get; set; }
        public int depth { get; set; }
        public string displayName { get; set; }
        public Texture2D icon { get; set; }
        public TreeViewItem parent { get; set; }
        public List<TreeViewItem> children { get; set; }
        public bool hasChildren => children != null && children.Count > 0;
        public TreeViewItem() { }
        public TreeViewItem(int id) { this.id = id; }
        public TreeViewItem(int id, int depth) { this.id = id; this.depth = depth; }
        public TreeViewItem(int id, int depth, string displayName) { this.id = id; this.depth = depth; this.displayName = displayName; }
        public void AddChild(TreeViewItem child) { (children ??= new List<TreeViewItem>()).Add(child); if (child != null) child.parent = this; }
        public int CompareTo(TreeViewItem other) => other == null ? 1 : id.CompareTo(other.id);
        public override string ToString() => $"Item: '{displayName}' ({id}), has {(children?.Count ?? 0)} children, depth {depth}, parent id {parent?.id ?? -1}";
    }

    public class MultiColumnHeaderState
    {
        public class Column
        {
            public float width = 50, minWidth = 20, maxWidth = 1000000;
            public GUIContent headerContent = new GUIContent();
            public string contextMenuText;
            public TextAlignment headerTextAlignment = TextAlignment.Left;
            public bool sortedAscending, canSort = true, autoResize = true, allowToggleVisibility = true;
            public TextAlignment sortingArrowAlignment = TextAlignment.Center;
            public Texture userData;
        }
        public Column[] columns { get; }
        public int sortedColumnIndex { get; set; } = -1;
        public int[] visibleColumns { get; set; }
        public float widthOfAllVisibleColumns => visibleColumns.Sum(i => columns[i].width);
        public MultiColumnHeaderState(Column[] columns) { this.columns = columns; visibleColumns = Enumerable.Range(0, columns.Length).ToArray(); }
        public static bool CanOverwriteSerializedFields(MultiColumnHeaderState source, MultiColumnHeaderState destination) => source != null && destination != null && source.columns.Length == destination.columns.Length;
        public static void OverwriteSerializedFields(MultiColumnHeaderState source, MultiColumnHeaderState destination) { destination.sortedColumnIndex = source.sortedColumnIndex; destination.visibleColumns = source.visibleColumns; }
    }

    public class MultiColumnHeader
    {
        public delegate void HeaderCallback(MultiColumnHeader multiColumnHeader);
        public event HeaderCallback sortingChanged;
        public event HeaderCallback visibleColumnsChanged;
        public MultiColumnHeaderState state { get; set; }
        public float height { get; set; } = 27f;
        public int sortedColumnIndex { get => state.sortedColumnIndex; set { state.sortedColumnIndex = value; sortingChanged?.Invoke(this); } }
        public bool canSort { get; set; } = true;
        public MultiColumnHeader(MultiColumnHeaderState state) { this.state = state; }
        public MultiColumnHeaderState.Column GetColumn(int columnIndex) => state.columns[columnIndex];
        public bool IsSortedAscending(int columnIndex) => state.columns[columnIndex].sortedAscending;
        public void SetSorting(int columnIndex, bool sortAscending) { state.columns[columnIndex].sortedAscending = sortAscending; sortedColumnIndex = columnIndex; }
        public bool IsColumnVisible(int columnIndex) => state.visibleColumns.Contains(columnIndex);
        public int GetVisibleColumnIndex(int columnIndex) => Array.IndexOf(state.visibleColumns, columnIndex);
        public Rect GetColumnRect(int visibleColumnIndex)
        {
            float x = 0;
            for (int i = 0; i < visibleColumnIndex; i++) x += state.columns[state.visibleColumns[i]].width;
            return new Rect(x, 0, state.columns[state.visibleColumns[visibleColumnIndex]].width, height);
        }
        public Rect GetCellRect(int visibleColumnIndex, Rect rowRect) { var c = GetColumnRect(visibleColumnIndex); return new Rect(rowRect.x + c.x, rowRect.y, c.width, rowRect.height); }
        /// <summary>
        /// An empty body in this stub; Unity's ResizeToFit resizes the visible columns to fit the
        /// available width.
        /// </summary>
        public void ResizeToFit() { }
        public virtual void OnGUI(Rect rect, float xScroll)
        {
            foreach (var i in state.visibleColumns)
                if (GUIControls.Button("column header", state.columns[i].headerContent) && canSort && state.columns[i].canSort)
                    SetSorting(i, sortedColumnIndex == i ? !state.columns[i].sortedAscending : state.columns[i].sortedAscending);
        }
        protected void OnVisibleColumnsChanged() => visibleColumnsChanged?.Invoke(this);
    }

    public abstract class TreeView
    {
        public struct RowGUIArgs
        {
            public TreeViewItem item;
            public string label;
            public Rect rowRect;
            public int row;
            public bool selected;
            public bool focused;
            public bool isRenaming;
            internal MultiColumnHeader header;
            public int GetNumVisibleColumns() => header?.state.visibleColumns.Length ?? 1;
            public int GetColumn(int visibleColumnIndex) => header?.state.visibleColumns[visibleColumnIndex] ?? 0;
            public Rect GetCellRect(int visibleColumnIndex) => header?.GetCellRect(visibleColumnIndex, rowRect) ?? rowRect;
        }

        TreeViewItem root;
        IList<TreeViewItem> rows;
        public TreeViewState state { get; }
        public MultiColumnHeader multiColumnHeader { get; set; }
        public TreeViewItem rootItem => root;
        public bool isInitialized => root != null;
        public string searchString { get => state.searchString; set { if (state.searchString == (value ?? "")) return; state.searchString = value ?? ""; SearchChanged(state.searchString); Reload(); } }
        public bool hasSearch => !string.IsNullOrEmpty(searchString);
        public float rowHeight { get; set; } = 16f;
        public float depthIndentWidth => 14f;
        public float baseIndent { get; set; }
        public float foldoutWidth => 12f;
        public float extraSpaceBeforeIconAndLabel { get; set; }
        public float customFoldoutYOffset { get; set; }
        public int columnIndexForTreeFoldouts { get; set; }
        public bool showAlternatingRowBackgrounds { get; set; }
        public bool showBorder { get; set; }
        /// <summary>
        /// Both scroll bar flags are fixed to false here, while Unity reports whether the tree view
        /// is showing each scroll bar.
        /// </summary>
        public bool showingHorizontalScrollBar => false;
        public bool showingVerticalScrollBar => false;
        public float totalHeight => (rows?.Count ?? 0) * rowHeight;
        public Rect treeViewRect { get; set; }
        /// <summary>
        /// Fixed to false in this stub; Unity returns true while a drag started in the tree view is
        /// under way.
        /// </summary>
        public bool isDragging => false;
        public bool useScrollView { get; set; } = true;

        protected TreeView(TreeViewState state) { this.state = state; }
        protected TreeView(TreeViewState state, MultiColumnHeader multiColumnHeader) { this.state = state; this.multiColumnHeader = multiColumnHeader; }

        protected abstract TreeViewItem BuildRoot();
        protected virtual IList<TreeViewItem> BuildRows(TreeViewItem root)
        {
            var list = new List<TreeViewItem>();
            void Add(TreeViewItem item)
            {
                if (item?.children == null) return;
                foreach (var c in item.children)
                {
                    if (c == null) continue;
                    if (hasSearch) { if (DoesItemMatchSearch(c, searchString)) list.Add(c); Add(c); }
                    else { list.Add(c); if (IsExpanded(c.id)) Add(c); }
                }
            }
            Add(root);
            return list;
        }
        public void Reload()
        {
            root = BuildRoot() ?? throw new NullReferenceException("BuildRoot should ensure the root item is not null");
            rows = BuildRows(root);
        }
        public virtual IList<TreeViewItem> GetRows() => rows ?? new List<TreeViewItem>();
        public static List<TreeViewItem> CreateChildListForCollapsedParent() => new List<TreeViewItem> { null };
        protected static void SetupParentsAndChildrenFromDepths(TreeViewItem root, IList<TreeViewItem> rows)
        {
            var stack = new Stack<TreeViewItem>();
            stack.Push(root);
            root.children = new List<TreeViewItem>();
            foreach (var item in rows)
            {
                while (stack.Count > 1 && stack.Peek().depth >= item.depth) stack.Pop();
                item.children = null;
                stack.Peek().AddChild(item);
                stack.Push(item);
            }
        }
        protected static void SetupDepthsFromParentsAndChildren(TreeViewItem root)
        {
            void Walk(TreeViewItem i, int d) { if (i.children == null) return; foreach (var c in i.children.Where(c => c != null)) { c.depth = d; Walk(c, d + 1); } }
            Walk(root, root.depth + 1);
        }

        /// <summary>Draws the header and each row through RowGUI; a row is a line the host can click to select it.</summary>
        public virtual void OnGUI(Rect rect)
        {
            // Unlike Unity, this stub never calls BeforeRowsGUI, AfterRowsGUI, SingleClickedItem
            // or DoubleClickedItem; a recorded click only replaces the selection and fires
            // SelectionChanged.
            if (root == null) Reload();
            treeViewRect = rect;
            multiColumnHeader?.OnGUI(new Rect(rect.x, rect.y, rect.width, multiColumnHeader.height), 0);
            var list = GetRows();
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                if (GUI.enabled && GUIRecorder.clicks.Remove(item.displayName ?? ""))
                {
                    SetSelection(new List<int> { item.id }, TreeViewSelectionOptions.FireSelectionChanged);
                    GUI.changed = true;
                }
                var args = new RowGUIArgs { item = item, label = item.displayName, row = i, rowRect = GetRowRect(i), selected = IsSelected(item.id), focused = HasFocus(), header = multiColumnHeader };
                RowGUI(args);
            }
        }
        protected virtual void RowGUI(RowGUIArgs args) => GUIRecorder.Line("row", args.label, args.selected ? "selected" : null);
        /// <summary>
        /// Every row gets the fixed rowHeight here; Unity asks GetCustomRowHeight for each row's
        /// height, which this stub never calls.
        /// </summary>
        protected Rect GetRowRect(int row) => new Rect(0, row * rowHeight, treeViewRect.width, rowHeight);
        public float GetContentIndent(TreeViewItem item) => baseIndent + item.depth * depthIndentWidth + foldoutWidth;
        public float GetFoldoutIndent(TreeViewItem item) => baseIndent + item.depth * depthIndentWidth;
        /// <summary>
        /// Returns the whole row here; in Unity, with a multi-column header, this gives the cell of
        /// the column set by columnIndexForTreeFoldouts.
        /// </summary>
        protected Rect GetCellRectForTreeFoldouts(Rect rowRect) => rowRect;
        protected virtual bool DoesItemMatchSearch(TreeViewItem item, string search) => (item.displayName ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        protected virtual void SearchChanged(string newSearch) { }
        protected virtual void SelectionChanged(IList<int> selectedIds) { }
        protected virtual void SingleClickedItem(int id) { }
        protected virtual void DoubleClickedItem(int id) { }
        protected virtual void ContextClickedItem(int id) { }
        protected virtual void ContextClicked() { }
        protected virtual void ExpandedStateChanged() { }
        protected virtual bool CanMultiSelect(TreeViewItem item) => true;
        protected virtual bool CanRename(TreeViewItem item) => false;
        protected virtual bool CanChangeExpandedState(TreeViewItem item) => item.hasChildren;
        protected virtual float GetCustomRowHeight(int row, TreeViewItem item) => rowHeight;
        protected virtual void KeyEvent() { }
        protected virtual void CommandEventHandling() { }
        protected virtual void BeforeRowsGUI() { }
        protected virtual void AfterRowsGUI() { }

        public IList<int> GetSelection() => state.selectedIDs;
        public bool HasSelection() => state.selectedIDs.Count > 0;
        public bool IsSelected(int id) => state.selectedIDs.Contains(id);
        public void SetSelection(IList<int> selectedIDs) => SetSelection(selectedIDs, TreeViewSelectionOptions.None);
        /// <summary>
        /// RevealAndFrame is ignored in this stub; in Unity it expands the ancestors of the
        /// selected items and scrolls them into view.
        /// </summary>
        public void SetSelection(IList<int> selectedIDs, TreeViewSelectionOptions options)
        {
            state.selectedIDs = selectedIDs.ToList();
            if (state.selectedIDs.Count > 0) state.lastClickedID = state.selectedIDs[state.selectedIDs.Count - 1];
            if ((options & TreeViewSelectionOptions.FireSelectionChanged) != 0) SelectionChanged(state.selectedIDs);
        }
        /// <summary>
        /// SetFocus and FrameItem have empty bodies and HasFocus is fixed to false, so rows are
        /// never drawn as focused; Unity gives the tree keyboard focus, scrolls to the item and
        /// reports real focus.
        /// </summary>
        public void SetFocus() { }
        public void SetFocusAndEnsureSelectedItem()
        {
            var list = GetRows();
            if (!HasSelection() && list.Count > 0) SetSelection(new List<int> { list[0].id }, TreeViewSelectionOptions.FireSelectionChanged);
        }
        public bool HasFocus() => false;
        public void FrameItem(int id) { }
        public bool IsExpanded(int id) => state.expandedIDs.Contains(id);
        public bool SetExpanded(int id, bool expanded)
        {
            if (IsExpanded(id) == expanded) return false;
            if (expanded) state.expandedIDs.Add(id); else state.expandedIDs.Remove(id);
            ExpandedStateChanged();
            if (root != null) rows = BuildRows(root);
            return true;
        }
        public void SetExpanded(IList<int> ids) { state.expandedIDs = ids.ToList(); if (root != null) rows = BuildRows(root); ExpandedStateChanged(); }
        public IList<int> GetExpanded() => state.expandedIDs;
        public void ExpandAll()
        {
            var ids = new List<int>();
            void Walk(TreeViewItem i) { if (i?.children == null) return; foreach (var c in i.children.Where(c => c != null)) { if (c.hasChildren) ids.Add(c.id); Walk(c); } }
            if (root == null) Reload();
            Walk(root);
            SetExpanded(ids);
        }
        public void CollapseAll() => SetExpanded(new List<int>());
        /// <summary>
        /// Repaint does nothing and BeginRename always returns false here, while Unity repaints the
        /// owning window and starts a rename when CanRename allows it.
        /// </summary>
        public void Repaint() { }
        public void EndRename() { }
        public bool BeginRename(TreeViewItem item) => false;
        public TreeViewItem FindItem(int id, TreeViewItem searchFromThisItem)
        {
            if (searchFromThisItem == null) return null;
            if (searchFromThisItem.id == id) return searchFromThisItem;
            return searchFromThisItem.children?.Select(c => FindItem(id, c)).FirstOrDefault(f => f != null);
        }
    }

    [Flags] public enum TreeViewSelectionOptions { None = 0, FireSelectionChanged = 1, RevealAndFrame = 2 }

    /// <summary>A search box: a text field whose queued text becomes the search string.</summary>
    public class SearchField
    {
        public delegate void SearchFieldCallback();
        public event SearchFieldCallback downOrUpArrowKeyPressed;
        public bool autoSetFocusOnFindCommand { get; set; } = true;
        public int searchFieldControlID { get; set; }
        public void SetFocus() { }
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the search field has
        /// keyboard focus; SetFocus above is likewise empty.
        /// </summary>
        public bool HasFocus() => false;
        /// <summary>
        /// The rect is ignored here, and the overload below drops its three styles; Unity draws the
        /// field in that rect with those styles.
        /// </summary>
        public string OnGUI(Rect rect, string text) => GUIControls.Field("search field", "", text ?? "");
        public string OnGUI(Rect rect, string text, GUIStyle style, GUIStyle cancelButtonStyle, GUIStyle emptyCancelButtonStyle) => OnGUI(rect, text);
        public string OnGUI(string text, params GUILayoutOption[] options) => OnGUI(GUILayoutUtility.Next(null, options), text);
        public string OnToolbarGUI(Rect rect, string text) => OnGUI(rect, text);
        public string OnToolbarGUI(string text, params GUILayoutOption[] options) => OnGUI(GUILayoutUtility.Next(null, options), text);
        public string OnMiniToolbarGUI(Rect rect, string text) => OnGUI(rect, text);
        public string OnMiniToolbarGUI(string text, params GUILayoutOption[] options) => OnGUI(GUILayoutUtility.Next(null, options), text);
        internal void ArrowKey() => downOrUpArrowKeyPressed?.Invoke();
    }
}
