// Stand-in for the Unity engine (UnityEngine): blank prefab content. A screen's child objects and serialized
// references come from its prefab, which is engine content and is not written; the engine stand-in gives what a
// prefab would hold as blank objects, so that each screen's own code runs when it opens. An object is blank when it
// stands for a prefab instance whose content isn't shipped: the layer objects that the player places in a scene
// (BlankContent.Create), what Resources.Load gives for a GameObject path that isn't shipped, a clone of a blank
// object, and every object that the rules below create. Under a blank object:
// - a path lookup (Transform.Find) that finds nothing creates the missing children along the path, blank and active;
// - GetComponent of a component type that the object lacks adds one; for an abstract type (UITweener), which the
//   prefab held as one of its concrete classes, the first of those by name; a type that can't be added answers null;
// - a component added to it gets each serialized reference that is still null (public or [SerializeField]
//   instance fields of a GameObject or Component type, in classes of src/) as a blank child named after the field,
//   holding that component (for an abstract type, what GetComponent adds); its other serialized fields that hold nothing get what deserializing a prefab gives
//   them: "" for a string, an empty array or list, a [Serializable] class with its empty fields filled alike.
// Objects that the code creates itself (new GameObject, AddComponent on an object that isn't blank) are not blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;

namespace UnityEngine
{
    public static class BlankContent
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Assembly, HashSet<Type>> s_standInTypes = new Dictionary<Assembly, HashSet<Type>>();
        static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>();

        // Stand-in only: a blank object, as a prefab instance whose content isn't shipped.
        public static GameObject Create(string name)
        {
            var go = new GameObject(name);
            go.m_blank = true;
            return go;
        }

        internal static GameObject CreateChild(Transform parent, string name)
        {
            var go = new GameObject(true) { name = name, m_blank = true };
            go.m_transform.m_parent = parent;
            parent.m_children.Add(go.m_transform);
            go.layer = parent.m_go.layer;
            return go;
        }

        // The type that GetComponent adds under a blank object: the type itself, or for an abstract one (a tweener
        // that the prefab held as TweenScale or TweenAlpha...) its first concrete class by name; else null.
        internal static Type Addable(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type)) return null;
            if (!type.IsAbstract) return CanAdd(type) ? type : null;
            lock (s_concrete)
            {
                if (!s_concrete.TryGetValue(type, out var found))
                    s_concrete[type] = found = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && CanAdd(t))
                        .OrderBy(t => t.FullName, StringComparer.Ordinal).FirstOrDefault();
                return found;
            }
        }

        internal static bool CanAdd(Type type) =>
            type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
            && type != typeof(Transform) && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);

        // Gives a component added to a blank object its missing serialized references.
        internal static void FillReferences(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                if (!IsProjectType(t)) continue;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    Type ft = f.FieldType;
                    if (IsReference(ft))
                    {
                        if (f.GetValue(c) is Object o && o) continue;
                        var r = Reference(c.m_go, f.Name, ft);
                        if (r is not null) f.SetValue(c, r);
                    }
                    else if (f.GetValue(c) == null) f.SetValue(c, Empty(ft, 0));
                }
            }
        }

        // What deserializing a prefab leaves in a serialized field that holds nothing: "" for a string, an empty
        // array or list, and a [Serializable] class with its own empty fields filled the same way.
        static object Empty(Type t, int depth)
        {
            if (depth > 7 || !Cloner.SerializableType(t, 0) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return null;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.Assembly == typeof(Object).Assembly || t.GetConstructor(Fields, null, Type.EmptyTypes, null) == null && !t.IsGenericType) return null;
            object v = Activator.CreateInstance(t, true);
            if (t.IsGenericType) return v;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
                        && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetValue(v) == null)
                        f.SetValue(v, Empty(f.FieldType, depth + 1));
            return v;
        }

        static bool IsReference(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static Object Reference(GameObject owner, string name, Type type)
        {
            // A component reference holds what GetComponent would add: for an abstract type, its first concrete class.
            Type add = type == typeof(GameObject) || type == typeof(Transform) ? type : Addable(type);
            if (add == null) return null;
            // A reference of a type that an object above already holds (and that has references of its own to fill)
            // would nest without end: it is that object's component, as a sub-panel's reference to its owner.
            if (type != typeof(GameObject) && type != typeof(Transform) && HasReferences(add))
                for (var t = owner.m_transform; t is not null; t = t.m_parent)
                {
                    var held = t.m_go.FindComponent(add);
                    if (held?.GetType() == add) return held;
                }
            Transform found = null;
            foreach (var ch in owner.m_transform.m_children) if (ch.m_go.name == name) { found = ch; break; }
            GameObject child = found is null ? CreateChild(owner.m_transform, name) : found.m_go;
            if (type == typeof(GameObject)) return child;
            if (type == typeof(Transform)) return child.m_transform;
            return child.FindComponent(type) ?? child.AddComponent(add);
        }

        static bool HasReferences(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                if (IsProjectType(t))
                    foreach (var f in t.GetFields(Fields))
                        if (IsReference(f.FieldType) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                            && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0) return true;
            return false;
        }

        // Classes of src/, as against the plug-in stand-ins compiled beside them (files under stubs/).
        static bool IsProjectType(Type t)
        {
            HashSet<Type> standIns;
            lock (s_standInTypes)
                if (!s_standInTypes.TryGetValue(t.Assembly, out standIns))
                    s_standInTypes[t.Assembly] = standIns = StandInTypes(t.Assembly);
            for (Type d = t; d != null; d = d.DeclaringType) if (standIns.Contains(d)) return false;
            return true;
        }

        static HashSet<Type> StandInTypes(Assembly assembly)
        {
            var set = new HashSet<Type>();
            string pdb = Path.ChangeExtension(assembly.Location, ".pdb");
            if (string.IsNullOrEmpty(assembly.Location) || !File.Exists(pdb)) return set;
            using var stream = File.OpenRead(pdb);
            using var provider = MetadataReaderProvider.FromPortablePdbStream(stream);
            var reader = provider.GetMetadataReader();
            foreach (var h in reader.MethodDebugInformation)
            {
                var info = reader.GetMethodDebugInformation(h);
                if (info.Document.IsNil) continue;
                string file = reader.GetString(reader.GetDocument(info.Document).Name).Replace('\\', '/');
                if (!file.Contains("/stubs/")) continue;
                try { set.Add(assembly.ManifestModule.ResolveMethod(MetadataTokens.GetToken(h.ToDefinitionHandle())).DeclaringType); }
                catch (ArgumentException) { }
            }
            return set;
        }
    }
}
