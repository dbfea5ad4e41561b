using System;
using System.Collections;
using System.Collections.Generic;
using Valvador;
using SendBird;
using BRIDEREN;
using BRIDEREN.Ingame;
using BRIDEREN.Simulation;
using UnityEngine;

public class Ingame2D : MonoBehaviour
{
  class CutIn
  {
    public Fielding fielding;
    public Running running;
    public BRIDEREN.Runner runner;
    public bool       back;
    public string     image;
    public string     text;
    public string     soundKey = string.Empty;
    public GameObject go;
    public float      endTime;

    CutIn() {}

    public CutIn(Running running)
    {
      this.fielding = null;
      this.running = running;
      this.back    = false;
      this.runner  = running.Runner.Value;

      if (running.r)
      {
        image = "ingameIMAGE_basehome_Safe";
        text  = "ingameTEXT_typeC_10";

        soundKey = "INGAME_SCORE";
      }
    } // constructor

    public CutIn(PaResultCode resultCode, Fielding fielding, List<Running> runnings)
    {
      var destination  = fielding.fieldingBase.Value;
      this.fielding    = fielding;
      this.running     = runnings.Find(r => destination == r.Destination);
      this.runner      = running.Runner.Value;
      this.back        = false;

      if (running.r)
      {
        soundKey = "INGAME_SCORE";
      }
      else if (fielding != null)
      {
        soundKey = fielding.action == FieldingAction.FP ? "INGAME_2D_CATCH" : "INGAME_2D_TOUCH";
      }

      switch (running.LastAdvanceBase)
      {
        case AdvanceBase.RB:
        case AdvanceBase.RBO:
        case AdvanceBase.PK:
          image = string.Format("ingameIMAGE_base{0}_TagOut_back", (int) destination);
          back  = true;
          break;

        case AdvanceBase.RT:
        case AdvanceBase.RTO:
          image = "ingameIMAGE_baseTouchOut";
          back  = true;
          break;
      }

      if (string.IsNullOrEmpty(image))
      {
        if (running.IsSafe)
        {
          switch (fielding.action)
          {
            case FieldingAction.BT:
              image = "ingameIMAGE_baseTouchOut";
              break;

            default:
              if  (destination == Base.H)
              {
                image = "ingameIMAGE_basehome_out";
              }
              else
              {
                image = string.Format("ingameIMAGE_base{0}_Safe", (int) destination);
              }
              break;
          }
        }
        else
        {
          switch (fielding.action)
          {
            case FieldingAction.BT:
              image = "ingameIMAGE_baseTouchOut";
              break;

            case FieldingAction.FP:
              if  (destination == Base.H)
              {
                image = "ingameIMAGE_basehome_out";
              }
              else
              {
                image = string.Format("ingameIMAGE_base{0}_out", (int) destination);
              }
              break;

            default:
              if  (destination == Base.H)
              {
                image = "ingameIMAGE_basehome_TagOut";
              }
              else
              {
                image = string.Format("ingameIMAGE_base{0}_TagOut_front", (int) destination);
              }
              break;
          }
        }
      } // if

      if (fielding.action == FieldingAction.PK)
      {
        image = string.Format("ingameIMAGE_base{0}_TagOut_back", (int) runner);
        text  = "ingameTEXT_typeA_03";
      }
      else
      {
        switch (running.LastAdvanceBase)
        {
          case AdvanceBase.RTO:
          case AdvanceBase.RBO:
            image = "ingameIMAGE_baseTouchOut";
            break;
        }
      }

      switch (running.LastAdvanceBase)
      {
        case AdvanceBase.PK:
          text = "ingameTEXT_typeA_03";
          break;

        case AdvanceBase.SB:
          text = "ingameTEXT_typeC_02";
          break;

        case AdvanceBase.CS:
          text = "ingameTEXT_typeA_02";
          break;
      }

      switch (resultCode)
      {
        // 打者走者
        case PaResultCode.IFH:
          if (runner == BRIDEREN.Runner.BR) text = "ingameTEXT_typeC_04";
          break;

        case PaResultCode.FC:
        case PaResultCode.SHFC:
          if (runner != BRIDEREN.Runner.BR) text = "ingameTEXT_typeC_03";
          break;

        case PaResultCode.SH:
          if (runner == BRIDEREN.Runner.BR) text = "ingameTEXT_typeC_05";
          break;

        case PaResultCode.SF:
          if (runner == BRIDEREN.Runner.B3) text = "ingameTEXT_typeC_11";
          break;
      } // switch

      if (string.IsNullOrEmpty(text))
      {
        if (running.IsOut)
        {
          text = "ingameTEXT_typeA_01";
        }
        else
        {
          text = (destination == Base.H ? "ingameTEXT_typeC_10" : "ingameTEXT_typeC_01");
        }
      }
    } // constructor

    public static CutIn HBP()
    {
      return new CutIn()
      {
        runner = BRIDEREN.Runner.BR,
        image  = "ingameIMAGE_deadball",
        text   = "ingameTEXT_typeB_03"
      };
    } // ()

    public void SetGameObject(GameObject go, float duration)
    {
      this.go = go;
      this.endTime = Time.time + duration;
    } // SetGameObject()

    public void Hide()
    {
      if (go != null) go.SetActive(false);
    } // Hide()
  } // CutIn

  [SerializeField] Ground2D ground;
  [SerializeField] Ball2D ball;
  [SerializeField] Player2D playerPrefab;
  [SerializeField] Transform fieldingPositions;
  [SerializeField] GameObject hrText;
  [SerializeField] UISprite homeText;
  [SerializeField] UISprite playerText;
  [SerializeField] UILabel distanceLabel;
  [SerializeField] UILabel pitchLabel;
  [SerializeField] Transform cutInRoot;

