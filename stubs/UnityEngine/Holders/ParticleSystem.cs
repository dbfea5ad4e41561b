// Stand-in for the Unity engine (UnityEngine): ParticleSystem, a holder of its main and emission settings (no particle
// is simulated or drawn). Written from the project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f;
        bool m_Loop = true;
        MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        readonly List<Burst> m_Bursts = new List<Burst>();

        /// <summary>
        /// Play, Stop and Clear do nothing in this stub, unlike Unity, where they start emitting,
        /// stop emitting and remove the live particles.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void Clear() { }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>A view of the system's main settings: writes go to the system itself.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public void SetBurst(int index, Burst burst)
            {
                List<Burst> b = m_System.m_Bursts;
                while (b.Count <= index) b.Add(default(Burst));
                b[index] = burst;
            }
        }

        public struct Burst
        {
            public float time;
            public float count;
            public Burst(float time, float count) { this.time = time; this.count = count; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
