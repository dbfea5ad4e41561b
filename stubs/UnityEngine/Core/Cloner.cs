// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does. A GameObject tree is copied with
// its components; the serialized fields of scripts (public, or [SerializeField]) are copied, lists, arrays and
// [Serializable] classes by value, and references to objects inside the copied tree point at the copies.
#pragma warning disable SYSLIB0050 // the Serializable flags are what Unity goes by
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is null || !original.IsAlive) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_go;
            if (src is null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);

            Transform st = src.m_transform, rt = root.m_transform;
            if (parent is null)
            {
                SceneManager.AddRoot(root, null);
                rt.position = position ?? st.position;
                rt.rotation = rotation ?? st.rotation;
            }
            else
            {
                rt.m_parent = parent;
                parent.m_children.Add(rt);
                if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation ?? Quaternion.identity; }
                else if (worldSpace) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            if (root.activeInHierarchy) GameObject.Propagate(root, true);
            return original is Component oc ? (Object)map[oc] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(true);
            go.name = src.name;
            go.layer = src.layer;
            go.tag = src.tag;
            go.m_activeSelf = src.m_activeSelf;
            go.m_blank = src.m_blank;
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            go.m_transform.localPosition = src.m_transform.localPosition;
            go.m_transform.localRotation = src.m_transform.localRotation;
            go.m_transform.localScale = src.m_transform.localScale;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = go;
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (var ch in src.m_transform.m_children)
            {
                if (ch.m_go.m_destroyed) continue;
                var cc = CloneTree(ch.m_go, map);
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cc.m_transform);
            }
            return go;
        }

        static bool IsEngineBase(Type t) =>
            t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        // Scripts: their serialized fields. Engine components (this assembly): all their state.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(Fields))
                {
                    if (!engine && !IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engine ? 99 : 0));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && !HasAttribute(f, "SerializeField") && !HasAttribute(f, "SerializeReference")) return false;
            return SerializableType(f.FieldType, 0);
        }

        static bool HasAttribute(FieldInfo f, string name)
        {
            foreach (var a in f.GetCustomAttributes(true)) if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") return true;
            return false;
        }

        internal static bool SerializableType(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // An interface-typed field is never copied here, even with SerializeReference; Unity
            // serializes such fields when they carry SerializeReference.
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
            // An array or list whose elements are themselves arrays or lists counts as serialized
            // here; Unity does not serialize such nested collections, and leaves those fields
            // unset in a copy.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.Assembly == typeof(Object).Assembly) return true;
            if (t.IsAbstract || t.IsGenericTypeDefinition) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
            }
            Type t = v.GetType();
            if (t.IsValueType || depth > 8) return v;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (depth < 99 && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !(v is IDictionary) && !(v is Delegate) && t.Assembly != typeof(Object).Assembly)
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Fields))
                        if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