  [SerializeField] Vector3 batter = new Vector3(3, 0, 0f);
  [SerializeField] Vector3 homeBase = Vector3.zero;
  [SerializeField] Vector3 firstBase = new Vector3(-19.2f, 0, -19.2f);
  [SerializeField] Vector3 secondBase = new Vector3(0, 0, -38.1f);
  [SerializeField] Vector3 thirdBase = new Vector3(19.2f, 0, -19.2f);
  [SerializeField] Vector3 baseFieldOffeset = new Vector3(0, 0, -2f);

  [SerializeField] Vector3 playerDugout = new Vector3(40, 0f, -20f);
  [SerializeField] Vector3 opponentDugout = new Vector3(-40, 0f, -20f);

  [SerializeField, Range(1, 10)] float timeScale = 5;

  [SerializeField] float hrTextMinWpa = 0.02f;
  [SerializeField] float hrEffectDuration = 3.18f;
  [SerializeField] float hrEffectSoundDelay = 1.3f;

  [SerializeField] Vector3 playerTextOffset   = new Vector3(0f, 46, 0f);
  [SerializeField] Vector3 playerAoTextOffset = new Vector3(0f, 60, 0f);

  [SerializeField] float cutInDelay = 0.3f;
  [SerializeField] float cutInDuration = 1.5f;
  [SerializeField] float changePositionDuration = 3f;

  const int screenWidth = 720;

  float buntFieldingAdvance = 0;
  Vector3    buntFieldingAdvanceTo = new Vector3(0f, 0f, -3f);

  IngameObject2D[] objects;

  Fielder2D[] fielders;

  Runner2D[] runners;

  List<CutIn> cutIns = new List<CutIn>();

  bool       hrTextVisible = true;

  // 外部から参照するためのフィールド -----

  public Ground2D      Ground       { get { return ground; } }
  public Ball2D        Ball         { get { return ball;   } }
  public bool          IsSync3D     { get; set; }
  public bool          IsPlaying    { get; set; }
  public bool          IsBatted     { get; set; }
  public string        HomeUniform  { get; set; }
  public string        AwayUniform  { get; set; }
  public bool          IsPitchDisabled { get; set; }
  public float         TimeScale
  {
    get { return (IsSync3D ? (IsBatted ? 0.3f : 1f) : timeScale); }
    set { timeScale = value; }
  }
  public float    CutInDelay
  {
    get { return cutInDelay; }
    set { cutInDelay = value; }
  }
  public float    CutInDuration
  {
    get { return cutInDuration; }
    set { cutInDuration = value; }
  }

  void Awake()
  {
    objects = GetComponentsInChildren<IngameObject2D>(true);
    Array.ForEach(objects, obj => obj.Initialize(this));

    fielders = GetComponentsInChildren<Fielder2D>(true);
    runners = GetComponentsInChildren<Runner2D>(true);

    Reset();
  } // Awake()

  public void SetFieldingPosition(string fieldingPositionType, bool move = false)
  {
    var defaultPositions = fieldingPositions.Find("DEFAULT");
    var positions = fieldingPositions.Find(fieldingPositionType);

    foreach (var f in fielders)
    {
      Transform position = null;

      if (positions != null)
      {
        position = positions.Find(f.name);
      }

      if ((position == null) && (defaultPositions != null))
      {
        position = defaultPositions.Find(f.name);
      }

      if (position != null)
      {
        if (move)
        {
          f.MoveTo(position.position, 1f);
        }
        else
        {
          f.SetInitialPosition(position.position);
        }
      } // if
    } // foreach
  } // SetFieldingPosition()

  public Player2D InstantiatePlayer(Transform parent)
  {
    return Instantiate(playerPrefab, parent);
  } // InstantiatePlayer()

  public Vector3 GetRunnerPosition(BRIDEREN.Runner runner)
  {
    switch (runner)
    {
      case BRIDEREN.Runner.B1: return firstBase;
      case BRIDEREN.Runner.B2: return secondBase;
      case BRIDEREN.Runner.B3: return thirdBase;

      default:
        return batter;
    } // switch
  } // GetRunnerPosition()

  public Vector3 GetBasePosition(BRIDEREN.Base b)
  {
    switch (b)
    {
      case BRIDEREN.Base.B1: return firstBase;
      case BRIDEREN.Base.B2: return secondBase;
      case BRIDEREN.Base.B3: return thirdBase;

      default:
        return homeBase;
    } // switch
  } // GetBasePosition()

  public void Reset()
  {
    Array.ForEach(objects, obj => obj.Reset());

    HideResults();

    IsBatted = false;
    IsPlaying = false;
  } // Reset()

  static T GetObject<T>(T[] array, string name) where T : MonoBehaviour
  {
    foreach (var obj in array)
    {
      if (obj.name == name)
      {
        return obj;
      }
    } // foreach

    return null;
  } // GetObject()

  public string GetUniformSpriteName(TeamOrigin team, HomeAway homeAway)
  {
    var name = team.GetSpriteName();

    return string.Format("ingame_P_{0}_{1}", name, (homeAway == HomeAway.HOME ? "H" : "A"));
  } // GetUniformSpriteName()

  public void SetUniform(TeamOrigin away, TeamOrigin home)
  {
    AwayUniform = GetUniformSpriteName(away, HomeAway.AWAY);
    HomeUniform = GetUniformSpriteName(home, HomeAway.HOME);
  } // SetUniform()

  public Fielder2D GetFielder(IngamePosition pos)
  {
    return GetObject(fielders, pos.ToString());
  } // GetFielder()

  public Runner2D GetRunner(Runner runner)
  {
    return GetObject(runners, runner.ToString());
  } // GetRunner()

