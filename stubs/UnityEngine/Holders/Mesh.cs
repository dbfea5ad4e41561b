// Stand-in for the Unity engine (UnityEngine): Mesh and MeshFilter, holders of geometry. Written from the project's callers.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }
}
