/*
 * Chooses and runs one BallCamerawork at a time from the child objects of this one. The PlayRandom
 * methods filter the shots with their matching rules and pick one at random, and all paths end in
 * the Play overload that stops the current shot before starting the next one.
 */
using Valvador;
using BRIDEREN;
using System.Collections.Generic;
using UnityEngine;

public class BallCameraworkManager : MonoBehaviour
{
	public BallCamerawork Current { get; private set; }

	[SerializeField] float minDirectionGap = 8.0f;

	List<BallCamerawork> ballCameraWorks;

	void Start()
	{
		// Only children that are active when Start runs are collected.
		ballCameraWorks = new List<BallCamerawork>(GetComponentsInChildren<BallCamerawork>(false));
	}

	public BallCamerawork PlayRandomPitch(BallMover mover, PitchResult pitchResult)
	{
		return Play(ballCameraWorks.FindAll(c => c.MatchesPitch(pitchResult)), mover);
	}

	/// <summary>
	/// Play with direction and launchAngle
	/// </summary>
	public BallCamerawork PlayRandomHit(BallMover mover, float direction, float launchAngle)
	{
		// Builds a band of minDirectionGap degrees on each side of the ball's direction, which
		// MatchesHit uses to leave out shots inside it.
		var leftDirection = direction - minDirectionGap;
		var rightDirection = direction + minDirectionGap;
		var works = ballCameraWorks.FindAll(c => c.MatchesHit(launchAngle, leftDirection, rightDirection));
		return Play(works, mover);
	}

	/// <summary>
	/// Play stealing base
	/// </summary>
	public BallCamerawork PlayRandomSB(BallMover mover, BRIDEREN.Base b)
	{
		return Play(ballCameraWorks.FindAll(c => c.MatchesSB(b)), mover);
	}

	public BallCamerawork Play(List<BallCamerawork> cameraWorks, BallMover mover)
	{
		if(cameraWorks.Count >0)
		{
			return Play(RandomUtils.Random(cameraWorks), mover);
		}
		// With no matching shot the current one is left running and null is returned.
		return null;
	}

	public BallCamerawork Play(string camerawork, BallMover mover)
	{
		return Play(ballCameraWorks.Find(c => c.name == camerawork), mover);
	}

	public BallCamerawork Play(BallCamerawork camerawork, BallMover mover)
	{
		// Stops the current shot first, even when the new one is null, so a name that matches
		// nothing ends up with no shot running.
		Stop();

		Current = camerawork;
		if (Current != null)
		{
			UnityEngine.Debug.LogFormat("## CAMERAWORK : {0}", Current.name);
			Current.Play(mover);
		}
		return Current;
	}
		
	public void Pause()
	{
		if (Current != null)
		{
			// Toggles the pause state, so each call switches between paused and running.
			Current.IsPaused = !Current.IsPaused;
		}
	}

	public void Stop()
	{
		if (Current != null)
		{
			Current.Stop();
			Current = null;
		}
	}
}