  Color32 SetCharacteristicAura(PlayerCharacteristic ch)
  {
    switch (ch)
    {
      case PlayerCharacteristic.BUNT_HITTER:
        return new Color32(255, 255, 255, 255);

      case PlayerCharacteristic.HOMERUN_HITTER:
      case PlayerCharacteristic.HEAVY_BALL_PITCHER:
        return new Color32(255, 0, 255, 255);

      case PlayerCharacteristic.GROUND_BALL_HITTER:
      case PlayerCharacteristic.FLY_BALL_HITTER:
      case PlayerCharacteristic.GROUND_BALL_PITCHER:
      case PlayerCharacteristic.FLY_BALL_PITCHER:
        return new Color32(0, 255, 255, 255);

      case PlayerCharacteristic.PATIENT_HITTER:
      case PlayerCharacteristic.K_PITCHER:
        return new Color32(0, 255, 0, 255);

      default:
        return new Color32(255, 255, 0, 255);
    } // switch
  } // ()

  void ShowRunnerInfo(IngameState ingameState, Base b, HomeAway playerTurn)
  {
    IngamePlayer runner = ingameState.GetRunner(b);

    if (runner != null)
    {
      Player2D player = GetRunner((Runner)b).Player;

      player.IsMyPlayer      = ingameState.Offense == playerTurn;
      player.PlayerName      = runner.DisplayName;
      player.SetAbility(runner.FinalAbility.running, false);
      player.IsPlayerNameVisible = true;
    } // if
  } // ShowRunnerInfo()

  void HideRunnerInfo(Base b)
  {
    Player2D player = GetRunner((Runner) b).Player;
    player.IsPlayerNameVisible = false;
    player.Text            = string.Empty;
  } // HideRunnerInfo()

  void ShowFielderInfo(IngameState ingameState, IngamePosition pos, HomeAway playerTurn, bool opposite)
  {
    IngamePlayer player = ingameState.DefenseLineup.FindPlayer(pos);

    Player2D fielder = GetFielder(pos).Player;

    fielder.PlayerName      = player.DisplayName;
    fielder.SetAbility(player.FinalAbility.batterFielding, opposite);
    fielder.IsPlayerNameVisible = true;
  } // ShowFielderInfo()

  void HideFielderInfo(IngamePosition pos)
  {
    Player2D fielder = GetFielder(pos).Player;
    fielder.IsPlayerNameVisible = false;
    fielder.Text            = string.Empty;
  } // HideFielderInfo()

  public void ShowPlayerInfo(IngameState ingameState)
  {
    HomeAway playerTurn = ingameState.User;

    var batter     = GetRunner(Runner.BR);
    var batterText = string.Format(Localization.Get("common_postion_battingLineup"), ingameState.Batter.BattingOrder);

    var pitcher     = GetFielder(IngamePosition.P);
    var pitcherText = string.Format("{0}%", Mathf.RoundToInt(ingameState.Pitcher.Health * 100));

    batter.Player.SetText(batterText);
    pitcher.Player.SetText(pitcherText);

    ShowRunnerInfo (ingameState, Base.B1,  playerTurn);
    ShowRunnerInfo (ingameState, Base.B2,  playerTurn);
    ShowRunnerInfo (ingameState, Base.B3,  playerTurn);

    ShowFielderInfo(ingameState, IngamePosition.C, playerTurn, batter.HitHand == HitHand.LEFT);
  } // ShowPlayerInfo()

  public void HidePlayerInfo()
  {
    GetRunner  (Runner.BR).Player.Text = string.Empty;
    GetFielder (IngamePosition.P).Player.Text  = string.Empty;

    HideRunnerInfo(Base.B1);
    HideRunnerInfo(Base.B2);
    HideRunnerInfo(Base.B3);

    HideFielderInfo(IngamePosition.C);
  } // HidePlayerInfo()

  void ResetFielder(IngamePosition position, IngamePlayer player, HomeAway defense, HomeAway playerTurn)
  {
    var f = GetFielder(position);

    if (player != null)
    {
      var c = f.Player;

      f.SetPitchHand(player.pitchHand);

      c.IsMyPlayer           = (defense == playerTurn);
      c.PlayerName           = player.DisplayName;
      c.UniformSpriteName    = (defense == HomeAway.HOME ? HomeUniform : AwayUniform);
      c.IsPlayerNameVisible  = (player.Position == IngamePosition.P || player.IsPositionChanged);

      if (c.IsPlayerNameVisible)
      {
        SetPlayerAura(player, c);
      }
    }

    f.IsVisible = (player != null);
  }

  void ResetRunner(Runner position, IngamePlayer player, HomeAway offense, HomeAway playerTurn, HitHand hitHand = HitHand.RIGHT)
  {
    var r = GetRunner(position);

    if (player != null)
    {
      var c = r.Player;

      r.SetHitHand(hitHand);

      c.IsBunt            = false;
      c.IsBatVisible      = (position == Runner.BR);
      c.IsMyPlayer        = (offense == playerTurn);
      c.UniformSpriteName = (offense == HomeAway.HOME ? HomeUniform : AwayUniform);
      c.PlayerName        = player.DisplayName;
      c.IsPlayerNameVisible = (position == Runner.BR || player.IsPositionChanged);

      if (c.IsPlayerNameVisible)
      {
        SetPlayerAura(player, c);
      }
    }

    r.IsVisible = (player != null);
  }

  void SetPlayerAura(IngamePlayer player, Player2D character)
  {
    var skillBuffs = player.SkillBuff;

    character.IsPlayerNameVisible = true;
    character.SkillCount = 0;

    if (player.IsCharacteristicActive)
    {
      var ch = SetCharacteristicAura(player.characteristic);

      character.ShowAura(ch, !player.IsBatter);
    }

  } // SetPlayerAura()

