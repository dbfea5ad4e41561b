/*
 * Runs a three-panel player-training screen: pick a player (Select), pick one of ten steps
 * (Detail), then fill material slots with players or tickets and train (Material). Every
 * transition sets viewState and calls SetViewState, which swaps panels, redraws the active one,
 * saves list filter and sort settings, and refreshes ticket labels and button states. Server calls
 * are coroutines that poll a request until it is final, keep Loading on until a finally block
 * clears it, and redraw on success. Ticket counts change locally as slots are filled and are
 * restored from a snapshot on backing out. While promoteGuideReward is set, the screen runs as a
 * tutorial: reward players are added to the lists, training goes through the apply-reward request,
 * and scenario popups are queued.
 */
namespace BRIDEREN
{
  using Valvador;
  using System.Collections.Generic;
  using System.Collections;
  using System;
  using UnityEngine;

  public class PlayerTrainingView : UIView
  {
    /// <summary>
    /// Candidate list on the Select panel; its first selection becomes selectedTrainingPlayer
    /// through OnClick_SelectedTrainingPlayer.
    /// </summary>
    [SerializeField] PlayerCardList selectTrainingPlayerList;
    /// <summary>
    /// Material candidate list; OnClick_MaterialPlayer copies its selections, in order, into empty
    /// material slots.
    /// </summary>
    [SerializeField] PlayerCardList materialPlayerList;

    /// <summary>
    /// Chooses which of the three panels SetViewState shows and which branch the back, help and
    /// button-state code takes.
    /// </summary>
    TrainingViewState viewState;
    /// <summary>
    /// Working ticket counts, changed locally as slots use or return tickets, so labels show what
    /// would be left after training.
    /// </summary>
    TrainingTicketRespone ticketInfo;
    /// <summary>
    /// Snapshot taken after each GetTrainingTickets response; backing out of Material copies it
    /// over ticketInfo to undo local ticket use.
    /// </summary>
    TrainingTicketRespone ticketInfo_Init;
    private Player selectedTrainingPlayer;
    /// <summary>
    /// Selected step button, 1 to 10; 0 means none, which disables both Detail action buttons.
    /// </summary>
    private int selectedStep;
    /// <summary>
    /// First step, in ascending order, whose Training exists and is empty, or null when there is
    /// none; Material code reads .Value, so the Material panel needs it set.
    /// </summary>
    private int? currentTrainableStep;
    /// <summary>
    /// One entry per material slot, rebuilt in SetMaterialInfo to the step's materialSlotCount each
    /// time the Material panel opens.
    /// </summary>
    private List<SelectionMaterialData> selectionMaterialDatas = new List<SelectionMaterialData>();

    /// <summary>
    /// Copy of the trained player taken before the request; the result popup, the PP gain and the
    /// max-level check compare against it.
    /// </summary>
    private Player beforePlayer;

    /// <summary>
    /// Saved filter and sort for both lists, passed back into Init so a list reopens with the same
    /// settings.
    /// </summary>
    private PlayerFilter filter;
    private PlayerSortOption sortOption;
    private PlayerFilter material_Filter;
    private PlayerSortOption material_SortOption;

    /// <summary>
    /// Non-null only during the tutorial run: it adds reward players to the lists, skips the gold
    /// check and switches training to PostPromoteGuideApplyReward.
    /// </summary>
    private PromoteGuideReward promoteGuideReward;

    /// <summary>
    /// Opens the view on Select, or on Detail when a player is passed and the guide is done; the
    /// panels are drawn only once tickets arrive, since SetViewState runs from GetTrainingTickets
    /// and SetTicketInfo needs ticketInfo.
    /// </summary>
    public void Show(Player player = null)
    {
      SoundManager.Instance.PlayBgm(this.BgmKey);
      // Before the training guide is completed, a passed player is dropped so the tutorial always
      // starts on the Select panel.
      if (!CommonData.user.promoteGuideData.playerTraining)
      {
        player = null;
      }

      // For example, Show(p) after the guide opens Detail for p, while Show() or any call before
      // the guide opens Select.
      this.viewState = (player == null) ? TrainingViewState.Select : TrainingViewState.Detail;
      this.selectedTrainingPlayer = player;
      this.selectedStep = 0;

      // Both lists start without a saved filter or sort each time the view is shown.
      this.filter = null;
      this.sortOption = null;
      this.material_Filter = null;
      this.material_SortOption = null;

      this.ShowLayer();
      UIManager.Instance.AllHidePopup();

      // Tutorial path: the temporary reward is fetched first and that coroutine then fetches
      // tickets, so promoteGuideReward is set before the first redraw.
      if (CommonData.user.promoteGuideData.playerTraining)
      {
        base.StartCoroutine(this.GetTrainingTickets());
      }
      else
      {
        base.StartCoroutine(this.PostPromoteGuideTempReward());
      }
    }
    
