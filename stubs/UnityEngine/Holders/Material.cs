// Stand-in for the Unity engine (UnityEngine): Material and Shader, holders of their named properties. Written from the project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps shaders and material property values in memory: Shader.Find makes and caches one
    /// Shader per name, PropertyToID gives each new name the next id from 1 upward, and Material
    /// keeps floats, colours, textures, offsets and scales in separate dictionaries keyed by those
    /// ids, which its copy constructor duplicates.
    /// </summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        Shader(string shaderName) { name = shaderName; }

        /// <summary>The shader of that name; every name answers, the same object each time.</summary>
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name no shader has; here any non-null name
            // makes and caches a new Shader, so a misspelt shader name never shows up as null.
            if (name == null) return null;
            lock (s_byName)
            {
                if (!s_byName.TryGetValue(name, out Shader s)) s_byName[name] = s = new Shader(name);
                return s;
            }
        }

        /// <summary>A number that stands for a property name, the same for the same name.</summary>
        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> m_Scales = new Dictionary<int, Vector2>();
        int m_RenderQueue = -1;

        static readonly int s_MainTex = Shader.PropertyToID("_MainTex");
        static readonly int s_Color = Shader.PropertyToID("_Color");

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        /// <summary>A copy holding the same shader and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<int, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<int, Vector2>(source.m_Scales);
            m_RenderQueue = source.m_RenderQueue;
        }

        // Instantiate gives a copy with its own property values.
        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

        public Shader shader { get; set; }

        /// <summary>The queue set on this material, or 2000 (geometry) when none was set.</summary>
        public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; } set { m_RenderQueue = value; } }

        public Color color { get { return GetColor(s_Color); } set { SetColor(s_Color, value); } }
        public Texture mainTexture { get { return GetTexture(s_MainTex); } set { SetTexture(s_MainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(s_MainTex); } set { SetTextureOffset(s_MainTex, value); } }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) { m_Floats[nameID] = value; }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out float v) ? v : 0f;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Colors.TryGetValue(nameID, out Color v) ? v : Color.white;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) { m_Textures[nameID] = value; }
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_Textures.TryGetValue(nameID, out Texture v) ? v : null;

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) { m_Offsets[nameID] = value; }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => m_Offsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero;

        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value) { m_Scales[nameID] = value; }

        /// <summary>No shader declares properties here: a property exists once a value was set for it.</summary>
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) =>
            m_Floats.ContainsKey(nameID) || m_Colors.ContainsKey(nameID) || m_Textures.ContainsKey(nameID) || m_Offsets.ContainsKey(nameID) || m_Scales.ContainsKey(nameID);
    }
}
