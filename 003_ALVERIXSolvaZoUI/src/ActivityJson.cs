/*
 * Data shape for an activity JSON file read and written with Newtonsoft.Json: a scripts array, an
 * items array and a motions map. An item's properties may be either a single object or an array of
 * objects. PropertiesConverter reads it into one of two dictionary shapes, and GetPropertiesAsDict
 * flattens either shape into one dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALVERIX.SolvaZo.UI
{
    public class ActivityJson
    {
        public class PropertiesConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(object);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                // A JSON array becomes a list of string dictionaries and any other token becomes a
                // single dictionary; primitive values are turned into strings by ToObject.
                var jsonObj = JToken.Load(reader);
                if (jsonObj.Type == JTokenType.Array)
                {
                    return jsonObj.ToObject<List<Dictionary<string, string>>>();
                }

                return jsonObj.ToObject<Dictionary<string, string>>();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                JToken jsonObj = JToken.FromObject(value);
                jsonObj.WriteTo(writer);
            }
        }

        public class SerializedItem
        {
            public string name;
            public string fileName;
            public string pose;
            public bool clickable;
            public bool enablebone;
            public bool show;
            public bool autoloading;
            public bool forceshadowcaster;
            public bool forceshadowreceiver;
            public bool foregroundrendering;
            public string[] beginactions;
            public string[] endactions;
            public string[] components;

            public bool lookatcamera;

            public string type;

            [JsonConverter(typeof(PropertiesConverter))]
            public object properties;

            public bool alphablending;
            public int fontsize;
            public string text;
            public bool overflowwrap;
            public string textalignment;

            [OnSerializing]
            internal void OnSerializingMethod(StreamingContext context)
            {
                if (textalignment == null)
                {
                    textalignment = "";
                }
            }

            /// <summary>
            /// Returns default when properties holds the other shape; for example,
            /// GetProperties&lt;Dictionary&lt;string, string&gt;&gt;() gives null for an item whose
            /// JSON properties was an array.
            /// </summary>
            public T GetProperties<T>()
            {
                if (properties is T result)
                {
                    return result;
                }

                return default;
            }

            /// <summary>
            /// A single dictionary is returned as is, not copied. A list is merged, keeping the
            /// first value for each key; for example, [{"a":"1"},{"a":"2","b":"3"}] gives a=1 and
            /// b=3. Null gives a new empty dictionary, and any other type makes the cast throw.
            /// </summary>
            public Dictionary<string, string> GetPropertiesAsDict()
            {
                if (properties != null)
                {
                    if (properties is Dictionary<string, string> converted)
                    {
                        return converted;
                    }

                    var result = new Dictionary<string, string>();
                    foreach (var dict in (List<Dictionary<string, string>>)properties)
                    {
                        foreach (var kv in dict)
                        {
                            if (!result.ContainsKey(kv.Key))
                            {
                                result.Add(kv.Key, kv.Value);
                            }
                        }
                    }

                    return result;
                }

                return new Dictionary<string, string>();
            }

            /// <summary>
            /// Defaults used when the JSON leaves out the key: origin position, no rotation, unit
            /// scale, opaque white and a 512 by 512 texture size.
            /// </summary>
            public float[] pos = new float[3];
            public float[] rotate = new float[3];
            public float[] scale = new[] { 1f, 1f, 1f };
            public float[] color = new[] { 1f, 1f, 1f, 1f };

            public float[] texturesize = new[] { 512f, 512f };
        }

        /// <summary>
        /// Null when the JSON has no scripts key; Discard checks for that case and Apply replaces
        /// the array.
        /// </summary>
        public string[] scripts;

        public SerializedItem[] items;

        /// <summary>
        /// Values have no declared type, so Newtonsoft reads each one as a JSON token.
        /// </summary>
        public Dictionary<string, object> motions = new Dictionary<string, object>();
    }
}
