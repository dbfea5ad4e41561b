/*
 * Places NGUI widgets over 3D ground positions by projecting each point through a hidden
 * perspective camera to the screen, then back through the UI camera into the UI plane, plus a
 * fixed offset. OnInitialize must run before any projection or depth call, since it sets both
 * cameras and the offset. Depth rises as a point nears the ground camera. A Spine animation
 * switches between idle and homerun and is slowed while game time runs fast.
 */
using Spine.Unity;
using UnityEngine;

public class Ground2D : IngameObject2D
{
    [SerializeField] private SkeletonAnimation spine;
    private Camera groundCamera;
    private Camera uiCamera;
    private float initTime;

    [SerializeField] private Vector3 cameraPosition = new Vector3(0f, 152f, 83f);
    [SerializeField] private Vector3 cameraRotation = new Vector3(52f, 180f, 0f);
    [SerializeField] private float fieldOfView = 60f;
    [SerializeField] private Vector3 translatePos = new Vector3(0f, 75f, 0f);
    [SerializeField] private float backgroundInterval = 0.5f;

    private Vector3 translate = Vector3.zero;

    private Camera CreateGroundCamera()
    {
        var go = new GameObject("_Ground2DCamera");
        // The camera stays inactive, disabled and renders nothing (culling mask 0), so it serves
        // only for the WorldToScreenPoint math.
        go.SetActive(false);
        var cam = go.AddComponent<Camera>();
        cam.enabled = false;
        cam.transform.position = cameraPosition;
        cam.transform.localEulerAngles = cameraRotation;
        cam.clearFlags = CameraClearFlags.Nothing;
        cam.cullingMask = 0;
        cam.useOcclusionCulling = false;
        cam.allowHDR = false;
        cam.allowMSAA = false;

        var screenSize = NGUITools.screenSize;
        var originalAspect = 0.5625f; // 9:16
        var aspect = screenSize.x / screenSize.y;
        var finalFov = fieldOfView;
        // On screens narrower than 9:16 the field of view is widened to keep the horizontal
        // extent; e.g. aspect 0.5 at 60°: tan 30° ≈ 0.577, ×0.5625/0.5 ≈ 0.650, atan ≈ 33°, giving
        // about 66°.
        if (aspect < originalAspect)
        {
            var value = Mathf.Tan(Mathf.Deg2Rad * fieldOfView * 0.5f);
            finalFov = Mathf.Atan((value * originalAspect) / aspect) * Mathf.Rad2Deg * 2;
        }
        cam.fieldOfView = finalFov;

        return cam;
    }

    private void Update()
    {
        if (spine != null)
        {
            // Above normal speed the animation is slowed in proportion, e.g. timeScale 2 gives
            // 0.5; at 1 or below it stays 1.
            spine.timeScale = 1 / Mathf.Max(Time.timeScale, 1);
        }
    }

    protected override void OnInitialize()
    {
        groundCamera = CreateGroundCamera();
        uiCamera = UICamera.mainCamera;
        // The offset is scaled by the UI root's scale so it matches UI world units.
        translate = Vector3.Scale(translatePos, uiCamera.transform.root.localScale);
    }

    public Vector3 To2DPosition(Vector3 pos3d)
    {
        var pos = uiCamera.ScreenToWorldPoint(groundCamera.WorldToScreenPoint(pos3d));
        pos.z = 0f;
        pos += translate;
        return pos;
    }

    public float GetCameraDistance(Vector3 pos)
    {
        return Vector3.Distance(groundCamera.transform.position, pos);
    }

    public int GetWidgetDepth(Vector3 pos, int adjustment = 0)
    {
        // Nearer points draw on top: distance 250 gives (300 − 250) × 10 = 500; beyond 300 the
        // depth turns negative.
        return Mathf.RoundToInt((300 - GetCameraDistance(pos)) * 10) + adjustment;
    }

    public void UpdateWidgetDepth(UIWidget widget, Vector3 pos, int adjustment = 0)
    {
        widget.depth = GetWidgetDepth(pos, adjustment);
    }

    public void SetPosition(UIWidget widget, Vector3 pos, float width = 0f)
    {
        SetPosition(widget.transform, widget, pos, width);
    }

    public void SetPosition(Transform t, UIWidget widget, Vector3 pos, float width = 0f)
    {
        var position = Ingame.Ground.To2DPosition(pos);
        t.position = position;
        Ingame.Ground.UpdateWidgetDepth(widget, pos);

        if (width > 0f)
        {
            var point = Ingame.Ground.To2DPosition(pos - new Vector3(width * 0.5f, 0f, 0f));
            // Half the requested width, measured in this object's local space, is doubled and
            // divided by the widget's width, so the widget spans that many ground units.
            var localPoint = transform.InverseTransformPoint(point) - transform.InverseTransformPoint(position);
            t.localScale = Vector3.one * ((localPoint.x * 2) / widget.width);
        }
    }

    public void SetIdle()
    {
        if (spine != null)
        {
            spine.AnimationName = "idle";
        }
    }

    public void OnHomerun()
    {
        if (spine != null)
        {
            spine.AnimationName = "homerun";
        }
    }
}