    /// <summary>
    /// Wires all button, list and grid handlers; runs once for the view, so these handlers are not
    /// added again on later Show calls.
    /// </summary>
    protected override void OnFirstShow()
    {
      // The ticket-adding test button is shown only when IsShowTestBtn(true) allows it.
      this.Find("Detail/Buttons/DevTicketAddBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(true));

      // 이벤트 수신자 등록
      EventDelegate.Add(this.Find<UIButton>("TopInfo/HelpBtn").onClick, this.OnClick_HelpBtn);
      EventDelegate.Add(this.Find<UIButton>("SelectPlayerList/Buttons/BackBtn").onClick, this.OnClick_BackBtn);
      EventDelegate.Add(this.Find<UIButton>("Detail/Buttons/BackBtn").onClick, this.OnClick_BackBtn);
      EventDelegate.Add(this.Find<UIButton>("Material/Buttons/BackBtn").onClick, this.OnClick_BackBtn);
      EventDelegate.Add(this.Find<UIButton>("SelectPlayerList/Buttons/DetailBtn").onClick, this.OnClick_DetailBtn);
      EventDelegate.Add(this.Find<UIButton>("Detail/Buttons/MaterailBtn").onClick, this.OnClick_MaterailBtn);
      EventDelegate.Add(this.Find<UIButton>("Detail/Buttons/RetrainingBtn").onClick, this.OnClick_RetrainingBtn);
      EventDelegate.Add(this.Find<UIButton>("Detail/Buttons/DevTicketAddBtn").onClick, this.OnClick_DevTicketAddBtn);

      EventDelegate.Add(this.Find<UIButton>("Material/Buttons/TrainingBtn").onClick, this.OnClick_TrainingBtn);
      EventDelegate.Add(this.Find<UIButton>("Material/Buttons/UseTicketBtn").onClick, this.OnClick_UseTicketBtn);

      // Material slots are drawn by OnRender_SelectionSlot; a click removes a slot's content, and
      // a long press opens the card popup.
      this.Find<DataGridPanel>("Material/Selections/Data").RenderItem = this.OnRender_SelectionSlot;
      this.Find<DataGridPanel>("Material/Selections/Data").AddChildEventListener(new DataEvents() { OnClick = this.OnClick_SelectionSlot, OnLongPress = this.OnLongPress_SelectionSlot });

      // 단계 버튼 이벤트
      for (int i = 1; i <= 10; ++i)
      {
        // 이벤트 수신자와 이벤트 함수를 등록한다. 파라메타는 각 버튼에 할당 된다.
        EventDelegate ed = new EventDelegate(this, "OnClick_StepBtn");
        // Each of the ten step buttons gets its own int parameter, so OnClick_StepBtn receives
        // that button's step; the handler is bound by its method name string, so renaming it
        // breaks the binding.
        ed.parameters[0] = new EventDelegate.Parameter { value = i, expectedType = typeof(int) };
        EventDelegate.Add(this.Find<UIButton>("Detail/Steps/{0}", i).onClick, ed);
      }

      // 선수 선택 화면 이벤트
      this.selectTrainingPlayerList.RenderItem = this.OnRender_SelectPlayerList;
      // Picking a player on Select only updates selectedTrainingPlayer and the Detail button; the
      // panel changes on the Detail button.
      this.selectTrainingPlayerList.OnSelectionChange = this.OnClick_SelectedTrainingPlayer;
      this.selectTrainingPlayerList.ClearSelection();

      // 재료 선택 화면 이벤트
      this.materialPlayerList.OnSelectionChange = this.OnClick_MaterialPlayer;
      this.materialPlayerList.ClearSelection();
    }

    /// <summary>
    /// Central redraw after any viewState change: toggles the three panels, rebuilds the active
    /// one, saves list settings, then refreshes tickets and buttons.
    /// </summary>
    private void SetViewState()
    {
      this.Find("SelectPlayerList").SetActive(this.viewState == TrainingViewState.Select);
      this.Find("Detail").SetActive(this.viewState == TrainingViewState.Detail);
      this.Find("Material").SetActive(this.viewState == TrainingViewState.Material);

      // Returning to Select clears the material list's filter and sort, so a material list for a
      // new player starts unfiltered.
      if (this.viewState == TrainingViewState.Select)
      {
        this.materialPlayerList.Filter = null;
        this.materialPlayerList.SortOption = null;
        this.material_Filter = null;
        this.material_SortOption = null;
      }

      switch (this.viewState)
      {
        case TrainingViewState.Select:
          this.SetSelectPlayerInfo();
          break;
        case TrainingViewState.Detail:
          this.SetTrainingDetailInfo();
          break;
        case TrainingViewState.Material:
          this.SetMaterialInfo();
          break;
      }

      // Settings are read from a list only while its panel is not the one being shown, so the
      // values kept are those from when it was last left.
      if (this.viewState != TrainingViewState.Select)
      {
        this.filter = this.selectTrainingPlayerList.Filter;
        this.sortOption = this.selectTrainingPlayerList.SortOption;
      }

      if (this.viewState != TrainingViewState.Material)
      {
        this.material_Filter = this.materialPlayerList.Filter;
        this.material_SortOption = this.materialPlayerList.SortOption;
      }

      // Ticket labels and buttons come last because they read currentTrainableStep and
      // selectionMaterialDatas, which the panel setup above has just set.
      this.SetTicketInfo();
      this.SetStateButtons();
    }

    /// <summary>
    /// Enables action buttons per panel from the current selection, step and slot fill.
    /// </summary>
    private void SetStateButtons()
    {
      switch (this.viewState)
      {
        case TrainingViewState.Select:
          this.Find<UIButton>("SelectPlayerList/Buttons/DetailBtn").isEnabled = this.selectedTrainingPlayer != null;
          break;

        case TrainingViewState.Detail:
          // Example: steps 1–2 filled and 3 empty gives currentTrainableStep 3; step 3 enables
          // only the Material button, step 2 only Retraining, and any other empty step neither.
          if (this.selectedStep > 0)
          {
            Training training = this.selectedTrainingPlayer.trainings.Find(p => p.step == this.selectedStep);
            if (training.IsEmpty())
            {
              this.Find<UIButton>("Detail/Buttons/MaterailBtn").isEnabled = (this.selectedStep > 0 && this.currentTrainableStep.HasValue && this.selectedStep == this.currentTrainableStep.Value);
              this.Find<UIButton>("Detail/Buttons/RetrainingBtn").isEnabled = false;
            }
            else
            {
              this.Find<UIButton>("Detail/Buttons/MaterailBtn").isEnabled = false;
              this.Find<UIButton>("Detail/Buttons/RetrainingBtn").isEnabled = this.selectedStep > 0;
            }
          }
          else
          {
            this.Find<UIButton>("Detail/Buttons/MaterailBtn").isEnabled = false;
            this.Find<UIButton>("Detail/Buttons/RetrainingBtn").isEnabled = false;
          }
          break;

        case TrainingViewState.Material:
          // Training is allowed only once the count of filled slots equals the slot count, e.g. 2
          // of 3 filled keeps it disabled.
          TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);
          var fills = this.selectionMaterialDatas.FindAll(p => p.IsFill);
          this.Find<UIButton>("Material/Buttons/TrainingBtn").isEnabled = fills.Count == trainingProperty.materialSlotCount;
          break;
      }
    }

