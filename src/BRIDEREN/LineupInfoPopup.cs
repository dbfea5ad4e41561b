/*
 * Shows a team's lineup in a popup. It fetches the lineup from the server, loads it into a
 * LineupDataHolder that builds a LineupBuilder, and renders it across four tabs: team power,
 * fielders, pitchers and batting order. Open(teamId, …) posts the request and, on success, calls
 * Open(response), which shows the layer and runs SetInfo. OnFirstShow wires buttons and creates
 * the card objects once, and SetInfo refills them for each response. The fields cardViewStateType
 * and bRecordShow decide what every card shows, and each toggle re-runs UpdatePlayer over the
 * builder's lineup players.
 */
namespace BRIDEREN
{
    using System.Collections;
    using System.Collections.Generic;
    using Valvador;
    using UnityEngine;

    public class LineupInfoPopup : NGUIPopup
    {
        /// <summary>
        /// Prefab instantiated into every slot by CreatePlayerItems, as a child named "Player".
        /// </summary>
        [SerializeField]
        private GameObject playerPrefab;
        /// <summary>
        /// Replaced on each Open(teamId, …) call, so aiTeam and round from an earlier opening do
        /// not carry over into the next request.
        /// </summary>
        private LineupInfoParam lineupInfoParam = new LineupInfoParam();
        private LineupDataHolder lineupDataHolder;
        private CardViewStateType cardViewStateType;
        private TabButtonController tabControl;
        private Tab currentTab;
        private ToggleButtonRenderer viewStateToggleBtn;
        private ToggleButtonRenderer battingOrderToggleBtn;
        /// <summary>
        /// Per-player mode records from the response, keyed by player id; null when the server sent
        /// none, which hides the record button.
        /// </summary>
        private Dictionary<long, PlayerStats> modePlayerStats;
        /// <summary>
        /// When true, every card and batting-order row shows its Record panel. SetInfo resets it to
        /// false on each new response.
        /// </summary>
        private bool bRecordShow;
        private TeamLineupResponse teamLineupResponse;

        /// <summary>
        /// Values are tab indexes: OnShow writes the enum into tabControl.SelectIndex, and
        /// OnSelectedTap casts the selected index back.
        /// </summary>
        private enum Tab
        {
            Power,
            Fielder,
            Pitcher,
            BattingOrder,
        }

        /// <summary>
        /// Values match toggle pages: OnFirstShow gives the toggle one page per value, and
        /// OnStateChange_ViewStateToggleBtn casts the page index back, so 0 is Basic, 1 is PP and 2
        /// is Fielding.
        /// </summary>
        private enum CardViewStateType
        {
            Basic,
            PP,
            Fielding,
        }

        public LineupBuilder Builder
        {
            // Reads the builder from the holder; SetInfo creates it with CreateBuilder before any
            // rendering reads it.
            get { return LineupDataHolder.Builder; }
        }

        public LineupDataHolder LineupDataHolder
        {
            get
            {
                // Finds the holder component on this GameObject on first access and caches it.
                // Several methods read the lineupDataHolder field directly, so they rely on this
                // property having been read earlier, as SetInfo and OnFirstShow do.
                if (lineupDataHolder == null)
                {
                    lineupDataHolder = gameObject.GetComponent<LineupDataHolder>();
                }
                return lineupDataHolder;
            }
        }

        /// <summary>
        /// Entry point by team id. The lineup fetch coroutine runs on UIManager's MonoBehaviour
        /// because Unity will not start a coroutine on an inactive GameObject, and this popup may
        /// not be shown yet.
        /// </summary>
        public void Open(long teamId, bool aiTeam, LineupType lineupType, int round = 0)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("SHOW_LINEUP");
            lineupInfoParam = new LineupInfoParam();
            lineupInfoParam.aiTeam = aiTeam;
            lineupInfoParam.round = round;
            UIManager.Instance.StartCoroutine(this.PostTeamLineupInfo(teamId, lineupType));
        }

        /// <summary>
        /// Shows the layer first and then fills it from an already received response. Returns the
        /// popup state so callers can follow it.
        /// </summary>
        public PopupState Open(TeamLineupResponse response, LineupType lineupType)
        {
            ShowLayer();
            this.SetInfo(response, lineupType);
            return state;
        }
        
