/*
 * Test screen that stages single plays on the ingame field. When shown, it prepares players,
 * umpires and camera and applies stored HitParameters; the Settings popup reapplies a setup, and
 * the Pitch popup runs one scripted pitch and its outcome. A play flows from Hit, which stops
 * anything running, to the Begin coroutine, which stages the camera, starts one pitch helper
 * chosen by the command, drives the hit, steal or plain follow-up, and then restores the field.
 * The played flag links the two: Begin sets it, and the next Hit first calls Init to rebuild the
 * scene. Update keeps a strike-zone overlay aligned with the 640×360 screen camera every frame.
 */
using System;
using System.Collections;
using BRIDEREN;
using BRIDEREN.Ingame;
using Valvador;
using UnityEngine;

public class SimulationView : UIView
{
    /// <summary>
    /// Parent passed to IngameUtils.RunnerIndicator for batted balls; the steal path passes null
    /// instead.
    /// </summary>
    [SerializeField]
    private GameObject runnerIndicatorRoot;
    /// <summary>
    /// Hidden on every Init, then driven by IngameUtils.RunnerIndicator during hits and steals.
    /// </summary>
    [SerializeField]
    private GameObject[] runnerIndicators;
    [SerializeField]
    private float runnerIndicatorScale = 100.0f;
    /// <summary>
    /// Set when Begin starts a pitch and cleared by Init, so Hit knows the field still holds the
    /// previous play.
    /// </summary>
    private bool played;

    /// <summary>
    /// Looked up on the first Update and cached afterwards.
    /// </summary>
    private GameObject zone;
    private UIWidget zoneWidget;

    public void Show() => ShowLayer();

    protected override void OnFirstShow()
    {
        // OnFirstShow runs once, so the sound table load, button handlers and event registration
        // happen a single time.
        SoundManager.Instance.LoadSoundTable();
        EventDelegate.Set(Find<UIButton>("Setting").onClick, OnClickSetting);
        EventDelegate.Set(Find<UIButton>("Pitch").onClick, OnClickPitch);

        // Ingame events are only logged here.
        MgrIngame.Instance.RegisterEventHander(OnIngameEvent);
    }

    void OnIngameEvent(IngameEvents evt)
    {
        Debug.LogFormat("### INGAME EVENT : {0}", evt);
    }

    protected override void OnShow()
    {
        MgrIngame ingame = MgrIngame.Instance;
        // The screen camera is placed at (0, 450) with a 640×360 area; the pixel math in Update
        // and OnEndPitch uses these same numbers.
        ingame.SetFieldingPosition("NONE");
        ingame.SetScreenCamera(new Vector3(0.0f, 450.0f), 640, 360, 0);
        ingame.IsMainCameraActive = true;

        // Every PlayerRole is customized with null, FM is hidden, and every umpire is shown before
        // the parameters are applied.
        foreach (PlayerRole role in Enum.GetValues(typeof(PlayerRole)))
            ingame.CustomizePlayer(role, null);
        ingame.SetPlayerActive(PlayerRole.FM, false);
        foreach (UmpireRole role in Enum.GetValues(typeof(UmpireRole)))
            ingame.SetUmpireActive(role, true);

        // The coroutine overload waits one frame, then applies the stored HitParameters.
        StartCoroutine("Init");
    }

    private void OnClickSetting()
    {
        PopupState<HitParameters> popup = UIManager.Instance.Popup<SettingPopup>().Open();
        // The lambda reads popup.ResultParam when OK fires, not when the popup opens, so the
        // edited values are used.
        popup.OnOK = _popup => Init(popup.ResultParam);
    }

    private void OnClickPitch()
    {
        PopupState<HitParameters> popup = UIManager.Instance.Popup<PitchPopup>().Open();
        // OK on the pitch popup starts a play with the chosen parameters.
        popup.OnOK = _popup => Hit(popup.ResultParam);
    }

    private IEnumerator Init()
    {
        yield return null;
        Init(HitParameters.Load());
    }

