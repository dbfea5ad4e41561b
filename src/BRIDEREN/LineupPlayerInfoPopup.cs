/*
 * Shows a lineup player's details, with an optional panel of mode stats that the player can
 * toggle. Open resolves the Player through the holder's builder and hides the stats panel. OnShow
 * binds the detail view and prepares the record labels. The stats button toggles only visibility,
 * because the labels are filled once per show. Change-player and change-position close with OK and
 * Yes, so the caller can tell them apart.
 */
using System.Collections.Generic;
using Valvador;
using SBObject;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupPlayerInfoPopup : NGUIPopup
    {
        private Player player;
        private LineupPlayer lineupPlayer;
        private LineupDataHolder lineupDataHolder;

        /// <summary>
        /// Stats by player id. When null, the record button is hidden entirely.
        /// </summary>
        private Dictionary<long, PlayerStats> modePlayerStats;
        /// <summary>
        /// Whether the record panel is visible. It starts false on each Open.
        /// </summary>
        private bool bRecordShow;

        public LineupPlayerInfoPopup()
        {
        }

        public PopupState Open(LineupDataHolder lineupDataHolder, LineupPlayer lineupPlayer, Dictionary<long, PlayerStats> modePlayerStats)
        {
            this.lineupDataHolder = lineupDataHolder;
            this.lineupPlayer = lineupPlayer;
            this.modePlayerStats = modePlayerStats;

            // Resolves the full Player from the lineup entry's id. It is used for the
            // batter/pitcher split, for stats lookup and for upgrading.
            player = lineupDataHolder.Builder.GetPlayer(lineupPlayer.playerId);
            bRecordShow = false;

            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/ModeRecordBtn").onClick, OnClick_ModeRecordBtn);
            EventDelegate.Add(Find<UIButton>("Info/ChangePlayerBtn").onClick, OnClick_ChangePlayerBtn);
            EventDelegate.Add(Find<UIButton>("Info/ChangePositionBtn").onClick, OnClick_ChangePositionBtn);
            EventDelegate.Add(Find<UIButton>("Info/UpgradeBtn").onClick, OnClick_UpgradeBtn);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // The builder is assigned to the renderer before Data, so it is already set when the
            // lineup player is bound.
            Find<PlayerDetail>("Info/Player").InfoRenderer.LineupBuilder = lineupDataHolder.Builder;
            Find<DataHolder>("Info/Player").Data = lineupPlayer;

            Find("Info/Player/Record").SetActive(false);
            Find<UILabel>("Info/LineupType").text = I18nUtils.ToLocalizedString(lineupDataHolder.LineupType);

            SetState_ModeRecordBtn();
            SetInfo_Record();
        }

        private void SetState_ModeRecordBtn()
        {
            Find("Info/ModeRecordBtn").SetActive(modePlayerStats != null);
            Find("Info/ModeRecordBtn/On").SetActive(bRecordShow);
            Find("Info/ModeRecordBtn/Off").SetActive(!bRecordShow);
        }

        /// <summary>
        /// Fills the batter section or the pitcher section, depending on the player. Without stats,
        /// every label shows "-". For example, a batting average of 0.3125 rounds away from zero to
        /// 0.313 and prints as ".313" with no leading zero. An ERA of 3.125 prints as "3.13".
        /// </summary>
        private void SetInfo_Record()
        {
            GameObject go = Find("Info/Player");
            UIUtils.Find(go, "Record").SetActive(bRecordShow);
            UIUtils.Find(go, "Record/Batter").SetActive(player.IsBatter);
            UIUtils.Find(go, "Record/Pitcher").SetActive(!player.IsBatter);
            PlayerStats ps = GetPlayerStats(player.id);

            if (player.IsBatter)
            {
                UIUtils.Find<UILabel>(go, "Record/Batter/ab/Label").text = ps != null ? ps.bs.ab.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/ba/Label").text = ps != null ? $"{System.Math.Round(ps.bs.ba, 3, System.MidpointRounding.AwayFromZero):.000}" : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/hr/Label").text = ps != null ? ps.bs.hr.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/rbi/Label").text = ps != null ? ps.bs.rbi.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/r/Label").text = ps != null ? ps.bs.r.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Batter/sb/Label").text = ps != null ? ps.rs.sb.ToString() : "-";
            }
            else
            {
                UIUtils.Find<UILabel>(go, "Record/Pitcher/ip/Label").text = ps != null ? ps.ps.IP : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/era/Label").text = ps != null ? $"{System.Math.Round(ps.ps.era, 2, System.MidpointRounding.AwayFromZero):0.00}" : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/w/Label").text = ps != null ? ps.ps.w.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/l/Label").text = ps != null ? ps.ps.l.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/hldp/Label").text = ps != null ? ps.ps.hldp.ToString() : "-";
                UIUtils.Find<UILabel>(go, "Record/Pitcher/sv/Label").text = ps != null ? ps.ps.sv.ToString() : "-";
            }

        }

        /// <summary>
        /// Returns null when there are no stats at all or none for this id, which makes the labels
        /// show dashes.
        /// </summary>
        private PlayerStats GetPlayerStats(long playerId)
        {
            return modePlayerStats != null && modePlayerStats.TryGetValue(playerId, out var ps)
                ? ps : null;
        }

        /// <summary>
        /// Rebinds the detail view to the current copy of this player from CommonData, found by id.
        /// </summary>
        private void OnSyncPlayers()
        {   
            Find<DataHolder>("Info/Player").Data =  CommonData.FindPlayer(player.id);
        }

        /// <summary>
        /// Only flips visibility, because the labels were already filled in OnShow.
        /// </summary>
        private void OnClick_ModeRecordBtn()
        {
            bRecordShow = !bRecordShow;
            SetState_ModeRecordBtn();
            Find("Info/Player/Record").SetActive(bRecordShow);
        }

        private void OnClick_ChangePlayerBtn()
        {
            OnResult(PopupResults.OK);
        }

        /// <summary>
        /// Yes rather than OK tells the caller that a position change was asked for.
        /// </summary>
        private void OnClick_ChangePositionBtn()
        {
            OnResult(PopupResults.Yes);
        }

        /// <summary>
        /// Opens the upgrade shortcut without closing this popup.
        /// </summary>
        private void OnClick_UpgradeBtn()
        {
            PlayerUpgradeShortcutPopup.Open(player);
        }
    }
}
