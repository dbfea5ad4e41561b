// Stand-in for the Unity engine (UnityEngine.Rendering and UnityEngine.Video): src names these namespaces in using
// lines but uses none of their types; each holds one small enum so that the namespace stands. Written from the project's callers.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
}
