using BRIDEREN;
using UnityEngine;

/// <summary>
/// A fielder on the 2D board: stands at his initial position, walks to a point over a given
/// time, runs to a point to be there at a given time, or follows the ball.
/// </summary>
public class Fielder2D : IngameObject2D
{
	[SerializeField]
	float runningSpeed = 8f;
	Vector3 from;
	Vector3 to;
	Ball2D follow;
	bool moving;
	float followTime = float.MaxValue;

	public Player2D Player { get; private set; }

	public Vector3 InitialPosition { get; private set; }

	public float ElapsedTime { get; private set; }

	public float Duration { get; private set; }

	protected override void OnInitialize()
	{
		Player = Ingame.InstantiatePlayer(transform);
	}

	public void SetPitchHand(PitchHand pitchHand)
	{
		Player.SetPitchHand(pitchHand);
	}

	public void SetInitialPosition(Vector3 position)
	{
		InitialPosition = position;
		Stop();
		Position = position;
	}

	/// <summary>Moves from the initial position a distance toward advanceTo (bunt charge).</summary>
	public void SetAdvance(Vector3 advanceTo, float distance)
	{
		Position = InitialPosition + (MathUtils.XZ(advanceTo) - MathUtils.XZ(InitialPosition)).normalized * distance;
	}

	public void MoveTo(Vector3 position, float duration)
	{
		Stop();
		from = Position;
		to = position;
		Duration = duration;
		moving = true;
	}

	/// <summary>
	/// Runs to position to be there at decisionTime, or as soon as his running speed allows if
	/// that is later, and by arrivalTime at the latest (board seconds from now). follow puts him
	/// on the ball from arrivalTime on.
	/// </summary>
	public void Play(Vector3 position, float decisionTime = 0f, float arrivalTime = float.MaxValue, bool follow = false)
	{
		var runningTime = Vector3.Distance(Position, position) / runningSpeed;
		var time = Mathf.Min(Mathf.Max(runningTime, decisionTime), arrivalTime);
		MoveTo(position, Mathf.Min(runningTime, time));
		// Negative while he waits to leave.
		ElapsedTime = Duration - time;
		if (follow)
		{
			followTime = arrivalTime + ElapsedTime;
		}
	}

	public void Follow(Ball2D ball)
	{
		follow = ball;
	}

	public void Stop()
	{
		follow = null;
		moving = false;
		followTime = float.MaxValue;
		ElapsedTime = Duration = 0f;
	}

	void Update()
	{
		if (follow != null)
		{
			Position = follow.Position;
		}
		else if (moving)
		{
			ElapsedTime += Time.deltaTime * Ingame.TimeScale;
			if (ElapsedTime >= 0f)
			{
				Position = ElapsedTime < Duration ? Vector3.Lerp(from, to, ElapsedTime / Duration) : to;
			}
			if (ElapsedTime >= followTime)
			{
				Follow(Ingame.Ball);
			}
			else if (ElapsedTime >= Duration && followTime == float.MaxValue)
			{
				moving = false;
			}
		}
	}

	protected override void OnChangePosition(Vector3 pos)
	{
		transform.position = Ingame.Ground.To2DPosition(pos);
		Player.Depth = Ingame.Ground.GetWidgetDepth(pos, 0);
	}

	public override void Reset()
	{
		Stop();
		Player.Reset();
		Position = InitialPosition;
	}
}
