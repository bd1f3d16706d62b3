/*
 * Editor window that shows the first frame of a video clip at its pixel size and lets the user
 * drag out a rectangle on it. CaptureFrame renders that frame off-screen through a temporary
 * VideoPlayer and stores it for OnGUI to draw. A gray field stands in until the frame arrives.
 * OnGUI tracks mouse down, drag and up, and rebuilds the clamped selection from the start and end
 * points on every call. On release, FinishSelection passes x, y, width and height to the caller's
 * callback and closes the window.
 */
using System;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using UnityEngine.Video;

public class VideoTriggerEventMapSelectionWindow : EditorWindow
{
    private int _width;
    private int _height;
    private Rect _fieldRect;
    private Rect _selectedRect;
    private bool _isSelecting = false;
    private Vector2 _startPos;
    private Vector2 _endPos;
    private VideoClip _videoClip;
    private Texture2D _frame;

    private Action<Vector4> _callback;

    /// <summary>
    /// The window is fixed at the clip's pixel size; the selection field is a clip-sized area
    /// starting at the window origin.
    /// </summary>
    public static void ShowWindow(VideoClip videoClip, Action<Vector4> selectRectCallback)
    {
        // The clip reports its size as unsigned values, which are cast to int for the window and
        // field sizes.
        var width = (int)videoClip.width;
        var height = (int)videoClip.height;
        var window =
            GetWindow<VideoTriggerEventMapSelectionWindow>(
                TranslationDatabase.GetTranslation("HEOVideoTrigger_EventMapRectangleSelector"));
        // Mouse move and enter/leave events make OnGUI run as the pointer moves, not only on
        // clicks.
        window.wantsMouseMove = true;
        window.wantsMouseEnterLeaveWindow = true;
        // Equal min and max sizes stop the window from being resized, so window coordinates match
        // clip pixels.
        window.minSize = new Vector2(width, height);
        window.maxSize = new Vector2(width, height);
        window._fieldRect = new Rect(0, 0, width, height);
        window._videoClip = videoClip;
        window._width = width;
        window._height = height;
        window._callback = selectRectCallback;
        window.CaptureFrame();
    }

    void OnGUI()
    {
        if (_frame != null)
        {
            var rect = GUILayoutUtility.GetRect(_width, _height); // ラップされた領域を取得
            // ScaleToFit keeps the frame's aspect ratio within the layout rect reserved at clip
            // size.
            GUI.DrawTexture(rect, _frame, ScaleMode.ScaleToFit);
        }
        else
        {
            EditorGUI.DrawRect(_fieldRect, Color.gray);
        }

        var e = Event.current.type;
        var mousePos = Event.current.mousePosition;
        switch (e)
        {
            case EventType.MouseDown:
                // A press outside the field does not start a selection, while a drag that leaves
                // the field is clamped instead.
                if (_fieldRect.Contains(mousePos))
                {
                    _isSelecting = true;
                    _startPos = mousePos; // ラップされた領域内のマウス位置
                    _endPos = mousePos;
                }

                break;
            case EventType.MouseDrag:
                if (_isSelecting)
                {
                    _endPos = mousePos;
                }

                break;
            case EventType.MouseUp:
                if (_isSelecting)
                {
                    _isSelecting = false;
                    _endPos = mousePos;
                    FinishSelection();
                }

                break;
        }

        // Runs on every event, so the drawn rectangle follows the drag. Start (100,50) and end
        // (40,80) give top-left (40,50) with a size of 60 by 30.
        UpdateSelectionRect(_startPos, _endPos);

        // A click without movement gives a zero-sized rectangle and draws nothing, though MouseUp
        // still reports it.
        if (_selectedRect.width > 0 && _selectedRect.height > 0)
        {
            EditorGUI.DrawRect(_selectedRect, new Color(0, 0, 1, 0.5f));
        }

        // Requesting a repaint on every call keeps the overlay redrawing while the mouse moves.
        Repaint();
    }

