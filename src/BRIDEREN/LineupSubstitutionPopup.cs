/*
 * Offers replacement candidates for one lineup slot and applies the chosen swap to the lineup
 * builder. Open resolves the slot's current player, which may be null for an empty slot, and
 * clears any filter and sort. SetInfo rebuilds the candidate list on every show and after each
 * filter or sort change. Picking a candidate opens a comparison popup. Only when that popup
 * returns OK does the builder substitute the player and this popup close with OK.
 */
using Valvador;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupSubstitutionPopup : NGUIPopup {

        [SerializeField]
        private PlayerDetail currentPlayer;

        private Player player;
        private LineupPlayer lineupPlayer;
        private LineupDataHolder lineupDataHolder;
        /// <summary>
        /// Used only to seed a new filter and the default filter in OnClick_Filter.
        /// </summary>
        private PlayerFilterType filterType;
        private PlayerFilter filter;
        private PlayerSortOption sortOption;

        /// <summary>
        /// Rebuilt by SetPlayerListDatas each time SetInfo runs.
        /// </summary>
        private List<Player> inventoryPlayers = new List<Player>();

        public PopupState Open(LineupDataHolder lineupDataHolder, LineupPlayer lineupPlayer) {
            this.lineupDataHolder = lineupDataHolder;
            this.lineupPlayer = lineupPlayer;
            this.player = this.lineupDataHolder.Builder.GetPlayer(this.lineupPlayer.playerId);

            // Reset on each Open, but kept while the filter and sort popups reopen the list.
            this.filter = null;
            this.sortOption = null;

            return ShowPopup();
        }

        protected override void OnFirstShow() {
            this.Find<DataGridPanel>("Info/List/Scroll/Data").OnCreateItem = OnCreate_Player;
            this.Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Player;
            this.Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents {
                OnClick = OnClick_Player,
                OnLongPress = OnLongPress_Player,
            });

            EventDelegate.Add(Find<UIButton>("Info/SubBar/Filter").onClick, OnClick_Filter);
            EventDelegate.Add(Find<UIButton>("Info/SubBar/Sort").onClick, OnClick_Sort);
        }

        protected override void OnShow() {
            SetInfo();
        }

        private void SetInfo() {
            SetPlayerListDatas();

            var list = this.inventoryPlayers;
            if (list != null) {
                // A filter or sort that is still at its default is skipped; FindAll gives a new
                // list, while an unfiltered list is sorted in place.
                var hasFilter = ((filter != null) && !filter.IsDefault);
                var hasSorter = ((sortOption != null) && !sortOption.IsDefault);
                if (hasFilter) {
                    list = list.FindAll(filter.MatchesPlayer);
                }
                if(hasSorter) {
                    list.Sort(sortOption);
                }
            }
            // The count shows how many candidates remain after filtering.
            this.Find<UILabel>("Info/SubBar/Count").text = string.Format("{0} {1}", Localization.Get("order_card_change_possibility"), list.Count);

            // Re-read from the builder so the header card shows the slot's current occupant.
            player = this.lineupDataHolder.Builder.GetPlayer(this.lineupPlayer.playerId);

            currentPlayer.InfoRenderer.LineupBuilder = this.lineupDataHolder.Builder;
            currentPlayer.GetComponent<DataHolder>().Data = this.player;

            Find<DataHolder>("Info/List/Scroll/Data").Data = list;
            this.Find<DataGridPanel>("Info/List/Scroll/Data").ScrollView.ResetPosition();
        }

        /// <summary>
        /// 現在のラインナップにロードする可能性がある選手リストの設定
        /// </summary>
        private void SetPlayerListDatas() {
            bool isBatter = true;
            // Person codes of everyone in the lineup, minus the current occupant's; this lets
            // other cards of the person being replaced stay eligible.
            var personCodes = this.lineupDataHolder.Builder.players.ConvertAll(p => p.PlayerOrigin.personCode);
            if (player != null) {
                personCodes.Remove(this.player.PlayerOrigin.personCode);
            }

            // For an empty slot, the slot's position decides whether batters or pitchers are
            // offered.
            isBatter = (player != null) ? player.IsBatter : LineupPositionUtils.IsBatter(this.lineupPlayer.lineupPosition);

            // A candidate must be the same kind (batter or pitcher), not already in the lineup,
            // allowed by status in the main lineup, fit for this slot's position, and not the same
            // person as anyone else in the lineup.
            this.inventoryPlayers = CommonData.players.FindAll(p =>
                (p.IsBatter == isBatter) &&
                (this.lineupDataHolder.Builder.GetPlayer(p.id) == null) &&
                PlayerStatusUtils.CanBeMainLineup(p.status) &&
                LineupPositionUtils.IsFit(this.lineupPlayer.lineupPosition, p) &&
                !personCodes.Contains(p.PlayerOrigin.personCode));

            // Orders candidates by grade, then by origin id, both ascending.
            inventoryPlayers.Sort((x, y) => {
                var compare = x.PlayerOrigin.grade.CompareTo(y.PlayerOrigin.grade);
                if (compare == 0) {
                    compare = x.playerOriginId.CompareTo(y.playerOriginId);
                }
                return compare;
            });
        }

        private void OnCreate_Player(GameObject go) {
            var player = go.GetComponent<PlayerDetail>();
            // Each grid card gets the builder once, when it is created, so its renderer can use
            // the lineup.
            player.InfoRenderer.LineupBuilder = this.lineupDataHolder.Builder;
        }

        private void OnRender_Player(GameObject go, object value) {
            go.GetComponent<DataHolder>().Data = (Player)value;
        }

        private void OnClick_Player(DataEventSource source) {
            var holder = source as DataHolder;
            var selectedPlayer = (Player)holder.Data;
            // The substitution waits for OK in the comparison popup; cancelling leaves the lineup
            // unchanged.
            var popupStateCompare = UIManager.Instance.Popup<CompareLineupPlayerPopup>().OpenSubstitute(this.lineupDataHolder.Builder, this.lineupPlayer.playerId, selectedPlayer);
            popupStateCompare.OnOK = p => {
                this.lineupDataHolder.Builder.SubstitutePlayer(this.lineupPlayer, selectedPlayer);
                OnResult(PopupResults.OK);
            };
        }

        private void OnLongPress_Player(DataEventSource source) {

        }

        private void OnClick_Filter() {
            // Passes the current filter, or a new one built from filterType; on OK the result
            // replaces the filter and the list is rebuilt.
            var popup = UIManager.Instance.Popup<PlayerFilterPopup>().Open(this.filter ?? new PlayerFilter(filterType), PlayerFilter.Create(filterType), true);
            popup.OnOK = p => {
                this.filter = popup.ResultParam;
                SetInfo();
            };
        }

        private void OnClick_Sort() {
            // sortOption is null until a sort has been chosen since the last Open.
            var popup = UIManager.Instance.Popup<PlayerSortPopup>().Open(this.sortOption);
            popup.OnOK = s => {
                this.sortOption = popup.ResultParam;
                SetInfo();
            };
        }
    }
}
