// Stand-in for the Unity engine (UnityEngine): ScriptableObject (a script object that lives outside the scenes).
// Written from the project's callers.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Created();
            return so;
        }

        internal void Created()
        {
            EngineLoop.s_scriptables.Add(this);
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }

        internal override Object CloneAsset()
        {
            var c = (ScriptableObject)base.CloneAsset();
            c.Created();
            return c;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed || m_destroying) return;
            m_destroying = true;
            Messages.Send(this, "OnDisable");
            Messages.Send(this, "OnDestroy");
            m_destroyed = true;
            EngineLoop.s_scriptables.Remove(this);
        }
    }
}
