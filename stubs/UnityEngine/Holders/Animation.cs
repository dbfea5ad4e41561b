// Stand-in for the Unity engine (UnityEngine): Animator and its controller and clip types - holders of the parameter
// values and the state last asked for; no animation is evaluated. A played state's clip is blank: its events, listed as data,
// fire at the next frame (BlankClips). Written from the project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2,
    }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        public float frameRate { get; set; } = 60f;
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>A controller whose clips can be swapped by name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get { return m_Overrides.TryGetValue(name, out AnimationClip c) ? c : null; }
            set { m_Overrides[name] = value; }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>True once the animator has a controller to run.</summary>
        public bool isInitialized => runtimeAnimatorController != null;

        // The state named by the last Play call, with its layer and normalized time.
        string m_StateName;
        int m_StateLayer;
        float m_StateTime;

        T Get<T>(string name) => m_Params.TryGetValue(name, out object v) && v is T t ? t : default(T);

        public bool GetBool(string name) => Get<bool>(name);
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public float GetFloat(string name) => Get<float>(name);
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public int GetInteger(string name) => Get<int>(name);
        public void SetInteger(string name, int value) { m_Params[name] = value; }

        /// <summary>A trigger stays set until reset (no transition ever consumes it).</summary>
        public void SetTrigger(string name) { m_Params[name] = true; }
        public void ResetTrigger(string name) { m_Params[name] = false; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_StateName = stateName;
            m_StateLayer = layer;
            m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            if (m_StateTime < 1f) BlankClips.Play(this, stateName);
        }

        public void StopPlayback() { }

        public int GetLayerIndex(string layerName) => -1;
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight) { }
    }
}
