// Stand-in for Unity's UnityEngine.JsonUtility: Unity's rules (Serialization.cs): public and
// [SerializeField] fields, [Serializable] nested types, arrays and List<T>; no properties, no dictionaries;
// enums as numbers; a null string, list or nested object is written empty; an Object reference is written
// as {"instanceID": n}. Parsing and writing go through Newtonsoft.Json.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            StringWriter text = new StringWriter();
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                WriteObject(writer, obj, 0);
            }
            return text.ToString();
        }

        private static void WriteObject(JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (depth <= 10)
            {
                foreach (FieldInfo f in SerializationRules.Fields(obj.GetType()))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.FieldType, f.GetValue(obj), depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(JsonWriter writer, Type type, object value, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(o == null ? 0 : o.GetInstanceID());
                writer.WriteEndObject();
                return;
            }
            if (type == typeof(string))
            {
                writer.WriteValue((string)value ?? "");
                return;
            }
            if (type.IsEnum)
            {
                writer.WriteValue(Convert.ToInt64(value));
                return;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                writer.WriteValue(value);
                return;
            }
            if (type.IsArray || SerializationRules.IsList(type))
            {
                Type element = SerializationRules.ElementType(type);
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, element, item, depth + 1);
                    }
                }
                writer.WriteEndArray();
                return;
            }
            if (value == null && depth <= 10)
            {
                value = SerializationRules.Create(type);
            }
            if (value == null)
            {
                writer.WriteStartObject();
                writer.WriteEndObject();
                return;
            }
            WriteObject(writer, value, depth);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object obj = SerializationRules.Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            JObject parsed;
            try
            {
                parsed = JObject.Parse(json);
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            AssetLoader.FillPlain(objectToOverwrite, parsed);
        }
    }
}
