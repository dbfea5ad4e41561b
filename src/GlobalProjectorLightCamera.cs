/*
 * Forwards the camera's OnPreCull and OnPostRender messages to assignable delegates, and skips any
 * delegate left unassigned.
 */
using UnityEngine;
using System;

public class GlobalProjectorLightCamera : MonoBehaviour
{
    public Action PreCullCallback;
    public Action PostRenderCallback;

    void OnPreCull()
    {
        if (PreCullCallback != null)
            PreCullCallback();
    }

    void OnPostRender()
    {
        if (PostRenderCallback != null)
            PostRenderCallback();
    }
}