  public void Reset(IngameState ingameState, HomeAway playerTurn)
  {
    HitHand hitHand = ingameState.Batter.GetHitHand(ingameState.Pitcher.pitchHand);
    Reset();

    SetFieldingPosition("NONE");

    ResetRunner(Runner.BR, ingameState.Batter, ingameState.Offense, playerTurn, hitHand);

    ResetRunner(Runner.B1, ingameState.GetRunner(BRIDEREN.Base.B1), ingameState.Offense, playerTurn);
    ResetRunner(Runner.B2, ingameState.GetRunner(BRIDEREN.Base.B2), ingameState.Offense, playerTurn);
    ResetRunner(Runner.B3, ingameState.GetRunner(BRIDEREN.Base.B3), ingameState.Offense, playerTurn);

    foreach (IngamePosition position in Enum.GetValues(typeof(IngamePosition)))
    {
      IngamePlayer player = null;

      if (position == IngamePosition.P)
      {
        player = ingameState.Pitcher;
      }
      else if (position.IsFielder())
      {
        foreach (var bp in ingameState.DefenseLineup.Batters)
        {
          if (bp.Position == position)
          {
            player = bp;
            break;
          }
        }
      }
      else
      {
        var fielder = GetFielder(position);

        if (fielder != null)
        {
          fielder.IsVisible = false;
        }

        continue;
      }

      ResetFielder(position, player, ingameState.Defense, playerTurn);
    }
  } // Reset()

  public void OnEndOfTurn(HomeAway player, HomeAway offense)
  {
    var dugout = (player == offense ? opponentDugout : playerDugout);

    var pitcherPlayer = GetFielder(IngamePosition.P).Player;
    pitcherPlayer.SkillCount = 0;
    pitcherPlayer.HideAura();

    foreach (var f in fielders)
    {
      var pos = f.Position;
      var to = dugout;

      to.z = Mathf.Clamp((pos.z - dugout.z) * 0.1f, to.z - 5, to.z + 5);

      f.MoveTo(to, Mathf.Lerp(0.4f, 0.6f, UnityEngine.Random.value));

      f.Player.IsPlayerNameVisible = false;
      f.Player.Text            = string.Empty;
    }

    HideResults();

    Array.ForEach(runners, runner =>
    {
      runner.IsVisible = false;
    });
  } // OnEndOfTurn()

  public Fielder2D GetManager()
  {
    return GetFielder(IngamePosition.DH);
  } // GetManager()

  public IEnumerator OnMoundVisit(HomeAway defense)
  {
    var catcher = GetFielder(IngamePosition.C);
    var manager = GetManager();

    catcher.MoveTo(new Vector3(0, 0, -8), 0.5f);

    manager.Player.UniformSpriteName = (defense == HomeAway.HOME ? HomeUniform : AwayUniform);
    manager.IsVisible = true;
    manager.MoveTo(new Vector3(5, 0, -12), 0.8f);

    while (manager.ElapsedTime < manager.Duration || catcher.ElapsedTime < catcher.Duration)
    {
      yield return null;
    }
  } // ()

  void BeginBaseRunning(List<Running> runnings, bool commonGO = false)
  {
    if (runnings != null)
    {
      foreach (var r in runnings)
      {
        if (r.Runner != null)
        {
          GetRunner(r.Runner.Value).RunTo(r.Destination, r.LastAdvanceBase, commonGO);
        }
      }
    }
  } // BeginBaseRunning()

  // 外部から参照するメソッド ----

  public bool IsHrTextVisible
  {
    get { return hrTextVisible; }
    set
    {
      hrTextVisible = value;

      if (!value)
      {
        hrText.SetActive(false);
      }
    }
  }

  public void ShowHrText()
  {
    hrText.SetActive(hrTextVisible);
  } // ShowHrText()

  public void HideResults()
  {
    homeText.gameObject.SetActive(false);
    playerText.gameObject.SetActive(false);
    distanceLabel.gameObject.SetActive(false);
    pitchLabel.gameObject.SetActive(false);

    hrText.SetActive(false);
    ground.SetIdle();

    NPBUIManager.Instance.SetActive_UI3DCamera(false);

    foreach (var cutIn in cutIns)
    {
      cutIn.Hide();
    }

    cutIns.Clear();
    StopCoroutine("CutInHider");
  } // HideResults()

  public IEnumerator ChangeFieldingPosition(string positionName)
  {
    SetFieldingPosition(positionName, true);
    yield return StartCoroutine(WaitForTimeScaledSeconds(changePositionDuration));
  }

  void ShowPlayerText(Player2D player, PaResultCode resultCode, bool isInfieldFly, bool commonGO, float distance)
  {
    var textOffset = playerTextOffset;
    var spriteName = string.Empty;

    switch (resultCode)
    {
      case PaResultCode.H1 : spriteName = "ingameTEXT_typeC_06"; break;
      case PaResultCode.H2 : spriteName = "ingameTEXT_typeC_07"; break;
      case PaResultCode.H3 : spriteName = "ingameTEXT_typeC_08"; break;
      case PaResultCode.HR : spriteName = "ingameTEXT_typeC_09"; break;

      case PaResultCode.IPHR:
        spriteName = "ingameTEXT_typeC_09";
        break;

      default:
        if (resultCode.IsAO())
        {
          if (isInfieldFly)
          {
            spriteName = "ingameTEXT_typeA_08";
          }
          else
          {
            spriteName = "ingameTEXT_typeA_01";
          }

          textOffset = playerAoTextOffset;
        }
        else if (commonGO)
        {
          spriteName = "ingameTEXT_typeA_01";
        }
        break;
    } // switch

    if (!string.IsNullOrEmpty(spriteName))
    {
      playerText.spriteName = spriteName;
      playerText.gameObject.SetActive(true);
      playerText.MakePixelPerfect();

      var m = (screenWidth - playerText.width) / 2;

      var offset = player.transform.parent.localPosition + textOffset;

      // ホームランの場合はボールの位置を参照する
      if (resultCode == PaResultCode.HR)
      {
        var ballPos = ball.BallTransform.localPosition;

        offset.x = ballPos.x;
        offset.y = Mathf.Max(offset.y, ballPos.y);
      }

      offset = new Vector3(Mathf.Clamp(Mathf.Round(offset.x), -m, m), Mathf.Round(offset.y));

      playerText.transform.localPosition = offset;

      if (resultCode == PaResultCode.HR)
      {
        distanceLabel.text = string.Format("{0}m", Mathf.RoundToInt(distance));
        distanceLabel.gameObject.SetActive(true);
      }
    } // if
  }

