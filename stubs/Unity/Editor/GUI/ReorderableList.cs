// Stand-in for Unity's ReorderableList: draws its header, each element through its callbacks and its "+"/"-" buttons as clickable controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace UnityEditorInternal
{
    public class ReorderableList
    {
        public delegate void HeaderCallbackDelegate(Rect rect);
        public delegate void FooterCallbackDelegate(Rect rect);
        public delegate void ElementCallbackDelegate(Rect rect, int index, bool isActive, bool isFocused);
        public delegate float ElementHeightCallbackDelegate(int index);
        public delegate void DrawNoneElementCallback(Rect rect);
        public delegate void ReorderCallbackDelegateWithDetails(ReorderableList list, int oldIndex, int newIndex);
        public delegate void ReorderCallbackDelegate(ReorderableList list);
        public delegate void SelectCallbackDelegate(ReorderableList list);
        public delegate void AddCallbackDelegate(ReorderableList list);
        public delegate void AddDropdownCallbackDelegate(Rect buttonRect, ReorderableList list);
        public delegate void RemoveCallbackDelegate(ReorderableList list);
        public delegate void ChangedCallbackDelegate(ReorderableList list);
        public delegate bool CanRemoveCallbackDelegate(ReorderableList list);
        public delegate bool CanAddCallbackDelegate(ReorderableList list);
        public delegate void DragCallbackDelegate(ReorderableList list);

        public HeaderCallbackDelegate drawHeaderCallback;
        public FooterCallbackDelegate drawFooterCallback;
        public ElementCallbackDelegate drawElementCallback;
        public ElementCallbackDelegate drawElementBackgroundCallback;
        public DrawNoneElementCallback drawNoneElementCallback;
        public ElementHeightCallbackDelegate elementHeightCallback;
        public ReorderCallbackDelegateWithDetails onReorderCallbackWithDetails;
        public ReorderCallbackDelegate onReorderCallback;
        public SelectCallbackDelegate onSelectCallback;
        public AddCallbackDelegate onAddCallback;
        public AddDropdownCallbackDelegate onAddDropdownCallback;
        public RemoveCallbackDelegate onRemoveCallback;
        public DragCallbackDelegate onMouseDragCallback;
        public SelectCallbackDelegate onMouseUpCallback;
        public CanRemoveCallbackDelegate onCanRemoveCallback;
        public CanAddCallbackDelegate onCanAddCallback;
        public ChangedCallbackDelegate onChangedCallback;

        public const string AddLabel = "ReorderableList +", RemoveLabel = "ReorderableList -", SelectLabel = "ReorderableList";

        int index_ = -1;
        public IList list { get; set; }
        public SerializedProperty serializedProperty { get; set; }
        public Type elementType { get; }
        public float elementHeight = 21f;
        public float headerHeight = 20f;
        public float footerHeight = 20f;
        public bool showDefaultBackground = true;
        public bool draggable { get; set; }
        public bool displayHeader { get; set; }
        public bool displayAdd { get; set; }
        public bool displayRemove { get; set; }
        public bool multiSelect { get; set; }
        public bool footerEnabled => displayAdd || displayRemove;
        public int index { get => index_; set => index_ = value; }
        public IList<int> selectedIndices => index_ >= 0 ? new[] { index_ } : new int[0];
        public int count => serializedProperty != null ? (serializedProperty.isArray ? serializedProperty.arraySize : 0) : list?.Count ?? 0;
        public bool isOpen => true;

        public ReorderableList(IList elements, Type elementType) : this(elements, elementType, true, true, true, true) { }
        public ReorderableList(IList elements, Type elementType, bool draggable, bool displayHeader, bool displayAddButton, bool displayRemoveButton)
        {
            list = elements; this.elementType = elementType; Init(draggable, displayHeader, displayAddButton, displayRemoveButton);
        }
        public ReorderableList(SerializedObject serializedObject, SerializedProperty elements) : this(serializedObject, elements, true, true, true, true) { }
        public ReorderableList(SerializedObject serializedObject, SerializedProperty elements, bool draggable, bool displayHeader, bool displayAddButton, bool displayRemoveButton)
        {
            serializedProperty = elements; Init(draggable, displayHeader, displayAddButton, displayRemoveButton);
        }
        void Init(bool draggable, bool displayHeader, bool displayAddButton, bool displayRemoveButton)
        {
            this.draggable = draggable; this.displayHeader = displayHeader; displayAdd = displayAddButton; displayRemove = displayRemoveButton;
        }

        static Defaults defaults_;
        public static Defaults defaultBehaviours => defaults_ ??= new Defaults();

        public void DoLayoutList() => DoList(GUILayoutUtility.GetRect(0, GetHeight(), GUILayout.ExpandWidth(true)));
        /// <summary>Draws the header, each element (or the empty-list text), the element selection and the "+"/"-" buttons.</summary>
        public void DoList(Rect rect)
        {
            var r = new Rect(rect.x, rect.y, rect.width, headerHeight);
            if (displayHeader)
            {
                if (drawHeaderCallback != null) drawHeaderCallback(r);
                else defaultBehaviours.DrawHeaderBackground(r, this);
                r.y += headerHeight;
            }
            int n = count;
            // Rows are selected through a field labelled SelectLabel, not by clicks. Nothing here
            // drags or reorders, so this class never invokes the reorder, drag or mouse-up
            // callbacks. Unity calls them on mouse input.
            var selected = GUIControls.Field("selected element", SelectLabel, index_);
            if (selected != index_ && selected >= -1 && selected < n) { Select(selected); onSelectCallback?.Invoke(this); }
            if (n == 0)
            {
                r.height = elementHeight;
                if (drawNoneElementCallback != null) drawNoneElementCallback(r);
                else defaultBehaviours.DrawNoneElement(r, draggable);
                r.y += elementHeight;
            }
            for (int i = 0; i < n && i < count; i++)
            {
                r.height = elementHeightCallback != null ? elementHeightCallback(i) : elementHeight;
                // isFocused is always false in this stub, because the list never holds keyboard
                // focus. Unity passes true for the active element while the list has focus.
                drawElementBackgroundCallback?.Invoke(r, i, i == index_, false);
                if (drawElementCallback != null) drawElementCallback(r, i, i == index_, false);
                else defaultBehaviours.DrawElement(r, ElementAt(i), null, i == index_, false, draggable);
                r.y += r.height;
            }
            r.height = footerHeight;
            if (drawFooterCallback != null) drawFooterCallback(r);
            else if (footerEnabled) defaultBehaviours.DrawFooter(r, this);
        }
        object ElementAt(int i) => serializedProperty != null ? serializedProperty.GetArrayElementAtIndex(i) : list[i];

        public float GetHeight()
        {
            float h = displayHeader ? headerHeight : 0;
            int n = count;
            if (n == 0) h += elementHeight;
            for (int i = 0; i < n; i++) h += elementHeightCallback != null ? elementHeightCallback(i) : elementHeight;
            return h + footerHeight;
        }
        /// <summary>
        /// append is ignored and only one index is kept, so multiSelect has no effect here. In
        /// Unity, append adds the index to a multi-selection.
        /// </summary>
        public void Select(int index, bool append = false) { index_ = index; }
        /// <summary>
        /// Only indexTo ends up selected in this stub. Unity selects every index from indexFrom to
        /// indexTo.
        /// </summary>
        public void SelectRange(int indexFrom, int indexTo) { index_ = indexTo; }
        public bool IsSelected(int index) => index_ == index;
        public void Deselect(int index) { if (index_ == index) index_ = -1; }
        public void ClearSelection() { index_ = -1; }
        /// <summary>
        /// The focus calls do nothing here and HasKeyboardControl is always false. Unity moves
        /// keyboard focus to or from the list.
        /// </summary>
        public void GrabKeyboardFocus() { }
        public void ReleaseKeyboardFocus() { }
        public bool HasKeyboardControl() => false;
        /// <summary>
        /// Always null in this stub. Unity can return a list already made for that property.
        /// </summary>
        public static ReorderableList GetReorderableListFromSerializedProperty(SerializedProperty prop) => null;

        public class Defaults
        {
            public GUIContent iconToolbarPlus = new GUIContent("+", "Add to the list");
            public GUIContent iconToolbarPlusMore = new GUIContent("+", "Choose to add to the list");
            public GUIContent iconToolbarMinus = new GUIContent("-", "Remove selection from the list");
            public readonly GUIStyle draggingHandle = new GUIStyle { name = "RL DragHandle" };
            public readonly GUIStyle headerBackground = new GUIStyle { name = "RL Header" };
            public readonly GUIStyle footerBackground = new GUIStyle { name = "RL Footer" };
            public readonly GUIStyle boxBackground = new GUIStyle { name = "RL Background" };
            public readonly GUIStyle preButton = new GUIStyle { name = "RL FooterButton" };
            public readonly GUIStyle elementBackground = new GUIStyle { name = "RL Element" };
            public const int padding = 6;
            public const int dragHandleWidth = 20;

            /// <summary>
            /// Empty here, while Unity draws the header background style. The internal overload
            /// that DoList uses draws the property's display name instead.
            /// </summary>
            public void DrawHeaderBackground(Rect headerRect) { }
            internal void DrawHeaderBackground(Rect headerRect, ReorderableList list)
            {
                if (list.serializedProperty != null) EditorGUI.LabelField(headerRect, list.serializedProperty.displayName);
            }
            public void DrawHeader(Rect headerRect, SerializedObject serializedObject, SerializedProperty element, IList elementList)
                => EditorGUI.LabelField(headerRect, element != null ? element.displayName : "IList");
            public void DrawFooter(Rect rect, ReorderableList list)
            {
                if (list.displayAdd)
                {
                    var enabled = GUI.enabled;
                    GUI.enabled = enabled && (list.onCanAddCallback == null || list.onCanAddCallback(list));
                    if (GUIControls.Button("button", new GUIContent(AddLabel)))
                    {
                        if (list.onAddDropdownCallback != null) list.onAddDropdownCallback(rect, list);
                        else if (list.onAddCallback != null) list.onAddCallback(list);
                        else DoAddButton(list);
                        list.onChangedCallback?.Invoke(list);
                    }
                    GUI.enabled = enabled;
                }
                if (list.displayRemove)
                {
                    var enabled = GUI.enabled;
                    GUI.enabled = enabled && list.index >= 0 && list.index < list.count && (list.onCanRemoveCallback == null || list.onCanRemoveCallback(list));
                    if (GUIControls.Button("button", new GUIContent(RemoveLabel)))
                    {
                        if (list.onRemoveCallback != null) list.onRemoveCallback(list);
                        else DoRemoveButton(list);
                        list.onChangedCallback?.Invoke(list);
                    }
                    GUI.enabled = enabled;
                }
            }
            /// <summary>
            /// These helpers draw nothing in this stub. Unity paints the footer, the element
            /// background and the drag handle with the styles above.
            /// </summary>
            public void DrawFooterBackground(Rect rect) { }
            public void DrawElementBackground(Rect rect, int index, bool selected, bool focused, bool draggable) { }
            public void DrawElementDraggingHandle(Rect rect, int index, bool selected, bool focused, bool draggable) { }
            public void DrawElement(Rect rect, SerializedProperty element, object listItem, bool selected, bool focused, bool draggable)
                => DrawElement(rect, (object)element ?? listItem, null, selected, focused, draggable);
            internal void DrawElement(Rect rect, object item, object unused, bool selected, bool focused, bool draggable)
            {
                if (item is SerializedProperty p) EditorGUI.PropertyField(rect, p, true);
                else EditorGUI.LabelField(rect, item == null ? "null" : item is UnityEngine.Object o ? (o ? o.name : "None") : item.ToString());
            }
            public void DrawNoneElement(Rect rect, bool draggable) => EditorGUI.LabelField(rect, "List is Empty");
            /// <summary>Adds an element at the end (a copy of the last one for a serialized array, a new one for a list) and selects it.</summary>
            public void DoAddButton(ReorderableList list)
            {
                if (list.serializedProperty != null)
                {
                    list.serializedProperty.arraySize += 1;
                    list.index = list.serializedProperty.arraySize - 1;
                }
                else
                {
                    var t = list.elementType;
                    var item = t == typeof(string) ? "" : t == null || t.IsAbstract || t.IsInterface || typeof(UnityEngine.Object).IsAssignableFrom(t) ? null : Activator.CreateInstance(t);
                    if (list.list.IsFixedSize)
                    {
                        var arr = Array.CreateInstance(t ?? typeof(object), list.list.Count + 1);
                        list.list.CopyTo(arr, 0);
                        arr.SetValue(item, arr.Length - 1);
                        list.list = arr;
                    }
                    else list.list.Add(item);
                    list.index = list.list.Count - 1;
                }
            }
            /// <summary>Removes the selected element.</summary>
            public void DoRemoveButton(ReorderableList list)
            {
                if (list.index < 0 || list.index >= list.count) return;
                if (list.serializedProperty != null) list.serializedProperty.DeleteArrayElementAtIndex(list.index);
                else if (list.list.IsFixedSize)
                {
                    var items = list.list.Cast<object>().Where((o, i) => i != list.index).ToArray();
                    var arr = Array.CreateInstance(list.list.GetType().GetElementType() ?? typeof(object), items.Length);
                    Array.Copy(items, arr, items.Length);
                    list.list = arr;
                }
                else list.list.RemoveAt(list.index);
                if (list.index >= list.count) list.index = list.count - 1;
            }
        }
    }
}
