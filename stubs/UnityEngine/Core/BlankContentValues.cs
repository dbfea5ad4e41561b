// Stand-in for the Unity engine (UnityEngine): the values of blank prefab content that a blank can't tell (a count,
// a name list, a step count, two fields that are one object), shipped as data in Resources/BlankContent/prefabs.json.
// Its top level names the class of a component; when a component of that class is added to a blank object, before
// its Awake, each property of its entry either names a field of it and sets it (a path from the component's object
// for a reference, the list of paths of its objects for a list of references, else the JSON value), or is a path
// under the component's object: a list of names makes blank children there, an object adds the components it names
// there (at a reference field's name, the object that field points at), each with its own entry read the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class BlankContent
    {
        static readonly Lazy<JsonElement> s_prefabs = new Lazy<JsonElement>(() =>
            JsonDocument.Parse(Resources.Load<TextAsset>("BlankContent/prefabs")?.text ?? "{}").RootElement);
        // JSON read onto the fields of plain classes (the data files of blank content), one set of options for all reads.
        internal static readonly JsonSerializerOptions s_fieldsJson = new JsonSerializerOptions { IncludeFields = true };
        static readonly Dictionary<(Assembly, string), Type> s_named = new Dictionary<(Assembly, string), Type>();
        // Entries for the components that a path entry adds to that object.
        static readonly Dictionary<GameObject, JsonElement> s_pending = new Dictionary<GameObject, JsonElement>();

        // The entries of the data file for the component c: its class's own, and the one of the path it was added at.
        static List<JsonElement> PrefabValues(Component c)
        {
            var entries = new List<JsonElement>();
            string name = c.GetType().Name;
            if (s_prefabs.Value.TryGetProperty(name, out var own)) entries.Add(own);
            lock (s_pending)
                if (s_pending.TryGetValue(c.m_go, out var at) && at.TryGetProperty(name, out var here)) entries.Add(here);
            return entries;
        }

        // Whether the entry sets the field of that name (an object there is a path: what the field points at).
        static bool SetsField(JsonElement entry, string name) =>
            entry.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Object;

        // Applies an entry to the component c: its paths first (fields false), so that the references that c is filled
        // with find what they hold, then its fields.
        static void Apply(Component c, JsonElement entry, bool fields)
        {
            GameObject owner = c.m_go;
            foreach (var p in entry.EnumerateObject())
            {
                FieldInfo f = null;
                for (Type t = c.GetType(); f is null && t != null && SetsField(entry, p.Name); t = t.BaseType) f = t.GetField(p.Name, Fields);
                if (f is not null && fields) f.SetValue(c, Value(owner, f.FieldType, p.Value));
                if (f is not null || fields) continue;
                if (p.Value.ValueKind == JsonValueKind.Array)
                    foreach (var name in p.Value.EnumerateArray()) Child(owner, p.Name + "/" + name.GetString());
                else
                {
                    GameObject at = Child(owner, p.Name);
                    lock (s_pending) s_pending[at] = p.Value;
                    foreach (var k in p.Value.EnumerateObject())
                    {
                        Type type = Named(c.GetType().Assembly, k.Name);
                        if (type is not null && at.FindComponent(type) is null) at.AddComponent(type);
                    }
                    lock (s_pending) s_pending.Remove(at);
                }
            }
        }

        // The component class of that name in the assembly, looked up once.
        static Type Named(Assembly assembly, string name)
        {
            lock (s_named)
            {
                if (!s_named.TryGetValue((assembly, name), out var found))
                    s_named[(assembly, name)] = found = assembly.GetTypes().FirstOrDefault(t => t.Name == name && CanAdd(t));
                return found;
            }
        }

        // A field's value from the data: references are paths from the owner's object, others the JSON value itself (a
        // class's fields by name).
        static object Value(GameObject owner, Type type, JsonElement v)
        {
            if (IsReference(type)) return Resolve(Child(owner, v.GetString()), type);
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
            if (element is null || !IsReference(element)) return JsonSerializer.Deserialize(v.GetRawText(), type, s_fieldsJson);
            var items = v.EnumerateArray().Select(path => Resolve(Child(owner, path.GetString()), element)).ToArray();
            var list = type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(type);
            if (list is Array array) Array.Copy(items, array, items.Length);
            else foreach (var item in items) list.Add(item);
            return list;
        }
    }
}
