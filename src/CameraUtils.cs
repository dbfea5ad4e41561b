/*
 * Camera helpers for Unity: a struct that snapshots and restores position, rotation and field of
 * view; coroutine factories that animate rotation, zoom and movement; and per-frame functions that
 * steer and zoom a camera toward a target. The animating methods only build an update callback and
 * hand it, with start value, end value and duration, to CoroutineUtils.SmoothDamp or
 * SmoothDampDelta, so the caller must start the returned IEnumerator. Target and AutoZoom do one
 * step per call and scale that step by Time.deltaTime, so they are meant to be called every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CameraUtils
{
    /// <summary>
    /// Value snapshot of a camera's pose and zoom; Get followed later by ApplyTo puts a camera back
    /// to the captured state.
    /// </summary>
    public struct CameraSetting
    {
        public Vector3 position;
        public Quaternion rotation;
        public float fieldOfView;

        public static CameraSetting Get(Camera camera)
        {
            return new CameraSetting()
            {
                position = camera.transform.position,
                rotation = camera.transform.rotation,
                fieldOfView = camera.fieldOfView
            };
        }

        public void ApplyTo(Camera camera)
        {
            camera.transform.position = position;
            camera.transform.rotation = rotation;
            camera.fieldOfView = fieldOfView;
        }
    }

    /// <summary>
    /// Orbits about the world Y axis.
    /// </summary>
    public static IEnumerator RotateAround(Camera camera, Vector3 point, float angle, float duration)
    {
        return RotateAround(camera, point, Vector3.up, angle, duration);
    }

    public static IEnumerator RotateAround(Camera camera, Vector3 point, Vector3 axis, float angle, float duration)
    {
        Transform cameraTransform = camera.transform;
        // The callback treats its argument as an increment and applies it with
        // Transform.RotateAround on each call, so the steps add up to the total angle.
        System.Action<float> onUpdate = (float delta) =>
        {
            cameraTransform.RotateAround(point, axis, delta);
        };
        return CoroutineUtils.SmoothDampDelta(0.0f, angle, duration, onUpdate);
    }

    public static IEnumerator ChangeFieldOfView(Camera camera, float target, float duration)
    {
        // Despite its name, this holds the current field of view, which is the starting value of
        // the tween.
        float to = camera.fieldOfView;
        System.Action<float> onUpdate = (float value) =>
        {
            camera.fieldOfView = value;
        };
        return CoroutineUtils.SmoothDamp(to, target, duration, onUpdate);
    }

    public static IEnumerator MoveTo(Camera camera, Vector3 position, float duration)
    {
        Transform cameraTransform = camera.transform;
        Vector3 from = cameraTransform.position;
        // The tween runs a scalar distance from 0 to diff.magnitude and places the camera that far
        // along the normalized direction; if position equals the start, direction is zero and the
        // camera stays put.
        Vector3 diff = position - from;
        Vector3 direction = diff.normalized;
        var onUpdate = new System.Action<float>((float value) =>
        {
            cameraTransform.position = from + direction * value;
        });
        return CoroutineUtils.SmoothDamp(0.0f, diff.magnitude, duration, onUpdate);
    }

    public static IEnumerator RotateTo(Camera camera, Quaternion to, float duration)
    {
        Transform cameraTransform = camera.transform;
        Quaternion from = cameraTransform.rotation;
        // The start rotation is captured when RotateTo is called, and a 0-to-1 factor slerps from
        // it, so rotation changes made before the coroutine runs are overwritten.
        var onUpdate = new System.Action<float>((float value) =>
        {
            cameraTransform.rotation = Quaternion.Slerp(from, to, value);
        });
        return CoroutineUtils.SmoothDamp(0.0f, 1.0f, duration, onUpdate);
    }

    public static IEnumerator RotateY(Camera camera, float angle, float duration)
    {
        Transform cameraTransform = camera.transform;
        // Transform.Rotate works in local space by default, so each increment turns the camera
        // about its own Y axis.
        System.Action<float> onUpdate = (float delta) =>
        {
            cameraTransform.Rotate(0.0f, delta, 0.0f);
        };
        return CoroutineUtils.SmoothDampDelta(0.0f, angle, duration, onUpdate);
    }

    public static bool Target(Camera camera, Transform target, Rect rect, float rotationSpeed)
    {
        return Target(camera, target.position, rect, rotationSpeed);
    }

    /// <summary>
    /// Turns the camera just enough to bring a world point inside rect, which is given in viewport
    /// coordinates (0 to 1), and returns true when it rotated on this call.
    /// </summary>
    public static bool Target(Camera camera, Vector3 target, Rect rect, float rotationSpeed)
    {
        Vector3 viewPos = camera.WorldToViewportPoint(target);
        // A negative viewport z means the point is behind the camera; in that case offsets are
        // measured from the rect's centre instead of its nearest edge.
        var isBehind = viewPos.z < 0;
        if (!rect.Contains(viewPos) || isBehind)
        {
            Vector3 offset = Vector3.zero;
            // Each offset is the distance past the nearest edge on that axis and zero inside it.
            // For example, viewPos.x 0.9 with xMax 0.7 gives 0.2, so the new forward is the ray
            // through viewport x 0.7, putting the point about on the rect's edge.
            if (isBehind)
                offset.x = viewPos.x - rect.center.x;
            else if (viewPos.x > rect.xMax)
                offset.x = viewPos.x - rect.xMax;
            else if (viewPos.x < rect.xMin)
                offset.x = viewPos.x - rect.xMin;
            if (isBehind)
                offset.y = viewPos.y - rect.center.y;
            else if (viewPos.y > rect.yMax)
                offset.y = viewPos.y - rect.yMax;
            else if (viewPos.y < rect.yMin)
                offset.y = viewPos.y - rect.yMin;

            if (offset.magnitude > 0.0001f || isBehind)
            {
                const float DEG2RAD = (float)System.Math.PI / 180.0f;
                Transform cameraTransform = camera.transform;
                Vector3 before = cameraTransform.forward;
                // The ray is built from the camera before it is rotated; for a point behind the
                // camera, the direction is negated.
                Vector3 point = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f) + offset).direction;
                if (viewPos.z < 0)
                    point *= -1.0f;
                if (rotationSpeed > 0)
                {
                    // Vector3.Angle returns degrees, so the angle is converted to radians to match
                    // RotateTowards, whose step is therefore rotationSpeed radians per second,
                    // clamped so it does not overshoot.
                    float angle = Vector3.Angle(before, point) * DEG2RAD;
                    cameraTransform.forward = Vector3.RotateTowards(before, point, Mathf.Min(angle, Time.deltaTime * rotationSpeed), 0.1f);
                }
                else
                    cameraTransform.forward = point;
                return true;
            }
        }
        return false;
    }

    public static void AutoZoom(Camera camera, Transform target, float fovLength, float zoomSpeed, bool canZoomOut)
    {
        AutoZoom(camera, target.position, fovLength, zoomSpeed, canZoomOut);
    }

    public static void AutoZoom(Camera camera, Vector3 target, float fovLength, float zoomSpeed, bool canZoomOut)
    {
        float distance = Vector3.Distance(target, camera.transform.position);
        float fov = camera.fieldOfView;
        // This is the field of view, in degrees, that spans fovLength at the target's distance:
        // fovLength 10 at distance 5 gives 2·atan(5/5) = 90 degrees.
        float target_fov = Mathf.Atan2(fovLength * 0.5f, distance) * Mathf.Rad2Deg * 2;
        // Widening happens only when canZoomOut is set, while narrowing is always allowed. A
        // positive zoomSpeed moves at most zoomSpeed degrees per second without passing the
        // target; zero or less snaps straight to it.
        if (target_fov > fov)
        {
            if (canZoomOut)
            {
                if (zoomSpeed > 0f)
                    camera.fieldOfView = Mathf.Min(target_fov, fov + Time.deltaTime * zoomSpeed);
                else
                    camera.fieldOfView = target_fov;
            }
        }
        else
        {
            if (zoomSpeed > 0f)
                camera.fieldOfView = Mathf.Max(target_fov, fov - Time.deltaTime * zoomSpeed);
            else
                camera.fieldOfView = target_fov;
        }
    }
}
