// Stand-in for Unity's SerializedObject and SerializedProperty: reflection over the target objects' Unity-serialized fields; writes go straight to the fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum SerializedPropertyType
    {
        Generic = -1, Integer = 0, Boolean = 1, Float = 2, String = 3, Color = 4, ObjectReference = 5, LayerMask = 6, Enum = 7, Vector2 = 8, Vector3 = 9,
        Vector4 = 10, Rect = 11, ArraySize = 12, Character = 13, AnimationCurve = 14, Bounds = 15, Gradient = 16, Quaternion = 17, ExposedReference = 18,
        FixedBufferSize = 19, Vector2Int = 20, Vector3Int = 21, RectInt = 22, BoundsInt = 23, ManagedReference = 24, Hash128 = 25
    }

    public class SerializedObject : IDisposable
    {
        readonly Object[] targets_;
        internal readonly SerializedProperty.Node root;
        internal bool modified;

        public SerializedObject(Object obj) : this(new[] { obj }) { }
        public SerializedObject(Object obj, Object context) : this(new[] { obj }) { this.context = context; }
        public SerializedObject(Object[] objs)
        {
            if (objs == null || objs.Length == 0 || objs.Any(o => ReferenceEquals(o, null))) throw new ArgumentException("Object at index 0 is null");
            targets_ = objs;
            root = new SerializedProperty.Node { type = objs[0].GetType(), name = "Base", path = "", depth = -1 };
        }
        public SerializedObject(Object[] objs, Object context) : this(objs) { this.context = context; }

        public Object targetObject => targets_[0];
        public Object[] targetObjects => (Object[])targets_.Clone();
        public Object context { get; }
        public bool isEditingMultipleObjects => targets_.Length > 1;
        public bool hasModifiedProperties => modified;
        /// <summary>
        /// Stored but never read by this stub. Unity uses it to limit which arrays are shown when
        /// several objects are edited.
        /// </summary>
        public int maxArraySizeForMultiEditing { get; set; } = 32;
        public bool forceChildVisibility { get; set; }
        internal Object[] targetsInternal => targets_;

        public SerializedProperty GetIterator() => new SerializedProperty(this, root);
        public SerializedProperty FindProperty(string propertyPath) => GetIterator().FindPath(propertyPath);

        /// <summary>Values are written to the fields at once; applying reports whether anything changed, marks the targets dirty and runs their OnValidate.</summary>
        public bool ApplyModifiedProperties()
        {
            if (!modified) return false;
            modified = false;
            foreach (var t in targets_.Where(t => t))
            {
                EditorUtility.SetDirty(t);
                if (t is MonoBehaviour || t is ScriptableObject) Behaviour.Call(t, "OnValidate");
            }
            return true;
        }
        /// <summary>
        /// Neither method records an undo step here, so the two behave the same. In Unity, only
        /// ApplyModifiedProperties registers an undo record.
        /// </summary>
        public bool ApplyModifiedPropertiesWithoutUndo() => ApplyModifiedProperties();
        /// <summary>
        /// Empty in this stub, because every access reads the fields directly and there is no copy
        /// to refresh. Unity's Update reloads its serialized copy from the targets.
        /// </summary>
        public void Update() { }
        /// <summary>
        /// Always false here. Unity returns true when it did refresh.
        /// </summary>
        public bool UpdateIfRequiredOrScript() => false;
        public void SetIsDifferentCacheDirty() { }
        public void CopyFromSerializedProperty(SerializedProperty prop)
        {
            var mine = FindProperty(prop.propertyPath);
            if (mine != null) mine.boxedValue = prop.boxedValue;
        }
        public bool CopyFromSerializedPropertyIfDifferent(SerializedProperty prop)
        {
            var mine = FindProperty(prop.propertyPath);
            if (mine == null || Equals(mine.boxedValue, prop.boxedValue)) return false;
            mine.boxedValue = prop.boxedValue;
            return true;
        }
        /// <summary>
        /// There is nothing to release here. Unity's Dispose frees the native object behind the
        /// SerializedObject.
        /// </summary>
        public void Dispose() { }
    }

    public class SerializedProperty
    {
        /// <summary>One place in the serialized tree: a field, an array's size or an array element.</summary>
        internal sealed class Node
        {
            public Node parent;
            public int index;           // place among the parent's children
            public string name, path;
            public FieldInfo fieldInfo;     // the field (for an element or size: the array's field)
            public Type type;           // declared type of the value
            public int element = -1;    // array element index
            public bool isSize;
            public int depth;
            public bool managed => fieldInfo != null && !isSize && (element >= 0 || !IsList(fieldInfo.FieldType)) && fieldInfo.GetCustomAttribute<SerializeReference>() != null;
        }

        readonly SerializedObject so;
        Node node;
        internal Node Current => node;

        internal SerializedProperty(SerializedObject so, Node node) { this.so = so; this.node = node; }

        public SerializedObject serializedObject => so;
        public string name => node.name;
        public string propertyPath => node.path;
        public string displayName => node.isSize ? "Size" : node.element >= 0 ? "Element " + node.element : Nicify(node.name);
        public string tooltip => node.fieldInfo != null && node.element < 0 && !node.isSize ? node.fieldInfo.GetCustomAttribute<TooltipAttribute>()?.tooltip ?? "" : "";
        public int depth => node.depth;
        /// <summary>
        /// Always true in this stub, even for targets Unity would report as not editable.
        /// </summary>
        public bool editable => true;
        public bool isValid => node != null;
        public bool isArray => !node.isSize && IsList(ValueType);
        public int arraySize { get => IsList(ValueType) ? ((Get() as IList)?.Count ?? 0) : 0; set => Resize(value); }
        public string arrayElementType => IsList(ValueType) ? TypeName(ElementType(ValueType), null) : "";
        public bool hasChildren => Children(node).Count > 0 && propertyType != SerializedPropertyType.String;
        public bool hasVisibleChildren => hasChildren && Children(node).Any(Visible);
        public bool isExpanded
        {
            get => expanded.Contains(Key);
            set { if (value) expanded.Add(Key); else expanded.Remove(Key); }
        }
        static readonly HashSet<string> expanded = new HashSet<string>();
        string Key => (so.targetObject ? so.targetObject.GetInstanceID() : 0) + ":" + node.path;
        public bool hasMultipleDifferentValues => so.targetsInternal.Length > 1 && so.targetsInternal.Skip(1).Any(t => !Same(Get(node, so.targetObject, false), Get(node, t, false)));
        public Object targetObject => so.targetObject;
        public string type => node.isSize ? "ArraySize" : TypeName(ValueType, node);
        public SerializedPropertyType propertyType => node.isSize ? SerializedPropertyType.ArraySize : PropertyTypeOf(ValueType, node);
        /// <summary>
        /// Prefab state is fixed in this stub: never a prefab instance, never overridden, and no
        /// fixed buffer size. Unity reads these from the target and its prefab.
        /// </summary>
        public bool isInstantiatedPrefab => false;
        public bool prefabOverride { get => false; set { } }
        public bool isDefaultOverride => false;
        public int fixedBufferSize => 0;
        public uint contentHash => (uint)(Get()?.GetHashCode() ?? 0);

        /// <summary>The type of the value held: the object's own type for a managed reference, else the declared type.</summary>
        internal Type ValueType => node.managed && Get() is object v ? v.GetType() : node.type;
        internal FieldInfo Field => node.fieldInfo;

        // Values
        public int intValue { get => (int)ToLong(Get()); set => Set(value); }
        public long longValue { get => ToLong(Get()); set => Set(value); }
        public uint uintValue { get => (uint)ToLong(Get()); set => Set(value); }
        public ulong ulongValue { get => (ulong)ToLong(Get()); set => Set(value); }
        public bool boolValue { get => Get() is bool b && b; set => Set(value); }
        public float floatValue { get => Convert.ToSingle(Get() ?? 0f); set => Set(value); }
        public double doubleValue { get => Convert.ToDouble(Get() ?? 0d); set => Set(value); }
        public string stringValue
        {
            get { var v = Get(); return v is string s ? s : v is char c ? c.ToString() : v == null ? (node.type == typeof(string) ? "" : null) : v.ToString(); }
            set => Set(node.type == typeof(char) ? (object)(string.IsNullOrEmpty(value) ? '\0' : value[0]) : value);
        }
        public Color colorValue { get => Get() is Color c ? c : default; set => Set(value); }
        public Vector2 vector2Value { get => Get() is Vector2 v ? v : default; set => Set(value); }
        public Vector3 vector3Value { get => Get() is Vector3 v ? v : default; set => Set(value); }
        public Vector4 vector4Value { get => Get() is Vector4 v ? v : default; set => Set(value); }
        public Vector2Int vector2IntValue { get => Get() is Vector2Int v ? v : default; set => Set(value); }
        public Vector3Int vector3IntValue { get => Get() is Vector3Int v ? v : default; set => Set(value); }
        public Quaternion quaternionValue { get => Get() is Quaternion q ? q : Quaternion.identity; set => Set(value); }
        public Rect rectValue { get => Get() is Rect r ? r : default; set => Set(value); }
        public Bounds boundsValue { get => Get() is Bounds b ? b : default; set => Set(value); }
        public Object objectReferenceValue
        {
            get => Get() as Object is Object o && o ? o : null;
            set => Set(value != null && node.type.IsInstanceOfType(value) ? value : null);
        }
        public int objectReferenceInstanceIDValue { get => objectReferenceValue ? objectReferenceValue.GetInstanceID() : 0; set => objectReferenceValue = Object.FromId(value); }
        public object managedReferenceValue { get => Get(); set => Set(value); }
        public string managedReferenceFullTypename => Get() is object v ? v.GetType().Assembly.GetName().Name + " " + v.GetType().FullName : "";
        public string managedReferenceFieldTypename => node.type.Assembly.GetName().Name + " " + node.type.FullName;
        /// <summary>
        /// The id comes from the value's hash code, so it can collide and changes between runs, and
        /// the setter does nothing. Unity's ids stay the same when the object is saved and
        /// reloaded.
        /// </summary>
        public long managedReferenceId { get => Get() is object v ? v.GetHashCode() : -2; set { } }
        public object boxedValue { get => Get(); set => Set(value); }
        public string[] enumNames => ValueType.IsEnum ? Enum.GetNames(ValueType) : new string[0];
        public string[] enumDisplayNames => enumNames.Select(Nicify).ToArray();
        public int enumValueIndex
        {
            get { var v = Get(); return ValueType.IsEnum && v != null ? Array.IndexOf(Enum.GetValues(ValueType), v) : -1; }
            set { if (ValueType.IsEnum) { var vals = Enum.GetValues(ValueType); if (value >= 0 && value < vals.Length) Set(vals.GetValue(value)); } }
        }
        public int enumValueFlag { get => (int)ToLong(Get()); set => Set(value); }

        // Navigation
        public SerializedProperty Copy() => new SerializedProperty(so, node);
        internal SerializedProperty Parent() => node.parent == null ? null : new SerializedProperty(so, node.parent);
        public SerializedProperty FindPropertyRelative(string relativePropertyPath) => Copy().FindPath(relativePropertyPath);
        internal SerializedProperty FindPath(string path)
        {
            var n = node;
            if (string.IsNullOrEmpty(path)) return null;
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (part == "Array" && i + 1 < parts.Length)
                {
                    var next = parts[++i];
                    var kids = Children(n);
                    if (next == "size") { n = kids.FirstOrDefault(k => k.isSize); }
                    else if (next.StartsWith("data[") && next.EndsWith("]") && int.TryParse(next.Substring(5, next.Length - 6), out var idx))
                        n = kids.FirstOrDefault(k => k.element == idx);
                    else n = null;
                }
                else n = Children(n).FirstOrDefault(k => k.element < 0 && !k.isSize && k.name == part);
                if (n == null) return null;
            }
            return new SerializedProperty(so, n);
        }
        public SerializedProperty GetArrayElementAtIndex(int index)
        {
            if (!isArray) return null;
            var n = Children(node).FirstOrDefault(k => k.element == index);
            if (n == null) throw new IndexOutOfRangeException($"Index {index} is out of range of the array {propertyPath} (size {arraySize})");
            return new SerializedProperty(so, n);
        }
        public SerializedProperty GetEndProperty() => GetEndProperty(false);
        public SerializedProperty GetEndProperty(bool includeInvisible)
        {
            var p = Copy();
            if (!p.NextSiblingOrUp(false)) p.node = null;
            return p.node == null ? new SerializedProperty(so, new Node { name = "", path = "\0end", type = typeof(object), depth = 0 }) : p;
        }
        public bool Next(bool enterChildren) => Step(enterChildren, false);
        public bool NextVisible(bool enterChildren) => Step(enterChildren, true);
        bool Step(bool enter, bool visibleOnly)
        {
            if (node == null) return false;
            if (enter || node == so.root)
            {
                var first = Children(node).FirstOrDefault(k => !visibleOnly || Visible(k));
                if (first != null) { node = first; return true; }
                if (node == so.root) return false;
            }
            return NextSiblingOrUp(visibleOnly);
        }
        bool NextSiblingOrUp(bool visibleOnly)
        {
            for (var n = node; n != null && n.parent != null; n = n.parent)
            {
                var sibs = Children(n.parent);
                var next = sibs.Skip(n.index + 1).FirstOrDefault(k => !visibleOnly || Visible(k));
                if (next != null) { node = next; return true; }
                if (n.parent == so.root) break;
            }
            return false;
        }
        public void Reset() { node = so.root; }
        public int CountRemaining() { var p = Copy(); int c = 0; while (p.NextVisible(false)) c++; return c; }
        public int CountInProperty() { var end = GetEndProperty(); var p = Copy(); int c = 0; do { c++; } while (p.NextVisible(true) && !EqualContents(p, end)); return c; }
        public static bool EqualContents(SerializedProperty x, SerializedProperty y) => x?.node?.path == y?.node?.path && x?.so == y?.so;
        public static bool DataEquals(SerializedProperty x, SerializedProperty y) => Same(x?.Get(), y?.Get());
        public IEnumerator GetEnumerator()
        {
            if (isArray) { for (int i = 0; i < arraySize; i++) yield return GetArrayElementAtIndex(i); yield break; }
            var end = GetEndProperty();
            var p = Copy();
            if (!p.NextVisible(true)) yield break;
            do { if (EqualContents(p, end)) yield break; yield return p; } while (p.NextVisible(false));
        }

        // Arrays
        public void InsertArrayElementAtIndex(int index)
        {
            var list = ListForWrite();
            if (list == null) return;
            if (index < 0 || index > list.Count) throw new IndexOutOfRangeException();
            var et = ElementType(ValueType);
            var src = index < list.Count ? list[index] : list.Count > 0 ? list[list.Count - 1] : null;
            var item = list.Count > 0 ? Duplicate(src, node.fieldInfo?.GetCustomAttribute<SerializeReference>() != null) : DefaultFor(et);
            Splice(list, l => l.Insert(index, item));
        }
        public bool DeleteArrayElementAtIndex(int index)
        {
            var list = ListForWrite();
            if (list == null || index < 0 || index >= list.Count) return false;
            Splice(list, l => l.RemoveAt(index));
            return true;
        }
        public bool MoveArrayElement(int srcIndex, int dstIndex)
        {
            var list = ListForWrite();
            if (list == null || srcIndex < 0 || srcIndex >= list.Count || dstIndex < 0 || dstIndex >= list.Count) return false;
            Splice(list, l => { var item = l[srcIndex]; l.RemoveAt(srcIndex); l.Insert(dstIndex, item); });
            return true;
        }
        public void ClearArray() { var list = ListForWrite(); if (list != null) Splice(list, l => l.Clear()); }
        public void DeleteCommand() { if (node.element >= 0) new SerializedProperty(so, node.parent).DeleteArrayElementAtIndex(node.element); }
        public bool DuplicateCommand() { if (node.element < 0) return false; new SerializedProperty(so, node.parent).InsertArrayElementAtIndex(node.element); return true; }
        void Resize(int size)
        {
            var list = ListForWrite();
            if (list == null || size < 0) return;
            var et = ElementType(ValueType);
            Splice(list, l =>
            {
                while (l.Count > size) l.RemoveAt(l.Count - 1);
                while (l.Count < size) l.Add(l.Count > 0 ? Duplicate(l[l.Count - 1], false) : DefaultFor(et));
            });
        }
        IList ListForWrite() => IsList(ValueType) ? (IList)(Get(node, so.targetObject, true) ?? NewList(ValueType, 0)) : null;
        /// <summary>Applies a change to the array of every target (arrays are rebuilt, lists changed in place).</summary>
        void Splice(IList first, Action<IList> change)
        {
            foreach (var t in so.targetsInternal)
            {
                var current = (IList)Get(node, t, true) ?? NewList(ValueType, 0);
                var work = new List<object>(current.Cast<object>());
                change(work);
                if (current is Array)
                {
                    var arr = Array.CreateInstance(ElementType(ValueType), work.Count);
                    for (int i = 0; i < work.Count; i++) arr.SetValue(work[i], i);
                    SetOn(node, t, arr);
                }
                else
                {
                    current.Clear();
                    foreach (var o in work) current.Add(o);
                    SetOn(node, t, current);
                }
            }
            so.modified = true;
        }

        // Reading and writing the fields
        object Get() => Get(node, so.targetObject, false);
        void Set(object value)
        {
            foreach (var t in so.targetsInternal) SetOn(node, t, value);
            so.modified = true;
        }

        internal static object Get(Node n, Object target, bool create)
        {
            if (n.parent == null) return target;
            var container = Get(n.parent, target, true);
            if (container == null) return null;
            object v;
            if (n.isSize) return (container as IList)?.Count ?? 0;
            if (n.element >= 0) { var list = container as IList; v = list != null && n.element < list.Count ? list[n.element] : null; }
            else v = n.fieldInfo.GetValue(container);
            if (v == null && create && !n.managed && NeedsInstance(n.type))
            {
                v = DefaultFor(n.type);
                SetOn(n, target, v);
            }
            return v;
        }

        static void SetOn(Node n, Object target, object value)
        {
            if (n.parent == null) return;
            var container = Get(n.parent, target, true);
            if (container == null) return;
            if (n.isSize) return;
            if (n.element >= 0)
            {
                if (container is IList list && n.element < list.Count) list[n.element] = Coerce(value, n.type, n.managed);
                return;
            }
            n.fieldInfo.SetValue(container, Coerce(value, n.type, n.managed));
            if (container.GetType().IsValueType) SetOn(n.parent, target, container);
        }

        static object Coerce(object value, Type t, bool managed)
        {
            if (value == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum) return Enum.ToObject(t, value is Enum e ? Convert.ToInt64(e) : Convert.ToInt64(value));
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(value is Enum en ? Convert.ToInt64(en) : value, t);
            if (t == typeof(string)) return value.ToString();
            return value;
        }

        static long ToLong(object v) => v switch { null => 0, Enum e => Convert.ToInt64(e), bool b => b ? 1 : 0, _ => Convert.ToInt64(v) };
        static bool Same(object a, object b) => Equals(a, b) || a is IList x && b is IList y && x.Count == y.Count && x.Cast<object>().Zip(y.Cast<object>(), Equals).All(s => s);

        // The serialized tree
        /// <summary>The children of a place, read from the current values: a class's serialized fields, or an array's size and elements.</summary>
        internal List<Node> Children(Node n)
        {
            var list = new List<Node>();
            if (n == null || n.isSize) return list;
            var v = Get(n, so.targetObject, false);
            var t = n.parent == null ? so.targetObject.GetType() : n.managed ? v?.GetType() : n.type;
            if (t == null) return list;
            if (n.parent != null && IsList(t))
            {
                var count = (v as IList)?.Count ?? 0;
                var et = ElementType(t);
                // Here the size and the elements are direct children of the array's node. Unity
                // puts an extra generic child named Array between them. Depth still adds two,
                // which matches the depth Unity gives size and data.
                list.Add(new Node { parent = n, index = 0, name = "size", path = n.path + ".Array.size", fieldInfo = n.fieldInfo, type = typeof(int), isSize = true, depth = n.depth + 2 });
                for (int i = 0; i < count; i++)
                    list.Add(new Node { parent = n, index = i + 1, name = "data", path = $"{n.path}.Array.data[{i}]", fieldInfo = n.fieldInfo, type = et, element = i, depth = n.depth + 2 });
                return list;
            }
            if (n.parent != null && (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))) return list;
            bool isObject = typeof(Object).IsAssignableFrom(t);
            foreach (var f in Serialization.Fields(t).OrderBy(f => TypeDepth(f.DeclaringType)).ThenBy(f => f.MetadataToken))
            {
                // The stand-in's own fields stay hidden, except the input settings' axes, which the code edits this way, as in Unity.
                if (isObject && f.DeclaringType.Assembly == typeof(Object).Assembly && f.DeclaringType != typeof(InputManager)) continue;
                if (f.GetCustomAttribute<SerializeReference>() == null && !IsSerializableType(f.FieldType)) continue;
                list.Add(new Node { parent = n, index = list.Count, name = f.Name, path = n.path == "" ? f.Name : n.path + "." + f.Name, fieldInfo = f, type = f.FieldType, depth = n.depth + 1 });
            }
            return list;
        }

        /// <summary>Base classes' fields come first, each class's in declaration order, as Unity serializes them.</summary>
        static int TypeDepth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }
        internal static bool IsList(Type t) => t != null && (t.IsArray && t.GetArrayRank() == 1 || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static IList NewList(Type t, int n) => t.IsArray ? Array.CreateInstance(t.GetElementType(), n) : (IList)Activator.CreateInstance(t);
        static bool IsBuiltinStruct(Type t) => t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine") || t.Name == "LayerMask";
        static bool NeedsInstance(Type t) => t != null && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && (IsList(t) || t.IsClass && !t.IsAbstract && IsSerializableType(t));
        internal static object DefaultFor(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (IsList(t)) return NewList(t, 0);
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return null;
            try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return t.IsClass && !t.ContainsGenericParameters ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : null; }
        }
        static object Duplicate(object v, bool shareReference)
        {
            if (v == null || shareReference || v is Object || v is string || v.GetType().IsValueType) return v;
            if (v is IList) return v;
            var t = v.GetType();
            var copy = DefaultFor(t);
            if (copy == null) return v;
            Serialization.CopyFields(v, copy);
            return copy;
        }

        /// <summary>Whether Unity serializes a value of this type in a field.</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t == null || t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr) || t == typeof(object)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (IsList(t)) { var e = ElementType(t); return !IsList(e) && IsSerializableType(e); }
            if (t.IsArray || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsBuiltinStruct(t) || (t.Namespace ?? "").StartsWith("UnityEngine") && t.IsSerializable) return true;
            if ((t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsSerializable;
        }
        internal static SerializedPropertyType PropertyTypeOf(Type t, Node n)
        {
            if (n != null && n.managed) return SerializedPropertyType.ManagedReference;
            if (t == typeof(bool)) return SerializedPropertyType.Boolean;
            if (t == typeof(float) || t == typeof(double)) return SerializedPropertyType.Float;
            if (t == typeof(char)) return SerializedPropertyType.Character;
            if (t.IsEnum) return SerializedPropertyType.Enum;
            if (t.IsPrimitive) return SerializedPropertyType.Integer;
            if (t == typeof(string)) return SerializedPropertyType.String;
            if (typeof(Object).IsAssignableFrom(t)) return SerializedPropertyType.ObjectReference;
            if (t == typeof(Color) || t.Name == "Color32" && IsBuiltinStruct(t)) return SerializedPropertyType.Color;
            if (t == typeof(Vector2)) return SerializedPropertyType.Vector2;
            if (t == typeof(Vector3)) return SerializedPropertyType.Vector3;
            if (t == typeof(Vector4)) return SerializedPropertyType.Vector4;
            if (t == typeof(Vector2Int)) return SerializedPropertyType.Vector2Int;
            if (t == typeof(Vector3Int)) return SerializedPropertyType.Vector3Int;
            if (t == typeof(Rect)) return SerializedPropertyType.Rect;
            if (t == typeof(Bounds)) return SerializedPropertyType.Bounds;
            if (t == typeof(Quaternion)) return SerializedPropertyType.Quaternion;
            switch (t.Name)
            {
                case "LayerMask": return SerializedPropertyType.LayerMask;
                case "AnimationCurve": return SerializedPropertyType.AnimationCurve;
                case "Gradient": return SerializedPropertyType.Gradient;
                case "RectInt": return SerializedPropertyType.RectInt;
                case "BoundsInt": return SerializedPropertyType.BoundsInt;
                case "Hash128": return SerializedPropertyType.Hash128;
            }
            return SerializedPropertyType.Generic;
        }
        static string TypeName(Type t, Node n)
        {
            if (n != null && n.managed) return $"managedReference<{t.Name}>";
            if (IsList(t)) return "vector";
            if (t == typeof(int) || t == typeof(uint)) return t == typeof(int) ? "int" : "uint";
            if (t == typeof(float)) return "float";
            if (t == typeof(double)) return "double";
            if (t == typeof(bool)) return "bool";
            if (t == typeof(long)) return "long";
            if (t == typeof(string)) return "string";
            if (t == typeof(char)) return "char";
            if (t.IsEnum) return "Enum";
            if (typeof(Object).IsAssignableFrom(t)) return $"PPtr<${t.Name}>";
            return t.Name;
        }

        /// <summary>Unity's display names: the m_, _ and k prefixes dropped, words split at capitals, the first letter capitalised.</summary>
        internal static string Nicify(string name)
        {
            if (string.IsNullOrEmpty(name)) return "";
            var s = name;
            if (s.StartsWith("m_") && s.Length > 2) s = s.Substring(2);
            else if (s.Length > 1 && s[0] == 'k' && char.IsUpper(s[1])) s = s.Substring(1);
            s = s.TrimStart('_');
            if (s.Length == 0) return name;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '_') { if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' '); continue; }
                if (i > 0 && sb.Length > 0 && sb[sb.Length - 1] != ' ')
                {
                    char p = s[i - 1];
                    bool upper = char.IsUpper(c), prevUpper = char.IsUpper(p), nextLower = i + 1 < s.Length && char.IsLower(s[i + 1]);
                    if (upper && (!prevUpper || nextLower) && p != '_' || char.IsDigit(c) && !char.IsDigit(p) && p != '_') sb.Append(' ');
                }
                sb.Append(sb.Length == 0 ? char.ToUpperInvariant(c) : c);
            }
            return sb.ToString();
        }

        internal static bool Visible(Node n) => n.isSize || n.element >= 0 || n.fieldInfo == null || n.fieldInfo.GetCustomAttribute<HideInInspector>() == null;
        public override string ToString() => "SerializedProperty " + propertyPath;
    }
}
