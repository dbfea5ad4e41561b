/*
 * Summarises the previous season's regular results and rewards. Open writes the
 * played/won/lost/drawn line and fills up to three reward grids before showing the popup. The game
 * reward grid is always filled; the rank and top-player sections appear only when their data is
 * present. One row renderer, bound to all three grids on first show, draws each item's icon and
 * amount.
 */
namespace BRIDEREN
{
    using Valvador;
    using System.Collections.Generic;
    using UnityEngine;

    public class OF_RegularRewardPopup : NGUIPopup
    {
        public OF_RegularRewardPopup()
        {
        }

        public PopupState Open(OfficialLeagueReward beforeSeasonReward)
        {
            this.RenderResult(beforeSeasonReward);
            this.RenderRewards(beforeSeasonReward);
            return this.ShowPopup();
        }

        protected override void OnFirstShow()
        {
            this.Find<DataGridPanel>("Info/RewardGrid/GameReward/ItemGrid").RenderItem = new DataPanel.RenderItemDelegate(this.OnRenderReward);
            this.Find<DataGridPanel>("Info/RewardGrid/RankReward/ItemGrid").RenderItem = new DataPanel.RenderItemDelegate(this.OnRenderReward);
            this.Find<DataGridPanel>("Info/RewardGrid/TopReward/ItemGrid").RenderItem = new DataPanel.RenderItemDelegate(this.OnRenderReward);
        }

        protected override void OnShow()
        {
        }

        private void RenderResult(OfficialLeagueReward beforeSeasonReward)
        {
            // Rounds played are the sum of results: 10 wins, 3 losses and 1 draw make 14.
            int round = (beforeSeasonReward.regularGameReport.win + beforeSeasonReward.regularGameReport.lose) + beforeSeasonReward.regularGameReport.draw;
            NGUIUtils.Text(this.Find<UILabel>("Info/Frame/Result"), Localization.Get("League_afterReward_common_text01"), new object[] { round, beforeSeasonReward.regularGameReport.win, beforeSeasonReward.regularGameReport.lose, beforeSeasonReward.regularGameReport.draw });
        }

        /// <summary>
        /// Batter rewards come first, then pitcher rewards, in their list order.
        /// </summary>
        private List<Item> MergeTopPlayerRewards(OfficialLeagueReward beforeSeasonReward)
        {
            List<Item> list = new List<Item>();
            for (int i = 0; i < beforeSeasonReward.topPlayerReward.batterRewards.Count; i++)
            {
                list.Add(beforeSeasonReward.topPlayerReward.batterRewards[i]);
            }
            for (int j = 0; j < beforeSeasonReward.topPlayerReward.pitcherRewards.Count; j++)
            {
                list.Add(beforeSeasonReward.topPlayerReward.pitcherRewards[j]);
            }
            return list;
        }

        private void RenderRewards(OfficialLeagueReward beforeSeasonReward)
        {
            this.Find<DataHolder>("Info/RewardGrid/GameReward/ItemGrid").Data = beforeSeasonReward.regularGameReport.gameRewards;
            // A null rank reward hides the whole rank section instead of leaving old data in it.
            if (beforeSeasonReward.regularSeasonRankReward != null)
            {
                this.Find<DataHolder>("Info/RewardGrid/RankReward/ItemGrid").Data = beforeSeasonReward.regularSeasonRankReward.rewards;
                NGUIUtils.Text(this.Find<UILabel>("Info/RewardGrid/RankReward/Title"), Localization.Get("League_afterReward_text03"), new object[] { beforeSeasonReward.regularSeasonRankReward.rank });
                this.Find("Info/RewardGrid/RankReward").SetActive(true);
            }
            else
            {
                this.Find("Info/RewardGrid/RankReward").SetActive(false);
            }
            if (beforeSeasonReward.topPlayerReward != null)
            {
                this.Find<DataHolder>("Info/RewardGrid/TopReward/ItemGrid").Data = this.MergeTopPlayerRewards(beforeSeasonReward);
                // The top-player title uses the same localized text as the rank title, filled with
                // the count from GetMyTopPlayerRank.
                NGUIUtils.Text(this.Find<UILabel>("Info/RewardGrid/TopReward/Title"), Localization.Get("League_afterReward_text03"), new object[] { this.GetMyTopPlayerRank(beforeSeasonReward.topPlayerReward) });
                this.Find("Info/RewardGrid/TopReward").SetActive(true);
            }
            else
            {
                this.Find("Info/RewardGrid/TopReward").SetActive(false);
            }
        }

        /// <summary>
        /// Items whose id has no game data are skipped and their cell is left unchanged.
        /// </summary>
        private void OnRenderReward(GameObject go, object value)
        {
            Item itemDataValue = (Item) value;
            ItemData itemData = CommonData.gameData.GetItemData(itemDataValue.id);
            if (itemData != null)
            {
                NGUIUtils.Text(UIUtils.Find<UILabel>(go, "Amount"), itemDataValue.amount.ToString("N0"));
                TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), itemData);
            }
        }

        /// <summary>
        /// Counts the batter and pitcher stat entries whose teamId matches the current user; owning
        /// two batting titles and one pitching title returns 3.
        /// </summary>
        private int GetMyTopPlayerRank(OfficialLeagueTopPlayerReward reward)
        {
            int num = 0;
            foreach (KeyValuePair<PlayerStatType, StatTopPlayer> pair in reward.batters)
            {
                if (pair.Value.teamId == CommonData.team.userId)
                {
                    num++;
                }
            }
            foreach (KeyValuePair<PlayerStatType, StatTopPlayer> pair2 in reward.pitchers)
            {
                if (pair2.Value.teamId == CommonData.team.userId)
                {
                    num++;
                }
            }
            return num;
        }
    }
}
