// Stand-in for the Unity engine (UnityEngine): the coroutine scheduler. A coroutine runs to its first yield at
// once, then resumes in a later frame according to what it yielded. Written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineRunner
    {
        internal const int WReady = 0, WFrame = 1, WSeconds = 2, WEndOfFrame = 3, WCustom = 4, WAsync = 5, WChild = 6;
        internal static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method, bool isImplicit)
        {
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_method = method, m_implicit = isImplicit };
            s_running.Add(c);
            Advance(c);
            return c;
        }

        static int NextFrame => Time.frameCount + 1;

        // Runs the coroutine until it yields something to wait for, or ends.
        internal static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.m_done) return;
                if (!c.m_owner.IsAlive) { Stop(c); return; }
                object cur;
                try
                {
                    if (!c.m_routine.MoveNext()) { Finish(c); return; }
                    cur = c.m_routine.Current;
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_owner);
                    Finish(c);
                    return;
                }
                if (c.m_done) return; // stopped from inside
                c.m_waitObj = null;
                c.m_frame = NextFrame;
                switch (cur)
                {
                    case null: c.m_wait = WFrame; return;
                    case WaitForSeconds w: c.m_wait = WSeconds; c.m_until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _:
                        c.m_wait = WEndOfFrame;
                        c.m_frame = EngineLoop.s_inStep && !EngineLoop.s_endOfFrame ? Time.frameCount : NextFrame;
                        return;
                    case CustomYieldInstruction y:
                        bool wait;
                        try { wait = y.keepWaiting; }
                        catch (Exception e) { Debug.LogException(e, c.m_owner); Finish(c); return; }
                        if (!wait) continue;
                        c.m_wait = WCustom; c.m_waitObj = y; return;
                    case Coroutine other:
                        if (other.m_done) continue;
                        WaitOn(c, other); return;
                    case IEnumerator nested:
                        var child = Start(c.m_owner, nested, null, true);
                        if (child.m_done) continue;
                        c.m_child = child;
                        WaitOn(c, child); return;
                    case AsyncOperation op: c.m_wait = WAsync; c.m_waitObj = op; return;
                    default: c.m_wait = WFrame; return;
                }
            }
        }

        static void WaitOn(Coroutine c, Coroutine other)
        {
            c.m_wait = WChild;
            (other.m_waiters ??= new List<Coroutine>()).Add(c);
        }

        static void Finish(Coroutine c)
        {
            if (c.m_done) return;
            c.m_done = true;
            ResumeWaiters(c);
        }

        static void ResumeWaiters(Coroutine c)
        {
            var ws = c.m_waiters;
            c.m_waiters = null;
            if (ws == null) return;
            foreach (var w in ws)
            {
                if (w.m_done || w.m_wait != WChild) continue;
                w.m_child = null;
                w.m_wait = WReady;
                Advance(w);
            }
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null || c.m_done) return;
            c.m_done = true;
            if (c.m_child != null && c.m_child.m_implicit) Stop(c.m_child);
            ResumeWaiters(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_running.ToArray()) if (c.m_owner == (object)owner) Stop(c);
        }

        static bool Ready(Coroutine c)
        {
            if (c.m_wait == WChild) return false;
            if (c.m_wait == WReady) return true;
            if (Time.frameCount < c.m_frame) return false;
            switch (c.m_wait)
            {
                case WSeconds: return Time.time >= c.m_until;
                case WCustom:
                    try { return !((CustomYieldInstruction)c.m_waitObj).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, c.m_owner); Stop(c); return false; }
                case WAsync: return ((AsyncOperation)c.m_waitObj).isDone;
                default: return true;
            }
        }

        // One pass of the frame: the end-of-frame pass resumes only WaitForEndOfFrame, the other pass the rest.
        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in s_running.ToArray())
            {
                if (c.m_done) continue;
                if ((c.m_wait == WEndOfFrame) != endOfFrame) continue;
                if (!c.m_owner.IsAlive) { Stop(c); continue; }
                if (Ready(c)) { c.m_wait = WReady; Advance(c); }
            }
            s_running.RemoveAll(x => x.m_done);
        }

        internal static void Clear()
        {
            foreach (var c in s_running) c.m_done = true;
            s_running.Clear();
        }
    }
}
