using BRIDEREN.Simulation;
using UnityEngine;

/// <summary>
/// The ball on the 2D board: Play runs it along a path at the board's time scale. The ball's
/// height goes to BallTransform, the child sprite, so the shadow stays on the ground.
/// </summary>
public class Ball2D : IngameObject2D
{
	[SerializeField]
	Transform ballTransform;
	[SerializeField]
	GameObject trail;
	bool isTrailVisible = true;

	IPath path;
	float duration;
	float elapsedTime;

	public Transform BallTransform
	{
		get { return ballTransform != null ? ballTransform : transform; }
	}

	public bool IsTrailVisible
	{
		get { return isTrailVisible; }
		set
		{
			isTrailVisible = value;
			if (trail != null)
			{
				trail.SetActive(value);
			}
		}
	}

	public bool IsError { get; private set; }

	public float SpeedRate { get; private set; }

	/// <summary>
	/// Shows the ball and plays path for duration seconds; error and speedRate only change how the
	/// ball looks.
	/// </summary>
	public void Play(IPath path, float duration, bool error, float speedRate)
	{
		this.path = path;
		this.duration = duration;
		IsError = error;
		SpeedRate = speedRate;
		elapsedTime = 0f;
		IsVisible = true;
		SetPathPosition(0f);
	}

	void Update()
	{
		if (path == null)
		{
			return;
		}
		elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime * Ingame.TimeScale, duration);
		SetPathPosition(elapsedTime);
		if (elapsedTime >= duration)
		{
			path = null;
		}
	}

	void SetPathPosition(float t)
	{
		var pos = path.GetPositionAtTime(t);
		BallTransform.localPosition = new Vector3(0f, pos.y, 0f);
		pos.y = 0f;
		Position = pos;
	}

	public override void Reset()
	{
		path = null;
		IsVisible = false;
	}
}
