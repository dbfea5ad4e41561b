// Stand-in for the Unity engine (UnityEngine): how the engine finds and calls script messages (Awake, Update,
// SendMessage and Invoke targets...): by reflection on the instance methods of the script's class and its
// bases, cached per type; an exception thrown by a message is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> s_cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        static bool IsEngineBase(Type t) =>
            t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // Methods of that name taking 0 or 1 parameter, most derived first.
        internal static MethodInfo[] Find(Type type, string name)
        {
            return s_cache.GetOrAdd((type, name), key =>
            {
                var list = new List<MethodInfo>();
                for (Type t = key.Item1; !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(Flags))
                    {
                        if (m.Name != key.Item2 || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                        if (m.IsVirtual && list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue;
                        list.Add(m);
                    }
                }
                return list.ToArray();
            });
        }

        internal static MethodInfo FindNoArg(Type type, string name)
        {
            foreach (var m in Find(type, name)) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // The method that a SendMessage with this value calls, or null.
        internal static MethodInfo FindFor(Type type, string name, object value, out object[] args)
        {
            args = null;
            MethodInfo noArg = null, oneArg = null;
            foreach (var m in Find(type, name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) { noArg ??= m; continue; }
                Type pt = ps[0].ParameterType;
                if (value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value)) oneArg ??= m;
            }
            if (value != null && oneArg != null) { args = new[] { value }; return oneArg; }
            if (noArg != null) return noArg;
            if (oneArg != null) { args = new[] { value }; return oneArg; }
            return null;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args, Object context)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, context); }
            catch (Exception e) { Debug.LogException(e, context); }
            return null;
        }

        // Calls a no-argument message; a message written as IEnumerator (IEnumerator Start) runs as a coroutine.
        internal static void Send(Object target, string name)
        {
            MethodInfo m = FindNoArg(target.GetType(), name);
            if (m == null) return;
            object r = Invoke(m, target, null, target);
            if (r is IEnumerator e && target is MonoBehaviour mb && mb.IsAlive && mb.m_go.activeInHierarchy) mb.StartCoroutine(e);
        }

        internal static void Guard(Action a, Object context = null)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e, context); }
        }
    }
}
