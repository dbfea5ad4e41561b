// Stand-in for the Unity engine (UnityEngine): Collider and BoxCollider, holders of their shape (there is no
// physics world). Written from the project's callers.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider { }
}
