/*
 * HitParameters holds every test setting and is stored as JSON in PlayerPrefs under the key "hit".
 * SettingPopup edits the game situation, handedness, forms, view and camera fields. Both this
 * popup and PitchPopup load the full struct, overwrite only their own fields and save it back, so
 * each keeps the other's edits. On an OK result, SettingPopup copies its UI into the struct, saves
 * it and returns it as the popup result.
 */
using UnityEngine;
using System;
using BRIDEREN;
using BRIDEREN.Ingame;

/// <summary>
/// JsonUtility writes the public fields using their names as keys. A key missing from the saved
/// JSON leaves that field at its default when loaded.
/// </summary>
[Serializable]
public struct HitParameters
{
	public SimulationParameters	parameters;

	public BatterPlayer.HitForms			hitForm;
	public PitcherPlayer.PitchForms			pitchForm;
	public bool								leftHandedBatter;
	public bool								leftHandedPitcher;
	public bool								leftHandedFielder;
	public IngameViewType					viewType;
	public HomeAway							myHomeAway;
	public float							cameraDistance;
	public GroundCameraPosition				groundCameraPosition;
	public GroundCameraTarget				groundCameraTarget;

	public string							pitchType;

	/// <summary>
	/// The command is saved along with everything else, so the last one chosen stays in the stored
	/// JSON.
	/// </summary>
	public TestCommand						command;

	public static void SaveDefault()
	{
		// Defaults are written only when no "hit" entry exists. Changing them here does not affect
		// an entry that is already saved.
		if (!PlayerPrefs.HasKey("hit"))
		{
			// Fields not set below keep their zero values: false, 0, or the enum's zero value.
			HitParameters				param	= new HitParameters();
			param.parameters.hitDirection	= 0;
			param.parameters.hitSpeed		= 120;
			param.parameters.hitAngle		= 25;
			param.viewType					= IngameViewType.BATTER;
			param.myHomeAway				= HomeAway.HOME;
			param.cameraDistance			= 15;
			param.groundCameraPosition		= GroundCameraPosition.CENTER_UPPER;
			param.groundCameraTarget		= GroundCameraTarget.BALL;
			param.Save();
		}
	}

	public static HitParameters Load()
	{
		SaveDefault();

		// SaveDefault guarantees the key exists, so the first Load returns the defaults above.
		return JsonUtility.FromJson<HitParameters>(PlayerPrefs.GetString("hit"));
	}

	public void	Save()
	{
		// The whole struct replaces the stored entry, including fields this caller did not touch.
		PlayerPrefs.SetString("hit", JsonUtility.ToJson(this));
	}
}

public class SettingPopup : BasePopup
{
	//
	// properties
	//
	private bool leftHandedBatter
	{
		// A checkbox's state is whether its Check child is active; there is no separate stored
		// value.
		get { return Find("LHB/Check").activeSelf; }
		set { Find("LHB/Check").SetActive(value); }
	}

	private bool leftHandedPitcher
	{
		get { return Find("LHP/Check").activeSelf; }
		set { Find("LHP/Check").SetActive(value); }
	}

	private bool leftHandedFielder
	{
		get { return Find("LHF/Check").activeSelf; }
		set { Find("LHF/Check").SetActive(value); }
	}


	private int walkOffScore
	{
		// Options are numbered 0 to 3, and when none is checked the value reads as 0.
		get => GetRadioValue("WalkOff", 0, 3);
		set => SetRadioValue("WalkOff", 0, 3, value);
	}

	private int outCount
	{
		get => GetRadioValue("Out", 0, 2);
		set => SetRadioValue("Out", 0, 2, value);
	}

	private bool runner1B
	{
		get { return Find("R1/Check").activeSelf; }
		set { Find("R1/Check").SetActive(value); }
	}

	private bool runner2B
	{
		get { return Find("R2/Check").activeSelf; }
		set { Find("R2/Check").SetActive(value); }
	}

	private bool runner3B
	{
		get { return Find("R3/Check").activeSelf; }
		set { Find("R3/Check").SetActive(value); }
	}

	private float cameraDistance
	{
		// Values round to whole units from 1 to 40. For example, a saved 15 puts the slider at (15
		// - 1) / 39 ≈ 0.359.
		get => GetSliderValue("CameraDistance", 1, 40);
		set => SetSliderValue("CameraDistance", Mathf.RoundToInt(value), 1, 40);
	}

	private BatterPlayer.HitForms hitForm
	{
		get { return GetRadioValue<BatterPlayer.HitForms>("HitForm"); }
		set { SetRadioValue("HitForm", value); }
	}

	private PitcherPlayer.PitchForms pitchForm
	{
		get { return GetRadioValue<PitcherPlayer.PitchForms>("PitchForm"); }
		set { SetRadioValue("PitchForm", value); }
	}

	private IngameViewType viewType
	{
		get { return GetRadioValue<IngameViewType>("ViewType"); }
		set { SetRadioValue("ViewType", value); }
	}

