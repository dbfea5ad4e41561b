// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts (lifetime messages,
// coroutines, Invoke). Written from the project's callers.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnabled;   // OnEnable ran and OnDisable has not

        public static void print(object message) => Debug.Log(message);

        internal override void EngineActivate()
        {
            if (m_destroyed) return;
            if (!m_awoken)
            {
                m_awoken = true;
                EngineLoop.AddBehaviour(this);
                Messages.Send(this, "Awake");
                if (!IsAlive || !m_go.activeInHierarchy) return;
            }
            if (m_enabled && !m_onEnabled)
            {
                m_onEnabled = true;
                Messages.Send(this, "OnEnable");
                if (m_onEnabled) BlankClips.PlayDefault(this);
            }
        }

        internal override void EngineDeactivate()
        {
            if (!m_onEnabled) return;
            m_onEnabled = false;
            Messages.Send(this, "OnDisable");
        }

        internal override void EngineDestroy()
        {
            CoroutineRunner.StopAll(this);
            EngineLoop.CancelInvokes(this, null);
            if (m_awoken) Messages.Send(this, "OnDestroy");
            CoroutineRunner.StopAll(this);
            EngineLoop.CancelInvokes(this, null);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutineNamed(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            if (!CanStart()) return null;
            MethodInfo m = Messages.FindFor(GetType(), methodName, value, out object[] args);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object r;
            try { r = m.Invoke(this, args); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            return StartCoroutineNamed((IEnumerator)r, methodName);
        }

        Coroutine StartCoroutineNamed(IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!CanStart()) return null;
            return CoroutineRunner.Start(this, routine, name, false);
        }

        bool CanStart()
        {
            if (!IsAlive) return false;
            if (!m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return false;
            }
            return true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in CoroutineRunner.s_running.ToArray())
                if (!c.m_done && c.m_owner == (object)this && c.m_routine == routine) CoroutineRunner.Stop(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == (object)this) CoroutineRunner.Stop(routine);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in CoroutineRunner.s_running.ToArray())
                if (!c.m_done && c.m_owner == (object)this && c.m_method == methodName) CoroutineRunner.Stop(c);
        }

        public void StopAllCoroutines() => CoroutineRunner.StopAll(this);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvokes(this, methodName ?? "");
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName ?? "");
    }
}
