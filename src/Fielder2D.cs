using BRIDEREN;
using UnityEngine;

/// <summary>
/// A fielder on the 2D board: stands at his initial position, walks to a point over a given
/// time, or follows the ball.
/// </summary>
public class Fielder2D : IngameObject2D
{
	Vector3 from;
	Vector3 to;
	Ball2D follow;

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
		follow = null;
		from = Position;
		to = position;
		ElapsedTime = 0f;
		Duration = duration;
	}

	/// <summary>
	/// Runs to position in time seconds after waiting delay seconds. follow keeps him on the ball
	/// once he gets there.
	/// </summary>
	public void Play(Vector3 position, float time = 1f, float delay = 0f, bool follow = false)
	{
		MoveTo(position, time);
		ElapsedTime = -delay;
	}

	public void Follow(Ball2D ball)
	{
		follow = ball;
	}

	public void Stop()
	{
		follow = null;
		ElapsedTime = Duration = 0f;
	}

	void Update()
	{
		if (follow != null)
		{
			Position = follow.Position;
		}
		else if (ElapsedTime < Duration)
		{
			ElapsedTime = Mathf.Min(ElapsedTime + Time.deltaTime * Ingame.TimeScale, Duration);
			if (ElapsedTime >= 0f)
			{
				Position = Vector3.Lerp(from, to, ElapsedTime / Duration);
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
