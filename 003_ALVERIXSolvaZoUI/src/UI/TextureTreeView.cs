/*
 * Draws one 20-pixel row per ImporterDifference as a strip of cells, each writing its edited value
 * straight back onto that difference. Setup swaps the list and rebuilds the rows, while UpdateList
 * only swaps the array; row ids are array indices, so the new array needs the same length and
 * order. The caller sets the column widths in itemWidth and the horizontal scroll in
 * scrollPosition before drawing.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.IMGUI.Controls;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// The rows of the TextureImportViewer: one row per texture, with a cell per header column in
    /// which the pending import settings of its ImporterDifference are edited.
    /// </summary>
    public class TextureTreeView : TreeView
    {
        /// <summary>
        /// Column widths in pixels, read at indices 0 to 14 by RowGUI, so at least 15 entries are
        /// needed; each cell is 5 pixels narrower than its column.
        /// </summary>
        public int[] itemWidth;
        public bool showOptionalInfo = true;
        /// <summary>The window's horizontal scroll; the cells move left by its x.</summary>
        public Vector2 scrollPosition;
        private ImporterDifference[] _diffs = new ImporterDifference[0];

        public TextureTreeView(TreeViewState state) : base(state)
        {
            rowHeight = 20f;
        }

        /// <summary>Takes a new list and rebuilds the rows.</summary>
        public void Setup(ImporterDifference[] diffs)
        {
            _diffs = diffs;
            Reload();
        }

        /// <summary>Takes the changed values of the same list; the rows stay.</summary>
        public void UpdateList(ImporterDifference[] diffs)
        {
            _diffs = diffs;
        }

        protected override TreeViewItem BuildRoot()
        {
            var root = new TreeViewItem { id = -1, depth = -1, displayName = "Root" };
            var rows = new List<TreeViewItem>();
            for (var i = 0; i < _diffs.Length; i++)
            {
                // The id is the row's index into _diffs, which DoesItemMatchSearch and RowGUI use
                // to find its difference.
                rows.Add(new TreeViewItem { id = i, depth = 0, displayName = _diffs[i].name });
            }
            SetupParentsAndChildrenFromDepths(root, rows);
            return root;
        }

        protected override bool DoesItemMatchSearch(TreeViewItem item, string search)
        {
            // The tree view's search matches the asset path, case-insensitively, not the displayed
            // name.
            return _diffs[item.id].path.IndexOf(search, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        protected override void RowGUI(RowGUIArgs args)
        {
            var diff = _diffs[args.item.id];
            var rect = args.rowRect;
            // Shifts the whole strip left by the scroll so the cells line up with the scrolled
            // header.
            rect.x -= scrollPosition.x;
            rect.width = itemWidth[0] - 5;
            {
                diff.IsTarget = EditorGUI.ToggleLeft(rect, diff.name, diff.IsTarget);
                diff.TextureType = (TextureImporterType)EditorGUI.EnumPopup(Next(ref rect, 1), "Texture Type", diff.TextureType);
                diff.NpotScale = (TextureImporterNPOTScale)EditorGUI.EnumPopup(Next(ref rect, 2), "Non-Power of 2", diff.NpotScale);
                diff.IsReadable = EditorGUI.Toggle(Next(ref rect, 3), "Read/Write Enabled", diff.IsReadable);
                diff.MipmapEnabled = EditorGUI.Toggle(Next(ref rect, 4), "Generate Mip Maps", diff.MipmapEnabled);
                diff.FilterMode = (FilterMode)EditorGUI.EnumPopup(Next(ref rect, 5), "Filter Mode", diff.FilterMode);
                diff.AnisoLevel = EditorGUI.IntField(Next(ref rect, 6), "Aniso Level", diff.AnisoLevel);
                diff.MaxTextureSize = EditorGUI.IntField(Next(ref rect, 7), "Max Size", diff.MaxTextureSize);
                diff.CrunchedCompression = EditorGUI.Toggle(Next(ref rect, 8), "Use Crunch Compression", diff.CrunchedCompression);
                // With optional info hidden, columns 9 to 12 are skipped and the Raw Pixel and
                // Path cells move left into their place, since Next advances from the last drawn
                // cell.
                if (showOptionalInfo)
                {
                    diff.TextureCompression = (TextureImporterCompression)EditorGUI.EnumPopup(Next(ref rect, 9), "Compression", diff.TextureCompression);
                    diff.CompressionQuality = EditorGUI.IntField(Next(ref rect, 10), "Compressor Quality", diff.CompressionQuality);
                    // The imported size in kilobytes with one decimal, e.g. 1,048,576 bytes shows
                    // as 1024.0.
                    EditorGUI.LabelField(Next(ref rect, 11), "Compressed Size(KB)", (TextureUtility.GetStorageMemorySizeLong(diff.texture) / 1024f).ToString("F1"));
                    EditorGUI.LabelField(Next(ref rect, 12), "Compressed Pixel", diff.texture.width + "x" + diff.texture.height);
                }
                EditorGUI.LabelField(Next(ref rect, 13), "Raw Pixel", diff.rawPixelSize.x + "x" + diff.rawPixelSize.y);
                EditorGUI.LabelField(Next(ref rect, 14), "Path", diff.path);
            }
        }

        /// <summary>
        /// Steps past the current cell and its 5-pixel gap, so each cell starts at the sum of the
        /// earlier column widths; with widths 200 and 150, column 1 starts 200 pixels along and is
        /// 145 wide.
        /// </summary>
        private Rect Next(ref Rect rect, int column)
        {
            rect.x += rect.width + 5;
            rect.width = itemWidth[column] - 5;
            return rect;
        }
    }
}
