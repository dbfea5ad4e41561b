/*
 * Shows one lineup skill in detail: its name, description, grade and progress count, the lineup
 * laid out by slot with a marker on each player the skill affects, and a list of owned players who
 * meet the skill's condition. Open stores the lineup holder and the skill and then shows the
 * popup, and OnShow reads both. OnFirstShow puts one player card under every slot. Each OnShow
 * hides all of those cards, and UpdatePlayer then shows and fills only the slots that lineup
 * entries point to. Long-pressing a card opens a big-card popup for the player data that card
 * holds.
 */
using Valvador;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupSkillDetailPopup : NGUIPopup {

        /// <summary>
        /// OnShow casts these values straight to tab button indices, so their order has to match
        /// the tab buttons; Fielder is 0.
        /// </summary>
        private enum Tab {
            Fielder,
            Pitcher,
            Applicable,
        }

        [SerializeField]
        private PlayerCardList applicablePlayerList;
        [SerializeField]
        private GameObject playerPrefab;

        private LineupDataHolder lineupDataHolder;
        private LineupSkill lineupSkill;

        /// <summary>
        /// Cached in OnFirstShow and used on every OnShow to select the starting tab.
        /// </summary>
        private TabButtonController tabControl;

        /// <summary>
        /// Reset to Fielder on every show, so a reopened popup does not keep the last tab.
        /// </summary>
        private Tab currentTab;

        public PopupState Open(LineupDataHolder lineupDataHolder, LineupSkill lineupSkill) {
            this.lineupDataHolder = lineupDataHolder;
            this.lineupSkill = lineupSkill;

            return ShowPopup();
        }

        protected override void OnFirstShow() {
            // Cached here because OnShow selects a tab on it each time the popup is shown.
            this.tabControl = Find<TabButtonController>("Info/TabBtn");

            // One card is made for each existing child of a slot container, so the number of slots
            // comes from the scene layout and not from the lineup.
            this.CreatePlayerItems(Find<Transform>("Info/Fielder/Players/Starter"));
            this.CreatePlayerItems(Find<Transform>("Info/Fielder/Players/Bench"));
            this.CreatePlayerItems(Find<Transform>("Info/Pitcher/Players/Starter"));
            this.CreatePlayerItems(Find<Transform>("Info/Pitcher/Players/Relief"));
            this.CreatePlayerItems(Find<Transform>("Info/Pitcher/Players/Closer"));

            // Re-layout is requested only for the bench, starting pitcher and relief grids; the
            // fielder starter and closer groups are left as laid out.
            Find<UIGrid>("Info/Fielder/Players/Bench").repositionNow = true;
            Find<UIGrid>("Info/Pitcher/Players/Starter").repositionNow = true;
            Find<UIGrid>("Info/Pitcher/Players/Relief").repositionNow = true;
        }

        protected override void OnShow() {
            this.currentTab = Tab.Fielder;
            this.tabControl.SelectIndex = (int)this.currentTab;

            this.SetSkillInfo();

            // Every card is hidden first, so slots with no matching lineup entry stay empty; only the
            // players in the lineup are refreshed.
            this.HidePlayerItems(Find<Transform>("Info/Fielder/Players/Starter"));
            this.HidePlayerItems(Find<Transform>("Info/Fielder/Players/Bench"));
            this.HidePlayerItems(Find<Transform>("Info/Pitcher/Players/Starter"));
            this.HidePlayerItems(Find<Transform>("Info/Pitcher/Players/Relief"));
            this.HidePlayerItems(Find<Transform>("Info/Pitcher/Players/Closer"));
            // Each lineup entry is placed into its slot; UpdatePlayer skips null entries.
            this.lineupDataHolder.Builder.lineupPlayers.ForEach(this.UpdatePlayer);

            // Every owned player is tested against this skill's condition, and the matches go to
            // applicablePlayerList.
            var condition = CommonData.gameData.GetLineupSkillCondition(this.lineupSkill.skillCode);
            List<Player> applicablePlayers = new List<Player>();
            foreach(var player in CommonData.players) {
                if (condition.Matches(player, true))
                    applicablePlayers.Add(player);
            }

            // The Applicable tab button shows only when the lineup belongs to the user's own team;
            // for another team the list is still built, but its tab is hidden.
            Find("Info/TabBtn/Tap_Applicable").SetActive(this.lineupDataHolder.Team.userId == CommonData.team.userId);

            applicablePlayerList.Init(applicablePlayers, PlayerFilterType.All, null, null, null, true, true);
        }

        /// <summary>
        /// An applied skill gets a gold name and count and a green description; one not applied
        /// gets white text and a grey description.
        /// </summary>
        private void SetSkillInfo() {
            GameObject go = Find("Info/SkillInfo");
            go.Find("Applyed").SetActive(lineupSkill.apply);

            go.Find<UILabel>("Name").text = CommonData.gameData.GetLineupSkillName(lineupSkill.skillCode);
            go.Find<UILabel>("Name").color = lineupSkill.apply
                ? new Color32(255, 208, 84, 255)
                : new Color32(255, 255, 255, 255);

            go.Find<UILabel>("Desc").text = CommonData.gameData.GetLineupSkillDesc(lineupSkill.skillCode);
            go.Find<UILabel>("Desc").color = lineupSkill.apply
                ? new Color32(96, 255, 0, 255)
                : new Color32(132, 140, 148, 255);

            SpriteStyles.LineupSkillGrade(go.Find<UISprite>("Grade/Sprite"), lineupSkill.GetSkillData().grade);
            // Shows affected players over the skill's condition; for example 3 affected players
            // with a condition of 5 reads "3/5".
            go.Find<UILabel>("Count").text = string.Format("{0}/{1}", lineupSkill.EffectedPlayerCount, lineupSkill.condition);
            go.Find<UILabel>("Count").color = lineupSkill.apply
                ? new Color32(255, 208, 84, 255)
                : new Color32(255, 255, 255, 255);
        }

        /// <summary>
        /// Only a child named "Player" is hidden, so a slot with no such child is left untouched.
        /// </summary>
        private void HidePlayerItems(Transform t) {
            for (var i = 0; i < t.childCount; i++) {
                var player = t.GetChild(i).Find("Player");
                if (player != null)
                    player.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The child count is read once; each card is created under a slot child, not under t
        /// itself.
        /// </summary>
        private void CreatePlayerItems(Transform t) {
            var count = t.childCount;
            for(var i = 0; i < count; i++) {
                var player = UIUtils.Instantiate(this.playerPrefab, t.GetChild(i), "Player");
                player.GetComponent<DataEventSource>().OnEvent.Add(new DataEvents {
                    OnLongPress = OnLongPress_Player,
                });
                // The card's own long-press action is set to None, and long presses reach
                // OnLongPress_Player through the handler added above.
                player.GetComponent<PlayerCardSlot>().Card.LongPressAction = PlayerRenderer.LongPressActions.None;
            }
        }

        /// <summary>
        /// Finds the slot for a lineup entry. Pitchers go by lineupOrder under Starter (SP), Relief
        /// (RP) or Closer (CL). Bench fielders (BP) go by lineupOrder. Any other fielder goes by
        /// the position value itself, so starter slot children are named after positions. For
        /// example, SP with order 2 resolves to Info/Pitcher/Players/Starter/2/Player.
        /// </summary>
        private void UpdatePlayer(LineupPlayer lineupPlayer) {
            if (lineupPlayer != null) {
                Transform t = null;
                var pos = lineupPlayer.lineupPosition;
                // The builder may return no player for this id; then the card is set inactive
                // below.
                var p = this.lineupDataHolder.Builder.GetPlayer(lineupPlayer.playerId);
                // A pitcher position other than SP, RP or CL matches no case and leaves t null, so
                // nothing is shown.
                if (LineupPositionUtils.IsPitcher(pos)) {
                    switch (pos) {
                        case LineupPosition.SP:
                            t = Find<Transform>("Info/Pitcher/Players/Starter/{0}/Player", lineupPlayer.lineupOrder);
                            break;
                        case LineupPosition.RP:
                            t = Find<Transform>("Info/Pitcher/Players/Relief/{0}/Player", lineupPlayer.lineupOrder);
                            break;
                        case LineupPosition.CL:
                            t = Find<Transform>("Info/Pitcher/Players/Closer/{0}/Player", lineupPlayer.lineupOrder);
                            break;
                    }
                }
                else {
                    if (pos == LineupPosition.BP) {
                        t = Find<Transform>("Info/Fielder/Players/Bench/{0}/Player", lineupPlayer.lineupOrder);
                    }
                    else {
                        t = Find<Transform>("Info/Fielder/Players/Starter/{0}/Player", lineupPlayer.lineupPosition);
                    }
                }

                if (t != null) {
                    t.gameObject.SetActive(p != null);
                    if (p != null) {
                        t.GetComponent<DataHolder>().Data = p;

                        string posText = string.Empty;
                        // isFit only sets the label style; an unfit player is still shown in the
                        // slot.
                        var isFit = p != null && LineupPositionUtils.IsFit(pos, p);
                        if (LineupPositionUtils.IsPitcher(pos)) {
                            // A closer shows only the position name; starters and relievers also
                            // get the order text, for example the position name followed by the
                            // text for order 2.
                            posText = (pos == LineupPosition.CL) ? I18nUtils.ToLocalizedString(pos, false) : string.Format("{0}{1}", I18nUtils.ToLocalizedString(pos, false), LineupOrderUtils.GetOrder(lineupPlayer.lineupOrder));
                        }
                        else {
                            // Bench players get an empty position label.
                            posText = (pos == LineupPosition.BP) ? string.Empty : I18nUtils.ToLocalizedString(pos, false);
                        }

                        t.Find<UILabel>("LineupPosition").text = posText;
                        LableStyles.ValidPosition(t.Find<UILabel>("LineupPosition"), isFit);
                        // The Applied marker shows only when this skill's effectedPlayerIds
                        // contains the player's id.
                        UIUtils.Find(t, "Applyed").SetActive(this.lineupSkill.effectedPlayerIds.Contains(p.id));
                    }
                }
            }
        }

        /// <summary>
        /// The card's data is tried as a LineupPlayer first and then as a Player; if it is neither,
        /// nothing opens.
        /// </summary>
        private void OnLongPress_Player(DataEventSource source) {
            var lp = (source as DataHolder).Data as LineupPlayer;
            if (lp != null) {
                UIManager.Instance.Popup<PlayerBigCardPopup>().Open(lp);
            }
            else {
                var p = (source as DataHolder).Data as Player;
                if (p != null) {
                    UIManager.Instance.Popup<PlayerBigCardPopup>().Open(p);
                }
            }
        }
    }
}
