/*
 * Moves the ball along a time line made of flight paths and of spans where a fielder holds it.
 * AddPath and CatchBy append segments to a MultiPath and each records a FielderHand entry that
 * covers its time span. Init clears everything and Play starts the time line. Each Update advances
 * ElapsedTime, either follows the path with spin or sticks the ball to a hand socket, shows dust
 * at precomputed ground bounces, switches the trail, and returns the ball once Duration has
 * passed.
 */
using Valvador;
using BRIDEREN;
using BRIDEREN.Ingame;
using BRIDEREN.Simulation;
using System.Collections.Generic;
using UnityEngine;

public class BallMover : MonoBehaviour
{
	/// <summary>
	/// Time span [from, to] on the mover's time line, with the fielder holding the ball during it
	/// or null during a free flight.
	/// </summary>
	class FielderHand
	{
		public float from;
		public float to;
		public FielderPlayer fielder;
		public Transform fielderHand;
		public bool batterViewIgnore;

		public BallSpin initialSpin;

		public FielderHand(float from, float duration, FielderPlayer player, BallSpin initialSpin, bool inGlove = false, bool batterViewIgnore = false)
		{
			this.from = from;
			this.to = from + duration;
			this.fielder = player;
			this.batterViewIgnore = batterViewIgnore;
			this.initialSpin = initialSpin;
			if (player != null)
				fielderHand = inGlove ? player.GloveSocket : player.ThrowHandSocket;
		}
	}

	public float Duration { get; private set; }

	public float ElapsedTime { get; private set; }

	public float LaunchAngle { get; private set; }

	public float CameraFollowEndTime { get; set; }

	public BattedBallPath BattedBall { get; private set; }

	/// <summary>
	/// Stays false until a path with a fence crossing is added, because overFenceTime starts at
	/// float.MaxValue.
	/// </summary>
	public bool IsOverFence { get { return ElapsedTime >= overFenceTime; } }

	public bool IsInHand { get { return hand != null; } }

	bool isTrailVisible = false;

	Transform hand = null;
	MultiPath path = new MultiPath();
	List<FielderHand> fielderHands = new List<FielderHand>();
	
	Vector3? hitEffectPosition;

	bool batterViewIgnore = false;
	
	float nextBounceTime = float.MaxValue;

	float overFenceTime = float.MaxValue;

	List<float> bounceTimes = new List<float>();

	bool IsBatterViewIgnore
	{
		get
		{
			return batterViewIgnore;
		}
		set
		{
			if (batterViewIgnore != value)
			{
				batterViewIgnore = value;
				// Moves the ball and its children to or from the batter-view layer, leaving the
				// projector layer untouched.
				ChangeLayersRecursively(transform, LayerMask.NameToLayer(value ? "BatterView Ignore" : "Default"), LayerMask.NameToLayer("GlobalProjectorLayer"));
			}
		}
	}
	void ChangeLayersRecursively(Transform trans, int layer, int ignore)
	{
		// A child on the ignored layer is skipped together with everything below it.
		if (trans.gameObject.layer != ignore)
		{
			trans.gameObject.layer = layer;
			foreach (Transform child in trans)
			{
				ChangeLayersRecursively(child, layer, ignore);
			}
		}
	}

	void SetTrailVisible(bool visible)
	{
		isTrailVisible = visible;
		GetComponent<Ball>().SetTrailVisible(visible);
	}

