// Stand-in for Unity's JsonUtility: JSON (through Newtonsoft.Json's token model) of the fields Unity serializes: public or
// [SerializeField] fields of primitive, string, enum, [Serializable] class/struct, Unity struct, array or List types; objects as {"instanceID": id}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            var json = IsObjectType(t) ? WriteObject(obj, t, 0) : new JObject();
            using var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                json.WriteTo(w);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!IsObjectType(type) || typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            var o = Parse(json);
            var instance = Activator.CreateInstance(type, true);
            return ReadObject(o, instance, 0);
        }

        static JObject Parse(string json)
        {
            JToken token;
            try { token = JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(token is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            return o;
        }

        /// <summary>A type serialized as a JSON object of its fields (not a primitive, string, enum, array or list).</summary>
        static bool IsObjectType(Type t) => !(t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || typeof(IList).IsAssignableFrom(t) || t.IsPointer);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        /// <summary>Whether Unity serializes a field of this type.</summary>
        static bool Serializable(Type t, bool inCollection = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray && t.GetArrayRank() == 1 || IsList(t)) return !inCollection && Serializable(ElementOf(t), true);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition) return false;
            // Every struct in the UnityEngine namespace counts as serializable here, while Unity
            // serializes only its own built-in structs such as Vector3, Color, Rect or Quaternion,
            // so a struct like RaycastHit is written here but skipped by Unity.
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.GetCustomAttribute<SerializableAttribute>(false) != null && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        /// <summary>The serialized fields in Unity's order: base class first, each class's in declaration order.</summary>
        static IEnumerable<FieldInfo> Fields(Type t)
            => Serialization.Fields(t).Where(f => Serializable(f.FieldType)).OrderBy(f => Depth(f.DeclaringType)).ThenBy(f => f.MetadataToken);
        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        static JObject WriteObject(object obj, Type t, int depth)
        {
            var o = new JObject();
            foreach (var f in Fields(t))
            {
                var v = Write(obj == null ? null : f.GetValue(obj), f.FieldType, depth + 1);
                if (v != null) o[f.Name] = v;
            }
            return o;
        }

        static JToken Write(object v, Type t, int depth)
        {
            if (t == typeof(string)) return new JValue((string)v ?? "");
            if (t.IsEnum) return new JValue(Convert.ToInt64(v ?? 0, CultureInfo.InvariantCulture));
            if (t.IsPrimitive) return t == typeof(char) ? new JValue((int)(char)v) : new JValue(v);
            if (typeof(Object).IsAssignableFrom(t)) return new JObject { ["instanceID"] = v is Object u && u ? u.GetInstanceID() : 0 };
            var element = ElementOf(t);
            if (element != null)
            {
                var a = new JArray();
                if (v is IEnumerable items) foreach (var item in items) { var x = Write(item, element, depth); if (x != null) a.Add(x); }
                return a;
            }
            if (depth > MaxDepth) return null;
            // A null class field is written as it would be made: with its default values.
            if (v == null) v = Activator.CreateInstance(t, true);
            return WriteObject(v, t, depth);
        }

        static object ReadObject(JObject o, object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (!o.TryGetValue(f.Name, out var token)) continue;
                if (Read(token, f.FieldType, f.GetValue(target), depth + 1, out var value)) f.SetValue(target, value);
            }
            return target;
        }

        static bool Read(JToken token, Type t, object current, int depth, out object value)
        {
            value = current;
            bool isNull = token.Type == JTokenType.Null || token.Type == JTokenType.Undefined;
            if (t == typeof(string))
            {
                value = isNull ? "" : token is JValue s ? Convert.ToString(s.Value, CultureInfo.InvariantCulture) : token.ToString(Formatting.None);
                return true;
            }
            if (t.IsEnum)
            {
                if (!(token is JValue e) || isNull) return false;
                try { value = e.Type == JTokenType.String ? Enum.Parse(t, (string)e, true) : Enum.ToObject(t, Convert.ToInt64(e.Value, CultureInfo.InvariantCulture)); return true; }
                catch (Exception) { return false; }
            }
            if (t.IsPrimitive)
            {
                if (!(token is JValue p) || isNull) return false;
                try { value = t == typeof(char) ? (object)Convert.ToChar(Convert.ToInt32(p.Value, CultureInfo.InvariantCulture)) : Convert.ChangeType(p.Value, t, CultureInfo.InvariantCulture); return true; }
                catch (Exception) { return false; }
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var id = token is JObject r ? (int?)r["instanceID"] ?? 0 : 0;
                var obj = id == 0 ? null : Object.FromId(id);
                value = obj != null && t.IsInstanceOfType(obj) ? obj : null;
                return true;
            }
            var element = ElementOf(t);
            if (element != null)
            {
                var items = new List<object>();
                if (token is JArray a)
                    foreach (var x in a)
                        if (Read(x, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth, out var item)) items.Add(item);
                        else items.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                else if (!isNull) return false;
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    value = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var item in items) list.Add(item);
                    value = list;
                }
                return true;
            }
            if (depth > MaxDepth) return false;
            var instance = current ?? Activator.CreateInstance(t, true);
            if (token is JObject o) value = ReadObject(o, instance, depth);
            else if (isNull) value = instance;
            else return false;
            return true;
        }
    }
}