    private void Init(HitParameters param)
    {
        MgrIngame ingame = MgrIngame.Instance;
        // The simulator and camerawork are halted before the players are reconfigured and reset.
        IngameSimulator.Instance.Stop();
        ingame.ResetScreenCamera(false);
        ingame.Cameraworks.Stop();
        // Only runners whose base flag is set are shown.
        ingame.SetPlayerActive(PlayerRole.R1, param.parameters.runner1B);
        ingame.SetPlayerActive(PlayerRole.R2, param.parameters.runner2B);
        ingame.SetPlayerActive(PlayerRole.R3, param.parameters.runner3B);
        ingame.Batter.IsLeftHander = param.leftHandedBatter;
        ingame.Batter.HitForm = param.hitForm;
        ingame.Pitcher.IsLeftHander = param.leftHandedPitcher;
        ingame.Pitcher.PitchForm = param.pitchForm;
        // All fielder roles share one handedness setting.
        foreach (var role in PlayerRoleAttribute.GetRoles(CustomizeCharacterType.FIELDER))
            ingame.GetPlayer(role).IsLeftHander = param.leftHandedFielder;
        ingame.ResetPlayers();
        ingame.ResetUmpires();
        ingame.ViewType = param.viewType;
        ingame.MyHomeAway = param.myHomeAway;
        played = false;

        foreach (GameObject indicator in runnerIndicators)
            indicator.SetActive(false);

        // Only MOUND_VISIT starts the visit sequence, with 1.0 as its argument; every other view
        // type runs OnEndMoundVisit.
        switch (param.viewType)
        {
        case IngameViewType.MOUND_VISIT:
            StartCoroutine(IngameSimulator.Instance.OnMoundVisit(1.0f));
            break;
        default:
            StartCoroutine(IngameSimulator.Instance.OnEndMoundVisit());
            break;
        }
    }

    private void Hit(HitParameters param)
    {
        // After a play has run, the scene is re-initialized from the new parameters before the
        // next one starts.
        if (played)
            Init(param);

        // The ball mover, every simulator coroutine and every coroutine of this view, including a
        // running Begin, are stopped so a new Begin does not overlap an old one.
        if (Ball.Current != null)
            Ball.Current.Mover.Stop();
        IngameSimulator.Instance.StopAllCoroutines();
        StopAllCoroutines();
        StartCoroutine("Begin", param);
    }

    /// <summary>
    /// Waits until a ball exists, waits a further PitchTime minus 0.3 s, then starts a random pitch
    /// camera.
    /// </summary>
    private IEnumerator PitchCam(PitchResult pitchResult)
    {
        MgrIngame ingame = MgrIngame.Instance;

        while(Ball.Current == null)
            yield return null;

        yield return new WaitForSeconds(ingame.Pitcher.PitchTime - 0.3f);
        ingame.Cameraworks.PlayRandomPitch(Ball.Current.Mover, pitchResult);
    }

