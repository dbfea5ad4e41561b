// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource and AudioListener, holders of their
// settings (nothing is heard). Written from the project's callers.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        float m_Until = -1f;

        /// <summary>True from a play until Stop or until the clip's length has passed in game time (a looping clip plays on).</summary>
        public bool isPlaying => isActiveAndEnabled && (m_Until == float.PositiveInfinity || Time.time < m_Until);

        public void Play()
        {
            if (clip == null) return;
            m_Until = loop ? float.PositiveInfinity : Time.time + clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch));
        }

        public void Stop() { m_Until = -1f; }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            float until = Time.time + clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch));
            if (until > m_Until) m_Until = until;
        }
    }

    public sealed class AudioListener : Behaviour { }
}
