/*
 * Widens a camera's vertical field of view on screens narrower than 9:16, keeping the design's
 * horizontal view, and recomputes whenever the screen size changes.
 */
using UnityEngine;

/// <summary>
/// 縮小限界時の調整
/// </summary>
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class VertMinusCameraFOV : MonoBehaviour {

    [SerializeField] Camera targetCam;

    private Vector2 prevScreenSize;
    float designFieldOfView = 40;

    void Start() {
        SetFov();
    }

    void Update() {
        if (prevScreenSize != NGUITools.screenSize) {
            SetFov();
        }
    }

    private void SetFov()
    {
        if(targetCam == null)
        {
            return;
        }

        Vector2 size = NGUITools.screenSize;
        const float designAspects = 9f / 16f;
        float ratio = size.x / size.y;
        float nowFOV = designFieldOfView;
        if (ratio < designAspects) {
            float hRad = Mathf.Tan(Mathf.Deg2Rad * designFieldOfView / 2f);
            // For a 1080x2340 screen the ratio is 0.4615, so 40 degrees becomes about 47.8.
            nowFOV = Mathf.Atan(hRad * designAspects / ratio) * Mathf.Rad2Deg * 2f;
        }
        targetCam.fieldOfView = nowFOV;

        // Not reached when targetCam is null, so Update retries every frame.
        prevScreenSize = NGUITools.screenSize;
    }
}