    private void Update()
    {
        if (zone == null)
        {
            zone = Find("StrikeZone");
            zoneWidget = Find<UIWidget>("StrikeZone/Zone");
        }

        bool active = false;

        MgrIngame ingame = MgrIngame.Instance;
        // The overlay is shown only when the screen camera is on, the S4 zone centre projects
        // inside the viewport, and the overlay would be at least 70×70 px.
        if (ingame.IsScreenCameraActive)
        {
            Vector3 center = PitchLocationUtils.Center(PitchLocation.S4);
            Vector3 viewPos = ingame.ScreenCamera.WorldToViewportPoint(center);
            if (viewPos.x >= 0.0f && viewPos.x <= 1.0f && viewPos.y >= 0.0f && viewPos.y <= 1.0f)
            {
                Rect shrinkedStrikeZone = PitchLocationUtils.GetRect(PitchLocation.S4);
                // The overlay box spans ±1.5 widths and heights of the S4 rect around its centre,
                // which is three times the rect in each direction.
                Vector3 topLeft = center + new Vector3(shrinkedStrikeZone.width * -1.5f, shrinkedStrikeZone.height * 1.5f);
                Vector3 bottomRight = center + new Vector3(shrinkedStrikeZone.width * 1.5f, shrinkedStrikeZone.height * -1.5f);
                Vector3 topLeftView = ingame.ScreenCamera.WorldToViewportPoint(topLeft);
                Vector3 bottomRightView = ingame.ScreenCamera.WorldToViewportPoint(bottomRight);
                Vector3 viewSize = bottomRightView - topLeftView;
                // Viewport size is converted to pixels of the 640×360 area. Height is negated
                // because the top-left corner has the larger viewport y. For example, a viewport
                // width of 0.15 gives 96 px.
                int width = Mathf.RoundToInt(viewSize.x * 640);
                int height = Mathf.RoundToInt(viewSize.y * -360);
                if (width >= 70 && height >= 70)
                {
                    active = true;
                    Vector3 screenPos = Vector3.zero;
                    // Viewport (0.5, 0.5) maps to local (0, 450), the screen camera's placement
                    // from OnShow; for example, viewPos (0.75, 0.5) gives (160, 450).
                    screenPos.x = (viewPos.x - 0.5f) * 640;
                    screenPos.y = (viewPos.y - 0.5f) * 360 + 450;
                    zone.transform.localPosition = screenPos;
                    zoneWidget.width = width;
                    zoneWidget.height = height;
                }
            }
        }

        zone.SetActive(active);
    }

    /// <summary>
    /// Callback given to every PlayPitch call. It places the ball marker at the pitch location
    /// relative to the zone centre, on the same 640×360 pixel scale as Update, and shows the
    /// rounded velocity only when it is above zero.
    /// </summary>
    void OnEndPitch(Pitch pitch, Vector3 location)
    {
        MgrIngame ingame = MgrIngame.Instance;
        Vector3 center = PitchLocationUtils.Center(PitchLocation.S4);
        Vector3 viewCenter = ingame.ScreenCamera.WorldToViewportPoint(center);
        Vector3 viewLocation = ingame.ScreenCamera.WorldToViewportPoint(location);
        Vector3 viewPos = viewLocation - viewCenter;
        Vector3 screenPos = Vector3.zero;
        screenPos.x = viewPos.x * 640;
        screenPos.y = viewPos.y * 360;
        Find<Transform>("StrikeZone/Zone/Ball").localPosition = screenPos;
        Find<UILabel>("StrikeZone/Zone/Ball/Speed").text = Mathf.RoundToInt((float)pitch.velocity).ToString();
        Find("StrikeZone/Zone/Ball/Speed").SetActive(pitch.velocity > 0);
        Find("StrikeZone/Zone/Ball").SetActive(true);
    }

