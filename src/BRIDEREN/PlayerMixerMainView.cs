/*
 * Screen where the user picks material players of one grade and mixes them. Show stores the mix
 * rules, the grade and an optional guide reward. Init then derives the minimum and maximum
 * selection counts and fills the card list, and SetInfo redraws the slots, the grade markers and
 * the buttons. List selection changes, slot clicks and auto-select all feed back into these
 * refresh methods. Mixing sends a normal mix request, or a guide reward request while a reward is
 * held. Either path opens a result popup and rebuilds the list after that popup closes.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerMixerMainView : UIView
    {

        /// <summary>
        /// Supplies the candidate players and holds the current selection; its Selections count
        /// drives every refresh below.
        /// </summary>
        [SerializeField]
        PlayerCardList materialPlayerList;

        /// <summary>
        /// Each mixInfo entry pairs a material count with an upperGradeFactor flag that marks
        /// whether that count can reach the next grade.
        /// </summary>
        PlayerMixInfoDetail infoDetail;
        PlayerGrade selectedGrade;
        /// <summary>
        /// Set by Init: the mix button needs at least minSelection picks, and slots are shown up to
        /// maxSelection.
        /// </summary>
        int minSelection, maxSelection;
        /// <summary>
        /// Filter and sort are cleared by Show and captured from the list when mixing, so the
        /// rebuild after a mix keeps the user's view.
        /// </summary>
        PlayerFilter filter;
        PlayerSortOption sort;

        /// <summary>
        /// Non-null during the guide reward flow: it prepends the reward players, switches the mix
        /// request and makes OnSyncPlayers skip its refresh.
        /// </summary>
        PromoteGuideReward promoteGuideReward;


        public void Show(PlayerMixInfoDetail infoDetail, PlayerGrade selectedGrade, PromoteGuideReward promoteGuideReward = null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey);

            this.infoDetail = infoDetail;
            this.selectedGrade = selectedGrade;
            this.promoteGuideReward = promoteGuideReward;

            this.filter = null;

            this.sort = null;

            // Init must run after the fields are stored, and SetInfo must run after Init because
            // it reads minSelection, maxSelection and the freshly cleared selection.
            ShowLayer();
            Init();
            SetInfo();

            if (promoteGuideReward != null)
            {
                StartCoroutine(Tutorial_SelectPlayer());
            }
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Frame/TitleBar/HelpBtn").onClick, OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("PlayerList/Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("PlayerList/Button/MixBtn").onClick, OnClick_MixBtn);
            EventDelegate.Add(Find<UIButton>("PlayerList/Button/AutoBtn").onClick, OnClick_AutoBtn);

            // 재료 선택창
            for (int i = 0; i < 5; i++)
            {
                // There are always five slots; clicking the card in a slot removes that player
                // from the selection.
                var card = Find<PlayerCardSlot>("Selections/Slot_{0}/Card", i).Card;
                UIEventListener.Get(card.gameObject).onClick = OnClick_SelectionSlot;
            }

            materialPlayerList.OnSelectionChange = OnClick_MaterialPlayer;
        }

        // 최소 등급 기준으로 셋팅
        void Init()
        {
            // Sorting ascending by material count makes the first entry the minimum and the last
            // the maximum; for example, counts 5, 3, 4 sort to 3, 4, 5, giving min 3 and max 5.
            // This sorts infoDetail.mixInfo in place, and Init expects at least one entry.
            if (1 < infoDetail.mixInfo.Count)
            {
                infoDetail.mixInfo.Sort((PlayerMixInfo x, PlayerMixInfo y) => { return x.material.CompareTo(y.material); });
                minSelection = infoDetail.mixInfo[0].material;
                maxSelection = infoDetail.mixInfo[infoDetail.mixInfo.Count - 1].material;
            }
            else
            {
                minSelection = infoDetail.mixInfo[0].material;
                maxSelection = minSelection;
            }

            SetMaterialPlayers();
        }

        void SetMaterialPlayers()
        {
            // Candidates are owned players that are not playing, not locked, and of exactly the
            // selected grade.
            List<Player> players = CommonData.players.FindAll((Player p) => !p.IsPlaying && !p.locked && (p.PlayerOrigin.grade == selectedGrade));
            players.Sort(new ComparePlayer_Default());

            if (promoteGuideReward != null)
            {
                // The reward players go ahead of the sorted owned players and are not themselves
                // sorted.
                players.InsertRange(0, promoteGuideReward.player);
            }

            PlayerFilter _filter = new PlayerFilter(PlayerFilterType.All);
            _filter.grades = null;

            materialPlayerList.AvailableFilterValues = _filter;
            // The filter and sort are those saved at the last mix, or null right after Show.
            materialPlayerList.Init(players, PlayerFilterType.All, filter, sort, maxSelection);

            // Clearing here drops picks that referred to the previous candidate list.
            materialPlayerList.ClearSelection();

            UIUtils.Find(materialPlayerList.gameObject, "Empty").SetActive(players.Count == 0);
        }

        void SetInfo()
        {
            // factorCount becomes the smallest material count among entries that can raise the
            // grade. For entries (3, no), (4, yes), (5, yes) it is 4; it stays 0 when no entry
            // qualifies. Only the FindAll copy is sorted, so mixInfo keeps its order.
            int factorCount = 0;
            var factors = infoDetail.mixInfo.FindAll(p => p.upperGradeFactor);
            if (factors.Count > 0)
            {
                factors.Sort((PlayerMixInfo x, PlayerMixInfo y) => { return x.material.CompareTo(y.material); });
                factorCount = factors[0].material;
            }

            // U_RARE gets a fixed text without the count; every other grade gets the text with
            // factorCount inserted.
            Find<UILabel>("Frame/Desc").text = (selectedGrade != PlayerGrade.U_RARE) ? string.Format(Localization.Get("MixerMain_txt01"), factorCount) : Localization.Get("MixerMain_txt03");

            UpdateMaterialSelections();
            UpdateObtainableGrade();
            SetState_Button();
        }

        void UpdateMaterialSelections()
        {
            GameObject selections = Find("Selections");
            // Slots at or beyond maxSelection are hidden, and the first Selections.Count visible
            // slots show cards. For example, with max 4 and 2 picks, slots 0–1 show cards, slots
            // 2–3 show the grayed grade mark, and slot 4 is hidden.
            for (int i = 0; i < 5; i++)
            {
                UIUtils.Find(selections, "Slot_{0}", i).SetActive(i < maxSelection);

                if (i < maxSelection)
                {
                    UIUtils.Find(selections, "Slot_{0}/Empty", i).SetActive(i >= materialPlayerList.Selections.Count);
                    SpriteStyles.PlayerGradeMark_Gray(UIUtils.Find<UISprite>(selections, "Slot_{0}/Empty/Grade", i), selectedGrade);

                    UIUtils.Find(selections, "Slot_{0}/Card", i).SetActive(i < materialPlayerList.Selections.Count);
                    UIUtils.Find(selections, "Slot_{0}/RemoveIcon", i).SetActive(i < materialPlayerList.Selections.Count);

                    if (i < materialPlayerList.Selections.Count)
                    {
                        // Setting the slot card's data also lets OnClick_SelectionSlot read the
                        // player back from the same DataHolder.
                        UIUtils.Find<DataHolder>(selections, "Slot_{0}/Card", i).Data = materialPlayerList.Selections[i];
                    }
                }
            }

            Find<UILabel>("PlayerList/Frame/PlayerCount").text = string.Format(Localization.Get("MixerMain_SelectLimitNum"), materialPlayerList.Selections.Count, maxSelection);

            // Relocate grid
            UIUtils.Find<UIGrid>(selections, "").repositionNow = true;
        }

        /// <summary>
        /// Clears every grade effect and grays every grade, with two exceptions. The selected grade
        /// is colored once the pick count reaches minSelection. The next grade is colored, with its
        /// effect, only when some entry's material count equals the pick count exactly and that
        /// entry has upperGradeFactor. With the entries above, 4 picks light the next grade, but 3
        /// picks do not.
        /// </summary>
        void UpdateObtainableGrade()
        {
            GameObject gradeGO = Find("ObtainableGrade");

            foreach (PlayerGrade grade in Enum.GetValues(typeof(PlayerGrade)))
            {
                UIUtils.Find<EffectManager>(gradeGO, "{0}/Effect", PlayerGradeUtils.GetCode(grade)).Set(false);

                if (grade == selectedGrade)
                {
                    if (materialPlayerList.Selections.Count >= minSelection)
                    {
                        SpriteStyles.PlayerGradeMark(UIUtils.Find<UISprite>(gradeGO, "{0}", PlayerGradeUtils.GetCode(grade)), grade);
                    }
                    else
                    {
                        SpriteStyles.PlayerGradeMark_Gray(UIUtils.Find<UISprite>(gradeGO, "{0}", PlayerGradeUtils.GetCode(grade)), grade);
                    }
                }
                else if (grade == selectedGrade + 1)
                {
                    // 한 단계 높은 등급에 대하여 체크
                    PlayerMixInfo info = infoDetail.mixInfo.Find(p => p.material == materialPlayerList.Selections.Count);

                    if (info != null)
                    {
                        if (info.upperGradeFactor)
                        {
                            SpriteStyles.PlayerGradeMark(UIUtils.Find<UISprite>(gradeGO, "{0}", PlayerGradeUtils.GetCode(grade)), grade);
                            UIUtils.Find<EffectManager>(gradeGO, "{0}/Effect", PlayerGradeUtils.GetCode(grade)).Set(true);
                        }
                        else
                        {
                            SpriteStyles.PlayerGradeMark_Gray(UIUtils.Find<UISprite>(gradeGO, "{0}", PlayerGradeUtils.GetCode(grade)), grade);
                        }
                    }
                    else
                    {
                        SpriteStyles.PlayerGradeMark_Gray(UIUtils.Find<UISprite>(gradeGO, "{0}", PlayerGradeUtils.GetCode(grade)), grade);
                    }
                }
                else
                {
                    SpriteStyles.PlayerGradeMark_Gray(UIUtils.Find<UISprite>(gradeGO, "{0}", PlayerGradeUtils.GetCode(grade)), grade);
                }
            }
        }

        void SetState_Button()
        {
            // Mix needs at least minSelection picks, and auto-select needs at least one player in
            // the list.
            Find<UIButton>("PlayerList/Button/MixBtn").isEnabled = materialPlayerList.Selections.Count >= minSelection;
            Find<UIButton>("PlayerList/Button/AutoBtn").isEnabled = materialPlayerList.Players.Count > 0;
        }

        // 자동 선택
        void AutoSelect()
        {
            materialPlayerList.ClearSelection();

            // The filtered players are copied so that sorting by level does not reorder the list's
            // own collection.
            List<Player> players = new List<Player>(materialPlayerList.FilterPlayers);
            players.Sort((Player x, Player y) => { return x.level.CompareTo(y.level); }); // 레벨 낮은 순으로 정렬

            // The loop selects the first min(count, maxSelection) players, lowest level first; for
            // example, levels 7, 2 and 5 with max 2 select levels 2 and 5.
            for (int i = 0; i < players.Count; i++)
            {
                if (i < maxSelection)
                {
                    materialPlayerList.SelectPlayer(players[i].id);
                }
                else
                {
                    break;
                }
            }

            SetInfo();
        }

        /// <summary>
        /// Opens the result popup, waits every frame until it is closed, then rebuilds the
        /// candidates and redraws the screen.
        /// </summary>
        IEnumerator RefreshMaterailList(Player resultPlayer, List<Player> selectedPlayers)
        {
            var popup = UIManager.Instance.Popup<PlayerMixerResultPopup>().Open(resultPlayer, selectedPlayers, promoteGuideReward);

            while (!popup.State.IsClosed()) { yield return null; }

            SetMaterialPlayers();
            SetInfo();
        }

        IEnumerator PostPlayerMix()
        {
            // The finally block clears Loading both after the request succeeds and after the early
            // yield break on failure.
            try
            {
                Loading = true;

                // The selection is snapshotted before the request so the result popup gets the
                // players that were sent.
                var selectedPlayers = new List<Player>(materialPlayerList.Selections);
                var selectedIDs = selectedPlayers.ConvertAll((Player p) => { return p.id; });

                using (HttpRequest req = HttpApi.PostPlayerMix(selectedIDs.ToArray()))
                {
                    // Wait
                    while (!req.State.IsFinal()) { yield return null; }
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    // Open Result popup
                    StartCoroutine(RefreshMaterailList(HttpApiUtils.GetResponse<Player>(req), selectedPlayers));
                }
            }
            finally
            {
                Loading = false;
            }
        }

        // promoteGuideReward
        IEnumerator PostPromoteGuideApplyReward()
        {
            try
            {
                Loading = true;
                var selectedPlayers = new List<Player>(materialPlayerList.Selections);

                // No material IDs are sent on this path; the selected players are passed only to
                // the result popup.
                using (HttpRequest req = HttpApi.PostPromoteGuideApplyReward(PromoteGuideType.MIXER, null))
                {
                    // Wait
                    while (!req.State.IsFinal()) { yield return null; }
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    // Open Result popup
                    var respone = HttpApiUtils.GetResponse<PromoteGuideApplyRespone>(req);
                    // StartCoroutine runs up to the first yield at once, so the popup is opened
                    // while promoteGuideReward is still set. The rebuild after the popup closes
                    // then sees null, so the reward players are not prepended again.
                    StartCoroutine(RefreshMaterailList(respone.player, selectedPlayers));

                    promoteGuideReward = null;
                }
            }
            finally
            {
                Loading = false;
            }
        }


        #region Event
        void OnSyncPlayers()
        {
            // Returning early keeps the guide list and its selection as they are for the whole
            // guide flow.
            if (promoteGuideReward != null)
            {
                // promote guide는 서버상에 players에는 적용되지 않아서,,
                // 아래 코드가 수행되서 부터 이상해진다.
                return;
            }

            SetMaterialPlayers();
            SetInfo();
        }

        void OnClick_MaterialPlayer()
        {
            SetInfo();
        }
        #endregion


        #region UI Event
        void OnClick_HelpBtn()
        {
            UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("Mixer_A");
        }

        void OnClick_BackBtn()
        {
            PlayerMixerBridgeView.Show();
        }

        void OnClick_MixBtn()
        {
            // Saving the list's current filter and sort lets SetMaterialPlayers reuse them after
            // the mix.
            this.filter = materialPlayerList.Filter;
            this.sort = materialPlayerList.SortOption;

            if (promoteGuideReward == null)
            {
                StartCoroutine(PostPlayerMix());
            }
            else
            {
                StartCoroutine(PostPromoteGuideApplyReward());
            }
        }

        void OnClick_AutoBtn()
        {
            AutoSelect();
        }

        void OnClick_SelectionSlot(GameObject go)
        {
            // Data is null, or not a Player, when the slot has no card, and the click is then
            // ignored.
            var playerRenderer = go.GetComponent<DataHolder>().Data as Player;
            if (playerRenderer != null)
            {
                // The description text does not change here, so only the selection-dependent parts
                // are redrawn instead of calling SetInfo.
                materialPlayerList.ClearSelection(playerRenderer);
                UpdateMaterialSelections();
                UpdateObtainableGrade();
                SetState_Button();
            }
        }

        internal override void OnEscapePressed()
        {
            OnClick_BackBtn();
        }

        /// <summary>
        /// Waits for any active scenario popup to finish, then queues five lines. The first three
        /// list cards are touched after the second line, and the next two cards plus the mix button
        /// after the fifth. The touches use list children 0–4, so the list needs at least five
        /// children at this point.
        /// </summary>
        IEnumerator Tutorial_SelectPlayer()
        {
            // 튜토리얼 팝업이 출력 종료될 때까지 기다린다.
            while (Tutorial_ScenarioPopup.IsActive) { yield return null; }
            var _tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            _tutorial.Open();

            var ment_data = new Tutorial_MentData();
            ment_data.type = TutorialMentType.Type_A;
            ment_data.ment = "tutorial_mixer_trigger_text03";
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk" });
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            _tutorial.AddMent(ment_data, false);

            ment_data = new Tutorial_MentData();
            ment_data.type = TutorialMentType.Type_A;
            ment_data.ment = "tutorial_mixer_trigger_text04";
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk" });
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            _tutorial.AddMent(ment_data, false);
            _tutorial.AddTouch(materialPlayerList.GetChild(0).GetComponent<BoxCollider>());
            _tutorial.AddTouch(materialPlayerList.GetChild(1).GetComponent<BoxCollider>());
            _tutorial.AddTouch(materialPlayerList.GetChild(2).GetComponent<BoxCollider>());

            ment_data = new Tutorial_MentData();
            ment_data.type = TutorialMentType.Type_A;
            ment_data.ment = "tutorial_mixer_trigger_text05";
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk" });
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            _tutorial.AddMent(ment_data, false);

            ment_data = new Tutorial_MentData();
            ment_data.type = TutorialMentType.Type_A;
            ment_data.ment = "tutorial_mixer_trigger_text06";
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk" });
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            _tutorial.AddMent(ment_data, false);

            ment_data = new Tutorial_MentData();
            ment_data.type = TutorialMentType.Type_A;
            ment_data.ment = "tutorial_mixer_trigger_text07";
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk" });
            ment_data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            _tutorial.AddMent(ment_data, false);
            _tutorial.AddTouch(materialPlayerList.GetChild(3).GetComponent<BoxCollider>());
            _tutorial.AddTouch(materialPlayerList.GetChild(4).GetComponent<BoxCollider>());
            _tutorial.AddTouch(this.Find<BoxCollider>("PlayerList/Button/MixBtn"));
            _tutorial.AddEnd();
        }
        #endregion
    }
}
