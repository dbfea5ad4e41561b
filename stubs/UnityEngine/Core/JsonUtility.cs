// Stand-in for the Unity engine (UnityEngine): JsonUtility. As in Unity, it maps the public fields and the
// [SerializeField] private fields (not properties) of serializable types; enums are numbers; a nested
// serializable class is never null; references to engine objects are written as {"instanceID":n}.
// Written from the project's callers.
#pragma warning disable SYSLIB0050 // the Serializable flags are what Unity goes by
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Type t = obj.GetType();
                if (t.IsPrimitive || t == typeof(string) || t.IsEnum || obj is IEnumerable) { w.WriteStartObject(); w.WriteEndObject(); }
                else WriteObject(w, obj, 0);
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            using var doc = Parse(json);
            object o = NewInstance(type);
            // A JSON text whose root is not an object, such as an array or a number, passes the
            // parse here, leaves the new instance as NewInstance made it and returns it; this
            // differs from Unity, which throws an ArgumentException saying that the JSON must
            // represent an object type.
            Populate(o, doc.RootElement, 0);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using var doc = Parse(json);
            Populate(objectToOverwrite, doc.RootElement, 0);
        }

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static bool IsEngineBase(Type t) =>
            t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // Serialized fields, base class first.
        static List<FieldInfo> FieldsOf(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && !HasSerializeField(f)) continue;
                    if (!Cloner.SerializableType(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            return list;
        }

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (var a in f.GetCustomAttributes(true)) if (a.GetType().Name == "SerializeField") return true;
            return false;
        }

        static object NewInstance(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----
        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (var f in FieldsOf(o.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(o), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            switch (v)
            {
                case bool b: w.WriteBooleanValue(b); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case decimal m: w.WriteNumberValue(m); return;
                case char c: w.WriteNumberValue((int)c); return;
                case ulong ul: w.WriteNumberValue(ul); return;
            }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            Type elem = ElementType(t);
            if (elem != null)
            {
                w.WriteStartArray();
                if (v != null && depth < 10) foreach (var e in (IEnumerable)v) WriteValue(w, e, elem, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? NewInstance(t), depth);
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        // ---- reading ----
        static void Populate(object o, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object || depth > 10) return;
            foreach (var f in FieldsOf(o.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var p)) continue;
                if (Read(p, f.FieldType, depth + 1, out object v)) f.SetValue(o, v);
            }
        }

        static bool Read(JsonElement e, Type t, int depth, out object value)
        {
            value = null;
            try
            {
                if (typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.Null;
                if (e.ValueKind == JsonValueKind.Null)
                {
                    if (t.IsValueType) return false;
                    value = NewInstance(t);
                    return true;
                }
                if (t == typeof(string))
                {
                    value = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                    return true;
                }
                if (t == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) { value = e.GetBoolean(); return true; }
                    return false;
                }
                if (t.IsEnum)
                {
                    if (e.ValueKind == JsonValueKind.Number) { value = Enum.ToObject(t, e.GetInt64()); return true; }
                    if (e.ValueKind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out object ev)) { value = ev; return true; }
                    return false;
                }
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    if (e.ValueKind == JsonValueKind.Number)
                    {
                        value = t == typeof(float) || t == typeof(double) || t == typeof(decimal)
                            ? Convert.ChangeType(e.GetDouble(), t)
                            : e.TryGetInt64(out long l) ? Convert.ChangeType(l, t) : Convert.ChangeType(Math.Truncate(e.GetDouble()), t);
                        return true;
                    }
                    if (e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d))
                    {
                        value = Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t);
                        return true;
                    }
                    return false;
                }
                Type elem = ElementType(t);
                if (elem != null)
                {
                    if (e.ValueKind != JsonValueKind.Array) return false;
                    var items = new List<object>();
                    foreach (var item in e.EnumerateArray())
                        items.Add(Read(item, elem, depth + 1, out object iv) ? iv : (elem.IsValueType ? Activator.CreateInstance(elem) : null));
                    if (t.IsArray)
                    {
                        var a = Array.CreateInstance(elem, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        value = a;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var i in items) list.Add(i);
                        value = list;
                    }
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object) return false;
                object o = NewInstance(t);
                Populate(o, e, depth);
                value = o;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return false;
            }
        }
    }
}