	private HomeAway myHomeAway
	{
		get { return GetRadioValue<HomeAway>("HomeAway"); }
		set { SetRadioValue("HomeAway", value); }
	}

	private GroundCameraPosition groundCameraPosition
	{
		get { return GetRadioValue<GroundCameraPosition>("CameraPosition"); }
		set { SetRadioValue("CameraPosition", value); }
	}

	private GroundCameraTarget groundCameraTarget
	{
		get { return GetRadioValue<GroundCameraTarget>("CameraTarget"); }
		set { SetRadioValue("CameraTarget", value); }
	}

	//
	// methods
	//
	private HitParameters ToHitParameters()
	{
		// This starts from the saved struct so the hit values, pitch type and command written by
		// PitchPopup survive.
		var parameters = HitParameters.Load();
		parameters.parameters.outCount		= outCount;
		parameters.parameters.runner1B		= runner1B;
		parameters.parameters.runner2B		= runner2B;
		parameters.parameters.runner3B		= runner3B;
		parameters.parameters.walkOffScore	= walkOffScore;
		parameters.viewType					= viewType;
		parameters.myHomeAway				= myHomeAway;
		parameters.leftHandedBatter			= leftHandedBatter;
		parameters.leftHandedPitcher		= leftHandedPitcher;
		parameters.leftHandedFielder		= leftHandedFielder;
		parameters.hitForm					= hitForm;
		parameters.pitchForm				= pitchForm;
		parameters.cameraDistance			= cameraDistance;
		parameters.groundCameraPosition		= groundCameraPosition;
		parameters.groundCameraTarget		= groundCameraTarget;
		return parameters;
	}

	private void LoadHitParameters()
	{
		var parameters		= HitParameters.Load();
		outCount			= parameters.parameters.outCount;
		runner1B			= parameters.parameters.runner1B;
		runner2B			= parameters.parameters.runner2B;
		runner3B			= parameters.parameters.runner3B;
		walkOffScore		= parameters.parameters.walkOffScore;
		viewType			= parameters.viewType;
		myHomeAway			= parameters.myHomeAway;
		leftHandedBatter	= parameters.leftHandedBatter;
		leftHandedPitcher	= parameters.leftHandedPitcher;
		leftHandedFielder	= parameters.leftHandedFielder;
		hitForm				= parameters.hitForm;
		pitchForm			= parameters.pitchForm;
		// A fractional saved distance is rounded when shown, and the rounded value is what gets
		// saved next.
		cameraDistance		= parameters.cameraDistance;
		groundCameraPosition= parameters.groundCameraPosition;
		groundCameraTarget	= parameters.groundCameraTarget;
	}

	public Valvador.PopupState<HitParameters> Open()
	{
		return ShowPopup<HitParameters>();
	}

	/// <summary>
	/// Saved values fill the UI before any handlers are attached below.
	/// </summary>
	protected override void OnFirstShow()
	{
		// initialize parameters
		LoadHitParameters();

		// setup components
		SetupRadio<BatterPlayer.HitForms>("HitForm");
		SetupRadio<PitcherPlayer.PitchForms>("PitchForm");

		// Each checkbox button flips the current active state of its Check child.
		EventDelegate.Set(Find<UIButton>("LHB").onClick, () => {
			leftHandedBatter = !leftHandedBatter;
		});
		EventDelegate.Set(Find<UIButton>("LHP").onClick, () => {
			leftHandedPitcher = !leftHandedPitcher;
		});
		EventDelegate.Set(Find<UIButton>("LHF").onClick, () => {
			leftHandedFielder = !leftHandedFielder;
		});

		// The integer radios use the same 0–3 and 0–2 ranges as the walkOffScore and outCount
		// properties.
		SetupRadio("WalkOff", 0, 3);
		SetupRadio("Out", 0, 2);
		EventDelegate.Set(Find<UIButton>("R1").onClick, () => {
			runner1B = !runner1B;
		});
		EventDelegate.Set(Find<UIButton>("R2").onClick, () => {
			runner2B = !runner2B;
		});
		EventDelegate.Set(Find<UIButton>("R3").onClick, () => {
			runner3B = !runner3B;
		});
		// Dragging this slider only refreshes its number label; the value is read again when the
		// popup closes with OK.
		EventDelegate.Set(Find<UISlider>("CameraDistance/Slider").onChange, () => {
			RefreshSliderValue("CameraDistance", 1, 40);
		});
		SetupRadio<IngameViewType>("ViewType");
		SetupRadio<GroundCameraTarget>("CameraTarget");
		SetupRadio<GroundCameraPosition>("CameraPosition");
		SetupRadio<HomeAway>("HomeAway");
	}

	protected override void OnResult(Valvador.PopupResults result)
	{
		// Only OK copies the UI into the struct and saves it. Any other result closes without
		// persisting or setting ResultParam.
		if (result == Valvador.PopupResults.OK)
		{
			var parameters		= ToHitParameters();
			state.ResultParam	= parameters;
			parameters.Save();
		}

		base.OnResult(result);
	}
}
