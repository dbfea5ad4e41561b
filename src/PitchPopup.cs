/*
 * Edits the batted-ball direction, speed and angle and the pitch type, all persisted through
 * HitParameters. On first show, saved values fill the sliders and radio. Every slider change
 * re-runs the scene's IngameSimulator on all three current values and shows the outcome, distance
 * and flight time. Each button under "Buttons" is named after a TestCommand; clicking it saves the
 * parameters with that command and closes the popup with OK, handing them back as the result.
 */
using UnityEngine;
using System;
using BRIDEREN;
using BRIDEREN.Ingame;
using BRIDEREN.Simulation;

public class PitchPopup : BasePopup
{
	/// <summary>
	/// Member names double as child object names under "PitchType" and as the string stored in
	/// HitParameters.pitchType.
	/// </summary>
	private enum PitchTypes
	{
		FASTBALL,
		CURVEBALL,
		SLIDER,
		CHANGEUP,
		FORKBALL,
		CUTTER,
		SINKER,
		SHUUTO,
		TWO_SEAMER,
		H_SLIDER,
		H_SHUUTO,
		SLOW_CURVE,
		D_CURVE,
		KNUCKLE_CURVE,
		H_SINKER,
		CIRCLE_CHANGEUP,
		KNUCKLEBALL,
		PALMBALL,
		V_SLIDER,
		SPLITTER,
		V_TWO_SEAMER,
		SCREWBALL,
		H_SCREWBALL,
	}

	private IngameSimulator simulator;

	/// <summary>
	/// These properties have no backing field and read and write the slider UI directly. Values
	/// pass through RoundToInt, so fractional saved values come back as whole numbers.
	/// </summary>
	private float hitDirection
	{
		get => GetSliderValue("Direction", -50, 50);
		set => SetSliderValue("Direction", Mathf.RoundToInt(value), -50, 50);
	}

	private float hitSpeed
	{
		get => GetSliderValue("Velocity", 10, 180);
		set => SetSliderValue("Velocity", Mathf.RoundToInt(value), 10, 180);
	}

	private float hitAngle
	{
		get => GetSliderValue("Angle", -89, 89);
		set => SetSliderValue("Angle", Mathf.RoundToInt(value), -89, 89);
	}

	private PitchTypes pitchType
	{
		get => GetRadioValue<PitchTypes>("PitchType");
		set => SetRadioValue("PitchType", value);
	}

	//
	// methods
	//
	private HitParameters ToHitParameters()
	{
		// This starts from the saved parameters, so fields that SettingPopup owns are kept
		// unchanged.
		var parameters = HitParameters.Load();
		parameters.parameters.hitDirection	= hitDirection;
		parameters.parameters.hitAngle		= hitAngle;
		parameters.parameters.hitSpeed		= hitSpeed;
		parameters.pitchType				= pitchType.ToString();
		return parameters;
	}

	private void LoadHitParameters()
	{
		var parameters		= HitParameters.Load();
		hitDirection		= parameters.parameters.hitDirection;
		hitAngle			= parameters.parameters.hitAngle;
		hitSpeed			= parameters.parameters.hitSpeed;
		try
		{
			// A null stored name falls back to FASTBALL. A name that is not a member makes
			// Enum.Parse throw, which the catch turns into FASTBALL as well.
			pitchType			= (PitchTypes)Enum.Parse(typeof(PitchTypes), parameters.pitchType ?? "FASTBALL");
		}
		catch
		{
			pitchType			= PitchTypes.FASTBALL;
		}
	}

	public Valvador.PopupState<HitParameters> Open()
	{
		return ShowPopup<HitParameters>();
	}

	protected override void OnFirstShow()
	{
		// The simulator must be found before any slider change, because RefreshHitSliderValue uses
		// it. Saved values are loaded before the slider handlers are attached, so filling the
		// sliders triggers no preview.
		simulator = FindObjectOfType<IngameSimulator>();

		// initialize parameters
		LoadHitParameters();

		// setup components
		EventDelegate.Set(Find<UISlider>("Direction/Slider").onChange, () => {
			RefreshHitSliderValue("Direction", -50, 50);
		});
		EventDelegate.Set(Find<UISlider>("Velocity/Slider").onChange, () => {
			RefreshHitSliderValue("Velocity", 10, 180);
		});
		EventDelegate.Set(Find<UISlider>("Angle/Slider").onChange, () => {
			RefreshHitSliderValue("Angle", -89, 89);
		});

		SetupRadio<PitchTypes>("PitchType");

		foreach (var button in transform.Find("Buttons").GetComponentsInChildren<UIButton>(true))
		{
			// Every button under "Buttons", including inactive ones, must be named exactly after a
			// TestCommand member, or Enum.Parse throws here.
			var command = (TestCommand)Enum.Parse(typeof(TestCommand), button.name);
			EventDelegate.Set(button.onClick, () => OnButtonClick(command));
		}
	}

	private void OnButtonClick(TestCommand command)
	{
		var parameters		= ToHitParameters();
		parameters.command	= command;
		// ResultParam is set before OnResult so that whoever opened the popup receives these
		// parameters.
		state.ResultParam	= parameters;
		parameters.Save();
		OnResult(Valvador.PopupResults.OK);
	}

	private void RefreshHitSliderValue(string path, int min, int max)
	{
		RefreshSliderValue(path, min, max);

		// The preview uses all three current slider values, not only the one that changed.
		var batted = simulator.GetBattedBallPath(hitDirection, hitSpeed, hitAngle);

		string trajectory;
		// The checks run in order: foul first, then home run, then a ball that crosses the fence
		// without being a home run; anything else is fair.
		if (!batted.IsFair)
		{
			trajectory = "Foul";
		}
		else if (batted.IsHR)
		{
			trajectory = "Home run";
		}
		else if (batted.OverFenceTime != null)
		{
			trajectory = "Ground rule double";
		}
		else
		{
			trajectory = "Fair";
		}
		Find<UILabel>("Desc/Value").text = string.Format("{0}, 비거리 : {1:0.0}m, 체공시간 : {2:0.0}초",
															trajectory, batted.FlightDistance, batted.FlightTime);
	}
}