  void ShowHomeText(NonPaResultCode nonPa, PaResultCode resultCode, Pitch pitch)
  {
    var spriteName = string.Empty;

    switch (nonPa)
    {
      case NonPaResultCode.WP:
        spriteName = "ingameTEXT_typeA_06";
        break;

      case NonPaResultCode.PB:
        spriteName = "ingameTEXT_typeA_07";
        break;
    } // switch

    switch (resultCode)
    {
      case PaResultCode.SO:
        spriteName = "ingameTEXT_typeA_05";
        pitchLabel.text = string.Format("{0}km/h\n{1}", pitch.velocity, pitch.pitchType.ToLocalizedString());
        pitchLabel.gameObject.SetActive(true);
        break;

      case PaResultCode.BB:
        spriteName = "ingameTEXT_typeB_01";
        break;

      case PaResultCode.IBB:
        spriteName = "ingameTEXT_typeB_02";
        break;

      case PaResultCode.HBP:
        spriteName = "ingameTEXT_typeB_03";
        break;

      case PaResultCode.U3K:
        spriteName = "ingameTEXT_typeB_04";
        break;
    } // switch

    if (!string.IsNullOrEmpty(spriteName))
    {
      homeText.spriteName = spriteName;
      homeText.gameObject.SetActive(true);
      homeText.MakePixelPerfect();
    }
  }

  IEnumerator CutInHider()
  {
    foreach (var cutIn in cutIns)
    {
      while (cutIn.endTime == 0)
      {
        yield return null;
      }

      yield return new WaitForSeconds(cutIn.endTime - Time.time);

      // 同じ GameObject で、スタックして同時に動作中のカットインがないかを
      // チェックする。もし後でも動いているカットインがあればそいつに任せる。
      if (cutIns.FindLast(c => c.go == cutIn.go) == cutIn)
      {
        cutIn.Hide();
      }
    }
  }

  IEnumerator WaitForTimeScaledSeconds(float seconds)
  {
    while (seconds > 0)
    {
      yield return null;
      seconds -= TimeScale * Time.deltaTime;
    }
  }

  void PlayHomerunEffectSound()
  {
    SoundManager.Instance.PlaySoundByKey("INGAME_HOMERUN_EFFECT");
  }