        /// <summary>
        /// One-time setup. SetInfo guards viewStateToggleBtn against null because this is the only
        /// place it is assigned.
        /// </summary>
        protected override void OnFirstShow()
        {
            tabControl = Find<TabButtonController>("Info/TabBtn");
            tabControl.onSelected = OnSelectedTap;

            viewStateToggleBtn = Find<ToggleButtonRenderer>("Info/Common/ViewStateToggleBtn");
            // Three pages, one per CardViewStateType value.
            viewStateToggleBtn.Set(global::System.Enum.GetValues(typeof(CardViewStateType)).Length);
            viewStateToggleBtn.OnChange += OnStateChange_ViewStateToggleBtn;

            battingOrderToggleBtn = Find<ToggleButtonRenderer>("Info/Common/BattingOrderToggleBtn");
            
            EventDelegate.Add(Find<UIButton>("Info/Common/ModeInfo/ModeRecordBtn").onClick, OnClick_ModeRecordBtn);
            // These delegates are bound to the holder's own methods, so reading LineupDataHolder
            // here also fills the cached field.
            EventDelegate.Add(Find<UIButton>("Info/Power/TeamPower/SkillBtn").onClick, LineupDataHolder.OpenOrderSkillPopup);
            EventDelegate.Add(Find<UIButton>("Info/Power/TeamPower/DetailBtn").onClick, LineupDataHolder.OpenTPDetailPopup);
            EventDelegate.Add(Find<UIButton>("Info/Power/PowerAnalysis/StatusBtn").onClick, LineupDataHolder.OpenStatusPopup);
            EventDelegate.Add(Find<UIButton>("Info/Power/Default/Emblem/InfoBtn").onClick, OnClick_EmblemInfoBtn);
            EventDelegate.Add(Find<UIButton>("Info/Power/Default/AddFriendsBtn").onClick, OnClick_AddFriendsBtn);
            // The Power tab button and the Common panel button share one handler.
            EventDelegate.Add(Find<UIButton>("Info/Power/TeamPower/LineupChangeBtn").onClick, OnClick_LineupChangeBtn);
            EventDelegate.Add(Find<UIButton>("Info/Common/ModeInfo/LineupChangeBtn").onClick, OnClick_LineupChangeBtn);

            // Adds one card to every child slot of each group, so UpdatePlayer can later reach
            // them as "…/{slot}/Player".
            this.CreatePlayerItems(Find<Transform>("Info/Fielder/Players/Starter"));
            this.CreatePlayerItems(Find<Transform>("Info/Fielder/Players/Bench"));
            this.CreatePlayerItems(Find<Transform>("Info/Pitcher/Players/Starter"));
            this.CreatePlayerItems(Find<Transform>("Info/Pitcher/Players/Relief"));
            this.CreatePlayerItems(Find<Transform>("Info/Pitcher/Players/Closer"));

            // The batting-order grid creates rows through OnCreate_BattingOrder and fills each one
            // through OnRender_BattingOrder.
            Find<DataGridPanel>("Info/BattingOrder/List/Scroll/Data").OnCreateItem = this.OnCreate_BattingOrder;
            Find<DataGridPanel>("Info/BattingOrder/List/Scroll/Data").RenderItem = this.OnRender_BattingOrder;
            Find<UIGrid>("Info/Fielder/Players/Bench").repositionNow = true;
            Find<UIGrid>("Info/Pitcher/Players/Starter").repositionNow = true;
            Find<UIGrid>("Info/Pitcher/Players/Relief").repositionNow = true;
        }

        protected override void OnShow()
        {
            // Every show starts on the Power tab, whatever tab was open before.
            currentTab = Tab.Power;
            tabControl.SelectIndex = (int)currentTab;
        }

