/*
 * Plays a looping demo once shown. A ball is hit using the serialized direction, speed and angle,
 * a fastball path is built to the same pitch location, and both are handed to the ingame view with
 * the chosen result code and fielder. Each play is followed by a one-second pause.
 */
using UnityEngine;
using System;
using System.Collections;
using BRIDEREN.Ingame;
using BRIDEREN.Simulation;

public class Ground2DView : Valvador.UIView
{
	[SerializeField]
	private Ingame2D			ingame;
	[SerializeField]
	private BRIDEREN.TeamOrigin teamOrigin;
	[SerializeField, Range(-50, 50)]
	private float direction;
	[SerializeField, Range(50, 200)]
	private float speed = 170;
	[SerializeField, Range(-70, 85)]
	private float angle = 27;
	[SerializeField]
	private BRIDEREN.PaResultCode resultCode = BRIDEREN.PaResultCode.HR;
	[SerializeField]
	private BRIDEREN.IngamePosition fielder = BRIDEREN.IngamePosition.CF;

	private BallPathFactory ballSimulator = new BallPathFactory();

	//
	// methods
	//
	public void Show()
	{
		ShowLayer();
		// The coroutine is started by its name string, so renaming PlayLoop breaks this call
		// without a compile error.
		StartCoroutine("PlayLoop");
	}

	protected override void OnFirstShow()
	{
		var configuration = new IngameConfiguration();
		// The path factory must be loaded here before PlayLoop calls Hit and Pitch on it.
		ballSimulator.Load(configuration.Throwing.MaxThrowingSpeed, configuration.Throwing.GetThrowingSpeed);
	}

	protected override void OnShow()
	{
	}

	//
	// coroutines
	//
	IEnumerator PlayLoop()
	{
		yield return new WaitForSeconds(1f);

		// The loop never exits on its own. It ends only when the coroutine is stopped or its
		// GameObject is disabled or destroyed.
		while (true)
		{
			var path = ballSimulator.Hit(BRIDEREN.PitchLocationUtils.Center(BRIDEREN.PitchLocation.S4), direction, speed, angle);
        	var pitchPath = ballSimulator.Pitch(BRIDEREN.PitchForm.OVER, BRIDEREN.PitchType.FASTBALL, string.Empty, true, BRIDEREN.PitchLocationUtils.Center(BRIDEREN.PitchLocation.S4), 0, 1);
			// Each play's coroutine runs to completion before the one-second pause and the next
			// play begin.
			yield return StartCoroutine(ingame.Play(teamOrigin, pitchPath, path, resultCode, fielder));

			yield return new WaitForSeconds(1f);
		}
	}
}
