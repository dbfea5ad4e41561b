/*
 * Lists the starting batters in batting order and lets the user swap two of them. Initialize
 * stores the shared LineupDataHolder and reads the stats map from LineupView, and OnFirstShow
 * wires the grid's create, render and event callbacks and the two buttons. SetInfo rebuilds the
 * list from the builder. A click selects a row and a second click on the same row clears it. A
 * click on another row opens a compare popup, whose OK swaps the two orders and rebuilds the list.
 * The record toggle only changes the visibility of the stat panels through a light redraw.
 */
using System;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupView_BattingOrder : UILayer
    {
        private LineupDataHolder lineupDataHolder;
        /// <summary>
        /// First row picked for a swap, or null when nothing is selected; every SetInfo clears it.
        /// </summary>
        private LineupPlayer selectedLineupPlayer;
        private Dictionary<long, PlayerStats> playerStats;
        private ToggleButtonRenderer toggleBtn;

        /// <summary>
        /// Whether stat panels are shown; Show_Info resets it to false.
        /// </summary>
        bool bRecordShow = false;

        public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

        /// <summary>
        /// Called by the back button to return to the lineup panel; if it is unset, back does
        /// nothing.
        /// </summary>
        public delegate void OnChangeLineupView();
        public OnChangeLineupView onChangeLineupView;

        public void Initialize(LineupDataHolder lineupDataHolder)
        {
            this.lineupDataHolder = lineupDataHolder;
            // Stats are read once here, so the record button's visibility depends on the map
            // available at initialization.
            this.playerStats = LineupView.GetLineupPlayerStats();
            ShowLayer();
        }

        protected override void OnFirstShow()
        {
            this.toggleBtn = Find<ToggleButtonRenderer>("ToggleBtn");
            Find<DataGridPanel>("List/Scroll/Data").OnCreateItem = OnCreate_Player;
            Find<DataGridPanel>("List/Scroll/Data").RenderItem = OnRender_Player;
            Find<DataGridPanel>("List/Scroll/Data").AddChildEventListener(new DataEvents()
            {
                OnClick = OnClick_Player,
                OnLongPress = OnLongPress_Player,
            });
            EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("ModeRecordBtn").onClick, OnClick_ModeRecordBtn);
        }

        public void Show_Info()
        {
            bRecordShow = false;

            SetInfo();
        }

        void SetInfo(bool isReposition = true)
        {
            selectedLineupPlayer = null;

            // Keeps entries whose lineupOrder marks them as both batter and starter, then sorts
            // them by batting order number, so orders 3, 1, 2 are listed as 1, 2, 3.
            var batterList = lineupDataHolder.Builder.lineupPlayers.FindAll(p => LineupOrderUtils.IsBatter(p.lineupOrder) && LineupOrderUtils.IsStarter(p.lineupOrder));

            batterList.Sort((x, y) => LineupOrderUtils.GetOrder(x.lineupOrder).CompareTo(LineupOrderUtils.GetOrder(y.lineupOrder)));
            Find<DataHolder>("List/Scroll/Data").Data = batterList;

            // A swap passes false so the list keeps the user's scroll position.
            if (isReposition)
            {
                Find<DataGridPanel>("List/Scroll/Data").ScrollView.ResetPosition();
            }

            SetState_ModeRecordBtn();
        }

        void SwapLineupOrder(LineupPlayer target)
        {
            lineupDataHolder.Builder.SwapLineupOrder(selectedLineupPlayer, target);

            // Rebinding clears the selection and shows the list re-sorted by the swapped orders.
            SetInfo(false);
        }

        void GoToLineupViewState()
        {
            if (onChangeLineupView != null)
                onChangeLineupView();
        }

        void SetState_ModeRecordBtn()
        {
            // The button is hidden when there is no stats map, and its On/Off children follow
            // bRecordShow.
            Find("ModeRecordBtn").SetActive(playerStats != null);
            Find("ModeRecordBtn/On").SetActive(bRecordShow);
            Find("ModeRecordBtn/Off").SetActive(!bRecordShow);
        }

        void SetInfo_Record(GameObject go, LineupPlayer target)
        {
            UIUtils.Find(go, "Record").SetActive(bRecordShow);

            // The batter or pitcher panel is chosen by lineupPosition, while the list filter uses
            // lineupOrder.
            UIUtils.Find(go, "Record/Batter").SetActive(LineupPositionUtils.IsBatter(target.lineupPosition));
            UIUtils.Find(go, "Record/Pitcher").SetActive(!(LineupPositionUtils.IsBatter(target.lineupPosition)));

            // Labels are filled even while the record panel is hidden, so a later toggle only
            // needs visibility changes; a missing record shows "-" in every field.
            var record = LineupView.GetPlayerStats(target.playerId);
            if (LineupPositionUtils.IsBatter(target.lineupPosition))
            {
                UIUtils.Find<UILabel>(go, "Record/Batter/ab/Label").text = (record != null) ? record.bs.ab.ToString() : "-";
                // Rounds to three places with midpoints away from zero and prints no leading zero,
                // so 0.3125 becomes 0.313 and shows as ".313".
                UIUtils.Find<UILabel>(go, "Record/Batter/ba/Label").text = (record != null) ? string.Format("{0:.000}", Math.Round(record.bs.ba, 3, MidpointRounding.AwayFromZero)) : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/hr/Label").text = (record != null) ? record.bs.hr.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/rbi/Label").text = (record != null) ? record.bs.rbi.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/r/Label").text = (record != null) ? record.bs.r.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/sb/Label").text = (record != null) ? record.rs.sb.ToString() : "-";
            }
            else
            {
                UIUtils.Find<UILabel>(go, "Record/Pitcher/ip/Label").text =  (record != null) ? record.ps.IP : "-";
                // Rounds to two places and always prints them, so 3.456 shows as "3.46".
                UIUtils.Find<UILabel>(go, "Record/Pitcher/era/Label").text = (record != null) ? string.Format("{0:0.00}", Math.Round(record.ps.era, 2, MidpointRounding.AwayFromZero)) : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/w/Label").text = (record != null) ? record.ps.w.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/l/Label").text = (record != null) ? record.ps.l.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/hldp/Label").text = (record != null) ? record.ps.hldp.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/sv/Label").text = (record != null) ? record.ps.sv.ToString() : "-";
            }
        }

        private void OnCreate_Player(GameObject go)
        {
            var info = go.GetComponent<PlayerInfoRenderer>();
            // Each row is given the shared builder and toggle button once, when it is created.
            info.LineupBuilder = lineupDataHolder.Builder;
            info.ToggleButton = toggleBtn;
        }

        private void OnRender_Player(GameObject go, object value)
        {
            var data = (LineupPlayer)value;
            go.GetComponent<DataHolder>().Data = data;

            // Highlights the row whose player id matches the selected player.
            UIUtils.Find(go, "Selection").SetActive(selectedLineupPlayer != null && selectedLineupPlayer.playerId == data.playerId);
            UIUtils.Find<UILabel>(go, "BattingOrder/Label").text = string.Format(Localization.Get("order_batter_number"), LineupOrderUtils.GetOrder(data.lineupOrder));

            UIUtils.Find(go, "Slot/Record").SetActive(bRecordShow);
            SetInfo_Record(UIUtils.Find(go, "Slot"), data);
        }

        /// <summary>
        /// Used for light redraws: it updates only the selection highlight and record visibility
        /// and keeps the labels from the last full render.
        /// </summary>
        private void OnRedraw_Player(GameObject go, object value)
        {
            var data = (LineupPlayer)value;

            UIUtils.Find(go, "Selection").SetActive(selectedLineupPlayer != null && selectedLineupPlayer.playerId == data.playerId);
            UIUtils.Find(go, "Slot/Record").SetActive(bRecordShow);
        }

        private void OnClick_BackBtn()
        {
            GoToLineupViewState();
        }

        void OnClick_Player(DataEventSource source)
        {
            var holder = source as DataHolder;
            var data = (LineupPlayer)holder.Data;

            // Three cases: no selection yet, so select this row; the same row again, so deselect;
            // a different row, so ask to swap.
            if (selectedLineupPlayer == null)
            {
                selectedLineupPlayer = data;
                Find<DataGridPanel>("List/Scroll/Data").Redraw(OnRedraw_Player);
            }
            else if (selectedLineupPlayer.playerId == data.playerId)
            {
                selectedLineupPlayer = null;
                Find<DataGridPanel>("List/Scroll/Data").Redraw(OnRedraw_Player);
            }
            else
            {
                // The swap runs only when the popup reports OK; cancelling keeps the current
                // selection.
                var state = UIManager.Instance.Popup<CompareLineupPlayerPopup>().OpenSwapOrder(lineupDataHolder.Builder, selectedLineupPlayer.playerId, data.playerId);
                state.OnOK = p =>
                {
                    SwapLineupOrder(data);
                };
            }
        }

        void OnLongPress_Player(DataEventSource source)
        {
            var holderLongPress = source as DataHolder;
            var dataLongPress = holderLongPress.Data as LineupPlayer;
            // A long press opens the large card for the row's player and leaves the selection
            // unchanged.
            UIManager.Instance.Popup<PlayerBigCardPopup>().Open(dataLongPress);
        }

        void OnClick_ModeRecordBtn()
        {
            // Flips the flag, updates the button and redraws the rows without rebuilding the list.
            bRecordShow = !bRecordShow;
            SetState_ModeRecordBtn();
            Find<DataGridPanel>("List/Scroll/Data").Redraw(OnRedraw_Player);
        }
    }
}