  public IEnumerator Play(PlateAppearance pa, float baseRunningDelay = 0f)
  {
    var simulator = IngameSimulator.Instance.BallSimulator;

    var resultCode  = pa.result.code;
    var nonPaCode   = pa.result.nonPa;
    var pitching    = pa.result.pitching;
    var batting     = pa.result.batting;
    var runnings    = pa.result.runnings;
    var fieldings   = pa.result.fieldings;

    var batterPlayer = GetRunner(Runner.BR).Player;

    var battedBall  = (batting != null ? batting.battedBall : null);
    var swing       = (batting != null ? batting.swing : Swing.NONE);

    if (pa.result.fieldingTactic != FieldingTactics.NONE)
    {
      SetFieldingPosition(pa.result.fieldingTactic.ToString());
    }

    IsPlaying = true;
    IsBatted  = false;

    // 盗塁の場合はサーガには盗塁の結果がくるが、実際には投球が先。
    // とりあえず走者の進塁だけ行う。
    if (nonPaCode == NonPaResultCode.SB)
    {
      BeginBaseRunning(runnings);
    }

    if (resultCode == PaResultCode.IBB)
    {
      pitching = null;
    }

    // 牽制
    if (!IsPitchDisabled && nonPaCode == NonPaResultCode.PK && fieldings.Count >= 2)
    {
      var pitchout = fieldings[1];

      if (pitchout.fieldingBase != null)
      {
        var p = GetFielder(IngamePosition.P);
        var b = pitchout.fieldingBase.Value;

        var pitcher    = p.Player;
        var pitchPath  = new PitchedBallPath(p.InitialPosition, GetBasePosition(b), 1f);
        var time = pitchPath.CatchTime;

        var fielder = GetFielder((IngamePosition) Enum.Parse(typeof(IngamePosition), b.ToString()));
        fielder.MoveTo(GetBasePosition(b), 1f);

        pitcher.Pitch();
        while (pitcher.IsPitching) yield return null;

        Ball.Play(pitchPath, time, false, 0.7f);

        yield return StartCoroutine(WaitForTimeScaledSeconds(time));
      }
    }

    // 投球・スイング
    if (!IsPitchDisabled && pitching != null)
    {
      var pitch = pitching.pitch;

      if (pitch != null)
      {
        var pitcherPoint = GetFielder(IngamePosition.P);
        var pitcher  = pitcherPoint.Player;
        var pitchPath  =  simulator.Pitch(PitchForm.OVER, pitch.pitchType, string.Empty, true, pitch.location.Center(), 0f, 1f);

        var endPitchTime     = (swing == Swing.NONE ? pitchPath.CatchTime : pitchPath.BaseTime);

        var state       = pa.state;
        bool isError    = (nonPaCode == NonPaResultCode.WP || nonPaCode == NonPaResultCode.PB || resultCode == PaResultCode.U3K);

        if (state.inning == 1 && state.offense == HomeAway.HOME && state.inningPaNum == 1)
        {
          yield return null;
        }

        batterPlayer.IsBunt = (swing == Swing.BUNT);
        if (batterPlayer.IsBunt &&  buntFieldingAdvance > 0)
        {
          GetFielder(IngamePosition.B1).SetAdvance(buntFieldingAdvanceTo, buntFieldingAdvance);
          GetFielder(IngamePosition.B3).SetAdvance(buntFieldingAdvanceTo, buntFieldingAdvance);
        } // if

        if (IsSync3D)
        {
          while (true)
          {
            var ball2d = BRIDEREN.Ingame.Ball.LastPitch;

            if (ball2d != null)
            {
              var mover = ball2d.Mover;

              while (mover.ElapsedTime == 0 || mover.IsInHand) yield return null;
              break;
            } // if

            yield return null;
          }

          if (swing != Swing.NONE)
          {
            batterPlayer.Swing(battedBall == null, endPitchTime - 0.2f);
          }
        }
        else
        {
          pitcher.Pitch();
          while (pitcher.IsPitching) yield return null;

          if (swing != Swing.NONE)
          {
            batterPlayer.Swing(battedBall == null);
          }
        }

        Ball.Play(pitchPath, endPitchTime, isError, pitch.velocity / 170f);

        yield return StartCoroutine(WaitForTimeScaledSeconds(endPitchTime));

        if (isError)
        {
          GetFielder(IngamePosition.C).Player.ShowError();
        }

        if (resultCode == PaResultCode.HBP)
        {
          SoundManager.Instance.PlayRandomSound("INGAME_BAD_YELL_01", "INGAME_BAD_YELL_02", "INGAME_BAD_YELL_03");
        }
        else if (battedBall == null)
        {
          SoundManager.Instance.PlaySoundByKey(pitch.pitchType.IsFastball() ? "CATCH_FASTBALL" : "CATCH_OFFSPEED");
        }

        if (resultCode == PaResultCode.HBP)
        {
          cutIns.Add(CutIn.HBP());
        }
        else
        {
          ShowHomeText(nonPaCode, resultCode, pitch);
        }
      } // if
    } // 投球

    if (!batterPlayer.IsSwinging && runnings != null)
    {
      if (runnings.FindIndex(r => r.Runner == BRIDEREN.Runner.BR && r.Runner != null) >= 0)
        batterPlayer.IsBatVisible = false;
    }

    bool commonGO = false;

    float waitUntil = 0;

    Player2D fielderPlayer = null;

    // 打球
    if (battedBall != null)
    {
      var path = simulator.Hit(PitchLocation.S4.Center(), battedBall.direction, battedBall.launchSpeed, battedBall.launchAngle);

      path.IsBunt  = (swing == Swing.BUNT);

      IngameUtils.PlayHitSound(path, !IsSync3D, "INGAME_GOOD_YELL_01");

      var catchError = (fieldings != null ? fieldings[0].action == FieldingAction.E : false);

      var flightTime = path.FlightTime;
      var decisionTime  = HitBall(path, resultCode, batting.fielder.Value, catchError);

      float barrel = path.BarreledBallRate;

      bool isInfieldFly = !path.IsBunt && resultCode == PaResultCode.PFO && pa.state.outs < 2 &&
                        GetRunner(Runner.B1).IsVisible && GetRunner(Runner.B2).IsVisible;

      var fielder = GetFielder(batting.fielder.Value);
      bool isAirBall = resultCode == PaResultCode.HR || resultCode.IsFly() || resultCode.IsPopFly();

      fielderPlayer = fielder.Player;
      IsBatted = true;

      foreach (var r in runners)
      {
        bool tag = false;

        if (runnings != null)
        {
          foreach (var m in runnings)
          {
            if (m.Runner == r.Runner)
            {
              tag = m.IsTagUp;
            }
          } // foreach
        } // if

        r.AdvanceAtHit(flightTime, pa.state.outs, isAirBall, tag || (resultCode.IsPopFly() && pa.state.outs < 2));
      } // foreach

      if (isInfieldFly)
      {
        yield return StartCoroutine(WaitForTimeScaledSeconds(decisionTime * 0.5f));
        ShowPlayerText(fielderPlayer, resultCode, isInfieldFly, commonGO, path.FlightDistance);
        yield return StartCoroutine(WaitForTimeScaledSeconds(decisionTime * 0.5f));
      }
      else
      {
        yield return StartCoroutine(WaitForTimeScaledSeconds(decisionTime));
      }

      fielderPlayer.OnDecision(resultCode, fieldings);
      if (resultCode.GetHitBase() > 1 && resultCode != PaResultCode.HR)
      {
        fielder.Follow(Ball);
      }

      ShowPlayerText(fielderPlayer, resultCode, isInfieldFly, commonGO, path.FlightDistance);

      if      (resultCode.GetHitBase() ==  4)
      {
        SoundManager.Instance.PlaySoundByKey("INGAME_HOMERUN");

        if (Convert.ToBoolean(PlayerPrefs.GetString("hitVibrationEnable", "true")))
        {
          #if ((UNITY_ANDROID || UNITY_IPHONE) == true)
          Handheld.Vibrate();
          #endif
        }

        NPBUIManager.Instance.SetActive_UI3DCamera(true);
        ShowHrText();

        waitUntil = Time.time + hrEffectDuration;

        Invoke("PlayHomerunEffectSound", hrEffectSoundDelay);

        ground.OnHomerun();
      }
    } // if

    // 打球動作を行いつつ、具体的な走塁に入る
    if (!commonGO)
    {
      if (fieldings != null)
      {
        foreach (var f in fieldings)
        {
          if (f.fieldingBase != null)
          {
            var cutIn = new CutIn(resultCode, f, runnings);

            // 内野安打で進塁がない場合は出さない
            if (cutIn.runner == Runner.BR && cutIn.running.LastAdvanceBase == AdvanceBase.H && resultCode != PaResultCode.IFH && resultCode != PaResultCode.IPHR)
            {
              continue;
            }

            cutIns.Add(cutIn);
          }
        } // foreach
      } // if

      bool noHrFlag = (resultCode == PaResultCode.HR && Mathf.Abs((float) pa.result.winProbabilityAdded) < hrTextMinWpa);

      // 得点があればカットインに出す
      if (runnings != null && !noHrFlag && resultCode != PaResultCode.HBP)
      {
        var homein = runnings.FindLast(r => r.r);

        if (homein != null)
        {
          var homeInRunner = homein.Runner;

          if (cutIns.Find(c => homeInRunner == c.runner) == null)
          {
            cutIns.Insert(0, new CutIn(homein));
          }
        } // if
      }
    } // if

    if (baseRunningDelay > 0)
    {
      // 盗塁なら start を遅らせる
      yield return new WaitForSeconds(baseRunningDelay);
    }

    if (nonPaCode != NonPaResultCode.SB)
    {
      BeginBaseRunning(runnings, commonGO);
    }

    if (cutIns.Count > 0)
    {
      if (IsSync3D && nonPaCode == NonPaResultCode.SB)
      {
        yield return StartCoroutine(WaitForTimeScaledSeconds(1.0f));
      }

      for (var i = 0; i < cutIns.Count; i++)
      {
        var cutIn = cutIns[i];

        var runner  = GetRunner(cutIn.runner);
        var dest    = (cutIn.running != null ? (int) cutIn.running.Destination : 0);
        var go      = (GameObject) null;

        if (battedBall != null || i > 0)
        {
          yield return new WaitForSeconds(cutInDelay);
        }

        if (dest > 0)
        {
          // バックタッチアウトは塁手前まで
          // バックアウト・フロントアウトは塁に触れたあたり
          // フォースアウトは塁ふんだらすぐにもう一個分進んでいるはずなので手前で止める
          var dist = ((dest > 2 || nonPaCode == NonPaResultCode.SB) ? 0.5f : 0.7f);

          while (runner.IsVisible && Mathf.Abs(runner.CurrentBase - dest) > dist)
          {
            yield return null;
          }

          go = UIUtils.Find(cutInRoot, "{0}{1}", cutIn.back ? "Post" : "Pre", dest);
        }
        else
        {
          go = UIUtils.Find(cutInRoot, "0");
        }

        go.SetActive(true);

        go.Find<UISprite>("Image").spriteName = cutIn.image;
        go.Find<UISprite>("Text" ).spriteName = cutIn.text;
        go.Find<UISprite>("Text" ).MakePixelPerfect();

        cutIn.SetGameObject(go, cutInDuration);

        if (!string.IsNullOrEmpty(cutIn.soundKey))
        {
          SoundManager.Instance.PlaySoundByKey(cutIn.soundKey);
        }

        if (cutIn.fielding != null)
        {
          ball.IsVisible = false;

          if (fielderPlayer != null)
          {
            fielderPlayer.HideGlove();
          }
        }

        if (i == 0)
        {
          StartCoroutine("CutInHider");
        }
      }
    }

    // すべての動作を終了させて次の球に備える
    foreach (var f in fielders)
    {
      f.Stop();
    }

    foreach (var r in runners)
    {
      r.Stop();
    }

    if (waitUntil > 0)
    {
      var waitTime = waitUntil - Time.time;

      if (waitTime > 0)
      {
        yield return new WaitForSeconds(waitTime);
      }
    }

    IsPlaying = false;
  } // Play()

