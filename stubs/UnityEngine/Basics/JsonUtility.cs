// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public or [SerializeField], not [NonSerialized]) over System.Text.Json; object references as instanceID.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        /// <summary>
        /// Instance IDs read back resolve only to objects this class wrote earlier that are still
        /// alive. Unity resolves an ID to any live object.
        /// </summary>
        static readonly Dictionary<int, WeakReference<Object>> refs = new Dictionary<int, WeakReference<Object>>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj.GetType(), obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            object inst = Activator.CreateInstance(type, true);
            ReadObject(Parse(json), type, inst, 0);
            return inst;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            ReadObject(Parse(json), objectToOverwrite.GetType(), objectToOverwrite, 0);
        }

        static JsonObject Parse(string json)
        {
            try { return JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }) as JsonObject ?? throw new ArgumentException("JSON must represent an object type."); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                if (!(typeof(Object).IsAssignableFrom(b) && b.Namespace == "UnityEngine")) chain.Insert(0, b);
            foreach (var b in chain)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                        yield return f;
        }

        static Type ElementType(Type t) => t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            var e = ElementType(t);
            if (e != null) return allowList && Serializable(e, false);
            if (t.IsArray || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void WriteObject(Utf8JsonWriter w, Type t, object v, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                v ??= New(t);
                if (v != null)
                    foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); WriteValue(w, f.FieldType, f.GetValue(v), depth + 1); }
            }
            w.WriteEndObject();
        }

        static object New(Type t) { try { return Activator.CreateInstance(t, true); } catch (Exception) { return null; } }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (!double.IsFinite(d)) d = 0;
                string s = t == typeof(float) ? ((float)d).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
                w.WriteRawValue(s.Contains('.') || s.Contains('E') ? s : s + ".0");
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                var o = v as Object;
                int id = o != null ? o.GetInstanceID() : 0;
                if (id != 0) lock (refs) refs[id] = new WeakReference<Object>(o);
                w.WriteStartObject(); w.WriteNumber("instanceID", id); w.WriteEndObject();
            }
            else if (ElementType(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, e, item, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, t, v, depth);
        }

        static void ReadObject(JsonObject o, Type t, object inst, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Fields(t))
                if (o.TryGetPropertyValue(f.Name, out var n) && n != null)
                    f.SetValue(inst, ReadValue(n, f.FieldType, f.GetValue(inst), depth + 1));
        }

        static object ReadValue(JsonNode n, Type t, object existing, int depth)
        {
            try
            {
                if (ElementType(t) is Type e)
                {
                    if (n is not JsonArray a) return existing;
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                    foreach (var item in a) list.Add((item == null ? null : ReadValue(item, e, null, depth)) ?? Default(e));
                    if (!t.IsArray) return list;
                    var arr = Array.CreateInstance(e, list.Count);
                    list.CopyTo(arr, 0);
                    return arr;
                }
                if (typeof(Object).IsAssignableFrom(t))
                {
                    int id = n is JsonObject ro && ro["instanceID"] is JsonNode idn ? idn.GetValue<int>() : 0;
                    Object found = null;
                    lock (refs) if (id != 0 && refs.TryGetValue(id, out var wr)) wr.TryGetTarget(out found);
                    return found != null && t.IsInstanceOfType(found) ? found : null;
                }
                if (n is JsonObject jo)
                {
                    if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return existing;
                    object inst = existing ?? New(t);
                    if (inst != null) ReadObject(jo, t, inst, depth);
                    return inst;
                }
                if (n is not JsonValue jv) return existing;
                var el = jv.GetValue<JsonElement>();
                if (t == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
                if (t == typeof(bool)) return el.ValueKind == JsonValueKind.True || (el.ValueKind == JsonValueKind.Number && el.GetDouble() != 0);
                if (t.IsEnum)
                    return el.ValueKind == JsonValueKind.String ? (Enum.TryParse(t, el.GetString(), true, out var ev) ? ev : existing) : Enum.ToObject(t, el.TryGetInt64(out long l) ? l : (long)el.GetDouble());
                if (t.IsPrimitive)
                {
                    if (el.ValueKind == JsonValueKind.True || el.ValueKind == JsonValueKind.False) return Convert.ChangeType(el.ValueKind == JsonValueKind.True ? 1 : 0, t);
                    string s = el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
                    if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture), t);
                    if (t == typeof(char)) return (char)long.Parse(s, CultureInfo.InvariantCulture);
                    return decimal.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var m) ? Convert.ChangeType(m, t, CultureInfo.InvariantCulture)
                        : Convert.ChangeType((long)double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                }
                return existing;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidOperationException || ex is InvalidCastException) { return existing; }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : t == typeof(string) ? "" : null;
    }
}
