// Stand-in for UnityEngine.JsonUtility over serialized fields, on System.Text.Json (Unity engine, UnityEngine.JSONSerializeModule).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, options))
            {
                WriteObject(writer, obj, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            using JsonDocument document = Parse(json);
            object target = CreateInstance(type);
            ReadObject(document.RootElement, target, 0);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            using JsonDocument document = Parse(json);
            ReadObject(document.RootElement, objectToOverwrite, 0);
        }

        private static JsonDocument Parse(string json)
        {
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (document.RootElement.ValueKind != JsonValueKind.Object)
            {
                document.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return document;
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineObjectBase(t); t = t.BaseType)
                {
                    chain.Add(t);
                }
                chain.Reverse();
                var fields = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                        {
                            continue;
                        }
                        if (IsSupported(f.FieldType, true))
                        {
                            fields.Add(f);
                        }
                    }
                }
                cached = fields.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        private static bool IsEngineObjectBase(Type t) => t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t);

        private static bool IsSupported(Type t, bool allowCollection)
        {
            if (t.IsPrimitive)
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (t == typeof(string) || t.IsEnum)
            {
                return true;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return allowCollection && IsSupported(element, false);
            }
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsArray || t.ContainsGenericParameters)
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields(obj.GetType()))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.FieldType, f.GetValue(obj), depth);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                float f = (float)value;
                if (float.IsFinite(f))
                {
                    writer.WriteNumberValue(f);
                }
                else
                {
                    writer.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(double))
            {
                double d = (double)value;
                if (double.IsFinite(d))
                {
                    writer.WriteNumberValue(d);
                }
                else
                {
                    writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive || type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) is Type element)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, element, item, depth + 1);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                if (value == null && depth < MaxDepth)
                {
                    try
                    {
                        value = CreateInstance(type);
                    }
                    catch (Exception)
                    {
                        value = null;
                    }
                }
                if (value == null)
                {
                    writer.WriteStartObject();
                    writer.WriteEndObject();
                }
                else
                {
                    WriteObject(writer, value, depth + 1);
                }
            }
        }

        private static void ReadObject(JsonElement json, object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!TryGetProperty(json, f, out JsonElement value))
                {
                    continue;
                }
                if (TryRead(value, f.FieldType, f.GetValue(target), depth, out object result))
                {
                    f.SetValue(target, result);
                }
            }
        }

        private static bool TryGetProperty(JsonElement json, FieldInfo field, out JsonElement value)
        {
            if (json.TryGetProperty(field.Name, out value))
            {
                return true;
            }
            foreach (FormerlySerializedAsAttribute former in field.GetCustomAttributes<FormerlySerializedAsAttribute>(false))
            {
                if (json.TryGetProperty(former.oldName, out value))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool TryRead(JsonElement json, Type type, object current, int depth, out object result)
        {
            result = null;
            JsonValueKind kind = json.ValueKind;
            if (kind == JsonValueKind.Null || kind == JsonValueKind.Undefined)
            {
                return false;
            }
            try
            {
                if (type == typeof(string))
                {
                    result = kind == JsonValueKind.String ? json.GetString() : json.GetRawText();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (kind == JsonValueKind.True || kind == JsonValueKind.False)
                    {
                        result = json.GetBoolean();
                        return true;
                    }
                    if (kind == JsonValueKind.Number)
                    {
                        result = json.GetDouble() != 0.0;
                        return true;
                    }
                    if (kind == JsonValueKind.String && bool.TryParse(json.GetString(), out bool parsed))
                    {
                        result = parsed;
                        return true;
                    }
                    return false;
                }
                if (type.IsEnum)
                {
                    if (kind == JsonValueKind.Number)
                    {
                        result = Enum.ToObject(type, json.TryGetInt64(out long l) ? l : (long)json.GetDouble());
                        return true;
                    }
                    if (kind == JsonValueKind.String)
                    {
                        result = Enum.Parse(type, json.GetString(), true);
                        return true;
                    }
                    return false;
                }
                if (type.IsPrimitive)
                {
                    return TryReadNumber(json, type, out result);
                }
                if (ElementType(type) is Type element)
                {
                    if (kind != JsonValueKind.Array)
                    {
                        return false;
                    }
                    var items = new List<object>();
                    foreach (JsonElement item in json.EnumerateArray())
                    {
                        items.Add(TryRead(item, element, null, depth + 1, out object read) ? read : DefaultOf(element));
                    }
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++)
                        {
                            array.SetValue(items[i], i);
                        }
                        result = array;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (object item in items)
                        {
                            list.Add(item);
                        }
                        result = list;
                    }
                    return true;
                }
                if (kind != JsonValueKind.Object || depth >= MaxDepth)
                {
                    return false;
                }
                object target = current ?? CreateInstance(type);
                ReadObject(json, target, depth + 1);
                result = target;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        private static bool TryReadNumber(JsonElement json, Type type, out object result)
        {
            result = null;
            double number;
            if (json.ValueKind == JsonValueKind.Number)
            {
                if (type != typeof(float) && type != typeof(double))
                {
                    if (type == typeof(ulong) && json.TryGetUInt64(out ulong u))
                    {
                        result = u;
                        return true;
                    }
                    if (json.TryGetInt64(out long l))
                    {
                        result = Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
                        return true;
                    }
                }
                number = json.GetDouble();
            }
            else if (json.ValueKind == JsonValueKind.String)
            {
                number = double.Parse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            else if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
            {
                number = json.GetBoolean() ? 1.0 : 0.0;
            }
            else
            {
                return false;
            }
            result = type == typeof(float) ? (float)number : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            return true;
        }

        private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}