  // 打球の行き先を取得する
  // fielder には**捕球を行うフィールダーを指定する**こと。中継などと誤爆しないように！
  float HitBall(BattedBallPath path, PaResultCode resultCode, IngamePosition fielder, bool catchError)
  {
    var direction = path.Direction;

    var fielderPoint = GetFielder(fielder);

    var decisionTime = 0f;

    var stayTime = float.MaxValue;

    var batMoveTime = 0f;
    var fieldFollowTime = 0f;
    var fieldMoveTime = 0f;

    var overFenceTime = path.OverFenceTime;
    var fenceCollisionTime = path.FenceCollisionTime;

    if (overFenceTime != null && resultCode == PaResultCode.HR)
    {
      fieldFollowTime = overFenceTime.Value - 0.2f;
      fieldMoveTime = overFenceTime.Value + 0.2f;
    }
    else
    {
      var battedBallType = resultCode.GetBattedBallType();

      switch (battedBallType)
      {
        case BattedBallType.OutfieldHit:
          {
            fieldFollowTime  = Mathf.Max(path.FlightTime + 0.3f, path.GetTimeAtDistanceXZ(65, 0.01f));

            for (;;)
            {
              var dist = Vector3.Distance(fielderPoint.Position, path.GetPositionAtTime(fieldFollowTime));
              var speed = 8f;

              if (dist * 1f / speed > fieldFollowTime)
              {
                fieldFollowTime += 0.1f;
              }
              else
              {
                break;
              }
            }

            fieldMoveTime = fieldFollowTime;

            if (resultCode.GetHitBase() == 1 && path.Collision == BallCollision.Ground)
            {
              batMoveTime   = fieldMoveTime;
              stayTime   = fieldMoveTime;
            }
            else
            {
              if (resultCode.GetHitBase() == 1 && fenceCollisionTime != null)
              {
                batMoveTime = Mathf.Min(Mathf.Max(fieldMoveTime, fenceCollisionTime.Value + 1f), 5);
                stayTime   = batMoveTime;
              }
              else
              {
                decisionTime = fieldFollowTime;
              }
            }
          }
          break;

        case BattedBallType.Liner:
          batMoveTime = Mathf.Min(path.GetTimeAtDistanceXZ(fielderPoint.Position.magnitude, 0.01f), path.FlightTime - 0.1f);
          break;

        case BattedBallType.Grounder:
          {
            var moveTime = path.GetTimeAtDistanceXZ(fielderPoint.Position.magnitude, 0.01f);

            if (moveTime > 1)
            {
              moveTime = (moveTime - 1) * (resultCode.IsOut() ? 0.7f : 0.9f) + 1;
            }

            batMoveTime = Mathf.Max(path.FlightTime + 0.1f, Mathf.Min(moveTime,  3.5f));
          }
          break;

        default:
          // フェアゾーンでバウンドした
          batMoveTime = path.FlightTime - 0.1f;
          break;
      }

      if (battedBallType != BattedBallType.OutfieldHit)
      {
        fieldFollowTime = batMoveTime;
        stayTime        = batMoveTime;
        fieldMoveTime   = batMoveTime;
      }
    }

    if (fieldFollowTime > 0)
    {
      var flightTime = fieldFollowTime;

      var fieldPosition = path.GetPositionAtTime(flightTime);
      fieldPosition.y = 0;

      fielderPoint.Play(fieldPosition, decisionTime, stayTime, false);

      var followers = new List<IngamePosition>();

      if (direction < -30)   followers.Add(IngamePosition.LF);
      else
      if (direction <= -10)
      {
        followers.Add(IngamePosition.LF);
        followers.Add(IngamePosition.CF);
      }
      else
      if (direction <= 10)   followers.Add(IngamePosition.CF);
      else
      if (direction <= 30)
      {
        followers.Add(IngamePosition.RF);
        followers.Add(IngamePosition.CF);
      }
      else                   followers.Add(IngamePosition.RF);

      followers.Remove(fielder);

      foreach (var fp in followers)
      {
        var f = GetFielder(fp);

        // 中継に入るのは HR じゃない場合
        var to = fieldPosition;

        if (resultCode != PaResultCode.HR)
        {
          to = path.GetPositionAtTime(flightTime + 0.5f);
        }

        to.y = 0;

        var v = to - f.Position;
        var d = v.magnitude;

        if (d > 10)
        {
          f.Play(f.Position + v.normalized * (d - 10), decisionTime, flightTime, true);
        }
      } // foreach

      if (GetRunner(Runner.B3).IsVisible)
      {
        GetFielder(fielder == IngamePosition.C ? IngamePosition.P : IngamePosition.C).Play(homeBase - baseFieldOffeset);
      }

      GetFielder(fielder == IngamePosition.B1 ? IngamePosition.P : IngamePosition.B1).Play(firstBase + baseFieldOffeset);

      if (direction <= 0)
      {
        GetFielder(fielder == IngamePosition.B2 ? IngamePosition.SS : IngamePosition.B2).Play(secondBase + baseFieldOffeset);
      }
      else
      {
        GetFielder(fielder == IngamePosition.SS ? IngamePosition.B2 : IngamePosition.SS).Play(secondBase + baseFieldOffeset);
      }

      if (GetRunner(Runner.B2).IsVisible || GetRunner(Runner.B3).IsVisible)
      {
        GetFielder(fielder == IngamePosition.B3 ? IngamePosition.SS : IngamePosition.B3).Play(thirdBase + baseFieldOffeset);
      }
    }

    ball.Play(path, batMoveTime > 0 ? batMoveTime : path.Duration, catchError, Mathf.Clamp01(path.BarreledBallRate));

    return fieldMoveTime;
  } // HitBall()

