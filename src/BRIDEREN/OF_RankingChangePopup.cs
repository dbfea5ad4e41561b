/*
 * Shows how each team's league rank changed between two rounds in a sorted grid. Open stores the
 * change list and writes the two round labels before showing. OnFirstShow binds the grid's row
 * renderer once. OnShow sorts the list by final rank and hands it to the grid, which calls
 * OnRender_RankingChange for each row.
 */
namespace BRIDEREN
{
    using Valvador;
    using System.Collections.Generic;

    public class OF_RankingChangePopup : NGUIPopup
    {
        private List<OfficialLeagueChangedTeamRank> changeTeamRanks;

        public OF_RankingChangePopup()
        {
        }

        public PopupState Open(List<OfficialLeagueChangedTeamRank> changeTeamRanks, OfficialLeagueGameReport gameReport)
        {
            this.changeTeamRanks = changeTeamRanks;
            // The "before" label is one round earlier than the report's starting round, so
            // fromRound 5 shows 4 next to toRound.
            this.RenderUI((gameReport.fromRound - 1), gameReport.toRound);
            return this.ShowPopup();
        }

        protected override void OnFirstShow()
        {
            this.Find<DataGridPanel>("Grid").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_RankingChange);
        }

        protected override void OnShow()
        {
            // The sort reorders the caller's list in place, ascending by finalRank, so the grid
            // lists teams in final-standing order.
            this.changeTeamRanks.Sort((OfficialLeagueChangedTeamRank x, OfficialLeagueChangedTeamRank y) => x.finalRank.CompareTo(y.finalRank));
            this.Find<DataHolder>("Grid").Data = this.changeTeamRanks;
        }

        private void RenderUI(int beforeRound, int currentRound)
        {
            this.Find<UILabel>("BeforeRound").text = beforeRound.ToString();
            this.Find<UILabel>("CurrentRound").text = currentRound.ToString();
        }

        private void OnRender_RankingChange(UnityEngine.GameObject go, object value)
        {
            OfficialLeagueChangedTeamRank changedTeam = (OfficialLeagueChangedTeamRank) value;
            SpriteStyles.LargeTeamLogo(UIUtils.Find<UISprite>(go, "Logo"), changedTeam.preferedTeam, new UnityEngine.Vector3(0.5f, 0.5f, 1f));
            UIUtils.Find<UILabel>(go, "TeamName").text = changedTeam.teamName;
            UIUtils.Find<UILabel>(go, "TeamPower").text = changedTeam.teamPower.ToString("N0");
            UIUtils.Find<UILabel>(go, "BeforeRank").text = changedTeam.beforeRank.ToString();
            UIUtils.Find<UILabel>(go, "CurrentRank").text = changedTeam.rank.ToString();
            string str = string.Empty;
            // Offset is the new rank number minus the old one: beforeRank 3 and rank 5 give +2,
            // flipped blue arrow, label "[0090FFFF]2"; beforeRank 5 and rank 3 give -2, upright
            // orange arrow, "[FFA200FF]2"; equal ranks show only the no-change marker.
            int offset = changedTeam.rank - changedTeam.beforeRank;
            UIUtils.Find(go, "RankArrow").SetActive(offset != 0);
            UIUtils.Find(go, "RankChangePoint").SetActive(offset != 0);
            UIUtils.Find(go, "RankNoneChange").SetActive(offset == 0);
            if (offset > 0)
            {
                // A y-scale of -1 mirrors the arrow sprite vertically, and the label text uses an
                // NGUI colour tag matching the sprite tint.
                UIUtils.Find<UnityEngine.Transform>(go, "RankArrow").localScale = new UnityEngine.Vector3(1f, -1f, 1f);
                UIUtils.Find<UISprite>(go, "RankArrow").color = new UnityEngine.Color32(0, 0x90, 0xff, 0xff);
                str = string.Format("[0090FFFF]{0}", UnityEngine.Mathf.Abs(offset));
            }
            else if (offset < 0)
            {
                UIUtils.Find<UnityEngine.Transform>(go, "RankArrow").localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                UIUtils.Find<UISprite>(go, "RankArrow").color = new UnityEngine.Color32(0xff, 0xa2, 0, 0xff);
                str = string.Format("[FFA200FF]{0}", UnityEngine.Mathf.Abs(offset));
            }
            UIUtils.Find<UILabel>(go, "RankChangePoint").text = str;
            // The logo effect is switched on only for the row whose teamId equals the current
            // user's id.
            UIUtils.Find<EffectManager>(go, "Logo").Set(changedTeam.teamId == CommonData.team.userId);
        }
    }
}