	void Update()
	{
		ElapsedTime += Time.deltaTime;

		if (ElapsedTime > Duration)
		{
			MgrIngame.Instance.ReturnBall(gameObject);
			hand = null;
		}
		else
		{
			// Passing false returns flight entries too, which carry the spin used below.
			var fhand = GetFielderHand(ElapsedTime, false);
			if (fhand == null || fhand.fielderHand == null)
			{
				hand = null;
			}
			else
			{
				hand = fhand.fielderHand;
			}
			
			IsBatterViewIgnore = fhand != null && fhand.batterViewIgnore;
			var shouldShowTrail = hand == null;
			
			if (hand == null)
			{
				var currentPosition = GetPositionAtTime(ElapsedTime);
				// Spin values are divided by 60 and multiplied by 360 and the frame time to get
				// degrees for this frame, with the second axis negated.
				transform.Rotate(fhand.initialSpin.wb / 60f * Time.deltaTime * 360f, -fhand.initialSpin.ws / 60f * Time.deltaTime * 360f, fhand.initialSpin.wg / 60f * Time.deltaTime * 360f);
				transform.position = currentPosition;

				if (ElapsedTime > nextBounceTime)
				{
					Vector3 velocity;
					try
					{
						velocity = path.GetVelocityAtTime(nextBounceTime);
					}
					catch
					{
						velocity = Vector3.one * 100f;
					}
					// Dust size grows with the ball's speed at the bounce and is clamped; a speed
					// of 30 gives 1.5, which is clamped to 1.2.
					MgrIngame.Instance.ShowDustEffect(currentPosition, Mathf.Clamp(velocity.magnitude * 0.05f, 0.5f, 1.2f));
					
					// Bounce times are used up in order, one per bounce, and MaxValue means no
					// bounce is left.
					if (bounceTimes.Count == 0)
					{
						nextBounceTime = float.MaxValue;
					}
					else
					{
						nextBounceTime = bounceTimes[0];
						bounceTimes.RemoveAt(0);
					}
				}
			}
			if (isTrailVisible != shouldShowTrail)
			{
				SetTrailVisible(shouldShowTrail);
			}
		}
	}

	void LateUpdate()
	{
		if (hand != null)
		{
			// Runs after animation so that the ball sits on the hand socket's final position for
			// the frame.
			transform.position = hand.position;
		}
	}
	
	FielderHand GetFielderHand(float time, bool notNull = true)
	{
		for (int i = 0, max = fielderHands.Count; i < max; ++i)
		{
			var fh = fielderHands[i];
			if (fh.from <= time && fh.to >= time)
			{
				// With notNull set, a span without a fielder gives null instead of its entry.
				if (notNull)
					return fh.fielder != null ? fh : null;
				else
					return fh;
			}
		}
		return null;
	}
	
	Transform GetFielderTransform(float time)
	{
		var fh = GetFielderHand(time);
		return fh != null ? fh.fielderHand : null;
	}

	public FielderPlayer GetFielderAtTime(float time)
	{
		var fh = GetFielderHand(time);
		return fh != null ? fh.fielder : null;
	}

	public Vector3 GetPositionAtTime(float time)
	{
		return path.GetPositionAtTime(time);
	}
	
	public void AddPath(IPath ballPath, float duration, float timeScale = 1.0f)
	{
		var lastDuration = Duration;
		var pathContainer = new PathContainer(ballPath, duration, timeScale);

		BallSpin initialSpin = new BallSpin();
		if (ballPath is BallPath)
		{
			initialSpin = (ballPath as BallPath).GetBallSpinAtTime(0f);
		}
		
		path.Add(pathContainer);
		// The flight gets an entry without a fielder covering its span, so the ball follows the
		// path during it.
		fielderHands.Add(new FielderHand(path.Duration - pathContainer.Duration, pathContainer.Duration, null, initialSpin));

		Duration = path.Duration;
		// Each added path resets the camera follow end to the whole new duration.
		CameraFollowEndTime = Duration;

		MultiBallPath mbPath = null;

		if (ballPath is BattedBallPath)
		{
			mbPath = (MultiBallPath)ballPath;
			BattedBall = (BattedBallPath)ballPath;
		}
		else if (ballPath is ThrowedBallPath)
		{
			mbPath = (MultiBallPath)((ThrowedBallPath)ballPath).OriginalPath;
		}
		
		if (mbPath != null)
		{
			var _bounceTimes = mbPath.CollectGroundBounceTime(duration * timeScale);
			bounceTimes.AddRange(
				_bounceTimes.ConvertAll(_t => lastDuration + _t / timeScale)
				);

			var _overFenceTime = mbPath.OverFenceTime;
			if (_overFenceTime != null)
			{
				overFenceTime = lastDuration + (float)_overFenceTime / timeScale;
			}
		}
	}

