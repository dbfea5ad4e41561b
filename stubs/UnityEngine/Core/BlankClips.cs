// Stand-in for the Unity engine (UnityEngine): the events of blank animation clips. A clip is art that isn't shipped:
// it plays as a clip of no length (played from its end, it raises nothing). The events it holds name methods of the
// code; they ship as plain data (Resources/BlankContent/clips.json: the handler's class, the state, or none for the
// default state that plays when the object becomes active, and the methods in the clip's order). When an Animator
// plays a listed state, or a listed handler on a blank object becomes active for its default state, the methods are
// sent at the next frame to the handler's object, as Unity sends a clip's events to the scripts of its animator's
// object. Where blank content gives the animator as a child named after a field of the screen, they still reach the
// handler above it or beside it (in the prefab they share one object).
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    internal static class BlankClips
    {
        sealed class Clip
        {
            public string handler;
            public string state;
            public string[] events;
        }

        static List<Clip> s_clips;

        static List<Clip> Clips
        {
            get
            {
                if (s_clips is null)
                {
                    var text = Resources.Load<TextAsset>("BlankContent/clips");
                    s_clips = text is null ? new List<Clip>() : JsonSerializer.Deserialize<List<Clip>>(text.text, BlankContent.s_fieldsJson);
                }
                return s_clips;
            }
        }

        // The animator plays a state: the clip listed for it with a handler on the animator's object, or the nearest
        // one above it or beside an object above it (where blank content placed both as fields of one screen).
        internal static void Play(Animator animator, string state)
        {
            for (var t = animator.m_go.m_transform; t is not null; t = t.m_parent)
            {
                if (Handler(t.m_go, state) is Clip own)
                {
                    Raise(t.m_go, own);
                    return;
                }
                foreach (var ch in t.m_children)
                    if (Handler(ch.m_go, state) is Clip clip)
                    {
                        Raise(ch.m_go, clip);
                        return;
                    }
            }
        }

        static Clip Handler(GameObject go, string state)
        {
            foreach (var c in go.m_components)
                foreach (var clip in Clips)
                    if (clip.state == state && clip.handler == c.GetType().Name) return clip;
            return null;
        }

        // A handler on a blank object became active: its default state plays.
        internal static void PlayDefault(MonoBehaviour handler)
        {
            if (!handler.m_go.m_blank) return;
            foreach (var clip in Clips)
                if (clip.state is null && clip.handler == handler.GetType().Name) Raise(handler.m_go, clip);
        }

        static void Raise(GameObject go, Clip clip)
        {
            EngineLoop.Post(() =>
            {
                foreach (var name in clip.events)
                    if (go) go.SendMessage(name, SendMessageOptions.DontRequireReceiver);
            });
        }
    }
}
