/*
 * Previews a lineup change before it is applied, comparing the current LineupBuilder with a copy
 * that has the change made to it. The change can be a position swap, a player swap, a batting
 * order swap or a substitution. Each Open method calls Initialize to copy the builder and reset
 * the flags, applies its change to the copy only, sets the flags that decide what GetStateText
 * shows, and then shows the popup. OnShow calls SetInfo, which fills both player panels, the
 * position-fit warnings, and the skill and team power differences between the two builders.
 */
using Valvador;
using UnityEngine;
using DataTable;

namespace BRIDEREN
{
    public class CompareLineupPlayerPopup : NGUIPopup
    {
        /// <summary>
        /// The lineup as it stands; SetInfo reads it for the "before" side of every difference.
        /// </summary>
        private LineupBuilder currentBuilder;
        /// <summary>
        /// Built with LineupBuilder's copy constructor; every Open method makes its change on this
        /// copy.
        /// </summary>
        private LineupBuilder changeBuilder;

        private PlayerDetail player_1;
        private PlayerDetail player_2;

        /// <summary>
        /// For a substitution, playerId_2 is the incoming player's id taken from the Player object.
        /// </summary>
        private long playerId_1;
        private long playerId_2;

        /// <summary>
        /// changeOrder makes GetStateText show order text, changePosition makes it show the
        /// position, and substitute switches SetInfo to the single-player layout and reads player 1
        /// from the current builder.
        /// </summary>
        private bool changeOrder = false;
        private bool changePosition = false;
        private bool substitute = false;
        private string tilte = string.Empty;
        private string desc = string.Empty;

        public CompareLineupPlayerPopup() : base()
        {

        }

        private void Initialize(LineupBuilder builder, long playerId_1, long playerId_2)
        {
            currentBuilder = builder;
            // The copy is taken before any swap, so currentBuilder keeps the lineup as it was
            // before the change.
            changeBuilder = new LineupBuilder(currentBuilder);

            this.playerId_1 = playerId_1;
            this.playerId_2 = playerId_2;

            // Resetting every flag here stops a reused popup from keeping flags set by a previous
            // Open call.
            changeOrder = false;
            changePosition = false;
            substitute = false;  
        }

        public PopupState OpenSwapPosition(LineupBuilder builder, long playerId_1, long playerId_2)
        {
            Initialize(builder, playerId_1, playerId_2);
            // Both players are looked up in the copy, so the swap acts on the copy's lineup
            // entries.
            changeBuilder.SwapLineupPosition(changeBuilder.GetLineupPlayer(playerId_1), changeBuilder.GetLineupPlayer(playerId_2));
            changePosition = true;

            tilte = Localization.Get("order_position_change");//포지션 변경
            desc = Localization.Get("order_position_change_text04");//포지션 변경

            return ShowPopup();
        }

        public PopupState OpenSwapPlayer(LineupBuilder builder, long playerId_1, long playerId_2)
        {
            Initialize(builder, playerId_1, playerId_2);
            changeBuilder.SwapLineupPlayer(changeBuilder.GetLineupPlayer(playerId_1), changeBuilder.GetLineupPlayer(playerId_2));
            changeOrder = true;
            changePosition = true;

            tilte = Localization.Get("order_card_change");//카드 변경
            desc = Localization.Get("info_change_card_info_text04");//카드 변경

            return ShowPopup();
        }
        public PopupState OpenSwapOrder(LineupBuilder builder, long playerId_1, long playerId_2)
        {
            Initialize(builder, playerId_1, playerId_2);
            // Only the order changes, so changePosition stays false and GetStateText shows no
            // position.
            changeBuilder.SwapLineupOrder(changeBuilder.GetLineupPlayer(playerId_1), changeBuilder.GetLineupPlayer(playerId_2));
            changeOrder = true;

            tilte = Localization.Get("order_changeBattingOrder_title");//타순 교체
            desc = Localization.Get("order_changeBattingOrder_text");//타순 교체

            return ShowPopup();
        }

