// Stand-in for the Unity engine (UnityEngine): blank prefab content. A screen's child objects and serialized
// references come from its prefab, which is engine content and is not written; the engine stand-in gives what a
// prefab would hold as blank objects, so that each screen's own code runs when it opens. An object is blank when it
// stands for a prefab instance whose content isn't shipped: the layer objects that the player places in a scene
// (BlankContent.Create), what Resources.Load gives for a GameObject path that isn't shipped, a clone of a blank
// object, and every object that the rules below create. Under a blank object:
// - a path lookup (Transform.Find) that finds nothing creates the missing children along the path, blank and active;
// - GetComponent of a component type that the object lacks adds one; for an abstract type (UITweener), which the
//   prefab held as one of its concrete classes, the first of those by name; a type that can't be added answers null;
//   the prefab held it since its instance was made, so on an active object its Start has run when it is answered;
//   a component of a subclass added later takes that one's place with its fields (the prefab held the subclass);
// - a component added to it gets each serialized reference that is still null (public or [SerializeField]
//   instance fields of a GameObject or Component type, in classes of src/) as a blank child named after the field,
//   holding that component, or the component of that type that an object above holds (a page's screen) unless a
//   lookup added that one; an abstract type is held as its first concrete class by name; a
//   reference to a script of src/ that another script of the same prefab instance also holds under that field
//   name, beside the owner or an object above it, is the same object (sub-panels point at their sibling sub-panels), so the children of one
//   component are placed before their own references are filled; its other serialized
//   fields that hold nothing get what deserializing a prefab gives them: "" for a string, an empty array or list
//   (a list of art that isn't shipped, such as the team logos' meshes, holds blank placeholders: missing art is
//   blank), a [Serializable] class with its empty fields filled alike and its references as blank children of a
//   child named after the field (the result banner's my/teamLogo); a list of Spine skeletons (characters, art
//   that isn't shipped) holds blank ones, as a list of the game's art would.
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
    public static partial class BlankContent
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

        // The component c of a subclass takes the place of the one that a lookup added for its base class, with
        // that one's field values; the old one is gone without its messages, as it never stood in the prefab.
        internal static void TakePlace(Component stood, Component c)
        {
            for (Type t = stood.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) f.SetValue(c, f.GetValue(stood));
            var list = c.m_go.m_components;
            list[list.IndexOf(stood)] = c;
            stood.m_destroyed = true;
        }

        // Gives a component added to a blank object its missing serialized references.
        internal static void FillReferences(Component c)
        {
            var references = new List<(FieldInfo field, GameObject go)>();
            var values = PrefabValues(c);
            foreach (var v in values) Apply(c, v, false);
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                if (!IsProjectType(t)) continue;
                foreach (var f in t.GetFields(Fields))
                {
                    if (!Cloner.IsSerialized(f) || values.Any(v => SetsField(v, f.Name))) continue;
                    Type ft = f.FieldType;
                    if (IsReference(ft))
                    {
                        if (f.GetValue(c) is Object o && o) continue;
                        var go = Place(c.m_go, f.Name, ft);
                        if (go is not null) references.Add((f, go));
                    }
                    else if (ft.IsArray && IsSkeleton(ft.GetElementType()) && f.GetValue(c) is not Array { Length: > 0 })
                        f.SetValue(c, Skeletons(c.m_go, f.Name, ft.GetElementType()));
                    else if (f.GetValue(c) == null) f.SetValue(c, Empty(ft, 0, c.m_go, f.Name));
                }
            }
            // All children placed first: the references they fill in turn find their siblings.
            foreach (var (f, go) in references) f.SetValue(c, Resolve(go, f.FieldType));
            foreach (var v in values) Apply(c, v, true);
        }

        // What a reference of that type points at on the object placed for it: the object, its transform, or the
        // component, added now if it isn't there yet.
        static object Resolve(GameObject go, Type type)
        {
            lock (s_placed) s_placed.Remove(go);
            return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.m_transform : go.FindComponent(type) ?? go.AddComponent(Addable(type));
        }

        // The owner's child of that name; under a blank owner a path lookup makes it when it is missing.
        static GameObject Child(GameObject owner, string name) => owner.m_transform.Find(name).m_go;

        // What deserializing a prefab leaves in a serialized field that holds nothing: "" for a string, an empty
        // array or list, and a [Serializable] class with its own empty fields filled the same way, its references
        // to objects of the prefab as blank children of a child named after the field (owner is the object whose
        // field it is, name the field's name).
        static object Empty(Type t, int depth, GameObject owner, string name)
        {
            if (depth > 7 || !Cloner.SerializableType(t, 0) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return null;
            if (t == typeof(string)) return "";
            if (t.IsArray && IsArt(t.GetElementType()))
            {
                // A list of art (the team logos' meshes...) that isn't shipped: blank placeholders, as many as a list
                // of the game's art holds (one per team, kind or grade).
                var art = Array.CreateInstance(t.GetElementType(), ArtCount);
                for (int i = 0; i < ArtCount; i++) art.SetValue(Activator.CreateInstance(t.GetElementType(), true), i);
                return art;
            }
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.Assembly == typeof(Object).Assembly || t.GetConstructor(Fields, null, Type.EmptyTypes, null) == null && !t.IsGenericType) return null;
            object v = Activator.CreateInstance(t, true);
            if (t.IsGenericType) return v;
            GameObject holder = null;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Fields))
                {
                    if (!Cloner.IsSerialized(f) || f.GetValue(v) != null) continue;
                    if (IsReference(f.FieldType))
                    {
                        holder ??= Child(owner, name);
                        var go = Place(holder, f.Name, f.FieldType);
                        if (go is not null) f.SetValue(v, Resolve(go, f.FieldType));
                    }
                    else f.SetValue(v, Empty(f.FieldType, depth + 1, holder ?? owner, holder is null ? name + "/" + f.Name : f.Name));
                }
            return v;
        }

        const int ArtCount = 32;

        // An engine asset (Mesh...) that can be made blank, as against the objects and components of a layout.
        static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && !IsReference(t) && !t.IsAbstract
            && t.Assembly == typeof(Object).Assembly && t.GetConstructor(Fields, null, Type.EmptyTypes, null) != null;

        // The Spine runtime's skeletons: characters drawn from art that isn't shipped.
        static bool IsSkeleton(Type t) => typeof(Component).IsAssignableFrom(t) && t.Namespace == "Spine.Unity";

        // A list of characters that isn't shipped (the tutorial's navigators): blank ones under a child named after
        // the field, as many as a list of the game's art holds (one per kind, team or grade).
        static Array Skeletons(GameObject owner, string name, Type type)
        {
            GameObject holder = Child(owner, name);
            var list = Array.CreateInstance(type, ArtCount);
            for (int i = 0; i < ArtCount; i++)
            {
                var go = CreateChild(holder.m_transform, i.ToString());
                list.SetValue(go.AddComponent(Addable(type)), i);
            }
            return list;
        }

        static bool IsReference(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        // Objects placed for a reference whose component isn't added yet, with the type they are to hold.
        static readonly Dictionary<GameObject, Type> s_placed = new Dictionary<GameObject, Type>();

        // The object a reference points at: one of the prefab instance named after the field that holds (or is
        // placed to hold) that script of src/, else a child of the owner named after the field.
        static GameObject Place(GameObject owner, string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Transform)) return Child(owner, name);
            // An abstract type (DataPanel) is held as its first concrete class by name, as GetComponent adds it.
            Type add = Addable(type);
            if (add is null) return null;
            // A reference of a type that an object above holds as its prefab's own part (not one that a lookup added)
            // is that component, as a page's reference to the screen that holds it; a blank child would nest without end.
            for (var t = owner.m_transform; t is not null; t = t.m_parent)
                if (t.m_go.FindComponent(type) is Component held && held.GetType() == add && !held.m_blankAdded) return t.m_go;
            // A sibling sub-panel stands beside the owner or beside an object above it within the prefab instance,
            // not inside another sub-panel (two card lists each hold a dataPanel of their own).
            if (IsProjectType(type))
                for (var up = owner.m_transform.m_parent; up is not null && up.m_go.m_blank; up = up.m_parent)
                    foreach (var ch in up.m_children)
                        if (Named(ch.m_go, name, add)) return ch.m_go;
            GameObject child = Child(owner, name);
            if (child.FindComponent(type) is null) lock (s_placed) s_placed[child] = add;
            return child;
        }

        static bool Named(GameObject go, string name, Type type)
        {
            if (go.name != name) return false;
            if (go.FindComponent(type)?.GetType() == type) return true;
            lock (s_placed) return s_placed.TryGetValue(go, out var placed) && placed == type;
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
