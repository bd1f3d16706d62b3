/*
 * Draws one rectangular region of an EditorWindow whose contents come from a callback, plus a 1 px
 * splitter that resizes the region when dragged. Draw boxes the rectangle, runs the callback
 * inside a GUILayout area, draws the splitter, and then handles the mouse events for it. A
 * Vertical pane is resized by dragging sideways and changes Width; any other type changes Height,
 * measured up from the window's bottom edge. The dragging flag persists between GUI events so a
 * drag continues until a mouse up.
 */
using UnityEditor;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ALVERIX.SolvaZo.UI
{
    public class Pane
    {
        /// <summary>
        /// Width and Height change only through splitter drags.
        /// </summary>
        public float Width { get; private set; }
        public float Height { get; private set; }
        public float MinWidth { get; private set; }
        public float MinHeight { get; private set; }

        private readonly PaneType _type;
        private readonly EditorWindow _window;
        private readonly System.Action _drawGUI;

        private Color _splitterColor = Color.black;

        private const float SplitterOffset = 5f;
        /// <summary>
        /// The initializer's texture is replaced by the one the constructor builds.
        /// </summary>
        private Texture2D _splitterTexture = new Texture2D(1, 1);
        private bool _dragging;

        public Pane(PaneType type, EditorWindow window, System.Action drawGUI, float initialPanWidth, float initialPanHeight,
            float minPanWidth, float minPanHeight)
        {
            _type = type;
            _window = window;
            _drawGUI = drawGUI;
            Width = initialPanWidth;
            Height = initialPanHeight;
            MinWidth = minPanWidth;
            MinHeight = minPanHeight;
            _splitterTexture = new Texture2D(1, 1);
            // A single black pixel, stretched to fill the splitter rectangle.
            _splitterTexture.SetPixel(0, 0, _splitterColor);
            _splitterTexture.Apply();
        }

        /// <summary>
        /// The minimum size equals the starting size, so the pane can't be dragged smaller than it
        /// began.
        /// </summary>
        public Pane(PaneType type, EditorWindow window, System.Action drawGUI, float initialWidth, float initialHeight)
            : this(type, window, drawGUI, initialWidth, initialHeight, initialWidth, initialHeight)
        {
        }

        public void Draw(float x, float y, float width, float height, Rect splitterRect)
        {
            GUI.Box(new Rect(x, y, width, height), "");
            // Layout calls made in the callback are placed relative to this rectangle.
            GUILayout.BeginArea(new Rect(x, y, width, height));
            _drawGUI();
            GUILayout.EndArea();

            // The splitter and its events are handled after the contents, using the widened grab
            // area that DrawSplitter returns.
            var splitterDragArea = DrawSplitter(splitterRect);
            ProcessEvents(Event.current, splitterDragArea);
        }

        private Rect DrawSplitter(Rect splitterRect)
        {
            // スプリッターのテクスチャがnullの場合に再作成する
            if (_splitterTexture == null)
            {
                // Unity's == treats a destroyed texture as null, so this also rebuilds a texture
                // the editor has freed.
                _splitterTexture = new Texture2D(1, 1);
                _splitterTexture.SetPixel(0, 0, _splitterColor);
                _splitterTexture.Apply();
            }

            GUI.DrawTexture(splitterRect, _splitterTexture);

            // The grab zone is the splitter plus 5 px, so a 1 px splitter gives a 6 px wide area
            // for a Vertical pane.
            var horizontal = new Rect(splitterRect.x, splitterRect.y, splitterRect.width + SplitterOffset, splitterRect.height);
            var vertical = new Rect(splitterRect.x, splitterRect.y, splitterRect.width, splitterRect.height + SplitterOffset);

            EditorGUIUtility.AddCursorRect(_type == PaneType.Vertical ? horizontal : vertical,
                _type == PaneType.Vertical ? MouseCursor.ResizeHorizontal : MouseCursor.ResizeVertical);

            // The same rectangle serves as both the resize cursor area and the hit test for
            // starting a drag.
            return _type == PaneType.Vertical ? horizontal : vertical;
        }

        private void ProcessEvents(Event guiEvent, Rect splitterRect)
        {
            // A drag starts only with a mouse down inside the grab zone; a mouse up anywhere ends
            // it.
            if (guiEvent.type == EventType.MouseDown && splitterRect.Contains(guiEvent.mousePosition))
            {
                _dragging = true;
            }

            if (guiEvent.type == EventType.MouseUp)
            {
                _dragging = false;
            }

            if (_dragging && guiEvent.type == EventType.MouseDrag)
            {
                if (_type == PaneType.Vertical)
                {
                    // For example, in a 700 px window with MinWidth 250, the width stays between
                    // 250 and 450 whatever the mouse x is.
                    Width = Mathf.Clamp(guiEvent.mousePosition.x, MinWidth, _window.position.width - MinWidth);
                    _window.Repaint();
                }
                else
                {
                    // Height is the distance from the mouse to the window's bottom edge, so mouse
                    // y 500 in a 700 px window gives 200 before clamping.
                    Height = Mathf.Clamp(_window.position.height - guiEvent.mousePosition.y, MinHeight,
                        _window.position.height - MinHeight);
                    // Repaints at once so the new size shows while dragging.
                    _window.Repaint();
                }
            }
        }
    }
}