        private void SetInfo(TeamLineupResponse response, LineupType lineupType)
        {
            // Record display is switched off for each new lineup before any card is drawn.
            bRecordShow = false;
            teamLineupResponse = response;
            modePlayerStats = teamLineupResponse.playerStats;
            // The AI buff is copied onto the lineup before SetLineup, so the holder receives it
            // with the lineup.
            teamLineupResponse.lineup.aiTeamBuff = teamLineupResponse.aiTeamBuff;
            // The order matters: Initialize, then SetLineup, then CreateBuilder, all before
            // Builder is read on the next line.
            LineupDataHolder.Initialize(teamLineupResponse.team, lineupType);
            LineupDataHolder.SetLineup(teamLineupResponse.lineup, teamLineupResponse.players);
            LineupDataHolder.CreateBuilder();
            TeamPower power = Builder.GetTeamPower();
            // Same rule as OnSelectedTap: the Common panel is hidden only on the Power tab.
            this.Find("Info/Common").SetActive(currentTab != Tab.Power);

            SpriteStyles.LargeTeamLogo(Find<UISprite>("Info/Common/Logo/Sprite"), LineupDataHolder.Team.preferedTeam.Value, true);
            this.Find<UILabel>("Info/Common/ModeInfo/TP").text = power.Total.ToString("N0");
            Find<UILabel>("Info/Common/ModeInfo/LineupType").text = LineupDataHolder.LineupType.ToLocalizedString();
            Find<UILabel>("Info/Common/ModeInfo/LineupType/Shadow").text = LineupDataHolder.LineupType.ToLocalizedString();
            Find("Info/Common/ModeInfo/ModeRecordBtn").SetActive(modePlayerStats != null);
            // AI teams get no lineup-change button.
            Find("Info/Common/ModeInfo/LineupChangeBtn").SetActive(lineupInfoParam.aiTeam == false);
            if (modePlayerStats != null)
            {
                this.SetState_ModeRecordBtn();
            }
            this.SetTeamPowerInfo();
            // Hides every card first. UpdatePlayer reactivates only the slots that hold a player
            // in this lineup, so slots left over from a previous response stay hidden.
            this.HidePlayerItems(Find<Transform>("Info/Fielder/Players/Starter"));
            this.HidePlayerItems(Find<Transform>("Info/Fielder/Players/Bench"));
            this.HidePlayerItems(Find<Transform>("Info/Pitcher/Players/Starter"));
            this.HidePlayerItems(Find<Transform>("Info/Pitcher/Players/Relief"));
            this.HidePlayerItems(Find<Transform>("Info/Pitcher/Players/Closer"));
            Builder.lineupPlayers.ForEach(this.UpdatePlayer);
            this.SetInfo_BattingOrder();
            if (viewStateToggleBtn != null)
            {
                // Redraws the toggle after new data has been loaded.
                viewStateToggleBtn.InitDraw();
            }
        }

