// Stand-in for UnityEngine.JsonUtility: JSON (System.Text.Json) over the fields Unity
// serializes: public and [SerializeField] fields of serializable types, not static, readonly or
// [NonSerialized]; nested [Serializable] classes and structs, arrays and lists of them. Calls
// ISerializationCallbackReceiver before writing and after reading each object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            using MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            // A null or empty string gives default(T) here, while Unity's FromJson throws an
            // ArgumentException for an empty document.
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            // Malformed JSON makes JsonDocument.Parse throw a JsonException, where Unity throws an
            // ArgumentException.
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using JsonDocument document = JsonDocument.Parse(json, options);
            return (T)ReadObject(document.RootElement, typeof(T));
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            cached = fields.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsSerializable(Type type)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            // A field that refers to a UnityEngine.Object is left out entirely here, while Unity's
            // JsonUtility writes such a field as an object holding its instance ID.
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsValueType && type.Namespace == "UnityEngine" || type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true;
        }

        // As in Unity, nesting stops at depth 10 (a type may hold fields of its own type).
        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            if (obj is ISerializationCallbackReceiver receiver)
            {
                receiver.OnBeforeSerialize();
            }
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type leaf = ElementType(f.FieldType) ?? f.FieldType;
                if (depth >= 10 && !leaf.IsPrimitive && !leaf.IsEnum && leaf != typeof(string))
                {
                    continue;
                }
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                writer.WriteStartArray();
                if (value is IEnumerable items)
                {
                    foreach (object item in items)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum || type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(sbyte))
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(ulong) || type == typeof(uint) || type == typeof(ushort) || type == typeof(byte) || type == typeof(char))
            {
                writer.WriteNumberValue(Convert.ToUInt64(value));
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else
            {
                // Unity writes a missing nested object as one with default values.
                WriteObject(writer, value ?? Activator.CreateInstance(type, true), depth + 1);
            }
        }

        private static object ReadObject(JsonElement element, Type type)
        {
            object obj = Activator.CreateInstance(type, true);
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (FieldInfo f in Fields(type))
                {
                    if (element.TryGetProperty(f.Name, out JsonElement value))
                    {
                        f.SetValue(obj, ReadValue(value, f.FieldType));
                    }
                }
            }
            if (obj is ISerializationCallbackReceiver receiver)
            {
                receiver.OnAfterDeserialize();
            }
            return obj;
        }

        private static object ReadValue(JsonElement value, Type type)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                if (value.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        list.Add(ReadValue(item, element));
                    }
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (type == typeof(string))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? null : value.GetRawText();
            }
            if (type == typeof(bool))
            {
                return value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.Number && value.GetDouble() != 0;
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString(), true) : Enum.ToObject(type, value.GetInt64());
            }
            if (type.IsPrimitive)
            {
                if (value.ValueKind != JsonValueKind.Number)
                {
                    return Activator.CreateInstance(type);
                }
                if (type == typeof(float) || type == typeof(double))
                {
                    return Convert.ChangeType(value.GetDouble(), type);
                }
                return value.TryGetInt64(out long l) ? Convert.ChangeType(l, type) : Convert.ChangeType(Math.Truncate(value.GetDouble()), type);
            }
            return ReadObject(value, type);
        }
    }
}
