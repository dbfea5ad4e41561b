/*
 * Lets the user raise a player card's limit-pass count in one of two ways: by using another card
 * of the same person and grade (Material tab), or by using a ticket that matches the card's grade
 * (Ticket tab). Show checks whether the promote guide is cleared. If it is not, Show first
 * requests a temporary guide reward. Both paths fetch ticket counts and end in ShowView, which
 * resets state and builds both lists through SetInfo. Picking a card sets targetPlayer and prices
 * the next limit pass in gold. The limit-break button leads through popups to a coroutine that
 * posts the request and shows a result popup. While a guide reward is held, the Material list, the
 * gold check and the apply request all follow the guide path instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    /// <summary>
    /// tabControl is assigned only in OnFirstShow, so ShowView and SetInfo depend on that having
    /// run first.
    /// </summary>
    public class PlayerLimitBreakView : UIView
    {
        /// <summary>
        /// The Material-tab list; its first child is also the touch target in the tutorial
        /// coroutine.
        /// </summary>
        [SerializeField]
        private PlayerCardList materialPlayers;
        [SerializeField]
        private PlayerCardList ticketPlayers;

        /// <summary>
        /// The selected index is cast straight to and from Tab, so the enum order must match the
        /// order of the tab buttons.
        /// </summary>
        private TabButtonController tabControl;
        /// <summary>
        /// The card to limit-break. When it is null, the button is disabled and the price shows 0;
        /// switching tabs clears it.
        /// </summary>
        private Player targetPlayer;
        /// <summary>
        /// Filled from the material popup's result; its id becomes materialPlayerId in the request.
        /// </summary>
        private Player materialPlayer;
        /// <summary>
        /// Set only when ShowView runs with a preselected player; SetPlayerList uses it to select
        /// that card and scroll to it.
        /// </summary>
        private long? targetPlayerId;

        private Tab currentTab;
        /// <summary>
        /// Cached by SetState_LimitBreakBtn and read again on click for the price and the confirm
        /// popup.
        /// </summary>
        private LimitBreakProperty currentProperty;
        /// <summary>
        /// Per-grade ticket counts. They gate which grades appear in the Ticket list and are shown
        /// in the labels.
        /// </summary>
        private LimitPassTicketResult tickets;

        /// <summary>
        /// The filters and sorts are cleared to null in ShowView; OnSyncPlayers copies the lists'
        /// current choices here so a rebuild keeps them.
        /// </summary>
        private PlayerFilter filter_Materail = null;
        private PlayerFilter filter_Ticket = null;
        private PlayerSortOption sort_Materail = null;
        private PlayerSortOption sort_Ticket = null;

        /// <summary>
        /// Non-null while a guide reward is pending. It changes the Material list contents, skips
        /// the gold check and routes the apply step to the guide endpoint.
        /// </summary>
        private PromoteGuideReward promoteGuideReward;

        private Player selectedPlayer;
        
        public delegate List<Player> GetOnSyncPlayers();

        /// <summary>
        /// Values double as tab indices for tabControl.
        /// </summary>
        private enum Tab
        {
            Material,
            Ticket,
        }

        /// <summary>
        /// If the guide is not cleared, the preselected player is dropped and the guide route runs
        /// instead.
        /// </summary>
        public void Show(Player selectedPlayer = null)
        {
            this.selectedPlayer = selectedPlayer;
            // プロモートガイドクリアチェック
            if (!CommonData.user.promoteGuideData.limitPass)
            {
                this.selectedPlayer = null;
                Show_PromotoGuide();
                return;
            }

            this.selectedPlayer = selectedPlayer;
            Show_Default();
        }

        /// <summary>
        /// Requests the temporary LIMIT_PASS guide reward, then continues into Show_Default with
        /// it.
        /// </summary>
        public void Show_PromotoGuide()
        {
            UIManager.Instance.WaitForResponse(
                HttpApi.PostPromoteGuideTempReward(PromoteGuideType.LIMIT_PASS),
                (PromoteGuideReward res) => {
                    Show_Default(res);
                });
        }

        /// <summary>
        /// Ticket counts are fetched before ShowView because both the ticket labels and the Ticket
        /// list read them.
        /// </summary>
        public void Show_Default(PromoteGuideReward promoteGuideReward = null)
        {
            UIManager.Instance.WaitForResponse(
                HttpApi.GetLimitPassTickets(),
                (LimitPassTicketResult res) => {
                    UIManager.Instance.View<PlayerLimitBreakView>().ShowView(res, promoteGuideReward);
                });
        }

        public void ShowView(LimitPassTicketResult tickets, PromoteGuideReward promoteGuideReward = null)
        {
            SoundManager.Instance.PlayBgm(BgmKey, false);
            this.tickets = tickets;
            this.promoteGuideReward = promoteGuideReward;

            // Clears selection, filter and sort state so that each opening starts fresh.
            targetPlayer = null;
            materialPlayer = null;
            targetPlayerId = null;
            currentTab = Tab.Material;
            filter_Materail = null;
            filter_Ticket = null;
            sort_Materail = null;
            sort_Ticket = null;

            ShowLayer();

            if (selectedPlayer != null)
            {
                // A preselected card opens on the Material tab when it appears in the Material
                // list; otherwise it opens on the Ticket tab.
                currentTab = IsMaterialLimitBreakable() ? Tab.Material : Tab.Ticket;
                targetPlayerId = selectedPlayer.id;
            }
            else
            {
                currentTab = Tab.Material;
            }
            
            // The tab control is synced before SetInfo, which reads currentTab to pick the list
            // and the price.
            tabControl.SelectIndex = (int) currentTab;
            
            SetInfo();

            // The tutorial runs only on the guide route, after the lists it points at have been
            // built.
            if(promoteGuideReward != null)
            {
                StartCoroutine(Tutorial_SelectPlayer());
            }
        }

        /// <summary>
        /// Wires the tab callback and the buttons. The dev ticket button is active only when
        /// NPBUIManager allows test buttons.
        /// </summary>
        protected override void OnFirstShow()
        {
            tabControl = Find<TabButtonController>("TabBtn");
            tabControl.onSelected = OnSelectedTap;

            EventDelegate.Add(Find<UIButton>("TicketInfo/HelpBtn").onClick, OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("LimitBreakBtn").onClick, OnClick_LimitBreakBtn);

            // 開発用
            EventDelegate.Add(Find<UIButton>("DevTicketAddBtn").onClick, OnClick_DevTicketAddBtn);

            Find("DevTicketAddBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(true));
        }

        /// <summary>
        /// Lists are built before the button state because SetPlayerList may set targetPlayer,
        /// which SetState_LimitBreakBtn reads.
        /// </summary>
        private void SetInfo()
        {
            SetTicketInfo();
            SetPlayerList();
            SetState_LimitBreakBtn();
        }

        private void SetTicketInfo()
        {
            Find<UILabel>("TicketInfo/SR/Label").text = tickets.srTicketCount.ToString();
            Find<UILabel>("TicketInfo/SSR/Label").text = tickets.ssrTicketCount.ToString();
            Find<UILabel>("TicketInfo/UR/Label").text = tickets.urTicketCount.ToString();
        }

        /// <summary>
        /// Looks up the property for the next count at the card's grade; for example, a card with
        /// limitPassCount 2 is priced with the entry for 3. The gold cost is taken from the field
        /// for the current tab.
        /// </summary>
        private void SetState_LimitBreakBtn()
        {
            int price = 0;
            currentProperty = targetPlayer != null ? CommonData.gameData.GetLimitBreakProperty(targetPlayer.limitPassCount + 1, targetPlayer.PlayerOrigin.grade) : null;
            if (currentProperty != null)
            {
                if (currentTab == Tab.Material)
                {
                    price = currentProperty.materialCostGold;
                }
                else
                {
                    price = currentProperty.ticketCostGold;
                }
            }

            // Only the presence of a target enables the button; gold is checked later, on click.
            // "N0" adds group separators, so 12000 shows as 12,000 under an English-style culture.
            Find<UIButton>("LimitBreakBtn").isEnabled = targetPlayer != null;
            Find<UILabel>("LimitBreakBtn/Price/Label").text = price.ToString("N0");
        }

        /// <summary>
        /// Rebuilds both lists with the stored filters and sorts. A card preselected by id is
        /// selected and scrolled to only in the current tab's list.
        /// </summary>
        private void SetPlayerList()
        {
            materialPlayers.Init(GetLimitBreakablePlayers_Material(), PlayerFilterType.All, filter_Materail, sort_Materail, null, true, true);
            ticketPlayers.Init(GetLimitBreakablePlayers_Ticket(), PlayerFilterType.All, filter_Ticket, sort_Ticket, null, true, true);

            // 表示先スクロール位置
            if (targetPlayerId != null)
            {
                // The card is looked up again by id so the selection uses the current instance
                // held in CommonData.
                Player targetPlayer = CommonData.FindPlayer(targetPlayerId.Value);
                if (targetPlayer != null)
                {
                    // 指定選手へのスクロール
                    int index = -1;
                    
                    this.targetPlayer = targetPlayer;
                    if (currentTab == Tab.Material)
                    {
                        index = materialPlayers.Players.FindIndex(p => p.id == this.targetPlayer.id);
                        if (index >= 0)
                        {
                            materialPlayers.SelectPlayer(this.targetPlayer);
                            materialPlayers.EnsureItemVisible(index);
                        }
                    }
                    else
                    {
                        index = ticketPlayers.Players.FindIndex(p => p.id == this.targetPlayer.id);
                        if (index >= 0)
                        {
                            ticketPlayers.SelectPlayer(this.targetPlayer);
                            ticketPlayers.EnsureItemVisible(index);
                        }
                    }
                }
            }
            else
            {
                // Without a preselected id, any target and any selection in both lists is cleared.
                targetPlayer = null;
                materialPlayers.ClearSelection();
                ticketPlayers.ClearSelection();
            }

            // Each list reports its first selection, or null when nothing is selected, and the
            // null disables the button through OnClick_ListPlayer.
            materialPlayers.OnSelectionChange = () => OnClick_ListPlayer(materialPlayers.Selections.Count > 0 ? materialPlayers.Selections[0] : null);
            ticketPlayers.OnSelectionChange = () => OnClick_ListPlayer(ticketPlayers.Selections.Count > 0 ? ticketPlayers.Selections[0] : null);
            

            // Shows the placeholder in each list that has no candidates.
            Find("PlayerList_Material/Empty").SetActive(materialPlayers.Players.Count == 0);
            Find("PlayerList_Ticket/Empty").SetActive(ticketPlayers.Players.Count == 0);
        }
        
        /// <summary>
        /// True when at least one other card has the same personCode and grade and is neither
        /// anonymous nor locked.
        /// </summary>
        private bool EnoughMaterial(Player player)
        {
            List<Player> playerTmp = CommonData.players.FindAll((p) => {
                return p.PlayerOrigin.personCode == player.PlayerOrigin.personCode
                && p.id != player.id
                && !p.PlayerOrigin.IsAnonymous
                && !p.locked
                && p.PlayerOrigin.grade == player.PlayerOrigin.grade
                ;
            });
            return playerTmp.Count > 0;
        }

        /// <summary>
        /// Expects selectedPlayer to be non-null; ShowView calls it only in that case.
        /// </summary>
        private bool IsMaterialLimitBreakable()
        {
            return GetLimitBreakablePlayers_Material().Find(p => p.id == selectedPlayer.id) != null;
        }

        /// <summary>
        /// Works in two passes. Pass one groups non-anonymous cards by personCode and marks both
        /// cards whenever a code repeats. For example, with A(code 5), B(5) and C(7), reaching B
        /// marks A and B, while C stays unmarked. Pass two adds, for each marked card, every other
        /// card with the same code and grade that is not maxed. The HashSet keeps each card once
        /// even when several marked cards share a code.
        /// </summary>
        private List<Player> GetLimitBreakablePlayers_Material()
        {
            HashSet<Player> playerList = new HashSet<Player>();

            HashSet<Player> duplicatedPlayer = new HashSet<Player>();
            Dictionary<int, Player> dicPlayer = new Dictionary<int, Player>();

            foreach(var player in CommonData.players)
            {
                // 匿名は処理しない
                if (player.PlayerOrigin.IsAnonymous)
                    continue;

                // Only the first card seen per code is kept in dicPlayer; each later card with
                // that code marks itself and that first card.
                if(dicPlayer.ContainsKey(player.PlayerOrigin.personCode))
                {
                    duplicatedPlayer.Add(player);
                    duplicatedPlayer.Add(dicPlayer[player.PlayerOrigin.personCode]);
                }
                else
                {
                    dicPlayer.Add(player.PlayerOrigin.personCode, player);
                }
            }

            foreach (var player in duplicatedPlayer)
            {
                // 匿名は処理しない
                if (player.PlayerOrigin.IsAnonymous)
                    continue;

                // Grade must also match here, so two cards of one person with different grades are
                // marked but list neither of them.
                var sameCardPlayer = CommonData.players.FindAll((p) =>
                {
                    return p.id != player.id
                    && p.PlayerOrigin.personCode == player.PlayerOrigin.personCode
                    && p.PlayerOrigin.grade == player.PlayerOrigin.grade;
                });

                foreach (var player2 in sameCardPlayer)
                {
                    // リミットの上限まで済みは素材選手にできないので候補に入れない
                    if (player2.MaxLimitBreaked)
                        continue;

                    playerList.Add(player2);
                }
            }

            // Guide reward players are inserted after sorting, so they come first in their given
            // order rather than sorted.
            List<Player> list = new List<Player>(playerList);
            list.Sort(new ComparePlayer_Default());
            
            if (promoteGuideReward != null)
                list.InsertRange(0, promoteGuideReward.player);
            return list;
        }

        /// <summary>
        /// Adds each grade in a separate pass, and only when the matching ticket count is above
        /// zero: SR for S_RARE, SSR for SS_RARE, UR for U_RARE. For example, counts 0/2/0 list only
        /// non-maxed, non-anonymous SS_RARE cards; all zeros leave the list empty and show its
        /// placeholder.
        /// </summary>
        private List<Player> GetLimitBreakablePlayers_Ticket()
        {
            HashSet<Player> playerList = new HashSet<Player>();

            if (tickets.srTicketCount > 0)
            {
                foreach (var player in CommonData.players)
                {
                    // 匿名は処理しない
                    if (player.PlayerOrigin.IsAnonymous)
                        continue;

                    // リミットの上限まで済みは素材選手にできないので候補に入れない
                    if (player.MaxLimitBreaked)
                        continue;

                    if (player.PlayerOrigin.grade == PlayerGrade.S_RARE)
                        playerList.Add(player);
                }
            }

            if (tickets.ssrTicketCount > 0)
            {
                foreach (var player in CommonData.players)
                {
                    // 匿名は処理しない
                    if (player.PlayerOrigin.IsAnonymous)
                        continue;

                    // リミットの上限まで済みは素材選手にできないので候補に入れない
                    if (player.MaxLimitBreaked)
                        continue;

                    if (player.PlayerOrigin.grade == PlayerGrade.SS_RARE)
                        playerList.Add(player);
                }
            }

            if (tickets.urTicketCount > 0)
            {
                foreach (var player in CommonData.players)
                {
                    // 匿名は処理しない
                    if (player.PlayerOrigin.IsAnonymous)
                        continue;

                    // リミットの上限まで済みは素材選手にできないので候補に入れない
                    if (player.MaxLimitBreaked)
                        continue;

                    if (player.PlayerOrigin.grade == PlayerGrade.U_RARE)
                        playerList.Add(player);
                }
            }

            List<Player> list = new List<Player>(playerList);
            list.Sort(new ComparePlayer_Default());
            return list;
        }

        /// <summary>
        /// Polls until the request is final. On failure the old tickets and labels stay, and
        /// finally still clears Loading after the early break.
        /// </summary>
        private IEnumerator GetLimitPassTickets()
        {
            try
            {
                Loading = true;
                using (HttpRequest req = HttpApi.GetLimitPassTickets())
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    tickets = HttpApiUtils.GetResponse<LimitPassTicketResult>(req);
                    SetTicketInfo();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Copies the card before the request so the result popup can show the state before the
        /// limit pass.
        /// </summary>
        private IEnumerator PostLimitPass(PlayerLimitPassParam param)
        {
            try
            {
                Loading = true;

                    Player beforePlayer = new Player();
                    beforePlayer = targetPlayer.Copy();
                
                using (HttpRequest req = HttpApi.PostLimitPass(targetPlayer.id, param))
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    // On failure nothing else runs; the finally block still clears Loading.
                    if (req.ResultState.IsOK() == false)
                    {
                        yield break;
                    }

                    UIManager.Instance.Popup<PlayerLimitBreakResultPopup>().Open(beforePlayer, null);

                    // 上限解放チケットに使用した場合は、保有数が減るのでチケット数を再取得する
                    if (param.materialType == PlayerLimitPassMaterialType.EQUAL_GRADE_LIMIT_PASS_TICKET)
                    {
                        StartCoroutine(GetLimitPassTickets());
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }
        /// <summary>
        /// Replaces the stored counts with the response and redraws the labels.
        /// </summary>
        private IEnumerator PostDevAddLimitPassTickets()
        {
            try
            {
                Loading = true;
                using (HttpRequest req = HttpApi.PostDevAddLimitPassTickets())
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    tickets = HttpApiUtils.GetResponse<LimitPassTicketResult>(req);
                    SetTicketInfo();
                }
            }
            finally
            {
                Loading = false;
            }
        }
        /// <summary>
        /// Applies the guide reward with no material or ticket. The card returned in the response
        /// replaces targetPlayer.
        /// </summary>
        private IEnumerator PostPromoteGuideApplyReward()
        {
            try
            {
                Loading = true;

                Player beforePlayer = targetPlayer.Copy();
                
                using (HttpRequest req = HttpApi.PostPromoteGuideApplyReward(PromoteGuideType.LIMIT_PASS, null))
                {
                    while (!req.State.IsFinal())
                        yield return null;

                    if (!req.ResultState.IsOK())
                        yield break;

                    PromoteGuideApplyRespone respone = HttpApiUtils.GetResponse<PromoteGuideApplyRespone>(req);
                    targetPlayer = respone.player;

                    // The snapshot takes the id from the response card so the popup pairs the
                    // before and after states by the returned id.
                    beforePlayer.id = targetPlayer.id;
                    UIManager.Instance.Popup<PlayerLimitBreakResultPopup>().Open(beforePlayer, promoteGuideReward);
                    // The reward must be cleared before OnSyncPlayers, which returns at once while
                    // one is held; clearing it also keeps the reward players out of the rebuilt
                    // Material list.
                    promoteGuideReward = null;
                    targetPlayer = null;

                    OnSyncPlayers();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Keeps the user's filter and sort choices across the rebuild. When a target exists, its
        /// id is saved first and the target is looked up again by id after the lists and button are
        /// refreshed.
        /// </summary>
        private void OnSyncPlayers()
        {
            if (promoteGuideReward != null)
                return;

            filter_Materail = materialPlayers.Filter;
            filter_Ticket = ticketPlayers.Filter;
            sort_Materail = materialPlayers.SortOption;
            sort_Ticket = ticketPlayers.SortOption;
            if (targetPlayer != null)
            {
                long targetPlayerId = targetPlayer.id;
                SetPlayerList();
                SetState_LimitBreakBtn();
                targetPlayer = CommonData.FindPlayer(targetPlayerId);
            }
            else
            {
                SetPlayerList();
            }
        }

        private void OnClick_HelpBtn()
        {
            UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open("LimitBreak");
        }

        private void OnClick_BackBtn()
        {
            UIManager.Instance.View<PlayerManagementView>().Show();
        }

        /// <summary>
        /// Recomputes the price from currentProperty the same way SetState_LimitBreakBtn does. The
        /// Material tab goes through the material popup, then the confirm popup; the Ticket tab
        /// goes straight to confirm. The same param object is captured by the callbacks and filled
        /// only on OK.
        /// </summary>
        private void OnClick_LimitBreakBtn()
        {
            int price = 0;
            if (currentProperty != null)
            {
                if (currentTab == Tab.Material)
                {
                    price = currentProperty.materialCostGold;
                }
                else
                {
                    price = currentProperty.ticketCostGold;
                }
            }

            // For example, with 5000 gold and a price of 8000, the shortage popup opens and
            // nothing is sent; during the guide, gold is not checked.
            if (promoteGuideReward == null && CommonData.user.gold < price)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Gold);
                return;
            }

            PlayerLimitPassParam param = new PlayerLimitPassParam();

            if (currentTab == Tab.Material)
            {
                // The material popup returns the chosen material card through ResultParam.
                UIManager.Instance.Popup<PlayerLimitBreakMaterialPopup>().Open(targetPlayer, promoteGuideReward).OnOK = (p) =>
                {
                    materialPlayer = (Player)p.ResultParam;

                    var popupState = UIManager.Instance.Popup<PlayerLimitBreakConfirmPopup>().Open(targetPlayer, currentProperty, null, promoteGuideReward);
                    popupState.OnOK = (p1) =>
                    {
                        // Without a guide reward, the chosen material card is sent; with one, the
                        // guide endpoint applies the reward instead.
                        if (promoteGuideReward == null)
                        {
                            param.materialPlayerId = materialPlayer.id;
                            param.materialType = PlayerLimitPassMaterialType.EQUAL_GRADE_PLAYER;
                            StartCoroutine(PostLimitPass(param));
                        }
                        else
                        {
                            StartCoroutine(PostPromoteGuideApplyReward());
                        }
                    };
                };
            }
            else
            {
                // Tickets are passed so the confirm popup can show them. The request sets no
                // materialPlayerId, only the ticket material type.
                var popupState = UIManager.Instance.Popup<PlayerLimitBreakConfirmPopup>().Open(targetPlayer, currentProperty, tickets, null);
                popupState.OnOK = (p) =>
                {
                    param.materialType = PlayerLimitPassMaterialType.EQUAL_GRADE_LIMIT_PASS_TICKET;
                    StartCoroutine(PostLimitPass(param));
                };
            }
        }

        /// <summary>
        /// Switching tabs drops the selection in both lists, so the button turns disabled with
        /// price 0 until a card in the new tab is picked.
        /// </summary>
        private void OnSelectedTap(int selectedIndex)
        {
            currentTab = (Tab)selectedIndex;
            targetPlayer = null;
            materialPlayers.ClearSelection();
            ticketPlayers.ClearSelection();
            SetState_LimitBreakBtn();
        }

        /// <summary>
        /// A null player, from an emptied selection, disables the button.
        /// </summary>
        private void OnClick_ListPlayer(Player player)
        {
            targetPlayer = player;
            SetState_LimitBreakBtn();
        }

        private void OnClick_DevTicketAddBtn()
        {
            StartCoroutine(PostDevAddLimitPassTickets());
        }
        
        /// <summary>
        /// Escape acts the same as the back button.
        /// </summary>
        internal override void OnEscapePressed()
        {
            OnClick_BackBtn();
        }

        /// <summary>
        /// Waits for any scenario popup already showing, then queues four lines, each with a
        /// one-shot talk animation followed by a looping idle. It then adds touch steps on the
        /// first child of the Material list and on the limit-break button, and finally an end step.
        /// </summary>
        private IEnumerator Tutorial_SelectPlayer()
        {
            while (Tutorial_ScenarioPopup.IsActive)
                yield return null;

            var senarioPopup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            senarioPopup.Open();

            Tutorial_MentData mentData_01 = new Tutorial_MentData();
            mentData_01.type = TutorialMentType.Type_A;
            mentData_01.ment = "tutorial_breakLimit_trigger_text01";
            mentData_01.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData_01.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            senarioPopup.AddMent(mentData_01);

            Tutorial_MentData mentData_02 = new Tutorial_MentData();
            mentData_02.type = TutorialMentType.Type_A;
            mentData_02.ment = "tutorial_breakLimit_trigger_text02";
            mentData_02.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData_02.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            senarioPopup.AddMent(mentData_02);

            Tutorial_MentData mentData_03 = new Tutorial_MentData();
            mentData_03.type = TutorialMentType.Type_A;
            mentData_03.ment = "tutorial_breakLimit_trigger_text03";
            mentData_03.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData_03.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            senarioPopup.AddMent(mentData_03);

            Tutorial_MentData mentData_04 = new Tutorial_MentData();
            mentData_04.type = TutorialMentType.Type_A;
            mentData_04.ment = "tutorial_breakLimit_trigger_text04";
            mentData_04.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            mentData_04.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            senarioPopup.AddMent(mentData_04);
            
            senarioPopup.AddTouch(materialPlayers.GetChild(0).GetComponent<BoxCollider>());
            senarioPopup.AddTouch(Find<BoxCollider>("LimitBreakBtn"));
            senarioPopup.AddEnd();
        }
    }
}
