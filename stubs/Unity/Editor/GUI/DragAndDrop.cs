// Stand-in for Unity's DragAndDrop: the host sends no drag events, so nothing is ever being dragged unless set.
using UnityEngine;

namespace UnityEditor
{
    public enum DragAndDropVisualMode { None = 0, Copy = 1, Link = 2, Move = 16, Generic = 4, Rejected = 32 }

    public class DragAndDrop
    {
        public static Object[] objectReferences { get; set; } = new Object[0];
        public static string[] paths { get; set; } = new string[0];
        public static DragAndDropVisualMode visualMode { get; set; }
        public static int activeControlID { get; set; }
        static readonly System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();
        public static void PrepareStartDrag() { objectReferences = new Object[0]; paths = new string[0]; data.Clear(); }
        /// <summary>
        /// Starts no drag here, while Unity begins dragging the prepared objects.
        /// </summary>
        public static void StartDrag(string title) { }
        public static void AcceptDrag() { }
        public static object GetGenericData(string type) => data.TryGetValue(type, out var v) ? v : null;
        public static void SetGenericData(string type, object data_) { data[type] = data_; }
    }
}
