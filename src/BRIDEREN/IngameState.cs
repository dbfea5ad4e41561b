/*
 * Tracks a baseball game on the client by replaying, in order, plate appearances sent by the
 * server, and keeps the count, outs, runners, scores, line scores, lineups and tactic points in
 * step with them. Results come in through Initialize, AddResult or ApplySync and wait in a queue.
 * NextPA moves the next one into the current slot through SetCurrent, which loads its starting
 * state. UpdateCurrentPA then applies its result and appends it to the played history. A trailing
 * PaState with no result stands for the appearance still waiting on a tactic decision, and when
 * nothing is left the game ends with decisions set from runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BRIDEREN
{
  public class IngameState
  {
    /// <summary>
    /// SetCurrent sets this to false and UpdateCurrentPA sets it to true once the result is
    /// applied; InternalNextPA only moves to the next appearance while it is true.
    /// </summary>
    private bool paProcessed = true;
    /// <summary>
    /// Starting state of pa; null until the first appearance is loaded and again after the game
    /// ends.
    /// </summary>
    private PaState paState;
    private PlateAppearance pa;
    private List<PlateAppearance> plateAppearances = new List<PlateAppearance>();
    /// <summary>
    /// Appearances received but not yet made current, taken in arrival order.
    /// </summary>
    private Queue<PlateAppearance> futurePlateAppearances = new Queue<PlateAppearance>();
    /// <summary>
    /// Absolute deadline on Time.realtimeSinceStartup, taken from the last sync; the interruption
    /// wait times count down to it.
    /// </summary>
    private float nextTimeout;
    /// <summary>
    /// State of an appearance whose result is not yet known; used only once the queue is empty.
    /// </summary>
    private PaState futurePaState;
    private LineScore awayLineScore = new LineScore();
    private LineScore homeLineScore = new LineScore();
    private IngameLineup awayLineup;
    private IngameLineup homeLineup;
    /// <summary>
    /// Batting-order slot of the current batter, read from paState.batters for the offense side.
    /// </summary>
    private int battingOrder = 1;
    private List<IngameSubstitution> substitutions = new List<IngameSubstitution>();

    public IngameState(){
    }

    public String Version { get; private set; }
    public GameDecision? HomeGiveupDecision { get; private set; }
    public bool IsPvP { get; private set; }
    public bool IsGiveup { get; private set; }
    public bool IsPvPCompleted { get; private set; }
    public bool IsManualInterruption { get; private set; }
    /// <summary>
    /// True only when nothing has been made current and the game is not over.
    /// </summary>
    public bool IsStarted { get { return pa == null && !IsEndOfGame; } }
    public bool IsEndOfGame { get; private set; }
    /// <summary>
    /// True while the current appearance has a state but no result, as when it was built from
    /// futurePaState.
    /// </summary>
    public bool IsTacticMode { get { return pa != null && pa.result == null; } }
    public bool IsProcessedPA { get { return paProcessed; } }
    public LineScore AwayLineScore { get { return awayLineScore; } }
    public LineScore HomeLineScore { get { return homeLineScore; } }
    public int AwayScore { get; private set; }
    public int HomeScore { get; private set; }

    public int GetScore(HomeAway team)
    {
      return team == HomeAway.AWAY ? AwayScore : HomeScore;
    }

    public IngameLineup AwayLineup { get { return awayLineup; } }
    public IngameLineup HomeLineup { get { return homeLineup; } }
    public IngameLineup OffenseLineup { get {  return Offense == HomeAway.AWAY ? awayLineup : homeLineup; } }
    public IngameLineup DefenseLineup { get { return Offense == HomeAway.HOME ? awayLineup : homeLineup; } }

    public int RemainedPaCount { get { return futurePlateAppearances.Count; } }
    /// <summary>
    /// Reads the last recorded appearance; Offense still holds the final half-inning because
    /// SetCurrent(null) leaves it unchanged.
    /// </summary>
    public bool IsWalkOffHit
    {
      get
      {
        if(IsEndOfGame)
        {
          GameDecision? homeDecision = HomeLineup.Decision;
          if(homeDecision.HasValue && homeDecision.Value == GameDecision.WIN && Offense == HomeAway.HOME)
          {
            PlateAppearance pa = plateAppearances[plateAppearances.Count - 1];
            return PaResultCodeUtils.IsH(pa.result.code);
          }
        }
        return false;
      }
    }

    //////////////////////////////////////////////////////////////////////
    // Current game state
    //////////////////////////////////////////////////////////////////////
    public int Inning { get; private set ;}
    /// <summary>
    /// Publicly writable; SetCurrent clears both at each new appearance unless the count carries
    /// over from a non-PA event.
    /// </summary>
    public int B { get; set; }
    public int S { get; set; }
    public int Outs { get; private set; }
    public HomeAway User { get; private set; }
    public HomeAway Offense { get; private set; }
    public HomeAway Defense { get { return Offense == HomeAway.AWAY ? HomeAway.HOME : HomeAway.AWAY; } }
    public Runners Runners { get; private set; }
    public List<IngameSubstitution> Substitutions { get { return substitutions; } }

    public SimulationGameSetting GameSetting { get; private set; }
    public int TacticPoint { get; private set; }
    /// <summary>
    /// Looks ahead to the next appearance's state (queue head, otherwise futurePaState) and returns
    /// the user's tactic point there, or the current TacticPoint when there is no user
    /// interruption.
    /// </summary>
    public int NextTacticPoint
    {
      get
      {
        PaState futurePaState = null;
        if(futurePlateAppearances.Count > 0)
        {
          futurePaState = futurePlateAppearances.Peek().state;
        }
        else
        {
          futurePaState = this.futurePaState;
        }

        if(futurePaState != null && futurePaState.GetInterruption(User) != null)
        {
          return futurePaState.GetInterruption(User).tacticPoint;
        }
        return TacticPoint;
      }
    }

    public int TotalTacticScore { get; private set; }

    public int MaxTacticPoint { get { return GameSetting.maxTacticPoint; } }

    /// <summary>
    /// InterruptionIndex is 0 without a user interruption, so with a positive minInterruptionIndex
    /// no auto interruption happens then.
    /// </summary>
    public bool IsAutoInterruptPA
    {
      get
      {
        return InterruptionIndex >= GameSetting.minInterruptionIndex;
      }
    }

    /// <summary>
    /// Same test as IsAutoInterruptPA, applied to the next appearance's state chosen as in
    /// NextTacticPoint.
    /// </summary>
    public bool IsAutoInterruptNextPA
    {
      get
      {
        PaState futurePaState = null;
        if (futurePlateAppearances.Count > 0)
        {
          futurePaState = futurePlateAppearances.Peek().state;
        }
        else
        {
          futurePaState = this.futurePaState;
        }

        if (futurePaState != null)
        {
          PaInterruption interruption = futurePaState.GetInterruption(User);
          if(interruption != null)
          {
            return interruption.index >= GameSetting.minInterruptionIndex;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Null when the user has no interruption in the current state; requires a current appearance.
    /// </summary>
    public List<PaTactics> AvailableTactics
    {
      get
      {
        return pa.state.GetInterruption(User) == null ? null : pa.state.GetInterruption(User).tactics;
      }
    }

    public int AvailableTacticsCount
    {
      get
      {
        return AvailableTactics == null ? 0 : AvailableTactics.Count;
      }
    }

    public int InterruptionIndex
    {
      get
      {
        return pa.state.GetInterruption(User) == null ? 0: pa.state.GetInterruption(User).index;
      }
    }

    public IngamePlayer Batter
    {
      get
      {
        return OffenseLineup.GetBatter(battingOrder);
      }
    }

    public IngamePlayer Pitcher
    {
      get
      {
        return DefenseLineup.Pitcher;
      }
    }

    public bool IsRunnerExists(Runner runner)
    {
      return RunnersUtils.IsRunnerExists(Runners, runner);
    }

    /// <summary>
    /// runners holds batting-order slots indexed by the base's value minus one, so a base with
    /// value 2 reads runners[1]; a slot of 0 means the base is empty.
    /// </summary>
    public IngamePlayer GetRunner(Base b)
    {
      switch(b)
      {
        case Base.NONE:
        case Base.H:
          return null;
        default:
          int order = paState.runners[(int)(b - 1)];
          return order > 0 ? OffenseLineup.GetBatter(order): null;
      }
    }

    public IngameLineup GetLineup(HomeAway team)
    {
      return team == HomeAway.AWAY ? AwayLineup : HomeLineup;
    }

    public LineScore GetLineScore(HomeAway team)
    {
      return team == HomeAway.AWAY ? AwayLineScore : HomeLineScore;
    }

    /// <summary>
    /// Searches the away lineup first, then the home lineup.
    /// </summary>
    public IngamePlayer FindPlayer(Int64 playerId)
    {
      return awayLineup.FindPlayer(playerId) ?? homeLineup.FindPlayer(playerId);
    }

    public PlateAppearance CurrentPA { get { return pa; } }
    public int NumberOfPA { get { return plateAppearances.Count; } }
    /// <summary>
    /// Builds a new filtered list from the recorded history on each call.
    /// </summary>
    public List<PlateAppearance> AwayHR
    {
      get
      {
        return plateAppearances.FindAll(
          delegate(PlateAppearance pa) { return pa.Offense == HomeAway.AWAY && PaResultCodeUtils.IsHR(pa.Code); }
        );
      }
    }

    public List<PlateAppearance> HomeHR
    {
      get
      {
        return plateAppearances.FindAll(
          delegate(PlateAppearance pa) { return pa.Offense == HomeAway.HOME && PaResultCodeUtils.IsHR(pa.Code); }
        );
      }
    }

    public List<PlateAppearance> AllPA { get { return plateAppearances; } }

    public PaInterruption CurrentInterruption
    {
      get
      {
        return CurrentPA == null ? null : CurrentPA.state.GetInterruption(User);
      }
    }

    public PaTactics CurrentTactics
    {
      get
      {
        return CurrentPA == null ? null : CurrentPA.GetTactics(User);
      }
    }

    public PaTacticResult CurrentTacticResult
    {
      get
      {
        return CurrentPA == null || CurrentPA.result == null ? null : CurrentPA.result.GetTacticResult(User);
      }
    }

    /// <summary>
    /// True when the team's tactic result has a null decision or any decision other than NONE.
    /// </summary>
    public bool HasTacticDecision(HomeAway team)
    {
      if(CurrentPA != null && CurrentPA.result != null)
      {
        PaTacticResult tacticResult = CurrentPA.result.GetTacticResult(team);
        return tacticResult != null && (tacticResult.decision != TacticDecision.NONE || !tacticResult.decision.HasValue);
      }
      return false;
    }

    /// <summary>
    /// Must run before the other members are used. It builds both lineups, works out which side is
    /// the user's, sets the starters' pitch counts and queues the initial appearances. If neither
    /// lineup is flagged as the user's, the flags come from comparing team user ids with
    /// CommonData.user.id. Both sides flagged means PvP. If neither side is flagged, User keeps its
    /// default.
    /// </summary>
    public void Initialize(SimpleIngame ingame, String statDbName = "NORMAL")
    {
      IsManualInterruption = ingame.interruptionType == PaInterruptionType.MANUAL;
      GameSetting = ingame.setting;
      TacticPoint = GameSetting.tacticPoint;

      awayLineup = new IngameLineup(ingame.awayLineup, ingame.awayTeam); 
      homeLineup = new IngameLineup(ingame.homeLineup, ingame.homeTeam); 

      if(!awayLineup.IsUser && !homeLineup.IsUser)
      {
        awayLineup.IsUser = ingame.awayTeam.userId == CommonData.user.id;
        homeLineup.IsUser = ingame.homeTeam.userId == CommonData.user.id;
      }

      if(awayLineup.IsUser && homeLineup.IsUser)
      {
        User = ingame.awayTeam.userId == CommonData.user.id ? HomeAway.AWAY : HomeAway.HOME;
        IsPvP = true;
      }
      else
      {
        IsPvP = false;
        if(awayLineup.IsUser)
        {
          User = HomeAway.AWAY;
        }
        else if(homeLineup.IsUser)
        {
          User = HomeAway.HOME;
        }
      }
      // Both starters get the same starterPitch value from the game data.
      awayLineup.Pitcher.PitcherStat.PIT = ingame.starterPitch;
      homeLineup.Pitcher.PitcherStat.PIT = ingame.starterPitch;
      AddResult(ingame.plateAppearances, false, ingame.paState);
    }

    /// <summary>
    /// Queues the given appearances and replaces futurePaState, even with null. It makes the next
    /// one current only when nothing is current, or when the current appearance is unprocessed and
    /// has no result. That way a pending tactic-mode appearance is swapped for its resolved
    /// version. clearOld needs a current pa, since it clears pa.result.
    /// </summary>
    public void AddResult(List<PlateAppearance> plateAppearances, bool clearOld = false, PaState futurePaState = null)
    {
      if(clearOld)
      {
        this.futurePaState = null;
        pa.result = null;
        futurePlateAppearances.Clear();
      }

      if(plateAppearances != null)
      {
       plateAppearances.ForEach(delegate(PlateAppearance e){
          futurePlateAppearances.Enqueue(e);
       });
      }

      this.futurePaState = futurePaState;

      // Example: the current pa was built from futurePaState with a null result; once the server
      // sends the resolved appearance, it is dequeued here and takes its place.
      if(pa == null || (paProcessed == false && pa.result == null))
      {
        if(futurePlateAppearances.Count > 0)
        {
          SetCurrent(futurePlateAppearances.Dequeue());
        }
        else if(futurePaState != null)
        {
          SetCurrentPaState(futurePaState);
        }
      }
    }

    //PvP 진행 결과 적용
    public bool ApplySync(SimpleIngameSync sync)
    {
      // Applied only when the sync was made from the Version held now. Version then becomes
      // sync.version, so the next sync must chain from it; otherwise nothing changes and false is
      // returned.
      if(sync.EqualsOriginVersion(Version))
      {
        Version = sync.version;
        AddResult(sync.plateApperances, false, sync.paState);
        HomeGiveupDecision = sync.homeGiveupDecision;
        if(HomeGiveupDecision.HasValue)
        {
          // 포기 항목이 있다면 강제로 게임을 끝낸다
          HomeLineup.Decision = HomeGiveupDecision.Value;
          // The away decision mirrors the home one: WIN gives LOSS, LOSS gives WIN, TIE gives TIE.
          GameDecision? decision = HomeLineup.Decision;
          if(decision.HasValue)
          {
            switch(decision.Value)
            {
              case GameDecision.WIN: AwayLineup.Decision = GameDecision.LOSS; break;
              case GameDecision.LOSS: AwayLineup.Decision = GameDecision.WIN; break;
              case GameDecision.TIE: AwayLineup.Decision = GameDecision.TIE; break;
            }
          }
          IsEndOfGame = true;
          IsGiveup = true;
        }
        IsPvPCompleted = sync.completed;
        // The remaining milliseconds are converted to seconds; for example 5000 ms sets the
        // deadline 5 s from now.
        nextTimeout = Time.realtimeSinceStartup + 0.001f * sync.CalcMillisRemain();
        return true;
      }
      return false;
    }

    /// <summary>
    /// 작전지시를 활성화할 수 있는 시간
    /// </summary>
    public float InterruptionBeginWaitTime
    {
      get
      {
        // Example: 8 s left and a tacticTimeout of 5000 ms gives 8 − 5 = 3 s; once less time than
        // the timeout remains, it stays at 0.
        return Mathf.Max(InterruptionEndWaitTime - 0.001f * GameSetting.tacticTimeout, 0f);
      }
    }

    /// <summary>
    /// 작전지시 타임아웃 시간
    /// </summary>
    public float InterruptionEndWaitTime
    {
      get
      {
        // Seconds left until nextTimeout, never negative.
        return Mathf.Max(nextTimeout - Time.realtimeSinceStartup, 0);
      }
    }

    /// <summary>
    /// Wraps a bare state in an appearance with no result, which puts the game in tactic mode.
    /// </summary>
    private void SetCurrentPaState(PaState paState)
    {
      PlateAppearance pa = new PlateAppearance();
      pa.state = paState;
      SetCurrent( pa );
    }

    private void SetCurrent(PlateAppearance plateAppearance)
    {
      // Runs before paState, pa and battingOrder change, because Batter and Pitcher resolve
      // through the old values and must end the outgoing players' appearance.
      if(this.paState != null)
      {
        Batter.EndPA();
        Pitcher.EndPA();
      }

      paState = plateAppearance == null ? null : plateAppearance.state;
      pa = plateAppearance;
      paProcessed = false;

      if(paState != null)
      {
        // The count and position-change flags carry over when the last recorded appearance was a
        // non-PA event (result.nonPa not NONE) in the same inning and half.
        bool reset = true;
        Inning = paState.inning;
        Offense = paState.offense;
        if(plateAppearances.Count > 0)
        {
          PlateAppearance last = plateAppearances[plateAppearances.Count - 1];
          if(last.Inning == Inning && last.Offense == Offense && last.result.nonPa != NonPaResultCode.NONE)
          {
            reset = false;
          }
        }

        if(reset)
        {
           B = 0;
           S = 0;
           awayLineup.ResetPositionChangeFlag();
           homeLineup.ResetPositionChangeFlag();
        }

        Outs = paState.outs;
        this.Runners = RunnersUtils.FromPaState(paState);
        battingOrder = paState.batters[((int)Offense)];
        awayLineScore.SetInning(paState.inning);
        // The home line score trails by an inning while the away side bats: in the top of the 3rd,
        // away is set to 3 and home to 2.
        homeLineScore.SetInning(paState.offense == HomeAway.AWAY ? paState.inning - 1 : paState.inning);
        // scores[0] is away and scores[1] is home.
        AwayScore = paState.scores[0];
        HomeScore = paState.scores[1];

        if(paState.GetInterruption(User) != null)
        {
          TacticPoint = paState.GetInterruption(User).tacticPoint;
        }

        // Substitutions in an already-resolved result are applied on load. A SUB event's
        // substitutions wait for UpdateCurrentPA, which applies them after the result.
        if(pa != null && pa.result != null && pa.result.nonPa != NonPaResultCode.SUB)
        {
          ProcessSubstitution();
        }

        // pitcherHealthPct is a percentage, so health 0.9 with 30 gives 0.9 − 0.30 = 0.6 used.
        Pitcher.PitcherStat.UsedHealth = (float)(Pitcher.health - paState.pitcherHealthPct * 0.01);

        // Each player's power debuff is computed against the opponent facing them.
        Batter.BeginPA(paState.batterBuff, paState.batterCharacteristicActive, GameSetting.CalcPlayerPowerDebuff(Batter, Pitcher));
        Pitcher.BeginPA(paState.pitcherBuff, paState.pitcherCharacteristicActive, GameSetting.CalcPlayerPowerDebuff(Pitcher, Batter));
      }
    }

    /// <summary>
    /// PH and PR replace a batter in the offense lineup, P replaces the defense pitcher, and any
    /// other position replaces a defensive player. A change is recorded only when someone left and
    /// a different player came in. position must have a value.
    /// </summary>
    private void ProcessSubstitution()
    {
      if(pa != null)
      {
        PaResult res = pa.result;
        if(res != null && res.substitutions != null)
        {
          foreach(Substitution sub in res.substitutions)
          {
            IngameSubstitution ingameSub = null;
            switch(sub.position.Value)
            {
              case IngamePosition.PH:
              case IngamePosition.PR:
              ingameSub = OffenseLineup.SubstituteBatter(sub);
              break;

              case IngamePosition.P:
              ingameSub = DefenseLineup.SubstitutePitcher(sub);
              break;

              default:
              ingameSub = DefenseLineup.SubstituteBatter(sub);
              break;
            }

            if(ingameSub.outPlayer != null && ingameSub.inPlayer != ingameSub.outPlayer)
            {
              substitutions.Add(ingameSub);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns false once the game is over, and true without moving while the current appearance is
    /// unprocessed. Otherwise it advances to the queue head, then to the pending state. When both
    /// are gone it clears the current appearance, sets decisions and ends the game.
    /// </summary>
    private bool InternalNextPA()
    {
      if(IsEndOfGame)
      {
        return false;
      }

      if(!paProcessed)
      {
        return true;
      }

      if(futurePlateAppearances.Count > 0)
      {
        SetCurrent(futurePlateAppearances.Dequeue());
      }
      else if(futurePaState != null)
      {
        SetCurrentPaState(futurePaState);
      }
      else
      {
        SetCurrent(null);
        // Decisions compare the line-score run totals, not AwayScore and HomeScore.
        if(HomeLineScore.r > AwayLineScore.r)
        {
          HomeLineup.Decision = GameDecision.WIN;
          AwayLineup.Decision = GameDecision.LOSS;
        }
        else if(HomeLineScore.r < AwayLineScore.r)
        {
          HomeLineup.Decision = GameDecision.LOSS;
          AwayLineup.Decision = GameDecision.WIN;
        }
        else
        {
          HomeLineup.Decision = GameDecision.TIE;
          AwayLineup.Decision = GameDecision.TIE;
        }

        IsEndOfGame = true;
        InsertStat();
        return false;
      }

      return true;
    }

    public bool NextPA()
    {
      // The substitution list only reports changes made while loading and applying the appearance
      // about to be shown.
      substitutions.Clear();
      while(InternalNextPA())
      {
        if(pa.result == null)
        {
          return true;
        }

        return true;
      }
      return false;
    }

    /// <summary>
    /// Applies the current result exactly once. It returns false when there is no appearance or no
    /// result yet (tactic mode); later calls return true without reapplying.
    /// </summary>
    public bool UpdateCurrentPA()
    {
      if(pa == null || pa.result == null)
      {
        return false;
      }

      if(!paProcessed)
      {
        HomeAway offense = pa.state.offense;
        PaResult result = pa.result;
        PaResultCode resultCode = result.code;
        LineScore lineScore = offense == HomeAway.AWAY ? awayLineScore : homeLineScore;
        LineScore opponentLineScore = offense == HomeAway.AWAY ? homeLineScore : awayLineScore;

        int R = Running.CountR(result.runnings);

        Offense = offense;
        if(result.pitching != null)
        {
          B = result.pitching.balls;
          S = result.pitching.strikes;
        }
      
        if(offense == HomeAway.AWAY)
        {
          AwayScore += R;
        }
        else
        {
          HomeScore += R;
        }
        lineScore.AddR(R);
        lineScore.AddB(PaResultCodeUtils.IsB(resultCode) ? 1: 0);
        lineScore.AddH(PaResultCodeUtils.IsH(resultCode) ? 1 : 0);
        // Errors go on the opponent's line score, since the fielding side commits them.
        opponentLineScore.AddE(Fielding.CountE(result.fieldings));

        OffenseLineup.UpdateOffenseStat(result);
        DefenseLineup.UpdateDefenseStat(result);
        if(pa.pitcherDecisionResult != null)
        {
          homeLineup.UpdatPitcherDecision(pa.pitcherDecisionResult);
          awayLineup.UpdatPitcherDecision(pa.pitcherDecisionResult);
        }

        // Outs grow by the putouts in the play; a double play with two putouts takes 1 out to 3.
        Outs += Fielding.CountPO(result.fieldings);
        Runners = pa.NextRunners();

        // On a SUB event the substitutions follow the result. An incoming batter or pitcher not
        // yet in an appearance starts one with no buff, replacing the outgoing player, and both
        // debuffs are recomputed.
        if(result.nonPa == NonPaResultCode.SUB)
        {
          IngamePlayer oldBatter = Batter;
          IngamePlayer oldPitcher = Pitcher;
          ProcessSubstitution();

          if(!Batter.InPA)
          {
            if(oldBatter != null)
            {
              oldBatter.EndPA();
            }
            Batter.BeginPA(null, false);
          }
          Batter.SetPlayerPowerDebuff(GameSetting.CalcPlayerPowerDebuff(Batter, Pitcher));

          if(!Pitcher.InPA)
          {
            if(oldPitcher != null)
            {
              oldPitcher.EndPA();
            }
            Pitcher.BeginPA(null, false);
          }
          Pitcher.SetPlayerPowerDebuff(GameSetting.CalcPlayerPowerDebuff(Pitcher, Batter));
        }
        Batter.AddBuff(result.additionalBatterBuff);
        Pitcher.AddBuff(result.additionalPitcherBuff);

        // Tactic cost is deducted only for a made decision (not null, not NONE) with a user tactic
        // attached; the tactic score accumulates whenever a tactic result exists.
        PaTacticResult tacticResult = result.GetTacticResult(User);
        if(tacticResult != null)
        {
          if(tacticResult.decision != null && tacticResult.decision != TacticDecision.NONE)
          {
            if(pa.GetTactics(User) != null)
            {
              TacticPoint -= pa.GetTactics(User).tacticPoint;
            }
          }
          TotalTacticScore += tacticResult.score;
        }
        // Only applied appearances enter the history that AllPA, NumberOfPA and the home-run lists
        // read.
        plateAppearances.Add(pa);
        paProcessed = true;
      }

      return true;
    }

    /// <summary>
    /// Advances and applies up to count appearances and returns how many were taken; with count 3
    /// and the game ending after the first, it returns 1.
    /// </summary>
    public int SkipPA(int count)
    {
      int processed = 0;
      while(count-- > 0)
      {
        if(!NextPA())
        {
          return processed;
        }
        UpdateCurrentPA();
        processed++;
      }
      return processed;
    }

    /// <summary>
    /// Adds the current result's extra buffs to the current batter and pitcher; does nothing
    /// without a result.
    /// </summary>
    public void ApplyAdditionalBuff()
    {
      if(pa != null && pa.result != null)
      {
        Batter.AddBuff(pa.result.additionalBatterBuff);
        Pitcher.AddBuff(pa.result.additionalPitcherBuff);
      }
    }

    /// <summary>
    /// From the 9th inning on: a tie ends only in the 12th once home has three outs, and a trailing
    /// home side ends on its third out. A leading home side ends when home is batting or on any
    /// third out. Example: inning 9, away batting, 3 outs, home 4–2 gives true.
    /// </summary>
    public bool CheckEndOfGame()
    {
      if(IsEndOfGame)
      {
        return true;
      }

      if(Inning >= 9)
      {
        bool isHomeOff = Offense == HomeAway.HOME;
        bool threeOut = Outs == 3;

        if(HomeScore == AwayScore)
        {
          return Inning == 12 && isHomeOff && threeOut;
        }

        if(HomeScore < AwayScore)
        {
          return isHomeOff && threeOut;
        }

        return isHomeOff || threeOut;
      }
      return false;
    }

    private void InsertStat()
    {
    }

    public List<StatPage> CreateBatterStatPages()
    {
      return null;
    }

    public List<StatPage> CreatePitcherStatPages()
    {
      return null;
    }

    public static int PVP_INVALID_ROOM_ID = 60013;
  }

  /// <summary>
  /// Pairs a substitution with the player who left and the one who came in, as returned by the
  /// lineup substitution methods.
  /// </summary>
  public class IngameSubstitution
  {
    public Substitution substitution;
    public IngamePlayer outPlayer;
    public IngamePlayer inPlayer;
  }
}
