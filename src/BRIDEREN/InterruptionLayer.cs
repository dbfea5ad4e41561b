/*
 * Runs the interruption screen of a game: a top panel compares the user's player with the
 * opponent, a bottom panel lists the tactics from the current interruption as buttons, a center
 * panel shows the match camera with a strike-zone overlay and pitch marker, and a banner
 * introduces the chosen tactic. A caller sets the Post delegates, calls Init and InitCallback,
 * then Show, then WaitForTacticsInput, which starts one of three coroutines for tutorial, PvP or
 * normal play. Button handlers write a pending choice into selectedTactics, and the running
 * coroutine reads it. The coroutine sends the choice to the server and copies it into Tactics once
 * confirmed. The flags skipInterruption and tacticSelectable decide whether clicks still count.
 */
using Valvador;
using BRIDEREN.Ingame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
  /// <summary>
  /// Every Find path below is relative to this layer's hierarchy, so renaming a child object
  /// silently breaks the matching lookup.
  /// </summary>
  public class InterruptionLayer : UILayer
  {
#pragma warning disable 649
    /// <summary>
    /// Passed to MgrIngame.SetScreenCamera in DoShowCenter as the size of the render behind
    /// Center/Screen.
    /// </summary>
    [SerializeField]
    private int cameraResolution = 1024;
    /// <summary>
    /// Colors the arrow and its number in RefreshPlayer when the buffed difference is positive;
    /// downColor is used when it is negative.
    /// </summary>
    [SerializeField]
    private Color32 upColor = new Color32(0x60, 0xFF, 0x00, 0xFF);
    [SerializeField]
    private Color32 downColor = new Color32(0xFF, 0x00, 0x00, 0xFF);
    /// <summary>
    /// RefreshStrikeZone hides the zone overlay whenever the projected box is smaller than this
    /// width or the height below, measured in pixels of the screen texture.
    /// </summary>
    [SerializeField]
    private int minStrikeZoneWidth = 70;
    [SerializeField]
    private int minStrikeZoneHeight = 70;
#pragma warning restore 649

    private IngameState ingameState;
    /// <summary>
    /// Set by the skip button or StopWaitingInput; it ends WaitForTacticsInputLoop and makes the
    /// tactic and no-direction clicks do nothing.
    /// </summary>
    private bool skipInterruption;
    /// <summary>
    /// Turned on only while an input coroutine can accept a choice, and turned off while a request
    /// is in flight, so a click cannot change a choice that is already being posted.
    /// </summary>
    private bool tacticSelectable;
    private bool isGiveup;

    /// <summary>
    /// Set by tapping the dim outside PvP; it shortens ShowDirecting and makes DoShowCenter skip
    /// the routine. Show clears it for each interruption.
    /// </summary>
    private bool directingSkiped = false;

    /// <summary>
    /// Supplied by the owner before WaitForTacticsInput; PostReady is only called by the PvP loop,
    /// and PostTactics by both the normal and PvP loops.
    /// </summary>
    public Func<HttpRequest> PostReady = null;
    public Func<PaTactics, HttpRequest> PostTactics = null;

    /// <summary>
    /// The confirmed tactic, set only after a successful reply or at the end of the tutorial;
    /// DoShowCenter and ShowTactics() read it.
    /// </summary>
    public PaTactics Tactics { get; private set; }
    /// <summary>
    /// Pending choice. Null means nothing is chosen, while an empty PaTactics from the no-direction
    /// button is an explicit choice of no tactic.
    /// </summary>
    private PaTactics selectedTactics = null;

    public bool IsTopVisible { get; private set; }
    public bool IsBottomVisible { get; private set; }
    /// <summary>
    /// True from WaitForTacticsInput until the running input coroutine finishes; StopWaitingInput
    /// only acts while it is set.
    /// </summary>
    public bool IsWaitingInput { get; private set; }

    public override UILayerTypes LayerType
    {
      get { return UILayerTypes.Default; }
    }

    /// <summary>
    /// Detail button and its PvP variant share one handler; SetDetailButtonActive decides which of
    /// them is visible. The grid renders each tactic through OnRenderTactics once Show binds the
    /// list.
    /// </summary>
    public void InitCallback()
    {
      MgrIngame.Instance.RegisterEventHander(OnIngameEvent);
      Find<UIButton>("Top/GameGiveUpBtn").onClick.Add(new EventDelegate(OnClickGameGiveUpBtn));
      Find<UIButton>("Bottom/NoneDirectionBtn").onClick.Add(new EventDelegate(OnClickNoneDirectionBtn));
      Find<UIButton>("Bottom/DetailBtn_new").onClick.Add(new EventDelegate(OnClickDetailBtn));
      Find<UIButton>("Bottom/SkipBtn").onClick.Add(new EventDelegate(OnClickSkipBtn));
      Find<UIButton>("Bottom/DetailBtn").onClick.Add(new EventDelegate(OnClickDetailBtn));
      Find<UIButton>("IngameDirecting/Dim").onClick.Add(new EventDelegate(OnClickSkipDirecting));
      Find<DataGridPanel>("Bottom/TacticsButtons/List/Data").RenderItem = OnRenderTactics;
      Find<DataGridPanel>("Bottom/TacticsButtons/List/Data").AddChildEventListener(new DataEvents {
        OnClick = OnClickTacticsBtn,
      });
    }

    /// <summary>
    /// Moves both panels and both ends of their show/hide tweens by the same amount, so the next
    /// tween does not snap a panel back to its old place. For example, a deltaTop of (0,20,0) lifts
    /// the top panel and both tween endpoints by 20 units.
    /// </summary>
    public void FixPosition(Vector3 deltaTop, Vector3 deltaBottom)
    {
      Transform top = Find<Transform>("Top");
      TweenPosition topTweener = top.GetComponent<TweenPosition>();
      top.localPosition += deltaTop;
      topTweener.from += deltaTop;
      topTweener.to += deltaTop;

      Transform bottom = Find<Transform>("Bottom");
      TweenPosition bottomTweener = bottom.GetComponent<TweenPosition>();
      // The bottom delta is subtracted, so a positive deltaBottom moves the bottom panel the
      // opposite way from a positive deltaTop.
      bottom.localPosition -= deltaBottom;
      bottomTweener.from -= deltaBottom;
      bottomTweener.to -= deltaBottom;
    }

    /// <summary>
    /// PvP shows the no-direction button and the new detail button, and other modes show the old
    /// detail button. It reads ingameState, so Init must come first, and it clears the no-direction
    /// Select marker on every call.
    /// </summary>
    private void SetDetailButtonActive(bool active)
    {
      Find("Bottom/NoneDirectionBtn/Select").SetActive(false);
      Find("Bottom/NoneDirectionBtn").SetActive(active && ingameState.IsPvP);
      Find("Bottom/DetailBtn_new").SetActive(active && ingameState.IsPvP);
      Find("Bottom/DetailBtn").SetActive(active && !ingameState.IsPvP);
    }

    /// <summary>
    /// Must run before Show, SetDetailButtonActive or any input coroutine, since they all read
    /// ingameState. Assigning through IsGiveup also resets the give-up On/Off visuals.
    /// </summary>
    public void Init(IngameState ingameState)
    {
      this.ingameState = ingameState;
      this.IsGiveup = false;

      Find("Top/GameGiveUpBtn").SetActive(ingameState.IsPvP);
      this.SetDetailButtonActive(true);
    }

    /// <summary>
    /// Shows the result text for plate appearances that end on strikeout, walk or hit by pitch.
    /// Safe and Out only show it when the non-PA result code is SB.
    /// </summary>
    private void OnIngameEvent(IngameEvents evt)
    {
      switch (evt)
      {
        case IngameEvents.StrikeOut:
        case IngameEvents.BaseOnBalls:
        case IngameEvents.HitByPitch:
          this.ShowResultText();
          break;

        case IngameEvents.Safe:
        case IngameEvents.Out:
          if (ingameState.CurrentPA.result.nonPa == NonPaResultCode.SB)
          {
            this.ShowResultText();
          }
          break;
      }
    }

    /// <summary>
    /// Styles one tactic button. Its sprite tier comes from the characteristic and special flags:
    /// both give yellow, exactly one gives green, and neither gives plain.
    /// </summary>
    private void OnRenderTactics(GameObject go, object value)
    {
      PaTactics pa = (PaTactics) value;
      bool isCharacteristic = pa.IsCharacteristicTactics;
      UIButton button = go.GetComponent<UIButton>();

      string oldLabel = pa.GetText(this.ingameState, "\n");
      bool isVertical = oldLabel.Contains("\n");

      var label = go.Find<UILabel>("Label");
      var badge = go.Find<UISprite>("Badge");

      // A tactic costing 3 while TacticPoint is 2 is drawn disabled, as is any tactic flagged
      // unavailable.
      button.isEnabled = !pa.unavailable && pa.tacticPoint <= this.ingameState.TacticPoint;

      if (isCharacteristic && pa.special)
      {
        button.normalSprite = "ingame_plan_btn_yellow_on";
        button.pressedSprite = "ingame_plan_btn_yellow_act";
      }
      else if (isCharacteristic || pa.special)
      {
        button.normalSprite = "ingame_plan_btn_green_on";
        button.pressedSprite = "ingame_plan_btn_green_act";
      }
      else
      {
        button.normalSprite = "ingame_plan_btn_on";
        button.pressedSprite = "ingame_plan_btn_act";
      }

      // A label that wraps onto two lines gets 1.5 times the font height; for a fontSize of 24
      // that is 36, and a single line stays 24.
      label.height = Mathf.RoundToInt(label.fontSize * (isVertical ? 1.5f : 1f));
      label.text = oldLabel;

      go.Find("Special").SetActive(isCharacteristic && pa.special);
      // The XOR makes Normal appear only when exactly one flag is set, so at most one of Special
      // and Normal is ever shown.
      go.Find("Normal").SetActive(isCharacteristic ^ pa.special);
      go.Find("PT").SetActive(!pa.unavailable);
      go.Find<UILabel>("PT").text = pa.tacticPoint.ToString();
      // The Select marker follows the confirmed Tactics, not the pending choice, so it only moves
      // when a coroutine calls Redraw after confirmation.
      go.Find("Select").SetActive(PaTactics.EqualsTactic(this.Tactics, pa));

      // The badge appears only in PvP when a category exists. A category missing from the switch
      // keeps whatever sprite the button had before, but the badge is still shown.
      if (this.ingameState.IsPvP && pa.tacticCategory.HasValue)
      {
        switch (pa.tacticCategory.Value)
        {
          case TacticCategory.CONTACT: badge.spriteName = "ingame_PersonalityBlock_Green_S"; break;
          case TacticCategory.POWER: badge.spriteName = "ingame_PersonalityBlock_Yellow_S"; break;
          case TacticCategory.EYE: badge.spriteName = "ingame_PersonalityBlock_Blue_S"; break;
          case TacticCategory.TACTIC: badge.spriteName = "ingame_PersonalityBlock_Purple_S"; break;
          case TacticCategory.DEFENSE: badge.spriteName = "ingame_PersonalityBlock_Gray_S"; break;
        }
        badge.gameObject.SetActive(true);
      }
      else
      {
        badge.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// In PvP, WaitForPvPTacticsInputLoop notices the change against its lastGiveup and posts it.
    /// This toggle is not gated by tacticSelectable.
    /// </summary>
    private void OnClickGameGiveUpBtn()
    {
      this.IsGiveup = !this.IsGiveup;
    }

    /// <summary>
    /// Stores an empty PaTactics rather than null, so the PvP loop sees a new reference and posts
    /// it. The loop then lights NoneDirectionBtn/Select when the reply is empty.
    /// </summary>
    private void OnClickNoneDirectionBtn()
    {
      if (!this.skipInterruption && this.tacticSelectable)
      {
        this.selectedTactics = new PaTactics();
      }
    }

    /// <summary>
    /// Only the normal loop reads this flag to finish. Show disables the skip button in PvP.
    /// </summary>
    private void OnClickSkipBtn()
    {
      this.skipInterruption = true;
      SoundManager.Instance.PlaySoundByKey("COMMON_CANCEL_BTN");
    }

    private void OnClickDetailBtn()
    {
      SoundManager.Instance.PlaySoundByKey("COMMON_BTN_01");
      UIManager.Instance.Popup<TacticListPopup>().Open(this.ingameState);
    }

    /// <summary>
    /// Directing can only be cut short outside PvP, which keeps both PvP clients' timing in line
    /// with the server countdown.
    /// </summary>
    private void OnClickSkipDirecting()
    {
      if (!this.ingameState.IsPvP)
      {
        this.directingSkiped = true;
      }
    }

    /// <summary>
    /// Tapping the tactic that is already confirmed sets the choice to null. The comparison is
    /// against Tactics, not against the previous pending choice.
    /// </summary>
    private void OnClickTacticsBtn(DataEventSource dataBinder)
    {
      if (!this.skipInterruption && this.tacticSelectable)
      {
        DataHolder holder = dataBinder as DataHolder;
        PaTactics pa = (PaTactics)holder.Data;
        SoundManager.Instance.PlaySoundByKey("COMMON_BTN_01");
        this.selectedTactics = PaTactics.EqualsTactic(this.Tactics, pa) ? null : pa;
      }
    }

    /// <summary>
    /// Normal input flow: it first runs the tactic tutorial and the special-tactic tutorial if they
    /// are unfinished, then polls each frame until a choice appears or skip is pressed, then posts
    /// the choice.
    /// </summary>
    private IEnumerator WaitForTacticsInputLoop()
    {
      this.tacticSelectable = true;

      if (!GamePlayViewTutorial.IsTacticCompleted)
      {
        var detailButton = this.Find<BoxCollider>("Bottom/DetailBtn");
        yield return StartCoroutine(GamePlayViewTutorial.StarChallengeTactic(detailButton));
      }

      if (!GamePlayViewTutorial.IsSpecialTacticCompleted)
      {
        // The special tutorial runs only when some available tactic is both special and
        // characteristic. It highlights the first rendered button that matches, and break keeps it
        // to that one.
        var specialTactic = this.ingameState.AvailableTactics.Find(t => !t.unavailable && t.special && t.IsCharacteristicTactics);
        if (specialTactic != null)
        {
          var buttons = Find("Bottom/TacticsButtons/List/Data").GetComponentsInChildren<DataHolder>(false);
          foreach (var button in buttons)
          {
            if (button.Data is PaTactics)
            {
              var tactics = (PaTactics)button.Data;
              if (!tactics.unavailable && tactics.special && tactics.IsCharacteristicTactics)
              {
                var widget = button.GetComponent<UIWidget>();
                if (widget != null)
                {
                  yield return StartCoroutine(GamePlayViewTutorial.StarChallengeSpecialTactic(widget));
                }
                break;
              }
            }
          }
        }
      }

      // Polled once per frame; a null choice simply waits, so deselecting with a second tap keeps
      // the loop waiting.
      while (!this.skipInterruption)
      {
        if (this.selectedTactics != null)
        {
          this.IsWaitingInput = false;
          this.tacticSelectable = false;

          // Retries the same choice until the server accepts it. After a failure it waits for the
          // error popup to close and then posts again. Clicks stay locked and skipInterruption is
          // not checked inside this loop.
          while (true)
          {
            bool errorPopupClosed = false;
            try
            {
              this.Loading = true;
              using (HttpRequest req = this.PostTactics(this.selectedTactics))
              {
                // The custom handler only records that the error popup was closed; the wait after
                // the finally block depends on this flag.
                req.SetCustomErrorHandler((r) => errorPopupClosed = true, false);
                while (!req.State.IsFinal()) { yield return null; }
                if (req.ResultState.IsOK())
                {
                  List<PlateAppearance> results = req.GetResponse<List<PlateAppearance>>();
                  this.ingameState.AddResult(results);
                  // Tactics changes only on success, and Redraw moves the Select markers to the
                  // confirmed button; yield break skips the cleanup at the end because both flags
                  // were already cleared above.
                  this.Tactics = selectedTactics;
                  Find<DataGridPanel>("Bottom/TacticsButtons/List/Data").Redraw();
                  yield break;
                }
              }
            }
            finally
            {
              // Runs on success, where yield break leaves the try, and after a failed request, so
              // the loading indicator never stays on between retries.
              this.Loading = false;
            }

            while (!errorPopupClosed) { yield return null; }
          }
        }
        yield return null;
      }

      // Reached only through skip, so the interruption ends with Tactics still null.
      this.IsWaitingInput = false;
      this.tacticSelectable = false;
    }

    /// <summary>
    /// Setting the value also switches the On and Off child objects, keeping the button's look in
    /// step with the flag.
    /// </summary>
    public bool IsGiveup
    {
      get { return this.isGiveup; }
      set
      {
        this.isGiveup = value;
        Find("Top/GameGiveUpBtn/On").SetActive(value);
        Find("Top/GameGiveUpBtn/Off").SetActive(!value);
      }
    }

    /// <summary>
    /// PvP input flow. It sends a ready request and applies any sync, waits for the begin wait time
    /// to run out, then opens input with a countdown. Each change of choice or give-up is posted,
    /// and the server's answer is taken as the real tactic and give-up state.
    /// </summary>
    private IEnumerator WaitForPvPTacticsInputLoop()
    {
      GameObject giveup = this.Find("Top/GameGiveUpBtn");
      GameObject countdown = this.Find("Bottom/Countdown");
      UILabel countdownLabel = this.Find<UILabel>("Bottom/Countdown/CountLabel");

      // Starts false to match IsGiveup, which Show and Init reset, so nothing is posted for
      // give-up until the player toggles it.
      bool lastGiveup = false;
      try
      {
        using (HttpRequest req = this.PostReady())
        {
          while (!req.State.IsFinal()) { yield return null; }
          if (req.ResultState.IsOK())
          {
            var readyResult = req.ResponseJson<IngameApiResult>();
            if (readyResult != null && readyResult.ingameSync != null)
            {
              this.ingameState.ApplySync(readyResult.ingameSync);
            }
          }
        }
      }
      finally
      {
      }

      // Ends early if the plate appearance already has a result, which skips input entirely.
      while (this.ingameState.InterruptionBeginWaitTime > 0 && this.ingameState.CurrentPA.result == null)
      {
        yield return null;
      }

      giveup.SetActive(true);
      this.Find<UIButton>("Top/GameGiveUpBtn").isEnabled = true;
      this.Find<UIButton>("Bottom/NoneDirectionBtn").isEnabled = true;
      countdownLabel.text = Mathf.FloorToInt(this.ingameState.InterruptionEndWaitTime).ToString();
      countdown.SetActive(true);
      this.tacticSelectable = true;

      while (this.ingameState.CurrentPA.result == null && this.ingameState.InterruptionEndWaitTime > 0)
      {
        // A reference check: after a reply, Tactics and selectedTactics are the same object, so
        // only a new click (a new object or null) or a give-up toggle triggers another post. After
        // a failure, selectedTactics is put back to Tactics, which stops the loop from re-posting
        // the rejected choice every frame.
        if (!ReferenceEquals(this.Tactics, this.selectedTactics) || this.IsGiveup != lastGiveup)
        {
          lastGiveup = this.IsGiveup;
          this.tacticSelectable = false;
          try
          {
            this.Loading = true;
            using (HttpRequest req = this.PostTactics(this.selectedTactics))
            {
              while (!req.State.IsFinal())
              {
                // The countdown keeps updating while the request is pending, because this loop
                // yields inside the using block.
                countdownLabel.text = Mathf.FloorToInt(this.ingameState.InterruptionEndWaitTime).ToString();
                yield return null;
              }
              if (req.ResultState.IsOK())
              {
                // The server may replace the choice and the give-up flag. A null body clears the
                // choice, which also clears Tactics below.
                var res = req.ResponseJson<IngameApiResult<IngameTactics>>();
                if (res != null)
                {
                  if (res.ingameSync != null)
                  {
                    this.ingameState.ApplySync(res.ingameSync);
                  }
                  this.selectedTactics = res.result.tactics;
                  this.IsGiveup = res.result.giveup;
                }
                else
                {
                  this.selectedTactics = null;
                }
                this.Tactics = this.selectedTactics;
                Find<DataGridPanel>("Bottom/TacticsButtons/List/Data").Redraw();
                // The no-direction marker shows only when the confirmed tactic is the empty one.
                Find("Bottom/NoneDirectionBtn/Select").SetActive(this.Tactics != null && this.Tactics.IsEmpty);
              }
              else
              {
                this.selectedTactics = this.Tactics;
              }
            }
          }
          finally
          {
            this.Loading = false;
          }
          // Further tactic clicks count only while nothing is confirmed. Once the server confirms
          // a non-null tactic, only the give-up toggle can still cause a post.
          this.tacticSelectable = this.Tactics == null;
        }

        // The label shows the floor of the remaining time, so 4.7 seconds reads as "4".
        countdownLabel.text = Mathf.FloorToInt(this.ingameState.InterruptionEndWaitTime).ToString();
        yield return null;
      }

      countdown.SetActive(false);
      giveup.SetActive(false);

      this.IsWaitingInput = false;
      this.tacticSelectable = false;

      // After input closes, it waits for the plate appearance result or a give-up, then closes any
      // open tactic list popup.
      while (this.ingameState.CurrentPA.result == null && !this.ingameState.IsGiveup)
      {
        yield return null;
      }

      if (UIManager.Instance.IsPopupLoaded<TacticListPopup>())
      {
        UIManager.Instance.Popup<TacticListPopup>().Close();
      }
    }

    /// <summary>
    /// Tutorial flow. It points the tutorial at the button bound to the first available tactic,
    /// waits for any selection, then confirms it locally without calling PostTactics.
    /// </summary>
    private IEnumerator TutorialInput()
    {
      Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
      PaTactics tactics = this.ingameState.AvailableTactics[0];

      DataHolder[] buttons = Find("Bottom/TacticsButtons/List/Data").GetComponentsInChildren<DataHolder>(false);
      BoxCollider collider = null;

      this.tacticSelectable = true;

      foreach (DataHolder holder in buttons)
      {
        // The casts make this an identity check, so only the exact instance bound to the grid
        // matches. If no button matches, a null collider is passed on.
        if ((object)tactics == (object)holder.Data)
        {
          collider = holder.GetComponent<BoxCollider>();
          break;
        }
      }

      yield return StartCoroutine(GamePlayViewTutorial.TutorialInput(tactics, collider));

      while (this.selectedTactics == null)
      {
        yield return null;
      }

      tutorial.IsFrameVisible = false;
      this.Tactics = this.selectedTactics;
      this.IsWaitingInput = false;
      this.tacticSelectable = false;
    }

    /// <summary>
    /// Only raises the skip flag. The normal loop notices it on its next frame, and the PvP and
    /// tutorial loops ignore it except that clicks stop counting.
    /// </summary>
    public bool StopWaitingInput()
    {
      if (this.IsWaitingInput)
      {
        this.skipInterruption = true;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Resets the input state for a new wait. A non-null selected is posted by the normal loop
    /// right after its tutorials without any click, and the PvP loop posts it on its first pass
    /// because it differs from the null Tactics.
    /// </summary>
    public YieldInstruction WaitForTacticsInput(bool isTutorial, PaTactics selected = null)
    {
      this.Tactics = null;
      this.IsWaitingInput = true;
      this.skipInterruption = false;
      this.tacticSelectable = false;
      this.selectedTactics = selected;

      if (isTutorial)
      {
        return StartCoroutine("TutorialInput");
      }

      if (this.ingameState.IsPvP)
      {
        return StartCoroutine("WaitForPvPTacticsInputLoop");
      }

      return StartCoroutine("WaitForTacticsInputLoop");
    }

    /// <summary>
    /// The Value labels show FinalAbility, and the arrows show the sum of BuffedAbility and,
    /// optionally, the player-power debuff. When the debuff is left out of the arrows, it is
    /// subtracted from the final values instead. A difference of +5 shows an up arrow with "5" in
    /// upColor, -3 shows a down arrow with "3" in downColor, and 0 hides the arrow.
    /// </summary>
    private void RefreshPlayer(Transform t, IngamePlayer player, bool applyPlayerPowerDebuff, bool isUser)
    {
      PlayerAbilityType[] abilityTypes = PlayerAbilityTypeUtils.AllAbilities(player.mainPosition);

      PlayerAbility final, debuff, sum;
      final = player.FinalAbility;
      debuff = player.PlayerPowerDebuff;
      sum = new PlayerAbility();

      sum.Add(player.BuffedAbility);

      if (applyPlayerPowerDebuff)
      {
        sum.Add(debuff);
      }
      else
      {
        final.Subtract(debuff);
      }

      for (int i = 0; i < abilityTypes.Length; i++)
      {
        PlayerAbilityType type = abilityTypes[i];
        // Labels are matched to abilities by index, so Arrow0, Name0 and Value0 belong to the
        // first entry of abilityTypes.
        UILabel arrow = UIUtils.Find<UILabel>(t, "Arrow{0}", i);
        UILabel value = UIUtils.Find<UILabel>(t, "Arrow{0}/Label", i);
        int diff = PlayerAbilityTypeUtils.GetValue(type, sum);

        UIUtils.Find<UILabel>(t, "Name{0}", i).text = I18nUtils.ToLocalizedString(type);
        LableStyles.AbilityValueColor(UIUtils.Find<UILabel>(t, "Value{0}", i), PlayerAbilityTypeUtils.GetValue(type, final));

        // At zero the text and color stay as they were, but the arrow is hidden below, along with
        // its child number.
        if (diff > 0)
        {
          arrow.text = UnicodeUtils.UpArrow;
          value.color = arrow.color = this.upColor;
        }
        else if (diff < 0)
        {
          arrow.text = UnicodeUtils.DownArrow;
          value.color = arrow.color = this.downColor;
        }

        value.text = Mathf.Abs(diff).ToString();
        arrow.SetActive(diff != 0);
      }

      UIUtils.Find<UILabel>(t, "PP").text = player.playerPower.ToString("n0");

      t.GetComponent<DataHolder>().Data = player;

      if (isUser)
      {
        // The warning shows only on the user's side, for a non-batter whose Health is below 0.2.
        UIUtils.Find(t, "Warning").SetActive(!player.IsBatter && player.Health < .2f);
      }
    }

    /// <summary>
    /// The first player is whoever the user controls: the batter on offense, otherwise the pitcher.
    /// The bar value is (1 + ppOff - ppDef) / 2, so equal debuffs give 0.5, and ppOff 0.2 with
    /// ppDef 0 gives 0.6.
    /// </summary>
    public void RefreshPlayers(bool applyPP = true)
    {
      bool isOffense = (this.ingameState.Offense == this.ingameState.User);
      IngamePlayer batter = isOffense ? this.ingameState.Batter : this.ingameState.Pitcher;
      IngamePlayer opponent = isOffense ? this.ingameState.Pitcher : this.ingameState.Batter;

      float ppOff = this.ingameState.GameSetting.CalcPlayerPowerDebuff(batter, opponent);
      float ppDef = this.ingameState.GameSetting.CalcPlayerPowerDebuff(opponent, batter);

      float value = (1f + ppOff - ppDef) * .5f;

      Find<UIProgressBar>("Top/Progress").value = value;
      this.RefreshPlayer(Find<Transform>("Top/My"), batter, applyPP, true);
      this.RefreshPlayer(Find<Transform>("Top/Other"), opponent, applyPP, false);
    }

    /// <summary>
    /// The panel slides in showing values without the debuff (ShowTop passes false). After the
    /// tween time the effect is switched on and the values are refreshed with the debuff, so the
    /// change appears once the panel is in place.
    /// </summary>
    private IEnumerator DoShowTop()
    {
      float duration = NGUIUtils.PlayAllTweeners(true, this.Find("Top"));
      this.IsTopVisible = true;

      yield return new WaitForSeconds(duration);

      Find("Top/Progress/Effect").SetActive(true);
      this.RefreshPlayers();
    }

    public YieldInstruction ShowTop()
    {
      this.RefreshPlayers(false);
      Find("Top/Progress/Effect").SetActive(false);

      return StartCoroutine("DoShowTop");
    }

    /// <summary>
    /// Does nothing while hidden, so repeated calls do not replay the hide tween.
    /// </summary>
    private IEnumerator DoHideTop()
    {
      if (this.IsTopVisible)
      {
        this.IsTopVisible = false;

        float duration = NGUIUtils.PlayAllTweeners(false, this.Find("Top"));
        yield return new WaitForSeconds(duration);
      }
    }

    public YieldInstruction HideTop()
    {
      return StartCoroutine("DoHideTop");
    }

    /// <summary>
    /// Binds the current interruption's tactic list, or null if there is none, and resets
    /// per-interruption state. The give-up and no-direction buttons stay disabled until the PvP
    /// loop enables them. The returned instruction lets the caller wait for the top panel to finish
    /// showing.
    /// </summary>
    public YieldInstruction Show()
    {
      PaInterruption interruption = this.ingameState.CurrentInterruption;
      List<PaTactics> list = interruption == null ? null : interruption.tactics;

      this.directingSkiped = false;
      this.Tactics = null;
      this.IsGiveup = false;
      this.Find<DataHolder>("Bottom/TacticsButtons/List/Data").Data = list;

      Find("Center").SetActive(false);
      Find("IngameDirecting").SetActive(false);
      Find("Bottom/Countdown").SetActive(false);
      this.SetDetailButtonActive(true);

      this.gameObject.SetActive(true);
      Find<UIButton>("Top/GameGiveUpBtn").isEnabled = false;
      Find<UIButton>("Bottom/NoneDirectionBtn").isEnabled = false;
      Find<UIButton>("Bottom/SkipBtn").isEnabled = !ingameState.IsPvP;
      Find("Bottom/PvPCover").SetActive(ingameState.IsPvP);
      this.IsBottomVisible = true;
      NGUIUtils.PlayAllTweeners(true, this.Find("Bottom"));
      SoundManager.Instance.PlaySoundByKey("INGAME_PLAY_SLIDE");
      return this.ShowTop();
    }

    public void Hide()
    {
      this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The detail buttons are hidden only once the bottom tween finishes, through the callback, so
    /// they do not vanish mid-slide.
    /// </summary>
    public void HideBottom()
    {
      if (this.IsBottomVisible)
      {
        this.IsBottomVisible = false;
        NGUIUtils.PlayAllTweeners(false, this.Find("Bottom"));
        StartCoroutine(this.Find("Bottom").PlayAllTweenersAndDoAction(false, () =>
        {
          this.SetDetailButtonActive(false);
        }));
      }
    }

    /// <summary>
    /// Points the match camera at Center/Screen, loads both uniforms and the listed sound effects,
    /// and initializes the match. It then chooses the camera focus from the offensive tactic and
    /// finally starts the strike-zone loop. The routine is skipped in PvP or when directing was
    /// skipped.
    /// </summary>
    private IEnumerator DoShowCenter(Texture scoreBoardTex)
    {
      MgrIngame ingame = MgrIngame.Instance;
      UITexture screenCam = Find<UITexture>("Center/Screen");

      Find("Center/Zone").SetActive(false);
      ingame.IsMainCameraActive = false;
      ingame.IsScreenCameraActive = false;
      ingame.SetScreenCamera(screenCam, this.cameraResolution);
      ingame.SetActive(true);

      if (scoreBoardTex != null)
      {
        ingame.SetScoreBoardTexture(scoreBoardTex);
      }

      string awayUniform = this.ingameState.AwayLineup.PreferedTeam.GetUniformName(HomeAway.AWAY);
      string homeUniform = this.ingameState.HomeLineup.PreferedTeam.GetUniformName(HomeAway.HOME);

      var awayUniformLoad = ResourceLoader.Instance.LoadAsyncFrom<Texture>("uniform", awayUniform);
      var homeUniformLoad = ResourceLoader.Instance.LoadAsyncFrom<Texture>("uniform", homeUniform);

      SoundManager.Instance.PreloadSfx(new [] {
        "CATCH_FASTBALL",
        "CATCH_OFFSPEED",
        "HIT_HOMERUN",
        "HIT_LINEDRIVE",
        "HIT_GROUNDER",
        "HIT_INFIELD_FLY",
        "HIT_OUTFIELD_LONG",
        "HIT_OUTFIELD_FLY",
      });

      yield return awayUniformLoad;
      yield return homeUniformLoad;

      while (SoundManager.Instance.IsLoading)
      {
        yield return new WaitForEndOfFrame();
      }

      IngameUtils.Initialize(this.ingameState);
      ingame.Cameraworks.Stop();
      ingame.GetPlayer(PlayerRole.LF).GetComponent<Avatar>().isShadowEnabled = false;
      ingame.GetPlayer(PlayerRole.CF).GetComponent<Avatar>().isShadowEnabled = false;
      ingame.GetPlayer(PlayerRole.RF).GetComponent<Avatar>().isShadowEnabled = false;

      bool squeezeBunt = false;
      bool isOffense = this.ingameState.User == this.ingameState.Offense;
      bool skipRoutine = this.directingSkiped || this.ingameState.IsPvP;

      if (isOffense && !skipRoutine)
      {
        string runner = null;

        // Steal and pinch-runner tactics focus the runner on the base they leave from. DOUBLE_SB
        // focuses third if a runner is there, otherwise second. Everything else keeps
        // MANAGER_BATTER.
        if (Tactics != null && Tactics.offensiveTactic != null)
        {
          switch (Tactics.offensiveTactic.Value)
          {
            case OffensiveTactics.B2_SB:
            case OffensiveTactics.PINCH_RUNNER_1B: runner = "MANAGER_RUNNER_1B"; break;

            case OffensiveTactics.B3_SB:
            case OffensiveTactics.PINCH_RUNNER_2B: runner = "MANAGER_RUNNER_2B"; break;

            case OffensiveTactics.HOME_SB:
            case OffensiveTactics.PINCH_RUNNER_3B: runner = "MANAGER_RUNNER_3B"; break;

            case OffensiveTactics.DOUBLE_SB: runner = ingameState.IsRunnerExists(Runner.B3) ? "MANAGER_RUNNER_3B" : "MANAGER_RUNNER_2B"; break;

            case OffensiveTactics.BUNT: ingame.SkipRoutine(); ingame.Batter.ReadyBunt(); break;

            case OffensiveTactics.POWER:
            case OffensiveTactics.HR:
              ingame.Batter.UseHitSkill();
              break;

            // The squeeze bunt is only readied after the camera intro, unlike BUNT, which skips
            // the routine and readies immediately.
            case OffensiveTactics.SQUEEZE_BUNT: squeezeBunt = true; break;

            default: break;
          }
        }

        ingame.ResetScreenCamera(runner ?? "MANAGER_BATTER");
      }
      else
      {
        ingame.ResetScreenCamera(false);
      }

      Find("Center/Result").SetActive(false);
      ingame.IsScreenCameraActive = true;
      Find("Center").SetActive(true);
      Find("Center").PlayAllTweeners(true, true);

      // The skipped path waits 0.3 s in total; the normal path waits 2.2 s, then returns the
      // camera from its manager shot on offense.
      if (skipRoutine)
      {
        ingame.SkipRoutine();
        yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(.1f);
        yield return new WaitForSeconds(.1f);
      }
      else
      {
        // Wait ScreenCamera to fade_in
        yield return new WaitForSeconds(.1f);

        yield return new WaitForSeconds(.1f);
        yield return new WaitForSeconds(2f);
        if (isOffense)
        {
          ingame.ResetScreenCamera(false);
        }
      }

      if (isOffense && squeezeBunt)
      {
        ingame.Batter.ReadyBunt();
      }

      StartCoroutine("RefreshStrikeZone");
    }

    /// <summary>
    /// Places the ball marker at the pitch location's offset from the S4 center in viewport space,
    /// scaled to the screen texture. A 0.1 viewport offset on an 800-wide texture puts it 80 units
    /// from the center. The speed label is hidden when velocity is zero or less.
    /// </summary>
    public void ShowPitch(Pitch pitch, Vector3 location)
    {
      MgrIngame ingame = MgrIngame.Instance;

      Transform ball = this.Find<Transform>("Center/Zone/Ball");
      UILabel speedLabel = this.Find<UILabel>("Center/Zone/Ball/Label");
      UITexture screenCam = this.Find<UITexture>("Center/Screen");
      Vector3 center = PitchLocationUtils.Center(PitchLocation.S4);
      Vector3 centerVP = ingame.ScreenCamera.WorldToViewportPoint(center);
      Vector3 locationVP = ingame.ScreenCamera.WorldToViewportPoint(location);
      Vector3 offsetVP = locationVP - centerVP;

      ball.localPosition = new Vector3(offsetVP.x * screenCam.width, offsetVP.y * screenCam.height);
      ball.gameObject.SetActive(true);

      speedLabel.text = Mathf.RoundToInt((float) pitch.velocity).ToString();
      speedLabel.gameObject.SetActive(pitch.velocity > 0);
    }

    /// <summary>
    /// Stopping by name works because ShowCenter's coroutine starts RefreshStrikeZone with its
    /// string name.
    /// </summary>
    public void HideStrikeZone()
    {
      StopCoroutine("RefreshStrikeZone");
      Find("Center/Zone").SetActive(false);
    }

    /// <summary>
    /// The overlay box is three times the S4 rect, because the corner is ±1.5 times its size from
    /// the center; a 0.2-wide rect gives a 0.6-wide box. Each frame it is projected through the
    /// screen camera. It is shown only while the center is inside the viewport and the box meets
    /// the minimum size.
    /// </summary>
    IEnumerator RefreshStrikeZone()
    {
      MgrIngame ingame = MgrIngame.Instance;
      Camera cam = ingame.ScreenCamera;
      Vector3 center = PitchLocationUtils.Center(PitchLocation.S4);
      Rect rect = PitchLocationUtils.GetRect(PitchLocation.S4);
      Vector3 corner = new Vector3(rect.width * -1.5f, rect.height * 1.5f);
      Vector3 topLeft = center + corner;
      Vector3 bottomRight = center - corner;

      UITexture screen = this.Find<UITexture>("Center/Screen");
      Vector3 screenPos = screen.transform.localPosition;
      int width = screen.width, height = screen.height;
      UIWidget zone = this.Find<UIWidget>("Center/Zone");
      bool currentVisible = false;

      Find("Center/Zone/Ball").SetActive(false);

      while (true)
      {
        bool visible = false;
        Vector3 vpCenter = cam.WorldToViewportPoint(center);
        if (0f <= vpCenter.x && vpCenter.x <= 1f && 0f <= vpCenter.y && vpCenter.y <= 1f)
        {
          Vector3 topLeftVP = cam.WorldToViewportPoint(topLeft);
          Vector3 bottomRightVP = cam.WorldToViewportPoint(bottomRight);
          Vector3 size = bottomRightVP - topLeftVP;
          // Height uses -size.y because topLeft sits above bottomRight, so its viewport y is
          // larger and the raw difference is negative.
          int w = Mathf.RoundToInt(size.x * width), h = Mathf.RoundToInt(-size.y * height);
          if (w >= this.minStrikeZoneWidth && h >= this.minStrikeZoneHeight)
          {
            visible = true;
            // Viewport (0.5, 0.5) maps to the screen texture's own position, so the zone is placed
            // relative to the texture's center.
            Vector3 vp = new Vector3((vpCenter.x - .5f) * width, (vpCenter.y - .5f) * height);
            zone.transform.localPosition = vp + screenPos;
            zone.width = w;
            zone.height = h;
          }
        }

        // SetActive is called only when visibility changes, not every frame.
        if (currentVisible != visible)
        {
          zone.gameObject.SetActive(visible);
          currentVisible = visible;
        }

        yield return null;
      }
    }

    /// <summary>
    /// Plays the hide tween first, then stops the camera work, the match objects, any moving ball
    /// and the simulator, and ends the strike-zone loop.
    /// </summary>
    private IEnumerator DoHideCenter()
    {
      MgrIngame ingame = MgrIngame.Instance;

      float duration = NGUIUtils.PlayAllTweeners(false, Find("Center"));
      yield return new WaitForSeconds(duration);

      ingame.Cameraworks.Stop();
      ingame.SetActive(false);

      if (Ball.Current != null)
      {
        Ball.Current.Mover.Stop();
      }

      IngameSimulator.Instance.Stop();
      Find("Center").SetActive(false);
      StopCoroutine("RefreshStrikeZone");
    }

    public YieldInstruction ShowCenter(Texture scoreBoardTex)
    {
      return StartCoroutine("DoShowCenter", scoreBoardTex);
    }

    public YieldInstruction HideCenter()
    {
      return StartCoroutine("DoHideCenter");
    }

    public void ShowText(string text)
    {
      this.Find<UILabel>("Center/Result/Text").text = text;
      Find("Center/Result").SetActive(true);
      Find("Center/Result").PlayAllTweeners(true, true);
    }

    /// <summary>
    /// Expects CurrentPA.result to be set, and removes the strike zone so it does not overlap the
    /// text.
    /// </summary>
    public void ShowResultText()
    {
      PaResult result = this.ingameState.CurrentPA.result;
      string str = result.GetResultText(this.ingameState.Offense == this.ingameState.User);
      this.ShowText(str);
      this.HideStrikeZone();
    }

    public void HideText()
    {
      Find("Center/Result").SetActive(false);
    }

    public YieldInstruction ShowTactics()
    {
      return this.ShowTactics(this.Tactics);
    }

    /// <summary>
    /// A null playerId becomes 0, which the overloads treat as no player. An offensive tactic wins
    /// over a defensive one, and a tactic with neither just waits 0.1 s.
    /// </summary>
    public YieldInstruction ShowTactics(PaTactics tactics)
    {
      long playerId = 0L;
      if (tactics.playerId != null)
      {
        playerId = tactics.playerId.Value;
      }

      if (tactics.offensiveTactic != null)
      {
        return this.ShowTactics(tactics.offensiveTactic.Value, playerId, tactics.special);
      }

      if (tactics.defensiveTactic != null)
      {
        return this.ShowTactics(tactics.defensiveTactic.Value, playerId, tactics.special);
      }

      return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Builds a throwaway PaTactics only to look up the tactic's player. Without one, the batter's
    /// silhouette is used and the title is made with no name.
    /// </summary>
    public YieldInstruction ShowTactics(OffensiveTactics tactics, long playerId, bool special = false)
    {
      var pa = new PaTactics();
      pa.offensiveTactic = tactics;
      if (playerId != 0L)
      {
        pa.playerId = playerId;
      }

      var player = pa.GetTacticPlayer(ingameState);
      var title = tactics.ToLocalization(special, player == null ? null : player.DisplayName);
      var description = tactics.GetDescription(this.ingameState, special, player);
      return this.StartCoroutine(this.ShowDirecting((player ?? ingameState.Batter).PlayerOrigin, title, description));
    }

    public YieldInstruction ShowTactics(DefensiveTactics tactics, long playerId, bool special = false)
    {
      var pa = new PaTactics();
      pa.defensiveTactic = tactics;
      if (playerId != 0L) {
        pa.playerId = playerId;
      }

      var player = pa.GetTacticPlayer(ingameState);
      var title = tactics.ToLocalization(special, player == null ? null : player.DisplayName);
      var description = tactics.GetDescription(this.ingameState, special, player);
      // Defensive tactics fall back to the pitcher rather than the batter.
      return this.StartCoroutine(this.ShowDirecting((player ?? ingameState.Pitcher).PlayerOrigin, title, description));
    }

    /// <summary>
    /// Uses the downloaded silhouette if the cache has it, otherwise a default batter or pitcher
    /// card by main position. The same texture goes to all three layered Player images.
    /// </summary>
    private IEnumerator LoadPlayerSilhouette(PlayerOrigin playerOrigin)
    {
      string url = TextureStyles.GetGachaSilhouetteUrl(playerOrigin.mcardId);
      TextureCache cache = TextureCache.DefaultCache;
      yield return cache.Download(url);
      CachedTexture downloaded = cache.Get(url);

      Texture tex = null;

      if (downloaded != null)
      {
        tex = downloaded;
      }
      else
      {
        tex = PositionUtils.IsBatter(playerOrigin.mainPosition)
            ? ParticleTextureStyles.defaultCard_Batter_M
            : ParticleTextureStyles.defaultCard_Pitcher_M;
      }

      Find<UITexture>("IngameDirecting/Player/Player_0").mainTexture = tex;
      Find<UITexture>("IngameDirecting/Player/Player_1").mainTexture = tex;
      Find<UITexture>("IngameDirecting/Player/Player_2").mainTexture = tex;
      Find("IngameDirecting/Player").SetActive(true);
    }

    /// <summary>
    /// The banner lasts as long as its longest tween including delay: tweens of 0.5 + 0.2 s and 1.0
    /// + 0 s give 1.0 s. The wait counts down by frame time and ends early when directing is
    /// skipped.
    /// </summary>
    private IEnumerator ShowDirecting(PlayerOrigin playerOrigin, string text, string description)
    {
      float duration = 0f;
      SoundManager.Instance.PlaySoundByKey("INGAME_PLAYER_INTRO");


      foreach (UITweener tweener in Find("IngameDirecting").GetComponentsInChildren<UITweener>(true))
      {
        tweener.ResetToBeginning();
        tweener.PlayForward();
        duration = Mathf.Max(tweener.duration + tweener.delay, duration);
      }

      // The player art stays hidden until LoadPlayerSilhouette finishes, so old art does not
      // flash.
      Find("IngameDirecting/Player").SetActive(false);
      Find<UILabel>("IngameDirecting/TitleLabel").text = text;
      Find<UILabel>("IngameDirecting/TitleLabel/Shadow").text = text;
      Find<UILabel>("IngameDirecting/ExplainLabel").text = description;
      Find("IngameDirecting").SetActive(true);
      StartCoroutine("LoadPlayerSilhouette", playerOrigin);

      while (duration > 0.0f && !this.directingSkiped)
      {
        yield return null;
        duration -= Time.deltaTime;
      }

      Find("IngameDirecting").SetActive(false);
      // Stopping the loader here keeps a slow download from turning the player art on after the
      // banner has closed.
      StopCoroutine("LoadPlayerSilhouette");
    }
  }
}