    /// <summary>
    /// Writes the four ticket counts from ticketInfo, so it must not run before the first ticket
    /// response.
    /// </summary>
    private void SetTicketInfo()
    {
      this.Find<UILabel>("TopInfo/Ticket_R").text = ticketInfo.rTicket.amount.ToString();
      this.Find<UILabel>("TopInfo/Ticket_SR").text = ticketInfo.srTicket.amount.ToString();
      this.Find<UILabel>("TopInfo/Ticket_SSR").text = ticketInfo.ssrTicket.amount.ToString();
      this.Find<UILabel>("Detail/RetrainingTicket").text = ticketInfo.retrainingTicket.amount.ToString();
    }

    /// <summary>
    /// The ticket button is hidden when the step's material grade is NORMAL; otherwise it uses the
    /// ticket pool of that grade.
    /// </summary>
    private void SetState_UseTicketBtn()
    {
      var go = this.Find("Material/Buttons");

      TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);
      go.Find("UseTicketBtn").SetActive(trainingProperty.materialGrade != PlayerGrade.NORMAL);
      if (trainingProperty.materialGrade != PlayerGrade.NORMAL)
      {
        int ticketAmount = 0;
        switch (trainingProperty.materialGrade)
        {
          case PlayerGrade.RARE: ticketAmount = this.ticketInfo.rTicket.amount; break;
          case PlayerGrade.S_RARE: ticketAmount = this.ticketInfo.srTicket.amount; break;
          case PlayerGrade.SS_RARE: ticketAmount = this.ticketInfo.ssrTicket.amount; break;
        }

        var empties = this.selectionMaterialDatas.FindAll(p => p.IsEmpty);

        // Enabled when the pool covers one slot's cost and a slot is still empty; e.g. cost 5 and
        // 12 R tickets allow two uses, after which 2 remain and it disables.
        go.Find<UIButton>("UseTicketBtn").isEnabled = (ticketAmount >= trainingProperty.materialSlot_FillTicketCost) && empties.Count > 0;
        go.Find<UILabel>("UseTicketBtn/Cost").text = trainingProperty.materialSlot_FillTicketCost.ToString();
        go.Find("UseTicketBtn/Ticket/R").SetActive(trainingProperty.materialGrade == PlayerGrade.RARE);
        go.Find("UseTicketBtn/Ticket/SR").SetActive(trainingProperty.materialGrade == PlayerGrade.S_RARE);
        go.Find("UseTicketBtn/Ticket/SSR").SetActive(trainingProperty.materialGrade == PlayerGrade.SS_RARE);
      }
    }

    // =========================================================================
    // == 1. SelectPlayerList 표시 ================================================
    // =========================================================================

    private void SetSelectPlayerInfo()
    {
      // 모든 리스트는 A등급 이상이어야 한다
      this.selectedStep = 0;

      // Only players above NORMAL grade can be trained, sorted by the default comparer before
      // display.
      var players = CommonData.players.FindAll(p => p.PlayerOrigin.grade > PlayerGrade.NORMAL);
      players.Sort(new ComparePlayer_Default());

      // Tutorial run: the reward player is inserted at index 0 after sorting, the position
      // Tutorial_SelectPlayer later points at through GetChild(0).
      if (this.promoteGuideReward != null)
      {
        players.Insert(0, this.promoteGuideReward.player[0]);
        this.selectTrainingPlayerList.Init(players, PlayerFilterType.All, this.filter, this.sortOption, null);
        this.selectTrainingPlayerList.ClearSelection();

        StartCoroutine(this.Tutorial_SelectPlayer());
      }
      else
      {
        this.selectTrainingPlayerList.Init(players, PlayerFilterType.All, this.filter, this.sortOption, null);
        this.selectTrainingPlayerList.ClearSelection();
      }
    }

    // =========================================================================
    // == 2. TrainingDetail 표시 ==================================================
    // =========================================================================

    private void SetTrainingDetailInfo()
    {
      // Fills the Detail panel: player card, PP, retraining tickets, the ten step buttons and the
      // tutorial hint.
      var s = Find("Detail");

      UIUtils.Find<DataHolder>(s, "PlayerDetail").Data = this.selectedTrainingPlayer;

      UIUtils.Find<UILabel>(s, "PlayerDetail/PP").text = this.selectedTrainingPlayer.GetPP().ToString("N0");
      // Clears the PP gain text left from a previous training result.
      UIUtils.Find<UILabel>(s, "PlayerDetail/PP/EffectValue").text = string.Empty;

      UIUtils.Find<UILabel>(s, "RetrainingTicket").text = this.ticketInfo.retrainingTicket.amount.ToString();

      // 현재 트레이닝 가능한 단계를 찾아낸다.
      this.currentTrainableStep = null;
      // Example: step 1 filled and steps 2 and 3 empty give 2; when every step is filled or
      // trainings is null, it stays null.
      for (int step = 1; step <= 10; step++)
      {
        Training training = this.selectedTrainingPlayer.trainings?.Find(p => p.step == step);
        if (training != null)
        {
          if (training.IsEmpty())
          {
            this.currentTrainableStep = training.step;
            break;
          }
        }
      }

      // 단계별 정보 세팅
      for (int step = 1; step <= 10; step++)
      {
        // Each button's three state objects are hidden and the button disabled before the current
        // state turns one of them back on.
        UIUtils.Find(s, "Steps/{0}/Disabled", step).SetActive(false);
        UIUtils.Find(s, "Steps/{0}/Enabled", step).SetActive(false);
        UIUtils.Find(s, "Steps/{0}/Empty", step).SetActive(false);
        UIUtils.Find<UIButton>(s, "Steps/{0}", step).isEnabled = false;

        UIUtils.Find<EffectManager>(s, "Steps/{0}/Enabled/CompleteEffect", step).Set(false);

        // Only steps up to the number of trainings are usable, and step i reads trainings[i - 1]
        // by position, not by a step search.
        if (this.selectedTrainingPlayer != null && this.selectedTrainingPlayer.trainings != null && step <= this.selectedTrainingPlayer.trainings.Count)
        {
          UIUtils.Find<UIButton>(s, "Steps/{0}", step).isEnabled = true;

          Training training = this.selectedTrainingPlayer.trainings[step - 1];
          if (training.IsEmpty())
          {
            UIUtils.Find(s, "Steps/{0}/Empty", step).SetActive(true);
            // Empty steps are dimmed to 0.3 unless they are the trainable step; when no step is
            // trainable, all empty steps stay at full alpha.
            UIUtils.Find<UILabel>(s, "Steps/{0}/Empty", step).alpha = (!this.currentTrainableStep.HasValue || (this.currentTrainableStep.HasValue && this.currentTrainableStep.Value == training.step)) ? 1.0f : 0.3f;
          }
          else
          {
            UIUtils.Find(s, "Steps/{0}/Enabled", step).SetActive(true);

            var txt = string.Empty;
            // The label is the localized ability type; the value is appended only when
            // abilityValue equals 2.
            if (training.abilityType.HasValue)
            {
              txt += training.abilityType.Value.ToLocalizedString();
              if (training.abilityValue == 2)
              {
                txt += training.abilityValue.ToString();
              }
            }
            UIUtils.Find<UILabel>(s, "Steps/{0}/Enabled/Label", step).text = txt;
          }
        }
        else
        {
          UIUtils.Find(s, "Steps/{0}/Disabled", step).SetActive(true);
        }
      }

      // Run after currentTrainableStep is found, because SetStateButtons reads it.
      this.UpdateStepButtons();

      if (this.promoteGuideReward != null)
      {
        StartCoroutine(this.Tutorial_SelectStep());
      }
    }

