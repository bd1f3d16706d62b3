// Stand-in for Unity's PropertyDrawer, DecoratorDrawer and CustomPropertyDrawer, and the default drawing of a SerializedProperty by its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CustomPropertyDrawer : Attribute
    {
        internal Type m_Type; internal bool m_UseForChildren;
        public CustomPropertyDrawer(Type type) { m_Type = type; }
        public CustomPropertyDrawer(Type type, bool useForChildren) { m_Type = type; m_UseForChildren = useForChildren; }
    }

    public abstract class GUIDrawer { }

    public abstract class PropertyDrawer : GUIDrawer
    {
        internal PropertyAttribute m_Attribute;
        internal FieldInfo m_FieldInfo;
        internal string m_PreferredLabel;
        public PropertyAttribute attribute => m_Attribute;
        public FieldInfo fieldInfo => m_FieldInfo;
        public string preferredLabel => m_PreferredLabel;
        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) => EditorGUI.LabelField(position, label, new GUIContent("No GUI Implemented"));
        public virtual float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUIUtility.singleLineHeight;
        public virtual bool CanCacheInspectorGUI(SerializedProperty property) => true;
    }

    public abstract class DecoratorDrawer : GUIDrawer
    {
        internal PropertyAttribute m_Attribute;
        public PropertyAttribute attribute => m_Attribute;
        public virtual void OnGUI(Rect position) { }
        public virtual float GetHeight() => EditorGUIUtility.singleLineHeight;
        public virtual bool CanCacheInspectorGUI() => true;
    }

    /// <summary>Draws a SerializedProperty: through its [CustomPropertyDrawer] when one exists for its field's attribute or type, else by its property type.</summary>
    internal static class PropertyGUI
    {
        static List<(Type drawer, CustomPropertyDrawer attr)> drawers;
        static readonly Dictionary<string, GUIDrawer> instances = new Dictionary<string, GUIDrawer>();
        static readonly HashSet<string> drawing = new HashSet<string>();

        /// <summary>
        /// Drawer types are scanned on first use and kept, so drawers in assemblies loaded
        /// afterwards are never found; Unity rebuilds its drawer list on each domain reload.
        /// </summary>
        static List<(Type drawer, CustomPropertyDrawer attr)> Drawers() => drawers ??= AppDomain.CurrentDomain.GetAssemblies().SelectMany(EditorHost.TypesOf)
            .Where(t => typeof(GUIDrawer).IsAssignableFrom(t) && !t.IsAbstract)
            .SelectMany(t => t.GetCustomAttributes<CustomPropertyDrawer>(false).Select(a => (t, a))).ToList();

        static Type DrawerFor(Type target, bool decorator)
        {
            if (target == null) return null;
            var list = Drawers().Where(d => typeof(DecoratorDrawer).IsAssignableFrom(d.drawer) == decorator).ToList();
            var exact = list.FirstOrDefault(d => d.attr.m_Type == target);
            if (exact.drawer != null) return exact.drawer;
            for (var b = target.BaseType; b != null; b = b.BaseType)
            {
                var inherited = list.FirstOrDefault(d => d.attr.m_Type == b && d.attr.m_UseForChildren);
                if (inherited.drawer != null) return inherited.drawer;
            }
            if (target.IsGenericType)
            {
                var def = list.FirstOrDefault(d => d.attr.m_Type == target.GetGenericTypeDefinition());
                if (def.drawer != null) return def.drawer;
            }
            return null;
        }

        /// <summary>The property drawer for a property: the one for its field's PropertyAttribute, else for its value type (array elements use the element type).</summary>
        internal static PropertyDrawer For(SerializedProperty property)
        {
            var n = property.Current;
            if (n.fieldInfo == null || n.isSize) return null;
            bool isArrayItself = n.element < 0 && SerializedProperty.IsList(n.fieldInfo.FieldType);
            if (isArrayItself) return null;
            Type drawerType = null; PropertyAttribute attr = null;
            foreach (var a in n.fieldInfo.GetCustomAttributes<PropertyAttribute>(true).OrderBy(a => a.order))
                if ((drawerType = DrawerFor(a.GetType(), false)) != null) { attr = a; break; }
            drawerType ??= DrawerFor(property.ValueType, false) ?? (property.ValueType != n.type ? DrawerFor(n.type, false) : null);
            if (drawerType == null) return null;
            var key = drawerType.FullName + "|" + n.fieldInfo.DeclaringType?.FullName + "." + n.fieldInfo.Name;
            if (!instances.TryGetValue(key, out var d))
            {
                var pd = (PropertyDrawer)Activator.CreateInstance(drawerType, true);
                pd.m_FieldInfo = n.fieldInfo; pd.m_Attribute = attr;
                instances[key] = d = pd;
            }
            return (PropertyDrawer)d;
        }

        static string Key(SerializedProperty p) => (p.serializedObject.targetObject ? p.serializedObject.targetObject.GetInstanceID() : 0) + ":" + p.propertyPath;

        static void Decorators(SerializedProperty property)
        {
            var n = property.Current;
            if (n.fieldInfo == null || n.element >= 0 || n.isSize) return;
            // Headers are recorded directly as header lines here, rather than drawn through a
            // decorator drawer as Unity does.
            foreach (var h in n.fieldInfo.GetCustomAttributes<HeaderAttribute>(true)) GUIRecorder.Line("header", h.header);
            foreach (var a in n.fieldInfo.GetCustomAttributes<PropertyAttribute>(true).OrderBy(a => a.order))
            {
                var t = DrawerFor(a.GetType(), true);
                if (t == null) continue;
                var d = (DecoratorDrawer)Activator.CreateInstance(t, true);
                d.m_Attribute = a;
                // Each draw makes a new decorator and gives it a rect at the origin, the full view
                // width wide; Unity draws decorators in the top part of the property's own rect.
                d.OnGUI(new Rect(0, 0, EditorGUIUtility.currentViewWidth, d.GetHeight()));
            }
        }

        internal static bool Field(Rect position, SerializedProperty property, GUIContent label, bool includeChildren)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            label ??= new GUIContent(property.displayName, property.tooltip);
            var key = Key(property);
            var drawer = drawing.Contains(key) ? null : For(property);
            if (drawer != null)
            {
                Decorators(property);
                drawing.Add(key);
                try { drawer.OnGUI(position, property.Copy(), label); }
                finally { drawing.Remove(key); }
                return false;
            }
            if (!drawing.Contains(key)) Decorators(property);
            return Default(position, property, label, includeChildren);
        }

        /// <summary>
        /// The position rect is ignored: each control is recorded by its label text instead of
        /// being drawn into the rect as in Unity, so a drawer's layout arithmetic has no effect on
        /// what gets recorded.
        /// </summary>
        static bool Default(Rect position, SerializedProperty p, GUIContent label, bool includeChildren)
        {
            var text = EditorGUI.L(label);
            var n = p.Current;
            var field = n.fieldInfo;
            EditorGUI.BeginChangeCheck();
            switch (p.propertyType)
            {
                case SerializedPropertyType.Integer:
                case SerializedPropertyType.ArraySize:
                    {
                        var range = field?.GetCustomAttribute<RangeAttribute>();
                        int v = range != null && !n.isSize ? EditorGUI.IntSlide(text, p.intValue, (int)range.min, (int)range.max) : GUIControls.Field("int field", text, p.intValue);
                        if (EditorGUI.EndChangeCheck()) { if (n.isSize) p.Parent().arraySize = Math.Max(0, v); else p.intValue = v; }
                        return false;
                    }
                case SerializedPropertyType.Float:
                    {
                        var range = field?.GetCustomAttribute<RangeAttribute>();
                        float v = range != null ? EditorGUI.Slide(text, p.floatValue, range.min, range.max) : GUIControls.Field("float field", text, p.floatValue);
                        if (EditorGUI.EndChangeCheck()) p.floatValue = v;
                        return false;
                    }
                case SerializedPropertyType.Boolean:
                    { var v = GUIControls.Toggle("toggle", text, p.boolValue); if (EditorGUI.EndChangeCheck()) p.boolValue = v; return false; }
                case SerializedPropertyType.String:
                case SerializedPropertyType.Character:
                    { var v = GUIControls.Field("text field", text, p.stringValue ?? ""); if (EditorGUI.EndChangeCheck()) p.stringValue = v; return false; }
                case SerializedPropertyType.Color:
                    { var v = GUIControls.Field("color field", text, p.colorValue); if (EditorGUI.EndChangeCheck()) p.colorValue = v; return false; }
                case SerializedPropertyType.ObjectReference:
                    { var v = EditorGUI.ObjectPick(text, p.objectReferenceValue, n.type, true); if (EditorGUI.EndChangeCheck()) p.objectReferenceValue = v; return false; }
                case SerializedPropertyType.Enum:
                    {
                        var names = p.enumNames;
                        int i;
                        if (p.ValueType.GetCustomAttribute<FlagsAttribute>() != null)
                        {
                            var e = EditorGUI.Flags(text, (Enum)Enum.ToObject(p.ValueType, p.longValue));
                            if (EditorGUI.EndChangeCheck()) p.longValue = Convert.ToInt64(e);
                            return false;
                        }
                        i = GUIControls.Choice("popup", text, p.enumValueIndex, p.enumDisplayNames, false, names);
                        if (EditorGUI.EndChangeCheck()) p.enumValueIndex = i;
                        return false;
                    }
                case SerializedPropertyType.Vector2: { var v = GUIControls.Field("vector2 field", text, p.vector2Value); if (EditorGUI.EndChangeCheck()) p.vector2Value = v; return false; }
                case SerializedPropertyType.Vector3: { var v = GUIControls.Field("vector3 field", text, p.vector3Value); if (EditorGUI.EndChangeCheck()) p.vector3Value = v; return false; }
                case SerializedPropertyType.Vector4: { var v = GUIControls.Field("vector4 field", text, p.vector4Value); if (EditorGUI.EndChangeCheck()) p.vector4Value = v; return false; }
                case SerializedPropertyType.Vector2Int: { var v = GUIControls.Field("vector2 int field", text, p.vector2IntValue); if (EditorGUI.EndChangeCheck()) p.vector2IntValue = v; return false; }
                case SerializedPropertyType.Vector3Int: { var v = GUIControls.Field("vector3 int field", text, p.vector3IntValue); if (EditorGUI.EndChangeCheck()) p.vector3IntValue = v; return false; }
                case SerializedPropertyType.Rect: { var v = GUIControls.Field("rect field", text, p.rectValue); if (EditorGUI.EndChangeCheck()) p.rectValue = v; return false; }
                case SerializedPropertyType.Bounds: { var v = GUIControls.Field("bounds field", text, p.boundsValue); if (EditorGUI.EndChangeCheck()) p.boundsValue = v; return false; }
                case SerializedPropertyType.Quaternion:
                    { var v = GUIControls.Field("vector3 field", text, p.quaternionValue.eulerAngles); if (EditorGUI.EndChangeCheck()) p.quaternionValue = Quaternion.Euler(v); return false; }
            }
            EditorGUI.EndChangeCheck();
            // Generic: a class, struct, array or managed reference shows as a foldout with its children inside.
            if (!p.hasVisibleChildren && !p.isArray)
            {
                GUIRecorder.Line(p.propertyType == SerializedPropertyType.ManagedReference ? "managed reference" : "field", text, p.propertyType == SerializedPropertyType.ManagedReference && p.managedReferenceValue == null ? "null" : p.type);
                return false;
            }
            p.isExpanded = GUIControls.Toggle("foldout", text, p.isExpanded);
            if (!p.isExpanded || !includeChildren) return p.isExpanded;
            EditorGUI.indentLevel++;
            try
            {
                var child = p.Copy();
                var end = p.GetEndProperty();
                if (child.NextVisible(true))
                    do
                    {
                        if (SerializedProperty.EqualContents(child, end) || child.depth <= p.depth) break;
                        Field(position, child, null, true);
                    }
                    while (child.NextVisible(false));
            }
            finally { EditorGUI.indentLevel--; }
            return true;
        }

        internal static float Height(SerializedProperty property, GUIContent label, bool includeChildren)
        {
            float line = EditorGUIUtility.singleLineHeight, gap = EditorGUIUtility.standardVerticalSpacing;
            var key = Key(property);
            var drawer = drawing.Contains(key) ? null : For(property);
            if (drawer != null)
            {
                drawing.Add(key);
                try { return drawer.GetPropertyHeight(property.Copy(), label ?? new GUIContent(property.displayName)); }
                finally { drawing.Remove(key); }
            }
            var header = property.Current.fieldInfo != null && property.Current.element < 0 ? property.Current.fieldInfo.GetCustomAttributes<HeaderAttribute>(true).Count() * (line + 8) : 0;
            var simple = property.propertyType != SerializedPropertyType.Generic && property.propertyType != SerializedPropertyType.ManagedReference;
            if (simple || !includeChildren || !property.isExpanded || !property.hasVisibleChildren && !property.isArray)
                return header + (simple ? EditorGUI.GetPropertyHeight(property.propertyType, label) : line);
            float h = header + line;
            var child = property.Copy();
            var end = property.GetEndProperty();
            if (child.NextVisible(true))
                do
                {
                    if (SerializedProperty.EqualContents(child, end) || child.depth <= property.depth) break;
                    h += gap + Height(child, null, true);
                }
                while (child.NextVisible(false));
            return h;
        }
    }
}
