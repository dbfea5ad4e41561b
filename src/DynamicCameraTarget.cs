/*
 * Supplies the point a relay camera looks at, through a small interface with one ball-following
 * version and one fielder-following version. Both TargetPosition getters keep state between reads.
 * The ball version eases its offset between ball and fielder a little on each read, and the
 * fielder version waits before switching to a newly reported fielder. Because each read advances
 * that easing, how fast it moves depends on how often the property is read.
 */
using UnityEngine;

using SingletonInstance = Valvador.SingletonMonoBehaviour<BRIDEREN.Ingame.IngameSimulator>;

/// <summary>
/// リレーカメラのターゲットとなる位置を計算するための式
/// </summary>
public interface DynamicCameraTarget
{
    float HitAngle { get; }
    bool IsFlyball { get; }
    bool IsOutOfThePark { get; }
    Vector3 TargetPosition { get; }
}

// ボールに注目するカメラのターゲット
public class DynamicTargetBall : DynamicCameraTarget
{
    private BallMover mover;
    private bool inFielder;
    private Vector3 lastCameraTarget;
    private Vector3 camaraTargetOffset = Vector3.zero;

    public DynamicTargetBall(BRIDEREN.Ingame.Ball ball)
    {
        this.mover = ball.Mover;
    }

    public float HitAngle
    {
        get { return mover.LaunchAngle; }
    }

    public bool IsFlyball
    {
        // Any launch angle of 45 or more counts as a fly ball.
        get { return mover.LaunchAngle >= 45; }
    }

    // フェンスを超えているとき
    public bool IsOutOfThePark
    {
        get { return mover.IsOverFence; }
    }

    public Vector3 TargetPosition
    {
        get
        {
            float time = mover.ElapsedTime;
            var fielder = mover.GetFielderAtTime(time);
            Vector3 ballPosition = mover.GetPositionAtTime(time);

            // After the camera follow end time, the target freezes at the last value computed,
            // which is the zero vector if nothing has been computed yet.
            if (mover.CameraFollowEndTime < time)
            {
                return lastCameraTarget;
            }

            if (fielder == null)
            {
                // On the first read after the ball leaves a fielder, the offset starts at the gap
                // between the old target and the ball, so the target does not jump.
                if (inFielder)
                {
                    inFielder = false;
                    camaraTargetOffset = lastCameraTarget - ballPosition;
                }

                float length = camaraTargetOffset.magnitude;
                // The offset shrinks by 0.1 on each read until it is gone: 0.35 becomes 0.25, then
                // 0.15, then 0.05, then zero.
                if (length > 0.1f)
                {
                    camaraTargetOffset *= (length - 0.1f) / length;
                }
                else
                {
                    camaraTargetOffset = Vector3.zero;
                }

                lastCameraTarget = ballPosition + camaraTargetOffset;
            }
            else
            {
                Vector3 fielderPosition = fielder.transform.position;
                if (!inFielder)
                {
                    inFielder = true;
                    // When a fielder takes the ball, the ball's offset from that fielder is kept
                    // fixed while the target follows the fielder.
                    camaraTargetOffset = ballPosition - fielderPosition;
                }

                lastCameraTarget = fielderPosition + camaraTargetOffset;
            }

            return lastCameraTarget;
        }
    }
}

// 野手を注目するカメラのターゲット
public class DynamicTargetFielder : DynamicCameraTarget
{
    /// <summary>
    /// The number of seconds a newly reported fielder must stay current before the target switches
    /// to them.
    /// </summary>
    public const float DefaultTargetChangeDelay = 0.3f;

    private Transform lastFielder;
    private Transform nextFielder;
    private float changeTime;
    private float targetChangeDelay;

    public DynamicTargetFielder(float targetChangeDelay = DefaultTargetChangeDelay)
    {
        this.targetChangeDelay = targetChangeDelay;
    }

    public float HitAngle
    {
        get { return 0f; }
    }

    public bool IsFlyball
    {
        get { return false; }
    }

    public bool IsOutOfThePark
    {
        get { return false; }
    }

    public Vector3 TargetPosition
    {
        get
        {
            Transform currentFielder = null;
            if (SingletonInstance.Instance.CurrentFielder != null)
            {
                currentFielder = SingletonInstance.Instance.CurrentFielder.Player.transform;
            }

            // The first fielder seen is adopted at once, without the delay.
            if (lastFielder == null)
            {
                lastFielder = currentFielder;
            }
            if (lastFielder != null && lastFielder != currentFielder)
            {
                // A fielder different from the shown one starts a timer, and the switch happens
                // only if that same fielder is still current once changeTime passes. With delay
                // 0.3 and a change seen at 10.0, the switch happens on the first read at or after
                // 10.3.
                if (nextFielder == currentFielder)
                {
                    if (Time.time >= changeTime)
                    {
                        lastFielder = currentFielder;
                    }
                }
                else
                {
                    nextFielder = currentFielder;
                    changeTime = Time.time + targetChangeDelay;
                }
            }
            else
            {
                // When the current fielder matches the shown one again, any pending candidate is
                // dropped.
                nextFielder = lastFielder;
            }

            // When there is no fielder to show, the target is the origin.
            if (lastFielder == null)
            {
                return Vector3.zero;
            }

            return lastFielder.position;
        }
    }
}
