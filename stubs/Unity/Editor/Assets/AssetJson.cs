// Stand-in for Unity's asset serializer: writes an object's Unity-serialized fields as plain JSON and reads them back;
// references to other objects go through the caller (guid/fileID for assets, ids within a file, instanceID otherwise).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    internal static class AssetJson
    {
        const int MaxDepth = 10;

        /// <summary>Type names as written in files: full name and assembly name, without version.</summary>
        internal static string TypeName(Type t) => t.FullName + ", " + t.Assembly.GetName().Name;

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (typeCache) if (typeCache.TryGetValue(name, out var cached) && cached != null) return cached;
            Type found = null;
            try { found = Type.GetType(name, false); } catch (Exception) { }
            if (found == null)
            {
                var full = name.Split(',')[0].Trim();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try { found = a.GetType(full, false); } catch (Exception) { }
                    if (found != null) break;
                }
            }
            if (found != null) lock (typeCache) typeCache[name] = found;
            return found;
        }

        internal static IEnumerable<Type> AllTypes()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (Exception) { continue; }
                foreach (var t in types) yield return t;
            }
        }

        // ---- writing ----
        public static JObject WriteFields(object obj, Func<Object, JToken> writeRef) => WriteFields(obj, writeRef, 0);
        static JObject WriteFields(object obj, Func<Object, JToken> writeRef, int depth)
        {
            var o = new JObject();
            foreach (var f in Serialization.Fields(obj.GetType()))
            {
                if (!Serializable(f.FieldType, f)) continue;
                try { o[f.Name] = Write(f.GetValue(obj), f.FieldType, writeRef, depth + 1); }
                catch (Exception) { }
            }
            return o;
        }

        static bool Serializable(Type t, FieldInfo f = null)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || t == typeof(Type) || t.IsPointer) return false;
            if (t.IsGenericType && !(t.GetGenericTypeDefinition() == typeof(List<>)) && !t.IsValueType) return false;
            if ((t.IsInterface || t.IsAbstract || t == typeof(object)) && !typeof(Object).IsAssignableFrom(t) && (f == null || f.GetCustomAttribute<SerializeReference>() == null)) return false;
            return true;
        }

        static JToken Write(object v, Type declared, Func<Object, JToken> writeRef, int depth)
        {
            if (v == null) return JValue.CreateNull();
            if (v is Object uo) return uo ? writeRef(uo) ?? JValue.CreateNull() : JValue.CreateNull();
            var t = v.GetType();
            if (v is string s) return new JValue(s);
            if (t.IsEnum) return new JValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (v is bool b) return new JValue(b);
            if (v is char c) return new JValue((int)c);
            if (v is float fl) return float.IsNaN(fl) || float.IsInfinity(fl) ? new JValue(fl.ToString(CultureInfo.InvariantCulture)) : new JValue(fl);
            if (v is double d) return double.IsNaN(d) || double.IsInfinity(d) ? new JValue(d.ToString(CultureInfo.InvariantCulture)) : new JValue(d);
            if (t.IsPrimitive || v is decimal) return new JValue(v);
            if (depth > MaxDepth) return JValue.CreateNull();
            if (t.IsArray || v is IList && t.IsGenericType)
            {
                var elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var arr = new JArray();
                foreach (var item in (IEnumerable)v) arr.Add(Write(item, elem, writeRef, depth + 1));
                return arr;
            }
            // Every instance field of a struct is written here, private ones included, and the
            // struct need not be marked Serializable. Unity serializes a user struct only when it
            // is marked Serializable, and then only its public or SerializeField fields.
            if (t.IsValueType)
            {
                var o = new JObject();
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    o[f.Name] = Write(f.GetValue(v), f.FieldType, writeRef, depth + 1);
                return o;
            }
            var result = WriteFields(v, writeRef, depth);
            // The runtime type is recorded whenever it differs from the declared field type, so a
            // derived instance keeps its type through a round trip even without
            // SerializeReference. Unity stores a plain field as its declared type only.
            if (t != declared) result.AddFirst(new JProperty("$type", TypeName(t)));
            return result;
        }

        // ---- reading ----
        public static void ReadFields(object obj, JObject data, Func<JObject, Type, Object> readRef)
        {
            if (data == null) return;
            foreach (var f in Serialization.Fields(obj.GetType()))
            {
                if (!data.TryGetValue(f.Name, out var tok) || !Serializable(f.FieldType, f)) continue;
                try { f.SetValue(obj, Read(tok, f.FieldType, readRef, 0)); }
                catch (Exception) { }
            }
        }

        static object Read(JToken tok, Type type, Func<JObject, Type, Object> readRef, int depth)
        {
            // A null token leaves a class-typed field null in this stub. Unity gives a plain
            // serializable class field a default instance instead.
            if (tok == null || tok.Type == JTokenType.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = tok is JObject jo ? readRef(jo, type) : null;
                return o != null && type.IsInstanceOfType(o) ? o : null;
            }
            if (type == typeof(string)) return tok.Type == JTokenType.String ? (string)tok : tok.ToString();
            if (type.IsEnum)
            {
                if (tok.Type == JTokenType.String) return Enum.Parse(type, (string)tok, true);
                return Enum.ToObject(type, tok.Value<long>());
            }
            if (type == typeof(char)) return (char)tok.Value<int>();
            if (type == typeof(float)) return tok.Type == JTokenType.String ? float.Parse((string)tok, CultureInfo.InvariantCulture) : tok.Value<float>();
            if (type == typeof(double)) return tok.Type == JTokenType.String ? double.Parse((string)tok, CultureInfo.InvariantCulture) : tok.Value<double>();
            if (type.IsPrimitive || type == typeof(decimal)) return tok.ToObject(type);
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (tok as JArray)?.Select(x => Read(x, elem, readRef, depth + 1)).ToList() ?? new List<object>();
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (!(tok is JObject obj)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsValueType)
            {
                object boxed = Activator.CreateInstance(type);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (obj.TryGetValue(f.Name, out var ft)) f.SetValue(boxed, Read(ft, f.FieldType, readRef, depth + 1));
                return boxed;
            }
            var actual = obj.TryGetValue("$type", out var tn) ? FindType((string)tn) ?? type : type;
            if (actual.IsAbstract || actual.IsInterface) return null;
            var instance = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(actual, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(actual);
            ReadFields(instance, obj, readRef);
            return instance;
        }

        /// <summary>Every {"guid": ...} reference anywhere in a JSON document.</summary>
        internal static IEnumerable<string> Guids(JToken tok)
        {
            if (tok is JObject o)
            {
                if (o.TryGetValue("guid", out var g) && g.Type == JTokenType.String && o.Count <= 3) yield return (string)g;
                foreach (var p in o.Properties()) foreach (var x in Guids(p.Value)) yield return x;
            }
            else if (tok is JArray a) foreach (var item in a) foreach (var x in Guids(item)) yield return x;
        }
    }
}
