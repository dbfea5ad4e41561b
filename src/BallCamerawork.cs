/*
 * Drives the screen camera to follow one ball flight, as one of several preset shots under
 * BallCameraworkManager. The Matches methods let the manager choose shots for a pitch, a hit or a
 * stolen base, and Play binds a BallMover and resets all per-shot state. LateUpdate waits for the
 * delay, then places the camera once and keeps zooming and aiming at the ball until it is over the
 * fence or beyond maxZ. Camera shakes handed in through Shake are applied on top of that tracking,
 * and the unshaken pose is restored at the start of each frame.
 */
using Valvador;
using BRIDEREN;
using BRIDEREN.Ingame;
using UnityEngine;
using System.Collections.Generic;

public class BallCamerawork : MonoBehaviour
{
	[SerializeField] bool pitch;

	[SerializeField] List<PitchResult> pitchResults;

	[SerializeField] List<BRIDEREN.Base> sb;

	[SerializeField] bool hit = true;
	[SerializeField] float minAngle = -90.0f;
	/// <summary>
	/// Horizontal angle in degrees of the shot's camera position around the up axis, measured from
	/// Vector3.back and set in Awake.
	/// </summary>
	float direction;

	[SerializeField] float targetingSpeed = 1.0f;

    [SerializeField] bool canZoomOut = true;

    [SerializeField] float fovHeight = 30.0f;

    [SerializeField] float zoomingSpeed = 10.0f;

	[SerializeField] float delay;
	[SerializeField] float initialFovHeight;

	[SerializeField] bool reposition;
	[SerializeField] Vector3 position;
	[SerializeField] float repositionTime;

	[SerializeField] float maxZ = 1.0f;

	[SerializeField] Rect targetingRect;

	[SerializeField] float minY;

	[SerializeField] bool mirror;

	BallMover ballMover;
	float elaped, repositionRemainTime;

	public bool IsPaused
	{
		get
		{
			// Paused means pauseFrame holds a real frame number, and LateUpdate stops tracking
			// after that frame.
			return pauseFrame < int.MaxValue;
		}

		set
		{
			// Stores the current frame when pausing, so tracking still runs during the frame the
			// pause happened in.
			pauseFrame = value ? Time.frameCount : int.MaxValue;
		}
	}


	bool waiting = true;

	Camera mainCam;
	Transform cam;
	Transform ball;

	Vector3 lastPosition;
	Vector3 lastRotation;

	bool shaked;
	bool shaking;

	int pauseFrame = int.MaxValue;
	Vector3 pos;
	Rect rect;
	Vector3 targetingDelta = Vector3.zero;

	List<EZCameraShake.CameraShakeInstance> shakers = new List<EZCameraShake.CameraShakeInstance>();

	void Awake()
	{
		var p = position;
		if(!reposition)
		{
			// When the shot does not reposition the camera, a fixed point is used instead of
			// position to work out direction.
			p = new Vector3(-0.1375588f, 1.033539f, 6.495831f);
		}
		p.y = 0f;
		p.z += 1f;

		direction = Vector3.SignedAngle(Vector3.back, p, Vector3.up);
		// The mover is only set by Play, so the component stays disabled until a shot is played.
		if (ballMover == null)
			enabled = false;
	}

	public bool MatchesPitch(PitchResult pitchResult)
	{
		// An empty or unset pitchResults list matches every pitch result, as long as pitch is set.
		return pitch && (pitchResults == null || pitchResults.Count == 0 || pitchResults.Contains(pitchResult));
	}

	public bool MatchesSB(Base b)
	{
		return sb != null && sb.Contains(b);
	}

	public bool MatchesHit(float launchAngle, float leftDirection, float rightDirection)
	{
		if (launchAngle < minAngle)
			return false;
		// A shot whose direction falls inside the gap around the ball's direction is rejected; for
		// example a direction of 20 with a gap of 8 gives 12 to 28, so a shot at 15 does not
		// match.
		if (direction > leftDirection && direction < rightDirection)
			return false;
		return hit;
	}

