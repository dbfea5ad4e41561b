// Stand-in only (not Unity API): EngineLoop drives the engine stand-in frame by frame, the way the Unity player
// does: main-thread queue, scene loads, Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // The length of one frame, in seconds of unscaled time.
        public static float FrameTime = 1f / 60f;
        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        internal static bool s_inStep, s_endOfFrame;
        static int s_mainThread;
        // The main thread is the one that runs the frames (any thread before the first frame).
        internal static bool IsMainThread => s_mainThread == 0 || s_mainThread == Environment.CurrentManagedThreadId;
        static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startPending = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> s_destroyQueue = new List<(Object, float)>();
        static readonly HashSet<Object> s_doomed = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        sealed class InvokeEntry
        {
            public MonoBehaviour owner; public string name; public float due; public float rate; public bool dead;
        }

        // Queues work from any thread; it runs on the main thread at the start of the next frame.
        public static void Post(Action action)
        {
            if (action != null) s_posted.Enqueue(action);
        }

        // The player going to the background (paused) and back, as when a plug-in's own page covers it:
        // OnApplicationPause(paused) to every active behaviour.
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in AllObjects(typeof(MonoBehaviour), false))
            {
                var m = Messages.FindFor(mb.GetType(), "OnApplicationPause", paused, out object[] args);
                if (m != null) Messages.Invoke(m, mb, args, mb);
            }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        // Runs frames until done() is true (checked before each frame); between frames it gives other threads
        // (web requests) a moment. False when maxFrames ran out.
        public static bool RunUntil(Func<bool> done, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
                if (s_posted.IsEmpty) Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>
        /// Unlike the Unity player, a frame here sends no FixedUpdate and renders nothing: only the
        /// steps below run, in this order.
        /// </summary>
        public static void Step()
        {
            if (s_inStep) throw new InvalidOperationException("EngineLoop.Step was called from inside a frame.");
            s_inStep = true;
            s_endOfFrame = false;
            s_mainThread = Environment.CurrentManagedThreadId;
            try
            {
                // Time.Advance gets the fixed FrameTime every frame, however much real time has
                // passed, while in the Unity player a frame's time follows the real clock.
                Time.Advance(FrameTime);
                RunDestroys(); // what was destroyed between two frames goes before this one starts
                for (int n = s_posted.Count; n > 0 && s_posted.TryDequeue(out var a); n--) Messages.Guard(a);
                SceneManager.ProcessPendingLoads();
                RunStarts();
                foreach (var mb in s_behaviours.ToArray())
                    if (mb.m_started && mb.m_onEnabled && mb.IsAlive && !IsDoomed(mb)) Messages.Send(mb, "Update");
                RunInvokes();
                CoroutineRunner.Tick(false);
                foreach (var mb in s_behaviours.ToArray())
                    if (mb.m_started && mb.m_onEnabled && mb.IsAlive && !IsDoomed(mb)) Messages.Send(mb, "LateUpdate");
                s_endOfFrame = true;
                CoroutineRunner.Tick(true);
                RunDestroys();
                s_behaviours.RemoveAll(mb => mb.m_destroyed);
            }
            finally
            {
                s_inStep = false;
                s_endOfFrame = false;
            }
        }

        // Destroys every object, clears the scenes (and their builders), the queues, the registered assets, the
        // loaded bundles, PlayerPrefs and the clock: a clean start for the next test.
        public static void Reset()
        {
            s_mainThread = Environment.CurrentManagedThreadId;
            while (s_posted.TryDequeue(out _)) { }
            for (int pass = 0; pass < 5; pass++)
            {
                CoroutineRunner.Clear();
                s_invokes.Clear();
                s_destroyQueue.Clear();
                SceneManager.DestroyAll();
                Resources.ClearRegistered();
                foreach (var so in s_scriptables.ToArray()) so.DestroyNow();
                bool any = false;
                foreach (var _ in SceneManager.AllRoots()) { any = true; break; }
                if (!any && s_scriptables.Count == 0) break;
            }
            CoroutineRunner.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_doomed.Clear();
            s_behaviours.Clear();
            s_startPending.Clear();
            s_scriptables.Clear();
            while (s_posted.TryDequeue(out _)) { }
            AssetBundle.UnloadAllAssetBundles(true);
            PlayerPrefs.DeleteAll();
            SceneManager.ResetScenes();
            Time.ResetClock();
            Debug.ResetLogger();
            QuitRequested = false;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && s_startPending.Count > 0; pass++)
            {
                var list = s_startPending.ToArray();
                s_startPending.Clear();
                bool any = false;
                foreach (var mb in list)
                {
                    if (mb.m_destroyed || mb.m_started || IsDoomed(mb)) continue;
                    if (!mb.m_onEnabled || !mb.IsAlive) { s_startPending.Add(mb); continue; }
                    mb.m_started = true;
                    any = true;
                    Messages.Send(mb, "Start");
                }
                if (!any) break;
            }
        }

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            s_behaviours.Add(mb);
            s_startPending.Add(mb);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj.m_destroyed || obj.m_destroying) return;
            s_destroyQueue.Add((obj, Time.time + t));
            if (t <= 0f) s_doomed.Add(obj);
        }

        // Marked by Destroy for the end of this frame: no Start, Update or LateUpdate any more.
        static bool IsDoomed(MonoBehaviour mb)
        {
            if (s_doomed.Count == 0) return false;
            if (s_doomed.Contains(mb)) return true;
            for (var t = mb.transform; t is not null; t = t.m_parent) if (s_doomed.Contains(t.m_go)) return true;
            return false;
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = new List<Object>();
                s_destroyQueue.RemoveAll(e =>
                {
                    if (e.obj.m_destroyed) return true;
                    if (e.due > Time.time) return false;
                    due.Add(e.obj);
                    return true;
                });
                if (due.Count == 0) { s_doomed.RemoveWhere(o => o.m_destroyed); return; }
                foreach (var o in due) { o.DestroyNow(); s_doomed.Remove(o); }
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (!mb.IsAlive) return;
            s_invokes.Add(new InvokeEntry { owner = mb, name = name, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            foreach (var e in s_invokes)
                if (e.owner == (object)mb && (name == null || e.name == name)) e.dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (var e in s_invokes)
                if (!e.dead && e.owner == (object)mb && (name == null || e.name == name)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (var e in s_invokes.ToArray())
            {
                if (e.dead) continue;
                if (!e.owner.IsAlive) { e.dead = true; continue; }
                if (Time.time < e.due) continue;
                if (e.rate < 0f) e.dead = true;
                else e.due += Math.Max(e.rate, 1e-5f);
                var m = Messages.FindNoArg(e.owner.GetType(), e.name);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                else Messages.Invoke(m, e.owner, null, e.owner);
            }
            s_invokes.RemoveAll(e => e.dead);
        }

        // ---- finding ----
        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
        {
            foreach (var root in SceneManager.AllRoots())
                foreach (var go in Walk(root, includeInactive)) yield return go;
        }

        static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) yield break;
            yield return go;
            foreach (var ch in go.m_transform.m_children.ToArray())
                foreach (var g in Walk(ch.m_go, includeInactive)) yield return g;
        }

        internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
        {
            if (type == null) yield break;
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            bool wantComp = typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object);
            if (wantGo || wantComp)
                foreach (var go in AllGameObjects(includeInactive))
                {
                    if (wantGo) yield return go;
                    if (wantComp)
                        foreach (var c in go.m_components.ToArray())
                            if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            foreach (var so in s_scriptables.ToArray())
                if (!so.m_destroyed && type.IsInstanceOfType(so)) yield return so;
        }
    }
}