        private void HidePlayerItems(Transform t)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                // Slots without a "Player" child are skipped.
                var player = t.GetChild(i).Find("Player");
                if (player != null)
                {
                    player.gameObject.SetActive(false);
                }
            }
        }

        private void CreatePlayerItems(Transform t)
        {
            var count = t.childCount;
            for (var i = 0; i < count; i++)
            {
                // The instance is named "Player" to match the paths used by HidePlayerItems and
                // UpdatePlayer.
                var player = UIUtils.Instantiate(playerPrefab, t.GetChild(i), "Player");
                player.GetComponent<DataEventSource>().OnEvent.Add(new DataEvents()
                {
                    OnLongPress = OnLongPress_Player
                });
                // The card's built-in long press is set to None, so the press is handled only by
                // OnLongPress_Player through the event source above.
                player.GetComponent<PlayerCardSlot>().Card.LongPressAction = PlayerRenderer.LongPressActions.None;
            }
        }

        private void SetTeamPowerInfo()
        {
            var info = Find("Info/Power");
            // Players are split by IsBatter; everyone who is not a batter counts as a pitcher.
            var batters = LineupDataHolder.Players.FindAll(p => p.IsBatter);
            var pitchers = LineupDataHolder.Players.FindAll(p => p.IsBatter == false);
            var batterAbility = PlayerAbility.Sum(batters.ConvertAll(p => LineupDataHolder.GetLineupAbility(p)));
            var pitcherAbility = PlayerAbility.Sum(pitchers.ConvertAll(p => LineupDataHolder.GetLineupAbility(p)));
            // Each group's summed ability is divided by the number of batter or pitcher order
            // slots, and the two per-slot averages are added. For example, a batter sum of 630
            // over 9 slots adds 70. The grades below are taken from this total.
            var totalAbility = PlayerAbility.Sum(new[]
            {
                batterAbility.Copy().DivideBy(LineupOrderUtils.Batters.Length),
                pitcherAbility.Copy().DivideBy(LineupOrderUtils.Pitchers.Length)
            });

            SpriteStyles.LargeTeamLogo(info.Find<UISprite>("Default/Team/Logo/Sprite"), lineupDataHolder.Team.preferedTeam.Value, true);
            info.Find<UILabel>("Default/Team/Name").text = lineupDataHolder.Team.name;
            // AI teams show an empty level label.
            info.Find<UILabel>("Default/Team/Level").text = lineupInfoParam.aiTeam == false ? string.Format("Lv.{0}", lineupDataHolder.Team.level) : string.Empty;
            // Exactly one of Clan or AbsenceClan is active, depending on whether the response has
            // a clan.
            info.Find("Default/Clan").SetActive(teamLineupResponse.clan != null);
            info.Find("Default/AbsenceClan").SetActive(teamLineupResponse.clan == null);
            if (teamLineupResponse.clan != null)
            {
                TextureStyles.ClanMarkTexture(info.Find<UITexture>("Default/Clan/Texture"), teamLineupResponse.clan.clanMark, false);
                info.Find<UILabel>("Default/Clan/Name").text = teamLineupResponse.clan.name;
                info.Find<UILabel>("Default/Clan/Level").text = string.Format("Lv.{0}", teamLineupResponse.clan.clanLevel);
            }
            
            TextureStyles.EmblemTexture(info.Find<UITexture>("Default/Emblem/Texture"), lineupDataHolder.Team.emblemId);

            if (UIManager.Instance.CurrentView is FriendView)
            {
                info.Find("Default/AddFriendsBtn").SetActive(false);    // 친구는 요청보내기 제외
            }
            else
            {
                // Outside FriendView, the button is shown only for another user's team that is not
                // an AI team.
                info.Find("Default/AddFriendsBtn").SetActive(teamLineupResponse.team.userId != CommonData.team.userId && lineupInfoParam.aiTeam == false);
            }
            info.Find("Default/Emblem/InfoBtn").SetActive(lineupInfoParam.aiTeam == false);
            // Shown and enabled are separate states: visibility is set above, and enabled depends
            // on friendAuthId.
            this.SetState_AddFriendsBtn();

            var power = Builder.GetTeamPower();
            info.Find<UILabel>("TeamPower/TP").text = power.Total.ToString("N0");
            info.Find<UILabel>("TeamPower/TP_Batter").text = power.battersOriginPP.ToString("N0");
            info.Find<UILabel>("TeamPower/TP_Pitcher").text = power.pitchersOriginPP.ToString("N0");
            info.Find<UILabel>("TeamPower/LineupType").text = lineupDataHolder.LineupType.ToLocalizedString();
            info.Find<UILabel>("TeamPower/LineupType/Shadow").text = lineupDataHolder.LineupType.ToLocalizedString();
            // Only non-negative values get an explicit "+", because negative numbers already carry
            // a minus sign from formatting. For example, 1200 gives "TP +1,200" in green and -300
            // gives "TP -300" in red.
            var increaseFormat = power.AddedTeamPower >= 0 ? "TP +{0}" : "TP {0}";
            info.Find<UILabel>("TeamPower/TP_Increase").text = string.Format(increaseFormat, power.AddedTeamPower.ToString("N0"));
            info.Find<UILabel>("TeamPower/TP_Increase").color = power.AddedTeamPower >= 0 ? new Color32(96, 255, 0, 0xff) : new Color32(255, 64, 64, 0xff);
            info.Find("TeamPower/LineupChangeBtn").SetActive(lineupInfoParam.aiTeam == false);

            // Label slots are numbered from 1 within each group. Each ability type in enum order
            // takes the next free Batter or Pitcher slot. For example, types ordered batter,
            // pitcher, batter fill Batter/1, Pitcher/1 and Batter/2.
            int batterIndex = 1;
            int pitcherIndex = 1;
            foreach (PlayerAbilityType type in global::System.Enum.GetValues(typeof(PlayerAbilityType)))
            {
                var isBtterType = type.IsBatterAbility();
                var abilityName = isBtterType ? "Batter" : "Pitcher";
                var value = CommonData.gameData.GetAbilityGrade(type.GetValue(totalAbility));
                var color = CommonData.gameData.GetAbilityGradeColor(type.GetValue(totalAbility));
                var index = isBtterType ? batterIndex : pitcherIndex;
                info.Find<UILabel>("PowerAnalysis/{0}/Ability/{1}/Name", abilityName, index).text = type.ToLocalizedString();
                info.Find<UILabel>("PowerAnalysis/{0}/Ability/{1}/Value", abilityName, index).text = value;
                info.Find<UILabel>("PowerAnalysis/{0}/Ability/{1}/Value", abilityName, index).color = color;
                if (isBtterType)
                {
                    batterIndex++;
                }
                else
                {
                    pitcherIndex++;
                }
            }
        }

        private void SetState_AddFriendsBtn()
        {
            GameObject info = Find("Info/Power/Default");
            // Enabled only while the response carries a friend auth id. SendFriendRequest clears
            // it after a successful request, which disables the button.
            info.Find<UIButton>("AddFriendsBtn").isEnabled = !string.IsNullOrEmpty(teamLineupResponse.friendAuthId);
        }

        /// <summary>
        /// Places one lineup player into its card slot and draws it according to cardViewStateType
        /// and bRecordShow. Null entries are ignored.
        /// </summary>
        private void UpdatePlayer(LineupPlayer lineupPlaeyr)
        {
            if (lineupPlaeyr != null)
            {
                Transform p = null;
                var lpos = lineupPlaeyr.lineupPosition;
                Player player = lineupDataHolder.Builder.GetPlayer(lineupPlaeyr.playerId);
                // Pitchers and bench players are looked up by lineupOrder. Starting fielders are
                // looked up by their position value, which is formatted into the path, so their
                // slots are named by position.
                if (LineupPositionUtils.IsPitcher(lpos))
                {
                    switch (lpos)
                    {
                        case LineupPosition.SP:
                            p = Find<Transform>("Info/Pitcher/Players/Starter/{0}/Player", lineupPlaeyr.lineupOrder);
                            break;
                        case LineupPosition.RP:
                            p = Find<Transform>("Info/Pitcher/Players/Relief/{0}/Player", lineupPlaeyr.lineupOrder);
                            break;
                        case LineupPosition.CL:
                            p = Find<Transform>("Info/Pitcher/Players/Closer/{0}/Player", lineupPlaeyr.lineupOrder);
                            break;
                    }
                }
                else if (lpos == LineupPosition.BP)
                {
                    p = Find<Transform>("Info/Fielder/Players/Bench/{0}/Player", lineupPlaeyr.lineupOrder);
                }
                else
                {
                    p = Find<Transform>("Info/Fielder/Players/Starter/{0}/Player", lpos);
                }

                // Players with no matching slot, such as a pitcher position outside SP, RP and CL,
                // are skipped.
                if (p != null)
                {
                    // The card stays hidden when the builder has no Player for this id.
                    p.gameObject.SetActive(player != null);
                    if (player != null)
                    {
                        // The card holds a Player, not a LineupPlayer; OnLongPress_Player accepts
                        // both types.
                        p.GetComponent<DataHolder>().Data = player;
                        var isValidValue = player != null ? LineupPositionUtils.IsFit(lpos, player) : false;

                        // Exactly one of the three sub-views is active, chosen by
                        // cardViewStateType.
                        p.Find("LineupPosition").SetActive(this.cardViewStateType == CardViewStateType.Basic);
                        p.Find("Fielding").SetActive(this.cardViewStateType == CardViewStateType.Fielding);
                        p.Find("PP").SetActive(this.cardViewStateType == CardViewStateType.PP);
                        SetInfo_Record(p.gameObject, lineupPlaeyr);
                        switch (this.cardViewStateType)
                        {
                            case CardViewStateType.Basic:
                                var text = string.Empty;
                                if (LineupPositionUtils.IsPitcher(lpos))
                                {
                                    // Starters and relievers show the localized position followed
                                    // by GetOrder's result for their lineupOrder. Closers show the
                                    // position alone, and bench players get an empty label.
                                    text = lpos != LineupPosition.CL ? string.Format("{0}{1}", lpos.ToLocalizedString(false), LineupOrderUtils.GetOrder(lineupPlaeyr.lineupOrder)) : lpos.ToLocalizedString(false);
                                }
                                else
                                {
                                    text = lpos != LineupPosition.BP ? lpos.ToLocalizedString(false) : string.Empty;
                                }
                                p.Find<UILabel>("LineupPosition").text =  text;
                                // IsFit decides whether the label is styled as a valid or an
                                // invalid position.
                                LableStyles.ValidPosition(p.Find<UILabel>("LineupPosition"), isValidValue);
                                break;
                            case CardViewStateType.Fielding:
                                p.Find<UILabel>("Fielding/Value").text = this.lineupDataHolder.Builder.GetLineupAbility(player).GetFielding(player.IsBatter).ToString();
                                LableStyles.ValidPosition(p.Find<UILabel>("Fielding/Value"), isValidValue);
                                break;
                            case CardViewStateType.PP:
                                // PP is computed for the position the builder reports for this
                                // player id, not from lpos.
                                p.Find<UILabel>("PP/Value").text = player.GetPP(this.lineupDataHolder.Builder.GetLineupPosition(player.id)).ToString("N0");
                                break;
                        }
                    }
                }
            }
        }

        private void SetState_ModeRecordBtn()
        {
            // The On and Off children always mirror bRecordShow.
            Find("Info/Common/ModeInfo/ModeRecordBtn/On").SetActive(bRecordShow);
            Find("Info/Common/ModeInfo/ModeRecordBtn/Off").SetActive(!bRecordShow);
        }

        private void SetInfo_BattingOrder()
        {
            var info = Find("Info/BattingOrder");
            // Keeps only starting batters, selected by lineupOrder, sorted by batting order
            // ascending, and hands the list to the grid's DataHolder.
            var starterBatters = lineupDataHolder.Builder.lineupPlayers.FindAll(p => LineupOrderUtils.IsBatter(p.lineupOrder) && LineupOrderUtils.IsStarter(p.lineupOrder));
            starterBatters.Sort((x, y) => LineupOrderUtils.GetOrder(x.lineupOrder).CompareTo(LineupOrderUtils.GetOrder(y.lineupOrder)));
            info.Find<DataHolder>("List/Scroll/Data").Data = starterBatters;
        }

        private void SetInfo_Record(GameObject go, LineupPlayer target)
        {
            // The Record panel follows bRecordShow; inside it, either the batter or the pitcher
            // sub-panel is shown, based on the position.
            go.Find("Record").SetActive(this.bRecordShow);
            go.Find("Record/Batter").SetActive(LineupPositionUtils.IsBatter(target.lineupPosition));
            go.Find("Record/Pitcher").SetActive(!LineupPositionUtils.IsBatter(target.lineupPosition));

            // Null when no mode stats exist, in which case every stat label shows "-".
            var data = GetPlayerStats(target.playerId);
            if (LineupPositionUtils.IsBatter(target.lineupPosition))
            {
                go.Find<UILabel>("Record/Batter/ab/Label").text = data != null ? data.bs.ab.ToString() : "-";
                // Rounded to 3 places away from zero, and "{0:.000}" drops the leading zero. For
                // example, 0.3125 becomes 0.313 and displays as ".313".
                go.Find<UILabel>("Record/Batter/ba/Label").text = data != null ? string.Format("{0:.000}", System.Math.Round(data.bs.ba, 3, System.MidpointRounding.AwayFromZero)) : "-";
                go.Find<UILabel>("Record/Batter/hr/Label").text = data != null ? data.bs.hr.ToString() : "-";
                go.Find<UILabel>("Record/Batter/rbi/Label").text = data != null ? data.bs.rbi.ToString() : "-";
                go.Find<UILabel>("Record/Batter/r/Label").text = data != null ? data.bs.r.ToString() : "-";
                // Stolen bases come from rs, not bs.
                go.Find<UILabel>("Record/Batter/sb/Label").text = data != null ? data.rs.sb.ToString() : "-";
            }
            else
            {
                go.Find<UILabel>("Record/Pitcher/ip/Label").text = data != null ? data.ps.IP : "-";
                // Rounded to 2 places away from zero. For example, 3.125 becomes 3.13 and displays
                // as "3.13".
                go.Find<UILabel>("Record/Pitcher/era/Label").text = data != null ? string.Format("{0:0.00}", System.Math.Round(data.ps.era, 2, System.MidpointRounding.AwayFromZero)) : "-";
                go.Find<UILabel>("Record/Pitcher/w/Label").text = data != null ? data.ps.w.ToString() : "-";
                go.Find<UILabel>("Record/Pitcher/l/Label").text = data != null ? data.ps.l.ToString() : "-";
                go.Find<UILabel>("Record/Pitcher/hldp/Label").text = data != null ? data.ps.hldp.ToString() : "-";
                go.Find<UILabel>("Record/Pitcher/sv/Label").text = data != null ? data.ps.sv.ToString() : "-";
            }
        }

        private PlayerStats GetPlayerStats(long playerId)
        {
            PlayerStats playerStats;
            // Returns null when there is no stats map or the id is not in it.
            if (modePlayerStats != null && modePlayerStats.TryGetValue(playerId, out playerStats))
            {
                return playerStats;
            }
            return null;
        }
        
        /// <summary>
        /// Marks the current view as loading and polls the request once per frame until it reaches
        /// a final state. On a non-OK result it exits without opening. The finally block clears
        /// Loading on the success path and the failure path alike.
        /// </summary>
        private IEnumerator PostTeamLineupInfo(long teamId, LineupType lineupType = LineupType.STAR_CHALLENGE)
        {
            try
            {                
                UIManager.Instance.CurrentView.Loading = true;
                using (var req = HttpApi.PostTeamLineupInfo(teamId, lineupInfoParam, lineupType))
                {
                    while (!req.State.IsFinal()) { yield return null; }
                    if (!req.ResultState.IsOK()) { yield break; }
                    var response = HttpApiUtils.GetResponse<TeamLineupResponse>(req);
                    // Goes through Open(response), so the layer is shown before it is filled.
                    this.Open(response, lineupType);
                }
            }
            finally
            {
                UIManager.Instance.CurrentView.Loading = false;
            }
        }

        /// <summary>
        /// Re-fetches the same team for another lineup type, using the holder team's userId, and
        /// refreshes in place with SetInfo instead of reopening.
        /// </summary>
        private IEnumerator PostTeamLineupInfo(LineupType lineupType)
        {
            try
            {
                UIManager.Instance.CurrentView.Loading = true;
                var teamId = lineupDataHolder.Team.userId;
                using (var req = HttpApi.PostTeamLineupInfo(teamId, lineupInfoParam, lineupType))
                {
                    while (!req.State.IsFinal()) { yield return null; }
                    if (!req.ResultState.IsOK()) { yield break; }
                    var response = HttpApiUtils.GetResponse<TeamLineupResponse>(req);
                    this.SetInfo(response, lineupType);
                }
            }
            finally
            {
                UIManager.Instance.CurrentView.Loading = false;
            }
        }

        /// <summary>
        /// Uses the popup's own Loading flag, not the view's.
        /// </summary>
        private IEnumerator SendFriendRequest()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.SendFriendRequest(teamLineupResponse.friendAuthId))
                {
                    while (!req.State.IsFinal()) { yield return null; }
                    if (!req.ResultState.IsOK()) { yield break; }
                    // Clearing the id disables the button through SetState_AddFriendsBtn, so the
                    // same request cannot be sent again from this popup.
                    teamLineupResponse.friendAuthId = string.Empty;
                    SetState_AddFriendsBtn();
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open(string.Format(Localization.Get("friends_friends_add_request"), teamLineupResponse.team.name));
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Each new row's renderer shares the current builder and the batting-order toggle.
        /// </summary>
        private void OnCreate_BattingOrder(GameObject go)
        {
            var renderer = go.GetComponent<PlayerInfoRenderer>();
            renderer.LineupBuilder = lineupDataHolder.Builder;
            renderer.ToggleButton = battingOrderToggleBtn;
        }

        private void OnRender_BattingOrder(GameObject go, object value)
        {
            var player = (LineupPlayer)value;
            go.GetComponent<DataHolder>().Data = player;
            // Shows the batting number from GetOrder in the localized format, then fills the
            // record section and applies its visibility.
            go.Find<UILabel>("BattingOrder/Label").text = string.Format(Localization.Get("order_batter_number"), LineupOrderUtils.GetOrder(player.lineupOrder));
            this.SetInfo_Record(go.Find("Slot"), player);
            this.OnRedraw_BattingOrder(go, value);
        }

        private void OnRedraw_BattingOrder(GameObject go, object value)
        {
            // Only toggles Record visibility, so a record toggle can redraw rows without
            // rebuilding them.
            go.Find("Slot/Record").SetActive(bRecordShow);
        }

        // 선수 롱프레스 시 상세정보 팝업 호출.        
        private void OnLongPress_Player(DataEventSource source)
        {
            // Batting-order rows hold a LineupPlayer and card slots hold a Player, so both types
            // are tried in that order.
            var lineupPlayer = (source as DataHolder).Data as LineupPlayer;
            if (lineupPlayer != null)
            {
                UIManager.Instance.Popup<PlayerBigCardPopup>().Open(lineupPlayer);
            }
            else
            {
                var player = (source as DataHolder).Data as Player;
                if (player != null)
                {
                    UIManager.Instance.Popup<PlayerBigCardPopup>().Open(player);
                }
            }
        }

        private void OnStateChange_ViewStateToggleBtn(int page)
        {
            cardViewStateType = (CardViewStateType)page;
            // The bench caption is shown only in Basic view.
            Find("Info/Fielder/Players/BenchText").SetActive(this.cardViewStateType == CardViewStateType.Basic);
            // Redraws every card in the new view mode.
            Builder.lineupPlayers.ForEach(this.UpdatePlayer);
        }
        
        private void OnSelectedTap(int selectedIndex)
        {
            currentTab = (Tab)selectedIndex;
            Find("Info/Common").SetActive(currentTab != Tab.Power);
            // The card view toggle is hidden on the batting-order tab; the batting-order toggle is
            // shown only there.
            this.viewStateToggleBtn.gameObject.SetActive(currentTab != Tab.BattingOrder);
            this.battingOrderToggleBtn.gameObject.SetActive(currentTab == Tab.BattingOrder);
        }

        private void OnClick_ModeRecordBtn()
        {
            // Flips record display, then refreshes the button, every card and every batting-order
            // row.
            bRecordShow = !bRecordShow;
            this.SetState_ModeRecordBtn();
            lineupDataHolder.Builder.lineupPlayers.ForEach(UpdatePlayer);
            Find<DataGridPanel>("Info/BattingOrder/List/Scroll/Data").Redraw(OnRedraw_BattingOrder);
        }

        private void OnClick_EmblemInfoBtn()
        {
            UIManager.Instance.Popup<LineupInfoEmblemPopup>().Open(teamLineupResponse.team.emblemId, teamLineupResponse.emblems);
        }

        private void OnClick_AddFriendsBtn()
        {
            // The coroutine runs on the popup itself.
            StartCoroutine(SendFriendRequest());
        }

        private void OnClick_LineupChangeBtn()
        {
            // ConfirmDiscard receives this same handler as its callback; when it returns true, the
            // handler stops here.
            if (LineupView.ConfirmDiscard(OnClick_LineupChangeBtn))
            {
                return;
            }
            
            var changePopup = UIManager.Instance.Popup<LineupChangePopup>().Open(lineupDataHolder.LineupType, teamLineupResponse.team.teamPowers);
            changePopup.OnOK = (popup) =>
            {
                var lineupType = (LineupType)changePopup.ResultParam;
                // Picking the current lineup type does nothing; any other type re-fetches and
                // refreshes the popup in place.
                if (lineupType != lineupDataHolder.LineupType)
                {
                    StartCoroutine(this.PostTeamLineupInfo(lineupType));
                }
            };
        }
    }
}