    private void UpdateSelectionRect(Vector2 start, Vector2 end)
    {
        start = ClampToFieldRect(start);
        end = ClampToFieldRect(end);

        Vector2 topLeft = new Vector2(Mathf.Min(start.x, end.x), Mathf.Min(start.y, end.y));
        Vector2 bottomRight = new Vector2(Mathf.Max(start.x, end.x), Mathf.Max(start.y, end.y));
        _selectedRect = new Rect(topLeft, bottomRight - topLeft);
    }

    private Vector2 ClampToFieldRect(Vector2 mousePos)
    {
        // For a 320 by 240 field, a point at (-10, 500) becomes (0, 240).
        mousePos.x = Mathf.Clamp(mousePos.x, _fieldRect.xMin, _fieldRect.xMax);
        mousePos.y = Mathf.Clamp(mousePos.y, _fieldRect.yMin, _fieldRect.yMax);
        return mousePos;
    }

    private void FinishSelection()
    {
        // (0,0) を基準にした選択範囲を計算
        float adjustedX = _selectedRect.xMin - _fieldRect.x; // フィールド座標に補正
        float adjustedY = _selectedRect.yMin - _fieldRect.y;
        float width = _selectedRect.width;
        float height = _selectedRect.height;

        // Packed as x, y, width, height. With the field at the window origin, these equal the
        // drawn rectangle's values.
        Vector4 selectedRect = new Vector4(adjustedX, adjustedY, width, height);
        // The callback runs before Close, while the window still exists.
        _callback(selectedRect);
        Close();
    }

    private void CaptureFrame()
    {
        // 一時的なVideoPlayerオブジェクトを作成
        GameObject tempObject = new GameObject("TempVideoPlayer");
        // The VideoPlayer needs a GameObject to live on, and both are destroyed once the frame is
        // read.
        VideoPlayer tempVideoPlayer = tempObject.AddComponent<VideoPlayer>();

        tempVideoPlayer.playOnAwake = false;
        tempVideoPlayer.source = VideoSource.VideoClip;
        tempVideoPlayer.clip = _videoClip;
        tempVideoPlayer.renderMode = VideoRenderMode.RenderTexture;

        // RenderTextureをターゲットに設定
        RenderTexture renderTexture =
            new RenderTexture((int)_videoClip.width, (int)_videoClip.height, 0);
        // The render texture is created with a depth buffer of 0 bits, since only colour is read
        // back.
        tempVideoPlayer.targetTexture = renderTexture;

        // ビデオの最初のフレームを再生し、再生を一時停止
        tempVideoPlayer.time = 0;

        // The handler is attached before Prepare is called, so it is in place when preparation
        // finishes. Play followed by Pause gets a frame decoded into the render texture.
        tempVideoPlayer.prepareCompleted += vp =>
        {
            vp.Play();
            vp.Pause();

            // フレームがレンダリングされるのを待つ
            EditorApplication.CallbackFunction onUpdate = null;
            // onUpdate is declared first and assigned here, so the lambda can unsubscribe itself
            // from EditorApplication.update.
            onUpdate = () =>
            {
                if (!vp.isPaused) return; // 再生準備が整うのを待機

                // フレームをテクスチャにキャプチャ
                RenderTexture previousActive = RenderTexture.active;
                // ReadPixels copies from whichever RenderTexture is active, so the video target is
                // made active here and the previous one is restored afterwards.
                RenderTexture.active = renderTexture;
                Texture2D frame = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24,
                    false);
                frame.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
                frame.Apply();

                // RenderTextureを元に戻し、VideoPlayerの再生機能を停止
                RenderTexture.active = previousActive;
                // The player's target is cleared before the texture it points at is destroyed.
                vp.targetTexture = null;
                DestroyImmediate(renderTexture);
                DestroyImmediate(tempObject);

                // From now on, OnGUI draws this frame instead of the gray field.
                _frame = frame;

                // ウィンドウの内容を更新
                Repaint();

                //清掃作業
                EditorApplication.update -= onUpdate;
            };
            EditorApplication.update += onUpdate;
        };

        // ビデオの再生を開始 (最初のフレームを取得するために再生し、すぐに停止する必要がある)
        tempVideoPlayer.Prepare();
    }
}