        public PopupState OpenSubstitute(LineupBuilder builder, long playerId_1, Player player2)
        {
            Initialize(builder, playerId_1, player2.id);
            // The incoming player is passed as a Player object rather than looked up by id in the
            // builder.
            changeBuilder.SubstitutePlayer(changeBuilder.GetLineupPlayer(playerId_1), player2);
            changeOrder = true;
            changePosition = true;
            substitute = true;

            tilte = Localization.Get("order_card_change");//카드 변경
            desc = Localization.Get("info_change_card_info_text04");//카드 변경
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/ChangeSkillInfoBtn").onClick, OnClick_ChangeSkillInfoBtn);

            player_1 = Find<PlayerDetail>("Info/Player_1");
            player_2 = Find<PlayerDetail>("Info/Player_2");
        }

        protected override void OnShow()
        {
            SetInfo();
        }

        void SetInfo()
        {
            // For a substitution, player 1 is read from the current builder so the outgoing player
            // appears where they stood; otherwise both panels read the changed builder and show
            // each player's new placement.
            var voldBuilder = substitute ? currentBuilder : changeBuilder;

            var player = voldBuilder.GetPlayer(playerId_1);
            var changedPlayer = changeBuilder.GetPlayer(playerId_2);


            Find<UILabel>("Info/Frame/Title_Bar/Label").text = tilte;
            Find<UILabel>("Info/Desc").text = desc;
            Find("Info/Simplex").SetActive(substitute);
            Find("Info/Duplex").SetActive(!substitute);

            var lineupPlayer_1 = voldBuilder.GetLineupPlayer(playerId_1);
            var lineupPlayer_2 = changeBuilder.GetLineupPlayer(playerId_2);

            player_1.InfoRenderer.LineupBuilder = voldBuilder;
            player_2.InfoRenderer.LineupBuilder = changeBuilder;
            player_1.GetComponent<DataHolder>().Data = lineupPlayer_1;
            player_2.GetComponent<DataHolder>().Data = lineupPlayer_2;

            UIUtils.Find<UILabel>(player_1.gameObject, "State").text = GetStateText(lineupPlayer_1); ;
            UIUtils.Find<UILabel>(player_2.gameObject, "State").text = GetStateText(lineupPlayer_2);

            // A player who does not fit the lineup position gets red state text (255,64,64) and an
            // active PositionMissMatch marker; a fitting player gets white text.
            var isFit_1 = LineupPositionUtils.IsFit(lineupPlayer_1.lineupPosition, player);
            var isFit_2 = LineupPositionUtils.IsFit(lineupPlayer_2.lineupPosition, changedPlayer);

            UIUtils.Find<UILabel>(player_1.gameObject, "State").color = isFit_1 ? new Color32(255, 255, 255, 255) : new Color32(255, 64, 64, 255);
            UIUtils.Find<UILabel>(player_2.gameObject, "State").color = isFit_2 ? new Color32(255, 255, 255, 255) : new Color32(255, 64, 64, 255);

            UIUtils.Find(player_1.gameObject, "PositionMissMatch").SetActive(!LineupPositionUtils.IsFit(lineupPlayer_1.lineupPosition, player));
            UIUtils.Find(player_2.gameObject, "PositionMissMatch").SetActive(!LineupPositionUtils.IsFit(lineupPlayer_2.lineupPosition, changedPlayer));

            if (substitute)
            {
                // Only a substitution shows a PP difference: the incoming player's PP at its new
                // position minus the outgoing player's PP at the position held in the current
                // lineup, e.g. 1200 vs 1150 shows +50.
                var curFitPP = player.GetPP(voldBuilder.GetLineupPosition(playerId_1));
                var resultFitPP = changedPlayer.GetPP(changeBuilder.GetLineupPosition(playerId_2));
                var diffPP = resultFitPP - curFitPP;
                Find<UILabel>("Info/Simplex/PP").text = (diffPP >= 0) ? string.Format("+{0}", diffPP.ToString("N0")) : diffPP.ToString("N0");
                Find<UILabel>("Info/Simplex/PP").color = ((diffPP >= 0) ? new Color32(96, 255, 0, 255) : new Color32(255, 64, 64, 255));
            }

            // 스킬
            UILabel desSkillTp = substitute ? Find<UILabel>("Info/Simplex/LineupSkillAddTP"):Find<UILabel>("Info/Duplex/LineupSkillAddTP");
            // Example: a skill team power going from 3400 to 3350 shows "-50" in red; a difference
            // of zero shows "+0" in green.
            var diffSkillTP = changeBuilder.LineupSkillTeamPower - currentBuilder.LineupSkillTeamPower;
            desSkillTp.text = (diffSkillTP >= 0) ? string.Format("+{0}", diffSkillTP.ToString("N0")) : diffSkillTP.ToString("N0");
            desSkillTp.color = ((diffSkillTP >= 0) ? new Color32(96, 255, 0, 255) : new Color32(255, 64, 64, 255));


            // 그룹 : TP
            var diffTP = changeBuilder.GetTeamPower().Total - currentBuilder.GetTeamPower().Total;
            Find<UILabel>("Info/TP/CurTP").text = string.Format("TP {0}", currentBuilder.GetTeamPower().Total.ToString("N0"));
            Find<UILabel>("Info/TP/ResultTP").text = string.Format("TP {0}", changeBuilder.GetTeamPower().Total.ToString("N0"));

            // A zero difference keeps white text and the yellow arrow; only a strict gain or loss
            // switches to green or red.
            Color color = Color.white;
            string spriteName = "change_arrow_yellow";
            if (diffTP > 0)
            {
                color = new Color32(96, 255, 0, 255);
                spriteName = "change_arrow_green";
            }
            else if (diffTP < 0)
            {
                color = new Color32(255, 64, 64, 255);
                spriteName = "change_arrow_red";
            }

            Find<UISprite>("Info/TP/Arrow").spriteName = spriteName;
            Find<UILabel>("Info/TP/ResultTP").color = color;
        }