    /// <summary>
    /// Runs one play from the parameters; Hit starts it after stopping all other coroutines.
    /// </summary>
    private IEnumerator Begin(HitParameters param)
    {
        // Hides the previous pitch marker and waits a frame before staging.
        Find("StrikeZone/Zone/Ball").SetActive(false);
        yield return null;

        MgrIngame ingame = MgrIngame.Instance;
        ingame.Cameraworks.Stop();
        ingame.IsScreenCameraActive = true;
        // For a steal, a manager camera frames the lead runner (3B before 2B before 1B) for 1.8 s;
        // any other command skips the routine instead.
        if (param.command == TestCommand.SB)
        {
            if (param.parameters.runner3B)
                ingame.ResetScreenCamera("MANAGER_RUNNER_3B");
            else if (param.parameters.runner2B)
                ingame.ResetScreenCamera("MANAGER_RUNNER_2B");
            else if (param.parameters.runner1B)
                ingame.ResetScreenCamera("MANAGER_RUNNER_1B");
            yield return new WaitForSeconds(1.8f);
        }
        else
        {
            ingame.SkipRoutine();
        }

        ingame.ResetScreenCamera(false);
        yield return new WaitForSeconds(0.2f);
        string pitchType = param.pitchType;
        // The bunt flag is set before InitParameters consumes the parameters; the returned path is
        // passed only to the Hit helper.
        param.parameters.bunt = param.command == TestCommand.Bunt;
        var path = IngameSimulator.Instance.InitParameters(param.parameters);
        ingame.ViewType = IngameViewType.PITCHING;
        // Marks the field as used, so the next Hit re-runs Init.
        played = true;

        PitchResult pitchResult = PitchResult.B;
        Coroutine coroutine = null;
        // TestCommand.SB has no case here, so coroutine stays null and the yield below waits one
        // frame; the steal's pitch is thrown later by PitchOut.
        switch (param.command)
        {
        case TestCommand.Hit:
            coroutine = Hit(pitchType, path);
            pitchResult = PitchResult.INPLAY;
            break;
        case TestCommand.Looking:
            coroutine = Looking(pitchType);
            pitchResult = PitchResult.B;
            break;
        case TestCommand.HBP:
            coroutine = HitByPitch(pitchType);
            pitchResult = PitchResult.HBP;
            break;
        case TestCommand.Swing:
            coroutine = SwingMiss(pitchType);
            pitchResult = PitchResult.SWINGING_S;
            break;
        case TestCommand.LookingSO:
            coroutine = LookingStrikeOut(pitchType);
            pitchResult = PitchResult.LOOKING_S;
            break;
        case TestCommand.BB:
            coroutine = BaseOnBalls(pitchType);
            pitchResult = PitchResult.INTENTIONAL_B;
            break;
        case TestCommand.Foul:
            coroutine = Foul(pitchType);
            pitchResult = PitchResult.G_FOUL;
            break;
        case TestCommand.Bunt:
            coroutine = Bunt(pitchType);
            pitchResult = PitchResult.BUNT_INPLAY;
            break;
        case TestCommand.BuntMiss:
            coroutine = BuntMiss(pitchType);
            pitchResult = PitchResult.BUNT_LOOKING_S;
            break;
        case TestCommand.BuntFoul:
            coroutine = BuntFoul(pitchType);
            pitchResult = PitchResult.BUNT_FOUL;
            break;
        case TestCommand.BuntB:
            coroutine = BuntLooking(pitchType);
            pitchResult = PitchResult.BUNT_B;
            break;
        }
        yield return coroutine;

        // Camerawork is paused between the pitch and the follow-up camera.
        ingame.Cameraworks.Pause();
        // For batted balls, the simulator's hit and the runner indicators start at once. The
        // ground camera takes over after 0.2 s for a bunt or 0.6 s for a hit, and the play ends 2
        // s after the hit coroutine finishes.
        if (param.command == TestCommand.Hit || param.command == TestCommand.Bunt)
        {
            coroutine = StartCoroutine(IngameSimulator.Instance.Hit());
            ingame.CameraShaker.Play("powerhit");
            StartCoroutine(IngameUtils.RunnerIndicator(runnerIndicators, runnerIndicatorScale, runnerIndicatorRoot));
            yield return new WaitForSeconds(param.command == TestCommand.Bunt ? 0.2f : 0.6f);
            ingame.ChangeGroundCameraSetting(param.groundCameraTarget, param.groundCameraPosition, param.cameraDistance);
            ingame.ViewType = IngameViewType.GROUND;
            Ball.Current.SetScale(2.0f);
            ingame.Cameraworks.PlayRandomHit(Ball.Current.Mover, param.parameters.hitDirection, param.parameters.hitAngle);
            yield return coroutine;
            yield return new WaitForSeconds(2.0f);
            ingame.Batter.IsSkipBattingRoutine = false;
        }
        else if (param.command == TestCommand.SB)
        {
            // Every occupied base steals, and one 50% draw decides whether all of them are safe.
            bool sb1b = false, sb2b = false, sb3b = false;
            bool isSafe = UnityEngine.Random.value < 0.5f;
            if (param.parameters.runner1B)
                sb1b = true;
            if (param.parameters.runner2B)
                sb2b = true;
            if (param.parameters.runner3B)
                sb3b = true;
            coroutine = null;
            // StealBase is started from PitchOut's callback with the time it reports. Until then
            // coroutine is null, and this yield waits for the pitch coroutine itself to finish.
            yield return PitchOut(pitchType, (float endTime) => coroutine = StartCoroutine(IngameSimulator.Instance.StealBase(endTime, sb1b, sb2b, sb3b, isSafe)));
            StartCoroutine(IngameUtils.RunnerIndicator(runnerIndicators, runnerIndicatorScale, null));
            yield return new WaitForSeconds(0.6f);
            // The camera follows the lead runner's target base: home if 3B is occupied, else 3B if
            // 2B is, else 2B.
            ingame.Cameraworks.PlayRandomSB(Ball.Current.Mover, sb3b ? Base.H : sb2b ? Base.B3 : Base.B2);
            // A runner on third uses the home-steal sequence and HOME view; otherwise the ground
            // camera is used.
            if (sb3b)
            {
                IngameSimulator.Instance.HomeSteal();
                ingame.ViewType = IngameViewType.HOME;
            }
            else
            {
                ingame.ChangeGroundCameraSetting(param.groundCameraTarget, param.groundCameraPosition, param.cameraDistance);
                ingame.ViewType = IngameViewType.GROUND;
            }
            yield return coroutine;
            yield return new WaitForSeconds(2.0f);
        }
        else
        {
            // Every other command just holds for 1.5 s and leaves IsSkipBattingRoutine set, while
            // the batted-ball path clears it.
            yield return new WaitForSeconds(1.5f);
            ingame.Batter.IsSkipBattingRoutine = true;
        }

        // Cleanup restores the idle field and the view type from the parameters, but leaves played
        // set until the next Init.
        ingame.IsScreenCameraActive = false;
        ingame.Cameraworks.Stop();
        IngameSimulator.Instance.Stop();
        ingame.ResetPlayers();
        ingame.ResetUmpires();
        ingame.SkipRoutine();
        ingame.ViewType = param.viewType;
    }

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes its upper bound, so RandomPitch draws locations
    /// 0–16, RandomBall 9–16 and RandomStrike 0–8. Enum.Parse throws if pitchType is not a
    /// PitchType name.
    /// </summary>
    private Pitch RandomPitch(string pitchType) { return new Pitch() { pitchType = (PitchType)Enum.Parse(typeof(PitchType), pitchType), location = (PitchLocation)UnityEngine.Random.Range(0, 17) }; }
    private Pitch RandomBall(string pitchType) { return new Pitch() { pitchType = (PitchType)Enum.Parse(typeof(PitchType), pitchType), location = (PitchLocation)UnityEngine.Random.Range(9, 17) }; }
    private Pitch RandomStrike(string pitchType) { return new Pitch() { pitchType = (PitchType)Enum.Parse(typeof(PitchType), pitchType), location = (PitchLocation)UnityEngine.Random.Range(0, 9) }; }
    /// <summary>
    /// The pitch-out location depends on batter handedness: B0 for a left-hander, B2 otherwise.
    /// </summary>
    private Pitch RandomPitchOut(string pitchType) { return new Pitch() { pitchType = (PitchType)Enum.Parse(typeof(PitchType), pitchType), location = MgrIngame.Instance.Batter.IsLeftHander ? PitchLocation.B0 : PitchLocation.B2 }; }

