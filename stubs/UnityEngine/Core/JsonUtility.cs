// Stand-in for UnityEngine.JsonUtility (engine): JSON of public and [SerializeField] fields, nested [Serializable] types, lists, arrays, enums as numbers.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint })) WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var o = Serial.New(type);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            ReadInto(doc.RootElement, objectToOverwrite);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Serial.Fields(obj.GetType())) { w.WritePropertyName(f.Name); WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1); }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (t == typeof(float)) { float f = (float)v; w.WriteNumberValue(float.IsFinite(f) ? f : 0f); }
            else if (t == typeof(double)) { double d = (double)v; w.WriteNumberValue(double.IsFinite(d) ? d : 0d); }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive) w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(t))
            { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0); w.WriteEndObject(); }
            else if (t.IsArray || Serial.IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var x in (IEnumerable)v) WriteValue(w, et, x, depth + 1);
                w.WriteEndArray();
            }
            else if (depth > 10) w.WriteNullValue();
            else WriteObject(w, v ?? Serial.New(t), depth);
        }

        static void ReadInto(JsonElement e, object target)
        {
            foreach (var f in Serial.Fields(target.GetType()))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(target, ReadValue(p, f.FieldType, f.GetValue(target)));
        }

        static object ReadValue(JsonElement e, Type t, object existing)
        {
            var k = e.ValueKind;
            try
            {
                if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : existing;
                if (t == typeof(bool)) return k == JsonValueKind.True ? true : k == JsonValueKind.False ? false : existing;
                if (t.IsEnum) return k == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : k == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : existing;
                if (t.IsPrimitive) return k == JsonValueKind.Number ? System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture) : existing;
                if (typeof(Object).IsAssignableFrom(t)) return existing;
                if (t.IsArray || Serial.IsList(t))
                {
                    if (k != JsonValueKind.Array) return existing;
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(et));
                    foreach (var x in e.EnumerateArray()) list.Add(ReadValue(x, et, et.IsValueType ? Activator.CreateInstance(et) : null));
                    if (!t.IsArray) return list;
                    var a = Array.CreateInstance(et, list.Count); list.CopyTo(a, 0); return a;
                }
                if (k != JsonValueKind.Object) return existing;
                var inst = existing ?? Serial.New(t);
                ReadInto(e, inst);
                return inst;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException) { return existing; }
        }
    }
}
