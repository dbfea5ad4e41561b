// Stand-in for the Unity engine (UnityEngine): Renderer and its kinds, holders of materials and draw settings
// (nothing is drawn). Written from the project's callers.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Shared.Clone(); }
            set { m_Shared = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copies of the shared materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    var own = new Material[m_Shared.Length];
                    for (int i = 0; i < own.Length; i++)
                        own[i] = m_Shared[i] != null ? new Material(m_Shared[i]) : null;
                    m_Shared = own;
                    m_Instanced = true;
                }
                return (Material[])m_Shared.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = value != null ? new[] { value } : new Material[0]; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;

        /// <summary>Removes the trail's points; there are none to draw.</summary>
        public void Clear() { }
    }
}
