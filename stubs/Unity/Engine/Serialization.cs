// Stand-in for Unity's serializer: which fields Unity serializes, copied by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && !f.Name.Contains("<") && !f.IsLiteral)
                    .Where(f => f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || f.GetCustomAttribute<SerializeReference>() != null));
            return list;
        }

        /// <summary>Gives the null serialized lists and arrays of a new object an empty value, as Unity's serializer does.</summary>
        public static void InitCollections(object obj)
        {
            bool Element(Type e) => !e.IsGenericType && !e.IsArray && !typeof(Delegate).IsAssignableFrom(e) && (typeof(Object).IsAssignableFrom(e) || !(e.IsInterface || e.IsAbstract || e == typeof(object)));
            // Only null one-dimensional arrays and List<T> fields are filled here; Unity's
            // serializer also gives null serialized strings an empty value and null fields of
            // [Serializable] class types a new instance.
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (t.IsArray && t.GetArrayRank() == 1 && Element(t.GetElementType())) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Element(t.GetGenericArguments()[0])) f.SetValue(obj, Activator.CreateInstance(t));
            }
        }

        public static void CopyFields(object src, object dst, Dictionary<Object, Object> remap = null)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), remap));
            if (src is Object a && dst is Object b && !(src is Component)) b.name = a.name;
        }

        static object Copy(object v, Dictionary<Object, Object> remap)
        {
            if (v == null) return null;
            if (v is Object o) return remap != null && remap.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (t.IsArray)
            {
                var arr = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), remap), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(Copy(item, remap));
                return copy;
            }
            if (t.IsValueType) { var boxed = Activator.CreateInstance(t); CopyFields(v, boxed, remap); return boxed; }
            // Any class with a parameterless constructor is deep-copied field by field, whether or
            // not it is marked [Serializable], and one without such a constructor is shared rather
            // than copied; Unity's serializer handles only [Serializable] classes.
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return v;
            var c = Activator.CreateInstance(t, true);
            CopyFields(v, c, remap);
            return c;
        }
    }
}
