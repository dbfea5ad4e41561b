/*
 * Plays back a movement timeline planned ahead for one player. Callers run Init, append segments
 * with Move, WaitForSeconds or WaitUntil, schedule facing changes with RotateTo, and then call
 * Play. Each segment starts where the previous one ends, so Duration is the total of all segments.
 * Update advances ElapsedTime, starts due rotations as a coroutine, and sets the transform and the
 * player's Velocity and Acceleration from the path. While a PlayerSpineTransform is enabled, its
 * glove offset shifts the position, and that shift fades out once tracking stops.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIDEREN.Simulation;

/// <summary>
/// ゲーム内のプレイヤー移動を行う
/// 予め予定された軌道に沿って動く
/// </summary>
public class PlayerMover : MonoBehaviour
{
    /// <summary>
    /// The position used while the path has no segments, and the start point of the first segment.
    /// </summary>
    private Vector3 p0 = Vector3.zero;
    private Vector3 forward0 = Vector3.forward;
    private MultiPath path = new MultiPath();
    private List<Rotation> rotations = new List<Rotation>();
    private struct Rotation
    {
        public float time;
        public Vector3 target;
        public bool fixDirection;
    }

    /// <summary>
    /// The time of the earliest pending rotation, or float.MaxValue when none is pending, so that
    /// Update's check never fires.
    /// </summary>
    private float nextRotationTime = float.MaxValue;
    private Vector3 lastDirection = Vector3.forward;
    private Vector3 nextDelta = Vector3.zero;

    /// <summary>
    /// 540 degrees per second, in radians as Vector3.RotateTowards expects.
    /// </summary>
    private const float rotationSpeed = 540 * Mathf.Deg2Rad;

    private BRIDEREN.Ingame.Player cachedPlayer;
    private BRIDEREN.Ingame.Player player
    {
        get { return cachedPlayer ?? (cachedPlayer = GetComponent<BRIDEREN.Ingame.Player>()); }
    }

    private BRIDEREN.Ingame.PlayerSpineTransform spine;
    private float fixDirectionUntil;

    public float BeginTime { get; set; }
    public float Duration { get; private set; }
    public float ElapsedTime { get; private set; }
    public float TimeRemain { get { return Duration - ElapsedTime; } }
    public Vector3 FinalPosition { get { return path.Count == 0 ? p0 : path.FinalPosition; } }
    public Vector3 FinalVelocity { get { return path.FinalVelocity; } }
    public Vector3 FinalDirection { get { return FinalVelocity.normalized; } }
    public float FinalSpeed { get { return FinalVelocity.magnitude; } }

    public Vector3 GetPositionAt(float time)
    {
        return path.Count == 0 ? p0 : path.GetPositionAtTime(time);
    }

    public Vector3 GetForwardAt(float time)
    {
        // Replays the pending rotations that are due by the given time, each facing from the
        // player's planned position at that rotation toward its target. Rotations already fired by
        // Update are no longer in the list.
        Vector3 forward = forward0;
        for (int i = 0, count = rotations.Count; i < count; i++)
        {
            Rotation r = rotations[i];
            if (r.time > time)
            {
                break;
            }
            forward = (r.target - GetPositionAt(r.time)).normalized;
        }
        return forward;
    }

    public void Init(Vector3? initialPosition = null)
    {
        this.Duration = 0;
        this.ElapsedTime = 0;
        this.BeginTime = 0;
        // Falls back to the player's InitialPosition when no position is given.
        this.p0 = initialPosition ?? player.InitialPosition;
        this.forward0 = transform.forward;
        this.path.Clear();
        this.rotations.Clear();
        this.nextRotationTime = float.MaxValue;
        this.fixDirectionUntil = 0f;
        this.nextDelta = Vector3.zero;
        this.spine = GetComponent<BRIDEREN.Ingame.PlayerSpineTransform>();
        // Stays disabled until Play, so Update does not run while the timeline is being built.
        this.enabled = false;
    }

    public void RotateTo(float time, Vector3 target, bool fixDirection = false)
    {
        rotations.Add(new Rotation { time = time, target = target.XZ(), fixDirection = fixDirection });
        // Keeps rotations in time order, which Update's scan and nextRotationTime rely on.
        rotations.Sort((x, y) => x.time.CompareTo(y.time));
        nextRotationTime = rotations[0].time;
    }

    public void RotateTo(Vector3 target, bool fixDirection = false)
    {
        // Schedules the turn for the current end of the timeline.
        RotateTo(Duration, target, fixDirection);
    }

    public void WaitUntil(float time)
    {
        // Only ever adds time. For Duration 2, WaitUntil(3.5) adds a 1.5 s wait and WaitUntil(1)
        // adds nothing.
        if (time > Duration)
        {
            WaitForSeconds(time - Duration);
        }
    }

    public void WaitForSeconds(float seconds)
    {
        Move(Vector3.zero, Vector3.zero, seconds);
    }

    public void Move(Vector3 velocity, Vector3 acceleration, float seconds)
    {
        // Chains from FinalPosition, so each segment begins where the timeline currently ends.
        Move(new LinearPath(FinalPosition, velocity, acceleration, seconds));
    }

    public void TrimAfter(float duration)
    {
        if (duration < Duration)
        {
            MultiPath newPath = new MultiPath();
            for (int i = 0, count = path.Count; i < count; i++)
            {
                IPath entry = path.Get(i);

                // The time left to keep before the cut. With segments of 1, 2 and 1 s and a cut at
                // 2.5, the first segment is kept whole, the second is shortened to 1.5, and the
                // loop stops before the third.
                float entryDuration = duration - newPath.Duration;
                if (entryDuration <= 0f)
                {
                    break;
                }

                if (entryDuration < entry.Duration)
                {
                    // The segment that crosses the cut must be a LinearPath, and its Duration is
                    // changed on the same object the old path held.
                    var entry2 = entry as LinearPath;
                    entry2.Duration = entryDuration;
                }

                newPath.Add(entry);
            }

            path = newPath;
            Duration = path.Duration;
        }
    }

    public void Translate(Vector3 delta)
    {
        path.Translate(delta);
        // p0 moves as well, so an empty timeline is shifted too.
        p0 += delta;
    }

    public void Move(IPath path)
    {
        this.path.Add(path);
        this.Duration += path.Duration;
    }

    public void Play()
    {
        if (!enabled)
        {
            // Play re-reads the rotation schedule only when the component goes from disabled to
            // enabled. When there is no start delay, it also snaps the player to the path start.
            this.nextRotationTime = rotations.Count == 0 ? float.MaxValue : rotations[0].time;

            if (BeginTime <= 0f)
            {
                transform.position = GetPositionAt(0f);
            }

            enabled = true;
        }
        // Runs on every call, so a rotation coroutine already in progress is stopped even if the
        // timeline was already playing.
        StopAllCoroutines();
    }

    public void Stop()
    {
        player.ResetMovement();
        // Stopping by name matches how Update starts this coroutine, which is also by name.
        StopCoroutine("RotateTarget");
        enabled = false;
    }

    public void FastForward(float time)
    {
        ElapsedTime += time;
    }

    private System.Collections.IEnumerator RotateTarget(Vector3 target)
    {
        // The direction is taken once, from the player's position when the coroutine starts.
        Vector3 direction = (new Vector3(target.x, 0, target.z) - player.transform.position).XZ();
        while (true)
        {
            Quaternion rot = Quaternion.LookRotation(Vector3.RotateTowards(player.transform.forward, direction, rotationSpeed * Time.deltaTime, 0f));
            // Ends once a step no longer changes the rotation, which is when the player faces the
            // target.
            if (player.transform.rotation == rot)
            {
                break;
            }
            player.transform.rotation = rot;
            yield return null;
        }
    }

    void Update()
    {
        // Taken before ElapsedTime advances, so the frame that crosses Duration still runs the
        // snap to the final position below.
        bool isPlaying = ElapsedTime < Duration && ElapsedTime >= BeginTime;

        ElapsedTime += Time.deltaTime;

        if (ElapsedTime >= nextRotationTime)
        {
            int rotationIndex = 0;
            // Finds the last rotation already due; any earlier due rotations are skipped and
            // removed along with it.
            for (int i = 0, count = rotations.Count; i < count; i++)
            {
                if (ElapsedTime >= rotations[i].time)
                {
                    rotationIndex = i;
                }
                else
                {
                    break;
                }
            }

            StopCoroutine("RotateTarget");
            StartCoroutine("RotateTarget", rotations[rotationIndex].target);

            if (rotations[rotationIndex].fixDirection)
            {
                // For 0.3 s, Move keeps reporting the last direction instead of following the
                // path's velocity.
                fixDirectionUntil = ElapsedTime + 0.3f;
            }

            rotations.RemoveRange(0, rotationIndex + 1);

            nextRotationTime = rotations.Count == 0 ? float.MaxValue : rotations[0].time;
        }

        if (isPlaying)
        {
            if (ElapsedTime >= Duration)
            {
                // At the end, the player is placed exactly on the final position and its movement
                // state is cleared.
                player.transform.position = path.FinalPosition;
                player.ResetMovement();
            }
            else
            {
                Move();
            }
        }
    }

    private void Move()
    {
        Vector3 velocity = path.GetVelocityAtTime(ElapsedTime);
        Vector3 basePos = path.GetPositionAtTime(ElapsedTime);
        Vector3 offsetPos = Vector3.zero;
        if (spine != null && spine.enabled)
        {
            // The glove offset's z is applied against the direction of travel. It is also kept in
            // nextDelta so that it can fade out after tracking stops.
            offsetPos = -velocity.normalized * spine.GloveOffset.z;
            nextDelta = offsetPos;
        }
        else if (nextDelta != Vector3.zero)
        {
            float duration = TimeRemain;
            if (duration > 0)
            {
                // Once tracking stops, the remaining shift shrinks in proportion to the time left.
                // For example, 0.2 m left with 0.5 s remaining and a 0.05 s frame removes 0.02 m,
                // leaving 0.18 m applied.
                nextDelta -= nextDelta * Time.deltaTime / TimeRemain;
                offsetPos = nextDelta;
            }
            else
            {
                nextDelta = Vector3.zero;
            }

        }
        transform.position = basePos + offsetPos;
        if (ElapsedTime < fixDirectionUntil)
        {
            velocity = lastDirection * velocity.magnitude;
        }
        else
        {
            // Velocity is turned into the player's own frame, where forward is +Z, before it is
            // handed to the player.
            velocity = Quaternion.FromToRotation(player.transform.forward, Vector3.forward) * velocity;
            lastDirection = velocity.normalized;
        }
        // Acceleration is the change in speed since the last frame divided by the frame time.
        player.Acceleration = (velocity.magnitude - player.Velocity.magnitude) / Time.deltaTime;
        player.Velocity = velocity;
    }
}