	public void CatchBy(FielderPlayer fielder, float until, bool inGlove = false)
	{
		// Holds the ball from the current end of the time line until the given time; if that time
		// is not later, nothing is added.
		var duration = until - Duration;
		if (duration > 0f)
		{
			Vector3 beginPoint;
			if (path.Count == 0)
			{
				var hand = inGlove ? fielder.GloveSocket : fielder.ThrowHandSocket;
				beginPoint = hand.position;
			}
			else
			{
				beginPoint = path.FinalPosition;
			}
			// A path with zero velocity and acceleration keeps the position fixed while the hand
			// entry moves the ball to the socket.
			path.Add(new LinearPath(beginPoint, Vector3.zero, Vector3.zero, duration));

			// When the catcher holds the ball it is moved to the batter-view ignore layer.
			fielderHands.Add(new FielderHand(path.Duration - duration, duration, fielder, new BallSpin(), inGlove, fielder.Role == PlayerRole.C));
			Duration = path.Duration;
		}
	}

	public void Init(Vector3? hitEffectPosition = null)
	{
		hand = null;
		Duration = 0.0f;
		ElapsedTime = 0.0f;
		path.Clear();
		fielderHands.Clear();
		SetTrailVisible(false);
		CameraFollowEndTime = 0f;
		BattedBall = null;
		this.hitEffectPosition = hitEffectPosition;
		
		nextBounceTime = float.MaxValue;
		overFenceTime = float.MaxValue;
		
		bounceTimes.Clear();
	}

	public void Play()
	{
		// Must follow Init and the AddPath or CatchBy calls, because it reads the first segment
		// and the first bounce time.
		ElapsedTime = 0f;

		var hitter = GetFielderHand(ElapsedTime);
		if (hitter == null)
		{
			transform.position = path.InitialPosition;
		}
		else
		{
			transform.position = hitter.fielderHand.position;
		}
		transform.rotation = Quaternion.identity;

		LaunchAngle = 0f;
		if (path.Count > 0)
		{
			var phase = path.Get(0);
			if (phase is PathContainer)
			{
				phase = (phase as PathContainer).Original;
			}

			if (phase is BattedBallPath)
			{
				BattedBall = (BattedBallPath)phase;
				LaunchAngle = BattedBall.Angle;
				
				// Maps the barreled rate around 1, so a rate of 1 gives 1.2, 0.5 gives 1 and 0
				// gives 0.8.
				var barreledBallRate = (BattedBall.BarreledBallRate - 0.5f) * 0.4f + 1f;
				
				if(hitEffectPosition.HasValue)
				{
					MgrIngame.Instance.ShowHitEffect(hitEffectPosition.Value, barreledBallRate, true);
				}
				else
				{
					MgrIngame.Instance.ShowHitEffect(transform.position, barreledBallRate, true);
				}
				IngameUtils.PlayHitSound(BattedBall, true);
			}
		}
		
		if (bounceTimes.Count > 0)
		{
			nextBounceTime = bounceTimes[0];
			bounceTimes.RemoveAt(0);
		}
		
		var ball = GetComponent<Ball>();
		// Enabling Ball makes it the current ball and turns on its renderer.
		ball.enabled = true;
		ball.SetScale(1f);
	}

	public void Stop()
	{
		var ball = GetComponent<Ball>();
		if (ball.enabled)
		{
			MgrIngame.Instance.ReturnBall(this.gameObject);
		}
	}
}
