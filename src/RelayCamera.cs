/*
 * Places a camera a set distance behind a moving target. The camera looks along the line from
 * where it stood when Play was called to that target. It is refreshed in LateUpdate, so it follows
 * movement made earlier in the frame.
 */
using UnityEngine;

/// <summary>
/// 視点の位置調整は
/// DynamicCameraTarget に渡すターゲットオブジェクトを操作
/// </summary>
public class RelayCamera : MonoBehaviour
{
    public float Distance = 15f;
    public float MaxHomeDistance = 70f;

    private DynamicCameraTarget target;
    private Vector3 cameraPosition;

    void LateUpdate()
    {
        SetCameraTransform(target.TargetPosition, cameraPosition, Distance, MaxHomeDistance);
    }

    public void SetCameraTransform(Vector3 target, Vector3 camera, float distance, float maxHomeDistance = 70f)
    {
        // Lowers the target's height in proportion to Distance: with 15 it keeps 85 percent, so y
        // 10 becomes 8.5.
        target.y *= (1 - Distance * 0.01f);
        Vector3 direction = (target - camera).normalized;
        Vector3 cameraPos = target - direction * distance;
        // When the new position would be maxHomeDistance or more from the origin horizontally, the
        // camera keeps its last pose.
        if (MathUtils.DistanceXZ(cameraPos, Vector3.zero) < maxHomeDistance)
        {
            transform.rotation = Quaternion.LookRotation(direction);
            transform.position = cameraPos;
        }
    }

    public void Play(DynamicCameraTarget target)
    {
        this.target = target;
        // This captured position stays the anchor for the view direction in every later frame.
        this.cameraPosition = transform.position;
        enabled = true;
    }

    public void Stop()
    {
        enabled = false;
    }
}