        /// <summary>
        /// Builds the caption under a player panel. A null lineup player shows the farm-team text.
        /// A starter gets batting order or pitcher starting order text when changeOrder is set, and
        /// the position is appended when changePosition is set, so a batter in a player swap reads
        /// as order text, a space, then the localized position.
        /// </summary>
        private string GetStateText(LineupPlayer lineupPlayer)
        {
            string text = string.Empty;

            bool displayPosition = changePosition;
            if (lineupPlayer == null)
            {
                text = Localization.Get("common_team_farm");//2군
            }
            else
            {
                // 오더 표시
                if (changeOrder && LineupOrderUtils.IsStarter(lineupPlayer.lineupOrder))
                {
                    if (LineupOrderUtils.IsBatter(lineupPlayer.lineupOrder))
                    {
                        text += string.Format(Localization.Get("common_postion_battingLineup"), LineupOrderUtils.GetOrder(lineupPlayer.lineupOrder));
                    }
                    else
                    {
                        text += string.Format(Localization.Get("common_position_pitcher_startingOrder"), LineupOrderUtils.GetOrder(lineupPlayer.lineupOrder));
                        // A starting pitcher's order text stands alone, and the position is
                        // dropped.
                        displayPosition = false;
                    }
                }

                // 포지션 표시
                if (displayPosition)
                {
                    if (text.Length > 0)
                    {
                        text += " ";
                    }

                    text += lineupPlayer.lineupPosition.ToLocalizedString();
                }
            }

            return text;
        }

        /// <summary>
        /// Reloads the players in the copy; if player 2 no longer exists there the preview ends as
        /// Cancel, otherwise the panels are redrawn.
        /// </summary>
        private void OnSyncPlayers()
        {
            changeBuilder.RefreshPlayers();
            if (changeBuilder.GetPlayer(playerId_2) == null)
            {
                OnResult(PopupResults.Cancel);
                return;
            }

            SetInfo();
        }

        private void OnClick_ChangeSkillInfoBtn()
        {
            // Opens the detailed skill comparison between the current builder and the changed
            // copy.
            UIManager.Instance.Popup<LineupChangeInfoPopup>().Open(currentBuilder, changeBuilder, LineupChangeInfoType.Skill);
        }
    }
}
