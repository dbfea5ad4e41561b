// Stand-in for the Unity engine (UnityEngine): Camera, a holder of its settings that projects points for real
// (perspective or orthographic, from its transform) and renders nothing. Written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();
        float m_Aspect = -1f;

        public Camera() { lock (s_all) s_all.Add(this); }

        /// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                lock (s_all)
                {
                    s_all.RemoveAll(c => c is null || !c.IsAlive);
                    foreach (Camera c in s_all)
                        if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The part of the screen drawn to, in viewport units (0..1).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);

        /// <summary>Width over height of the drawn area, unless set.</summary>
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// With no transform, the camera projects as if it stood at the world origin with no
        /// rotation. In Unity every camera has a transform, so this case does not arise there.
        /// </summary>
        Vector3 Position => transform != null ? transform.position : Vector3.zero;
        Quaternion Rotation => transform != null ? transform.rotation : Quaternion.identity;

        // Half the height of the view at one unit of depth (perspective) or in all (orthographic).
        float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(Rotation) * (position - Position);
            float h = HalfHeight(local.z);
            if (Math.Abs(h) < 1e-7f) h = h < 0f ? -1e-7f : 1e-7f;
            return new Vector3(0.5f + 0.5f * local.x / (h * aspect), 0.5f + 0.5f * local.y / h, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return Position + Rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(PixelX + v.x * pixelWidth, PixelY + v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = pixelWidth, hgt = pixelHeight;
            Vector3 v = new Vector3(w > 0 ? (position.x - PixelX) / w : 0f, hgt > 0 ? (position.y - PixelY) / hgt : 0f, position.z);
            return ViewportToWorldPoint(v);
        }

        float PixelX => rect.x * (targetTexture != null ? targetTexture.width : Screen.width);
        float PixelY => rect.y * (targetTexture != null ? targetTexture.height : Screen.height);

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return orthographic ? new Ray(near, Rotation * Vector3.forward) : new Ray(near, near - Position);
        }
    }
}