  public IEnumerator Play(TeamOrigin teamOrigin, PitchedBallPath pitchPath, BattedBallPath path, PaResultCode resultCode, IngamePosition fielder)
  {
    var hitHand = HitHand.RIGHT;
    var runners = Runners.B_123;

    var batter = GetRunner(Runner.BR).Player;
    var pitcher = GetFielder(IngamePosition.P).Player;

    SetFieldingPosition("NONE");
    Reset();

    Array.ForEach(fielders, f => f.IsVisible = true);

    ground.SetIdle();

    GetRunner(Runner.BR).SetHitHand(hitHand);
    GetRunner(Runner.BR).IsVisible = true;

    batter.IsBunt = false;
    batter.IsBatVisible = true;

    GetRunner(Runner.B1).IsVisible = runners.IsRunnerExists(Runner.B1);
    GetRunner(Runner.B2).IsVisible = runners.IsRunnerExists(Runner.B2);
    GetRunner(Runner.B3).IsVisible = runners.IsRunnerExists(Runner.B3);

    foreach (var r in this.runners)
    {
      r.Player.UniformSpriteName = GetUniformSpriteName(teamOrigin, HomeAway.AWAY);
    }

    foreach (var f in fielders)
    {
      f.Player.UniformSpriteName = GetUniformSpriteName(teamOrigin, HomeAway.HOME);
    }

    SetFieldingPosition("CORNERS_IN", true);
    yield return StartCoroutine(WaitForTimeScaledSeconds(changePositionDuration));
    SetFieldingPosition("CORNERS_IN");

    batter.SkillCount = 3;
    batter.ShowAura(Color.yellow);

    pitcher.SkillCount = 6;
    pitcher.ShowAura(Color.white, true);

    pitcher.Pitch();
    while (pitcher.IsPitching) yield return null;

    GetRunner(Runner.BR).Player.Swing(false);

    var homeTime = pitchPath.BaseTime;

    Ball.Play(pitchPath, homeTime, false, 0.8235294f);

    yield return new WaitForSeconds(homeTime / TimeScale);

    var flightTime = path.FlightTime;
    var decisionTime  = HitBall(path, resultCode, fielder, resultCode.IsE());

    foreach (var r in this.runners)
    {
      r.AdvanceAtHit(flightTime, 0, false, false);
    }

    yield return new WaitForSeconds(decisionTime / TimeScale);
    GetFielder(fielder).Player.OnDecision(resultCode, null);

    ShowPlayerText(GetFielder(fielder).Player, resultCode, false, false, path.FlightDistance);

    if (resultCode.GetHitBase() > 1 && resultCode != PaResultCode.HR)
    {
      GetFielder(fielder).Follow(Ball);
    }

    if      (resultCode.GetHitBase() ==  4)
    {
      NPBUIManager.Instance.SetActive_UI3DCamera(true);

      ShowHrText();
      ground.OnHomerun();
    }

    foreach (var r in this.runners)
    {
      r.RunTo(Base.H, AdvanceBase.H, false);
    }

    if (resultCode.GetHitBase() == 4)
    {
      yield return new WaitForSeconds(hrEffectDuration);
      NPBUIManager.Instance.SetActive_UI3DCamera(false);
      hrText.SetActive(false);
    }
  } // Play()
} // Ingame2D