	public void Play(BallMover ballMover)
	{
		this.ballMover = ballMover;

		enabled = true;
		elaped = 0f;
		mainCam = MgrIngame.Instance.ScreenCamera;
		cam = mainCam.transform;
		ball = ballMover.transform;
		waiting = true;

		shaked = false;
		shaking = false;
		shakers.Clear();
		targetingDelta = Vector3.zero;

		// Mirroring flips the camera position across x and the targeting rectangle across the
		// screen; for example x = 0.1 and width = 0.3 become x = 1 − 0.3 − 0.1 = 0.6.
		if (mirror && Random.value < 0.5f)
		{
			pos = new Vector3(-position.x, position.y, position.z);

			rect = targetingRect;
			rect.x = (1.0f - rect.width) - rect.x;
		}
		else
		{
			pos = position;
			rect = targetingRect;
		}

		IsPaused = false;
	}

	public void Stop()
	{
		enabled = false;
		ballMover = null;
	}

	void LateUpdate()
    {
		if (shaked)
		{
			// Undoes last frame's shake offset before tracking so that shake offsets do not pile
			// up on the camera pose.
			cam.position = lastPosition;
			cam.eulerAngles = lastRotation;
			shaked = false;
		}

		if (Time.frameCount <= pauseFrame && elaped >= delay)
		{
			var position = ball.position;
			// Keeps the aim point from going below minY.
			position.y = Mathf.Max(position.y, minY);

			if (waiting)
			{
				// On the first tracking frame the camera is fetched again, then either moved to
				// pos at once or eased toward it over repositionTime, and zoomed and aimed with no
				// easing.
				mainCam = MgrIngame.Instance.ScreenCamera;
				cam = mainCam.transform;
				waiting = false;

				if (reposition)
				{
					if(repositionTime > 0f)
					{
						repositionRemainTime = repositionTime;
					}
					else
					{
						cam.position = pos;
					}
				}
					
				if (initialFovHeight > 0f)
					CameraUtils.AutoZoom(mainCam, position, initialFovHeight, 0f, true);

				CameraUtils.Target(mainCam, position, rect, 0f);
			}

			if(repositionRemainTime > 0f)
			{
				// Divides the step by the remaining time, so the camera closes the gap at an even
				// rate and reaches pos when the time runs out.
				cam.position = Vector3.Lerp(cam.position, pos, Mathf.Clamp01(Time.deltaTime / repositionRemainTime));
				repositionRemainTime -= Time.deltaTime;
			}

			if (!ballMover.IsOverFence && (position.z < maxZ))
			{
				CameraUtils.AutoZoom(mainCam, position, fovHeight, zoomingSpeed, canZoomOut);

				var prevForward = mainCam.transform.forward;
				var result = CameraUtils.Target(mainCam, position, rect, targetingSpeed);
				if (!result)
				{
					// When aiming does not succeed, the camera keeps turning with its last change,
					// scaled by 0.7 each frame, so the motion fades out instead of stopping at
					// once.
					targetingDelta = targetingDelta * 0.7f;
					mainCam.transform.forward = prevForward + targetingDelta;
				}
				else
				{
					targetingDelta = mainCam.transform.forward - prevForward;
				}
			}
		}

		if (shaking)
		{
			// Saves the tracked pose, which the next frame restores before tracking again.
			lastPosition = cam.position;
			lastRotation = cam.eulerAngles;

			var posAddShake = Vector3.zero;
			var rotAddShake = Vector3.zero;
			// Walks the list backwards so that finished shakes can be removed while iterating.
			for (int i = shakers.Count - 1; i >= 0; --i)
			{
				var s = shakers[i];
				if (s.CurrentState == EZCameraShake.CameraShakeState.Inactive)
				{
					shakers.RemoveAt(i);
				}
				else
				{
					posAddShake += EZCameraShake.CameraUtilities.MultiplyVectors(s.UpdateShake(), s.PositionInfluence);
					rotAddShake += EZCameraShake.CameraUtilities.MultiplyVectors(s.UpdateShake(), s.RotationInfluence);
				}
			}

			cam.position = lastPosition + posAddShake;
			cam.eulerAngles = lastRotation + rotAddShake;
			shaked = true;
			// Shaking turns off once every shake is finished, but shaked stays set so the next
			// frame still restores the pose.
			shaking = shakers.Count > 0;
		}

		elaped += Time.deltaTime;
	}

	/// <summary>
	/// Begin camera shake
	/// </summary>
	public void Shake(EZCameraShake.CameraShakeInstance shaker)
	{
		shakers.Add(shaker);
		shaking = true;
	}
}
