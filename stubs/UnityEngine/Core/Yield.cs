// Stand-in for the Unity engine (UnityEngine): what a coroutine may yield (YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile, CustomYieldInstruction,
// Coroutine) and AsyncOperation with its resource and asset bundle requests. Written from the project's callers.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_until;
                if (!wait) m_until = -1f;
                return wait;
            }
        }
        public override void Reset() { m_until = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_method;
        internal bool m_done;
        internal bool m_implicit;          // started by a nested "yield return IEnumerator"
        internal int m_wait;               // CoroutineRunner.W*
        internal int m_frame;              // earliest frame of resumption
        internal float m_until;
        internal object m_waitObj;
        internal Coroutine m_child;
        internal System.Collections.Generic.List<Coroutine> m_waiters;
        internal Coroutine() { }
    }

    // An engine job that ends later: scene loads, resource and bundle loads, web requests.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;
        Action<AsyncOperation> m_completed;

        public bool isDone => m_isDone;
        public float progress => m_isDone ? 1f : m_progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        // As in Unity, a handler added after the end is called at once.
        public event Action<AsyncOperation> completed
        {
            add { if (m_isDone) Messages.Guard(() => value(this)); else m_completed += value; }
            remove { m_completed -= value; }
        }

        // Marks the operation done and raises completed (call on the main thread).
        internal void SetDone()
        {
            if (m_isDone) return;
            m_isDone = true;
            m_progress = 1f;
            var c = m_completed; m_completed = null;
            if (c != null)
                foreach (Action<AsyncOperation> h in c.GetInvocationList()) Messages.Guard(() => h(this));
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }

    public class AssetBundleRequest : ResourceRequest { }
}