    /// <summary>
    /// Marks the selected step, plays its effect only if that step is already trained, and
    /// refreshes the Detail buttons.
    /// </summary>
    private void UpdateStepButtons()
    {
      var s = Find("Detail/Steps");
      Training training = this.selectedTrainingPlayer.trainings?.Find(p => p.step == this.selectedStep);
      for (int i = 1; i <= 10; i++)
      {
        UIUtils.Find(s, "{0}/Selected", i).SetActive(i == this.selectedStep);
        UIUtils.Find<EffectManager>(s, "{0}/Selected/Effect", i).Set((i == this.selectedStep) && training != null && (!training.IsEmpty()));
      }
      this.SetStateButtons();
    }
    // =========================================================================
    // == 3. TrainingMaterial 표시 ================================================
    // =========================================================================

    private void SetMaterialInfo()
    {
      // Rebuilds the Material panel for the trainable step; slots are recreated empty, so earlier
      // picks are dropped on each entry.
      var s = Find("Material");

      TrainingProperty property = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);
      this.selectionMaterialDatas.Clear();
      for (int i = 0; i < property.materialSlotCount; i++)
      {
        SelectionMaterialData item = new SelectionMaterialData();
        this.selectionMaterialDatas.Add(item);
      }

      Training training = this.selectedTrainingPlayer.trainings?.Find(p => p.step == this.selectedStep);
      // The cost label, player card and material list are filled only when a Training exists for
      // the selected step.
      if (training != null)
      {
        UIUtils.Find<UILabel>(s, "Buttons/TrainingBtn/Amount/Label").text = training.cost.ToString("N0");

        UIUtils.Find<DataHolder>(s, "PlayerDetail").Data = this.selectedTrainingPlayer;
        UIUtils.Find<UILabel>(s, "PlayerDetail/PP").text = this.selectedTrainingPlayer.GetPP().ToString("N0");

        var filter = new PlayerFilter(PlayerFilterType.All) { grades = null };
        this.materialPlayerList.AvailableFilterValues = filter;

        // Materials must be idle, unlocked and exactly the step's material grade; in the tutorial
        // the reward's material players are put first.
        var players = CommonData.players.FindAll(p => (!p.IsPlaying) && (!p.locked) && p.PlayerOrigin.grade == property.materialGrade);
        if (this.promoteGuideReward != null)
        {
          players.InsertRange(0, this.promoteGuideReward.materialPlayer);
        }
        this.materialPlayerList.Init(players, PlayerFilterType.All, this.material_Filter, this.material_SortOption, property.materialSlotCount);
        this.materialPlayerList.ClearSelection();

        // The empty-list marker reflects the candidates found, including any tutorial material
        // players.
        UIUtils.Find(this.materialPlayerList.gameObject, "Empty").SetActive(players.Count == 0);

        this.UpdateMaterialSelections();
        this.SetState_UseTicketBtn();

        if (this.promoteGuideReward != null)
        {
          StartCoroutine(this.Tutorial_SelectMaterial());
        }
      }
    }

    /// <summary>
    /// Runs after every slot change: rebinds the slots to the grid, repositions it, then refreshes
    /// buttons, ticket labels and the ticket button.
    /// </summary>
    private void UpdateMaterialSelections()
    {
      this.Find<DataHolder>("Material/Selections/Data").Data = this.selectionMaterialDatas;
      this.Find<UIGrid>("Material/Selections/Data").repositionNow = true;

      this.SetStateButtons();
      this.SetTicketInfo();
      this.SetState_UseTicketBtn();
    }

    /// <summary>
    /// Reloads the selected player from CommonData by id so Detail shows post-training data, clears
    /// the step and redraws Detail.
    /// </summary>
    private void Refresh() {
      this.selectedStep = 0;

      if (null != this.selectedTrainingPlayer) {
        this.selectedTrainingPlayer = CommonData.FindPlayer(this.selectedTrainingPlayer.id);
      }
      this.viewState = TrainingViewState.Detail;
      this.SetViewState();
    }

    /// <summary>
    /// Opens the result popup; on OK the Detail panel is redrawn and the PP gain and completion
    /// effects play.
    /// </summary>
    private void ShowTrainingResult(TrainingResult result)
    {
      // The step is captured here because Refresh sets selectedStep back to 0 before the effect
      // and max-level check use it.
      int step = selectedStep;
      PopupState state = UIManager.Instance.Popup<PlayerTrainingResultPopup>().Open(this.beforePlayer, step, result);
      state.OnOK = (PopupState p) =>
      {
        // In the tutorial, the reward is cleared first so OnSyncPlayers no longer returns early,
        // then the closing tutorial is queued.
        if (promoteGuideReward != null)
        {
          promoteGuideReward = null;

          OnSyncPlayers();

          StartCoroutine(Tutorial_TraingEnd());
        }

        // Refresh makes the panel active again through SetViewState after rebuilding it.
        this.Find("Detail").SetActive(false);
        this.Refresh();

        this.Find<PlayerDetail_Training>("Detail/PlayerDetail").ShowTrainingResult(result);
        this.Find<EffectManager>("Detail/Steps/{0}/Enabled/CompleteEffect", step).Set(true);
        SoundManager.Instance.PlaySoundByKey("TRAINING_CARD_COMPLETION");

        this.CheckPlayerMaxLevelLimit(step);

        // Example: PP of 1,200 before and 1,350 after shows "+150" and counts the PP label from
        // 1200 to 1350 over 0.5 seconds.
        int bef = this.selectedTrainingPlayer.GetPP() - this.beforePlayer.GetPP();
        this.Find<UILabel>("Detail/PlayerDetail/PP/EffectValue").text = string.Format("+{0:N0}", bef);
        TweenValue.Begin(Find("Detail/PlayerDetail/PP"), 0.5f, "{0:N0}", this.beforePlayer.GetPP(), (float)this.selectedTrainingPlayer.GetPP()); // 수치 트윈

        // Each tween on the gain label is rewound and replayed so it runs again on every result.
        var tweeners = Find("Detail/PlayerDetail/PP/EffectValue").GetComponents<UITweener>();
        foreach (var tweener in tweeners)
        {
          tweener.ResetToBeginning();
          tweener.PlayForward();
          SoundManager.Instance.PlaySoundByKey("TRAINING_CARD_COMPLETION");
        }
      };
    }

    /// <summary>
    /// Opens the max-level popup only when the pre-training player has a PLAYER_TRAINING buff whose
    /// condition is this step and the step was empty before, i.e. a first training rather than a
    /// retraining.
    /// </summary>
    private void CheckPlayerMaxLevelLimit(int step)
    {
      if (beforePlayer != null)
      {
        PlayerMaxLevelBuffInfo info = beforePlayer.maxLevelBuffs.Find(p1 => p1.buffType == PlayerMaxLevelDataType.PLAYER_TRAINING && p1.condition == step);
        if (info != null)
        {
          Training before = beforePlayer.trainings?.Find(p2 => p2.step == step);
          if (before.IsEmpty())
          {
            UIManager.Instance.Popup<PlayerMaxLevelLimitUpPopup>().Open(beforePlayer);
          }
        }
      }
    }

    /// <summary>
    /// Returns the highest trained step before the first empty one; e.g. steps 1–2 trained, 3
    /// empty, 4 trained gives 2, and missing steps are skipped.
    /// </summary>
    private int GetPlayerTrainingStep(Player player)
    {
      int step = 0;

      for (int i = 1; i <= 10; i++)
      {
        Training training = player.trainings?.Find(p => p.step == i);
        if (training != null)
        {
          if (!training.IsEmpty())
          {
            if (step < training.step)
            {
              step = training.step;
            }
          }
          else
          {
            break;
          }
        }
      }

      return step;
    }

    /// <summary>
    /// Rebuilds lists after player data changes; skipped in the tutorial, where the lists hold
    /// reward players that CommonData may not contain.
    /// </summary>
    private void OnSyncPlayers()
    {
      if (this.promoteGuideReward != null)
      {
        return;
      }

      // With no selection the id is 0, which fails the check below, so no player is rebound.
      long? id = (this.selectedTrainingPlayer != null) ? this.selectedTrainingPlayer.id : 0;

      var players = CommonData.players.FindAll(p => p.PlayerOrigin.grade > PlayerGrade.NORMAL);
      players.Sort(new ComparePlayer_Default());
      // The select list is rebuilt from CommonData and the selected player re-fetched by id, so
      // both panels show the current object.
      this.selectTrainingPlayerList.Init(players, PlayerFilterType.All, this.filter, this.sortOption, null, true, false);

      if (id.HasValue && id.Value > 0)
      {
        this.selectedTrainingPlayer = CommonData.FindPlayer(id.Value);
        this.Find<DataHolder>("Detail/PlayerDetail").Data = this.selectedTrainingPlayer;
        this.Find<DataHolder>("Material/PlayerDetail").Data = this.selectedTrainingPlayer;
      }

      if (this.viewState == TrainingViewState.Material)
      {
        // In Material, slots whose player has since been locked are emptied, since locked players
        // cannot be used as material.
        var fills = this.selectionMaterialDatas.FindAll(p => p.playerOriginId > 0);
        if (fills.Count > 0)
        {
          foreach (var fill in fills)
          {
            Player material = CommonData.FindPlayer(fill.playerId);
            if (material != null && material.locked)
            {
              fill.SetEmpty();
            }
          }
        }

        // The material list is rebuilt with the same filters used in SetMaterialInfo, then slots
        // and buttons are refreshed.
        TrainingProperty property = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);
        players = CommonData.players.FindAll(p => (!p.IsPlaying) && (!p.locked) && p.PlayerOrigin.grade == property.materialGrade);
        this.materialPlayerList.Init(players, PlayerFilterType.All, this.material_Filter, this.material_SortOption, property.materialSlotCount, false, false);

        this.UpdateMaterialSelections();
      }
    }

    // =========================================================================
    // == 서버 ====================================================================
    // =========================================================================

    private IEnumerator GetTrainingTickets()
    {
      // Polls the request each frame until it is final; on failure nothing changes, and the
      // finally block clears Loading on either path.
      try
      {
        this.Loading = true;

        using (var req = HttpApi.GetTrainingTickets())
        {
          while (!req.State.IsFinal())
          {
            yield return null;
          }

          if (!req.ResultState.IsOK())
          {
            yield break;
          }

          this.ticketInfo = HttpApiUtils.GetResponse<TrainingTicketRespone>(req);
          // This copy is the restore point used when leaving the Material panel with tickets spent
          // locally.
          this.ticketInfo_Init = this.ticketInfo.Copy();
          this.SetViewState();
        }
      }
      finally
      {
        this.Loading = false;
      }
    }

    private IEnumerator PostAddTrainingTickets()
    {
      try
      {
        // Test-only path: adds tickets on the server, replaces ticketInfo with the response and
        // redraws.
        this.Loading = true;

        using (var req = HttpApi.PostAddTrainingTickets())
        {
          while (!req.State.IsFinal())
          {
            yield return null;
          }

          if (!req.ResultState.IsOK())
          {
            yield break;
          }

          this.ticketInfo = HttpApiUtils.GetResponse<TrainingTicketRespone>(req);
          this.SetViewState();
        }
      }
      finally
      {
        this.Loading = false;
      }
    }

    private IEnumerator PostPlayerTraining(TrainingParam param)
    {
      try
      {
        // The player is copied before the request so the result can be compared with the state
        // before training.
        this.Loading = true;

        this.beforePlayer = this.selectedTrainingPlayer.Copy();

        using (var req = HttpApi.PostPlayerTraining(param))
        {
          while (!req.State.IsFinal())
          {
            yield return null;
          }

          if (!req.ResultState.IsOK())
          {
            yield break;
          }

          var result = HttpApiUtils.GetResponse<TrainingResult>(req);
          // On success the result popup opens, then tickets are fetched again to replace local
          // counts and reset the snapshot.
          this.ShowTrainingResult(result);
          StartCoroutine(GetTrainingTickets());
        }
      }
      finally
      {
        this.Loading = false;
      }
    }

    private IEnumerator PostPromoteGuideTempReward()
    {
      try
      {
        // Tutorial setup: stores the temporary reward, then fetches tickets, whose SetViewState
        // draws the lists with the reward players.
        this.Loading = true;

        using (var req = HttpApi.PostPromoteGuideTempReward(PromoteGuideType.PLAYER_TRAINING))
        {
          while (!req.State.IsFinal())
          {
            yield return null;
          }

          if (!req.ResultState.IsOK())
          {
            yield break;
          }

          this.promoteGuideReward = HttpApiUtils.GetResponse<PromoteGuideReward>(req);

          StartCoroutine(GetTrainingTickets());
        }
      }
      finally
      {
        this.Loading = false;
      }
    }

    private IEnumerator PostPromoteGuideApplyReward()
    {
      try
      {
        // Tutorial training: the server applies the reward and returns the player, so no training
        // request is sent.
        this.Loading = true;

        using (var req = HttpApi.PostPromoteGuideApplyReward(PromoteGuideType.PLAYER_TRAINING))
        {
          while (!req.State.IsFinal())
          {
            yield return null;
          }

          if (!req.ResultState.IsOK())
          {
            yield break;
          }

          var respone = HttpApiUtils.GetResponse<PromoteGuideApplyRespone>(req);
          this.selectedTrainingPlayer = respone.player;
          // beforePlayer takes the returned player's id so both copies refer to the same player
          // for the result display.
          this.beforePlayer.id = this.selectedTrainingPlayer.id;

          // The shown result is a copy of the reward's prepared training result.
          this.ShowTrainingResult(this.promoteGuideReward.trainingResult.Copy());
        }
      }
      finally
      {
        this.Loading = false;
      }
    }

    // =========================================================================
    // == 이벤트 ==================================================================
    // =========================================================================

    private void OnRender_SelectPlayerList(GameObject go, object value)
    {
      // Each card shows the player's trained step from GetPlayerTrainingStep through the localized
      // format.
      Player data = (Player)value;

      go.GetComponent<DataHolder>().Data = data;
      go.Find<UILabel>("TrainingStep").text = string.Format(Localization.Get("playerTraining_STEP"), GetPlayerTrainingStep(data));
    }

    private void OnRedraw_SelectPlayerList(GameObject go, object value)
    {
      var entity = (Player)value;
      // Marks a card selected when its id matches the selected player; with no selection every
      // card is unselected.
      go.GetComponent<ListItem>().Selected = (this.selectedTrainingPlayer != null) ? (this.selectedTrainingPlayer.id == entity.id) : false;

    }

    private void OnRender_SelectionSlot(GameObject go, object value)
    {
      // A slot shows a card when it has an origin id, loaded as the owned player when playerId is
      // set, else as the origin record; ticket slots show the icon for the material grade.
      SelectionMaterialData data = (SelectionMaterialData)value;

      TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);
      go.Find("Empty").SetActive(data.IsEmpty);
      go.Find("RemoveIcon").SetActive(!data.IsEmpty);
      go.Find<UISprite>("Empty/Grade").PlayerGradeMark_Gray(trainingProperty.materialGrade);

      go.Find("Card").SetActive(data.playerOriginId > 0);
      go.Find("Ticket").SetActive(data.useTicket);

      if (data.playerId > 0)
      {
        go.Find<DataHolder>("Card").Data = CommonData.FindPlayer(data.playerId);
      }
      else if (data.playerOriginId > 0)
      {
        go.Find<DataHolder>("Card").Data = CommonData.FindPlayerOrigin(data.playerOriginId);
      }

      if (data.useTicket)
      {
        go.Find("Ticket/R").SetActive(trainingProperty.materialGrade == PlayerGrade.RARE);
        go.Find("Ticket/SR").SetActive(trainingProperty.materialGrade == PlayerGrade.S_RARE);
        go.Find("Ticket/SSR").SetActive(trainingProperty.materialGrade == PlayerGrade.SS_RARE);
      }
    }

    // =========================================================================
    // == 버튼 ====================================================================
    // =========================================================================

    private void OnClick_HelpBtn()
    {
      // Opens the guide page matching the current panel.
      switch (this.viewState)
      {
        case TrainingViewState.Select: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("PlayerTraining_A"); break;
        case TrainingViewState.Detail: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("PlayerTraining_B"); break;
        case TrainingViewState.Material: UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("PlayerTraining_C"); break;
      }
    }

    private void OnClick_BackBtn()
    {
      // Steps back one panel; from Select it leaves for the player management view.
      switch (this.viewState)
      {
        case TrainingViewState.Select:
          UIManager.Instance.View<PlayerManagementView>().Show();
          break;
        case TrainingViewState.Detail:
          this.viewState = TrainingViewState.Select;
          this.SetViewState();
          break;
        case TrainingViewState.Material:
          // Tickets used on slots were only spent locally, so the snapshot is restored before
          // returning to Detail.
          this.ticketInfo = ticketInfo_Init.Copy();
          this.SetTicketInfo();

          this.viewState = TrainingViewState.Detail;
          this.SetViewState();
          break;
      }
    }

    private void OnClick_DetailBtn()
    {
      this.viewState = TrainingViewState.Detail;
      this.SetViewState();
    }

    private void OnClick_MaterailBtn()
    {
      this.viewState = TrainingViewState.Material;
      this.SetViewState();
    }

    private void OnClick_RetrainingBtn()
    {
      // Retraining a filled step: the confirm popup gets the training and the retraining ticket
      // count, and its ResultParam gives the cost type sent to the server.
      Training training = this.selectedTrainingPlayer.trainings?.Find(p => p.step == this.selectedStep);
      if (training != null)
      {
        var state = UIManager.Instance.Popup<PlayerReTrainingConfirmPopup>().Open(training, this.ticketInfo.retrainingTicket.amount);
        state.OnOK = p =>
        {
          TrainingParam prm = new TrainingParam();
          prm.targetPlayerId = this.selectedTrainingPlayer.id;
          prm.step = this.selectedStep;
          prm.costType = (TrainingCostType)p.ResultParam;

          StartCoroutine(PostPlayerTraining(prm));
        };
      }
    }

    private void OnClick_DevTicketAddBtn()
    {
      StartCoroutine(PostAddTrainingTickets());
    }


    private void OnClick_TrainingBtn()
    {
      // Outside the tutorial, training is blocked with a shortage popup when the step's cost
      // exceeds the user's gold.
      Training training = this.selectedTrainingPlayer.trainings?.Find(p => p.step == this.selectedStep);
      if (training != null)
      {
        if (null == this.promoteGuideReward &&
            training.cost > CommonData.user.gold)
        {
          NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Gold);
          return;
        }

        var state = UIManager.Instance.Popup<PlayerTrainingConfirmPopup>().Open(training.cost, this.promoteGuideReward);
        state.OnOK = p =>
        {
          if (null == this.promoteGuideReward) 
          {
            TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);

            TrainingParam prm = new TrainingParam();
            prm.targetPlayerId = this.selectedTrainingPlayer.id;
            prm.step = this.selectedStep;
            prm.materialPlayerIds = new List<long>();
            // Each slot with a player adds that id; each other slot adds one slot's ticket cost,
            // e.g. 3 slots with 1 player and 2 tickets at cost 5 send one id and ticketCount 10.
            foreach (var item in this.selectionMaterialDatas)
            {
              if (item.playerId > 0)
              {
                prm.materialPlayerIds.Add(item.playerId);
              }
              else
              {
                prm.ticketCount += trainingProperty.materialSlot_FillTicketCost;
              }
            }

            // Material list settings are saved before the request, so the list reopens the same
            // way after Refresh.
            this.material_Filter = this.materialPlayerList.Filter;
            this.material_SortOption = this.materialPlayerList.SortOption;

            StartCoroutine(PostPlayerTraining(prm));
          }
          else
          {
            // Tutorial path: take the copy here, since PostPromoteGuideApplyReward does not take
            // one.
            this.beforePlayer = this.selectedTrainingPlayer.Copy();
            StartCoroutine(PostPromoteGuideApplyReward());
          }
        };
      }
    }

    private void OnClick_SelectedTrainingPlayer()
    {
      // Uses only the first selection; with none, the player is cleared and the Detail button
      // disables.
      this.selectedTrainingPlayer = (this.selectTrainingPlayerList.Selections.Count > 0) ? this.selectTrainingPlayerList.Selections[0] : null;
      this.selectTrainingPlayerList.Redraw(this.OnRedraw_SelectPlayerList);

      this.SetStateButtons();
    }

    /// <summary>
    /// Clicking a filled slot empties it: a player slot clears that player's selection in the
    /// material list, and a ticket slot returns its cost to the matching pool.
    /// </summary>
    private void OnClick_SelectionSlot(DataEventSource source)
    {
      DataHolder holder = source as DataHolder;
      SelectionMaterialData data = (SelectionMaterialData)holder.Data;
      if (data.IsEmpty)
      {
        return;
      }

      if (data.playerId > 0)
      {
        // 각카드다~
        this.materialPlayerList.ClearSelection(CommonData.FindPlayer(data.playerId));
      }
      else if (data.useTicket)
      {
        // 목표 등급에 등급에 맞는 티켓 복구
        TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);
        switch (trainingProperty.materialGrade)
        {
          case PlayerGrade.RARE: this.ticketInfo.rTicket.amount += trainingProperty.materialSlot_FillTicketCost; break;
          case PlayerGrade.S_RARE: this.ticketInfo.srTicket.amount += trainingProperty.materialSlot_FillTicketCost; break;
          case PlayerGrade.SS_RARE: this.ticketInfo.ssrTicket.amount += trainingProperty.materialSlot_FillTicketCost; break;
        }

        var find = this.selectionMaterialDatas.Find(p => p == data);
        find.SetEmpty();
      }

      this.UpdateMaterialSelections();
    }

    /// <summary>
    /// Long press opens the large card only for player slots; ticket slots do nothing.
    /// </summary>
    private void OnLongPress_SelectionSlot(DataEventSource source)
    {
      DataHolder holder = source as DataHolder;
      SelectionMaterialData data = (SelectionMaterialData)holder.Data;
      if (data.IsEmpty)
      {
        return;
      }

      if (data.playerId > 0)
      {
        UIManager.Instance.Popup<PlayerBigCardPopup>().Open(CommonData.FindPlayer(data.playerId));
      }
    }

    /// <summary>
    /// Re-syncs slots with the list selection: slots with an origin id are emptied, then empty
    /// slots are filled in selection order.
    /// </summary>
    private void OnClick_MaterialPlayer()
    {
      TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);

      var fills = this.selectionMaterialDatas.FindAll(p => p.playerOriginId > 0);
      foreach (var fill in fills)
      {
        fill.SetEmpty();
      }

      List<SelectionMaterialData> empties = this.selectionMaterialDatas.FindAll(p => p.IsEmpty);
      var invalids = new List<Player>();
      for (int i = 0; i < this.materialPlayerList.Selections.Count; i++)
      {
        if (i < empties.Count)
        {
          empties[i].playerId = this.materialPlayerList.Selections[i].id;
          empties[i].playerOriginId = this.materialPlayerList.Selections[i].playerOriginId;
        }
        else
        {
          invalids.Add(this.materialPlayerList.Selections[i]);
        }
      }
      // Selections beyond the number of empty slots are cleared, e.g. two empty slots and three
      // selected players deselect the third.
      invalids.ForEach(this.materialPlayerList.ClearSelection);

      this.UpdateMaterialSelections();
    }

    /// <summary>
    /// Fills the first empty slot with a ticket and deducts one slot's cost from the pool for the
    /// material grade; nothing happens when no slot is empty.
    /// </summary>
    private void OnClick_UseTicketBtn()
    {
      TrainingProperty trainingProperty = CommonData.gameData.GetTrainingProperty(this.currentTrainableStep.Value);

      var empties = this.selectionMaterialDatas.FindAll(p => p.IsEmpty);
      if (empties.Count > 0)
      {
        empties[0].useTicket = true;

        switch (trainingProperty.materialGrade)
        {
          case PlayerGrade.RARE: this.ticketInfo.rTicket.amount -= trainingProperty.materialSlot_FillTicketCost; break;
          case PlayerGrade.S_RARE: this.ticketInfo.srTicket.amount -= trainingProperty.materialSlot_FillTicketCost; break;
          case PlayerGrade.SS_RARE: this.ticketInfo.ssrTicket.amount -= trainingProperty.materialSlot_FillTicketCost; break;
        }

        this.UpdateMaterialSelections();
      }
    }

    // 단계 버튼
    private void OnClick_StepBtn(int step)
    {
      // Clicking the already selected step does nothing.
      if (selectedStep == step)
      {
        return;
      }
      selectedStep = step;
      UpdateStepButtons();
    }

    /// <summary>
    /// Escape acts like the back button for the current panel.
    /// </summary>
    internal override void OnEscapePressed()
    {
      this.OnClick_BackBtn();
    }

    /// <summary>
    /// Waits until any scenario popup has closed, queues three lines, then points at the first
    /// select list card and the Detail button.
    /// </summary>
    private IEnumerator Tutorial_SelectPlayer()
    {
      while (Tutorial_ScenarioPopup.IsActive)
      {
        yield return null;
      }

      var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
      tutorial.Open();

      Tutorial_MentData data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text01"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text02"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text03"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      tutorial.AddTouch(this.selectTrainingPlayerList.GetChild(0).GetComponent<BoxCollider>());
      tutorial.AddTouch(this.Find<BoxCollider>("SelectPlayerList/Buttons/DetailBtn"));

      tutorial.AddEnd();
    }

    /// <summary>
    /// Same pattern for Detail: two lines, then touches on step 1 and the Material button.
    /// </summary>
    private IEnumerator Tutorial_SelectStep()
    {
      while (Tutorial_ScenarioPopup.IsActive)
      {
        yield return null;
      }

      var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
      tutorial.Open();

      Tutorial_MentData data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text04"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text05"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      tutorial.AddTouch(this.Find<BoxCollider>("Detail/Steps/1"));
      tutorial.AddTouch(this.Find<BoxCollider>("Detail/Buttons/MaterailBtn"));

      tutorial.AddEnd();
    }

    /// <summary>
    /// Same pattern for Material: three lines, then touches on the first material card and the
    /// Training button.
    /// </summary>
    private IEnumerator Tutorial_SelectMaterial()
    {
      while (Tutorial_ScenarioPopup.IsActive)
      {
        yield return null;
      }

      var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
      tutorial.Open();

      Tutorial_MentData data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text06"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text07"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_A,
        ment = "tutorial_playerTraining_trigger_text08"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "NormalTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "Idle",
        loop = true
      });
      tutorial.AddMent(data);

      tutorial.AddTouch(this.materialPlayerList.GetChild(0).GetComponent<BoxCollider>());
      tutorial.AddTouch(this.Find<BoxCollider>("Material/Buttons/TrainingBtn"));

      tutorial.AddEnd();
    }

    /// <summary>
    /// Closing tutorial after the result: three lines with the happy animations and no touch
    /// targets.
    /// </summary>
    private IEnumerator Tutorial_TraingEnd()
    {
      while (Tutorial_ScenarioPopup.IsActive)
      {
        yield return null;
      }

      var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
      tutorial.Open();

      Tutorial_MentData data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_C,
        ment = "tutorial_playerTraining_trigger_text10"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "HappyTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "HappyIdle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_C,
        ment = "tutorial_playerTraining_trigger_text11"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "HappyTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "HappyIdle",
        loop = true
      });
      tutorial.AddMent(data);

      data = new Tutorial_MentData()
      {
        type = TutorialMentType.Type_C,
        ment = "tutorial_playerTraining_trigger_text12"
      };
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "HappyTalk",
        loop = false
      });
      data.naviDatas.Add(new Tutorial_SpineData()
      {
        ani_name = "HappyIdle",
        loop = true
      });
      tutorial.AddMent(data);

      tutorial.AddEnd();
    }
  }
}