    private Coroutine Hit(string pitchType, BRIDEREN.Simulation.BattedBallPath path)
    {
        var pitch = RandomPitch(pitchType);
        // Only the in-play pitch receives the batted-ball path, and only this helper passes the
        // final true argument.
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.INPLAY, PaResultCode.NONE, false, path, null, OnEndPitch, true));
    }

    private Coroutine PitchOut(string pitchType, Action<float> onPitch = null)
    {
        var pitch = RandomPitchOut(pitchType);
        // The fourth argument is true only when a callback is given, which the steal path uses to
        // start StealBase.
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.PITCHOUT, PaResultCode.NONE, onPitch != null, null, onPitch, OnEndPitch));
    }

    private Coroutine Looking(string pitchType, Action<float> onPitch = null)
    {
        var pitch = RandomPitch(pitchType);
        PaResultCode code = PaResultCode.NONE;
        // The called result follows the random location: B if IsBall, else LOOKING_S.
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchLocationUtils.IsBall(pitch.location) ? PitchResult.B : PitchResult.LOOKING_S,
            code, onPitch != null, null, onPitch, OnEndPitch));
    }

    private Coroutine SwingMiss(string pitchType)
    {
        var pitch = RandomPitch(pitchType);
        // Half of the swinging strikes are reported with code SO.
        PaResultCode code = UnityEngine.Random.value < 0.5f ? PaResultCode.SO : PaResultCode.NONE;
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.SWINGING_S,
            code, false, null, null, OnEndPitch));
    }

    private Coroutine LookingStrikeOut(string pitchType)
    {
        var pitch = RandomStrike(pitchType);
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.LOOKING_S, PaResultCode.SO, false, null, null, OnEndPitch));
    }

    private Coroutine HitByPitch(string pitchType)
    {
        var pitch = new Pitch();
        pitch.pitchType = (PitchType)Enum.Parse(typeof(PitchType), pitchType);
        // The hit-by-pitch location depends on batter handedness: B9 for a left-hander, B8
        // otherwise.
        pitch.location = MgrIngame.Instance.Batter.IsLeftHander ? PitchLocation.B9 : PitchLocation.B8;
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.HBP, PaResultCode.HBP, false, null, null, OnEndPitch));
    }

    private Coroutine BaseOnBalls(string pitchType)
    {
        var pitch = RandomBall(pitchType);
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.B, PaResultCode.BB, false, null, null, OnEndPitch));
    }

    private Coroutine IBB()
    {
        return StartCoroutine(IngameUtils.PlayIBB());
    }

    private Coroutine Foul(string pitchType)
    {
        var pitch = RandomPitch(pitchType);
        PaResultCode code = PaResultCode.NONE;
        // G_FOUL and F_FOUL are chosen with equal odds.
        return StartCoroutine(IngameUtils.PlayPitch(pitch,
            UnityEngine.Random.value < 0.5f ? PitchResult.G_FOUL : PitchResult.F_FOUL,
            code, false, null, null, OnEndPitch));
    }

    private Coroutine Bunt(string pitchType)
    {
        var pitch = RandomPitch(pitchType);
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.BUNT_INPLAY, PaResultCode.SH, false, null, null, OnEndPitch));
    }

    private Coroutine BuntMiss(string pitchType)
    {
        var pitch = RandomPitch(pitchType);
        // BuntMiss and BuntFoul each report SO half of the time.
        PaResultCode code = UnityEngine.Random.value < 0.5f ? PaResultCode.SO : PaResultCode.NONE;
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.BUNT_MISS, code, false, null, null, OnEndPitch));
    }

    private Coroutine BuntFoul(string pitchType)
    {
        var pitch = RandomPitch(pitchType);
        PaResultCode code = UnityEngine.Random.value < 0.5f ? PaResultCode.SO : PaResultCode.NONE;
        return StartCoroutine(IngameUtils.PlayPitch(pitch, PitchResult.BUNT_FOUL, code, false, null, null, OnEndPitch));
    }

    private Coroutine BuntLooking(string pitchType)
    {
        var pitch = RandomPitch(pitchType);
        PaResultCode code;
        PitchResult result;
        // The random location decides between BUNT_B, with FC half of the time, and
        // BUNT_LOOKING_S, with SO half of the time.
        if (PitchLocationUtils.IsBall(pitch.location))
        {
            result = PitchResult.BUNT_B;
            code = UnityEngine.Random.value < 0.5f ? PaResultCode.FC : PaResultCode.NONE;
        }
        else
        {
            result = PitchResult.BUNT_LOOKING_S;
            code = UnityEngine.Random.value < 0.5f ? PaResultCode.SO : PaResultCode.NONE;
        }
        return StartCoroutine(IngameUtils.PlayPitch(pitch, result, code, false, null, null, OnEndPitch));
    }
}
