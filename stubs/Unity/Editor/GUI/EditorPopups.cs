// Stand-in for Unity's GenericMenu, PopupWindow and PopupWindowContent: a shown menu prints its items as lines and runs the item the host queued a click on; a popup window draws its content like any window.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public sealed class GenericMenu
    {
        public delegate void MenuFunction();
        public delegate void MenuFunction2(object userData);

        sealed class Item { public GUIContent content; public bool separator, on, enabled; public MenuFunction func; public MenuFunction2 func2; public object userData; }
        readonly List<Item> items = new List<Item>();
        public bool allowDuplicateNames { get; set; }

        public void AddItem(GUIContent content, bool on, MenuFunction func) => items.Add(new Item { content = content, on = on, enabled = true, func = func });
        public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData) => items.Add(new Item { content = content, on = on, enabled = true, func2 = func, userData = userData });
        public void AddDisabledItem(GUIContent content) => items.Add(new Item { content = content });
        public void AddDisabledItem(GUIContent content, bool on) => items.Add(new Item { content = content, on = on });
        public void AddSeparator(string path) => items.Add(new Item { content = new GUIContent(path), separator = true });
        public int GetItemCount() => items.Count;
        public void ShowAsContext() => Show();
        public void DropDown(Rect position) => Show();

        /// <summary>Prints the items as lines (on the screen being drawn, else to the output) and runs the enabled item the host queued a click on.</summary>
        void Show()
        {
            foreach (var i in items)
            {
                var line = i.separator ? "menu separator" : $"menu item \"{i.content?.text}\"" + (i.on ? " = on" : "") + (i.enabled ? "" : " (disabled)");
                if (GUIRecorder.Drawing) GUIRecorder.Line(i.separator ? "menu separator" : "menu item", i.separator ? null : i.content?.text, i.on ? "on" : i.enabled ? null : "disabled");
                else Debug.Output.WriteLine(line);
            }
            // Unity runs a menu callback later, after the user picks an item from the shown menu.
            // Here the callback runs inside ShowAsContext or DropDown itself, for the first
            // enabled item whose text matches a queued click; that click is consumed and
            // GUI.changed is set.
            var hit = items.FirstOrDefault(i => !i.separator && i.enabled && GUIRecorder.clicks.Remove(i.content?.text ?? ""));
            if (hit == null) return;
            GUI.changed = true;
            if (hit.func != null) hit.func();
            else hit.func2?.Invoke(hit.userData);
        }
    }

    public abstract class PopupWindowContent
    {
        public EditorWindow editorWindow { get; internal set; }
        public abstract void OnGUI(Rect rect);
        public virtual Vector2 GetWindowSize() => new Vector2(200, 200);
        public virtual void OnOpen() { }
        public virtual void OnClose() { }
    }

    public class PopupWindow : EditorWindow
    {
        PopupWindowContent content;

        public static void Show(Rect activatorRect, PopupWindowContent windowContent)
        {
            var w = CreateInstance<PopupWindow>();
            w.content = windowContent;
            windowContent.editorWindow = w;
            windowContent.OnOpen();
            var size = windowContent.GetWindowSize();
            w.position = new Rect(activatorRect.x, activatorRect.yMax, size.x, size.y);
            w.titleContent = new GUIContent(windowContent.GetType().Name);
            w.ShowPopup();
        }
        void OnGUI() { content?.OnGUI(new Rect(0, 0, position.width, position.height)); }
        void OnDestroy() { var c = content; content = null; c?.OnClose(); }
    }
}
