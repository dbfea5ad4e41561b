/*
 * Lists the league reward tables in four tabbed sections: regular season, post season, top player
 * and round rewards. On first show it caches the tab controller and binds one row renderer to each
 * section's grid. Every show reloads all four grids from the game data's reward property and
 * returns to the first tab. The renderers tint rows in alternating dark and light colours by row
 * index and by rank entry, and fill fixed reward slots from the item data table.
 */
namespace BRIDEREN
{
    using Valvador;
    using System;
    using UnityEngine;

    public class OF_RewardNoticePopup : NGUIPopup
    {
        /// <summary>
        /// Cached in OnFirstShow; OnShow needs it to reset the selected tab.
        /// </summary>
        private TabButtonController tabControl;

        public OF_RewardNoticePopup()
        {
        }

        public PopupState Open()
        {
            return this.ShowPopup();
        }

        protected override void OnFirstShow()
        {
            this.tabControl = this.Find<TabButtonController>("Info/TabBtn");
            this.Find<DataGridPanel>("Info/RegularSeason/List/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_RegularSeason);
            this.Find<DataGridPanel>("Info/PostSeason/List/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_PostSeason);
            this.Find<DataGridPanel>("Info/TopPlayer/List/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_TopPlayer);
            this.Find<DataGridPanel>("Info/Round/List/Scroll/Data").RenderItem = new DataPanel.RenderItemDelegate(this.OnRender_Round);
        }

        protected override void OnShow()
        {
            // Data is reassigned on every show, so the lists reflect the current reward property
            // each time the popup opens.
            this.Find<DataHolder>("Info/RegularSeason/List/Scroll/Data").Data = CommonData.gameData.officialLeagueRewardProperty.regularSeasonRewards;
            this.Find<DataHolder>("Info/PostSeason/List/Scroll/Data").Data = CommonData.gameData.officialLeagueRewardProperty.postSeasonRewards;
            this.Find<DataHolder>("Info/TopPlayer/List/Scroll/Data").Data = CommonData.gameData.officialLeagueRewardProperty.topPlayerRewards;
            this.Find<DataHolder>("Info/Round/List/Scroll/Data").Data = CommonData.gameData.officialLeagueRewardProperty.roundRewards;
            this.tabControl.SelectIndex = 0;
        }

        /// <summary>
        /// Each rank entry owns a child named by its rank with slots Reward_0 to Reward_2; a slot
        /// is shown only when that many rewards exist, so rewards past the third are never shown.
        /// Slots with an id of 0 stay visible but are not refilled.
        /// </summary>
        private void OnRender_RegularSeason(GameObject go, object value)
        {
            OF_LeagueRewardData rewardData = (OF_LeagueRewardData) value;
            DataHolder component = go.GetComponent<DataHolder>();
            UnityEngine.Color32 color = new UnityEngine.Color32();
            TextureStyles.OfficialLeagueLevelIcon(UIUtils.Find<UITexture>(go, "League/Icon/Texture"), rewardData.type);
            UIUtils.Find<UISprite>(go, "League").color = (component.Index % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
            for (int i = 0; i < rewardData.rankRewards.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    UIUtils.Find(go, "{0}/Grid/Reward_{1}", new object[] { rewardData.rankRewards[i].rank, j }).SetActive(j < rewardData.rankRewards[i].rewards.Count);
                    if ((j < rewardData.rankRewards[i].rewards.Count) && (rewardData.rankRewards[i].rewards[j].id > 0))
                    {
                        ItemData itemData = CommonData.gameData.GetItemData(rewardData.rankRewards[i].rewards[j].id);
                        TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "{0}/Grid/Reward_{1}/Item", new object[] { rewardData.rankRewards[i].rank, j }), itemData);
                        // The label reads "Name amount", with the amount in N0 format, for example
                        // "Gold 1,000".
                        UIUtils.Find<UILabel>(go, "{0}/Grid/Reward_{1}/RewardLabel", new object[] { rewardData.rankRewards[i].rank, j }).text = string.Format("{0} {1:N0}", itemData.Name, rewardData.rankRewards[i].rewards[j].amount);
                    }
                }
                // Repositioning after the slot toggles makes the grid lay out only the active
                // slots.
                UIUtils.Find<UIGrid>(go, "{0}/Grid", new object[] { rewardData.rankRewards[i].rank }).repositionNow = true;
                // Rank stripes are offset by row parity: in an even row rank 0 is dark and rank 1
                // light; in an odd row rank 0 is light, so neighbouring rows don't match.
                if ((component.Index % 2) == 0)
                {
                    color = (i % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
                }
                else
                {
                    color = (i % 2) == 0 ? new UnityEngine.Color32(0x2b, 0x35, 60, 0xff) : new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff);
                }
                UIUtils.Find<UISprite>(go, "{0}/Rank", new object[] { rewardData.rankRewards[i].rank }).color = color;
                UIUtils.Find<UISprite>(go, "{0}/Rank/Sprite", new object[] { rewardData.rankRewards[i].rank }).color = color;
            }
        }

        /// <summary>
        /// Fills slots like the regular-season renderer, but the rank stripe colour depends only on
        /// the rank's position, not on the row index.
        /// </summary>
        private void OnRender_PostSeason(GameObject go, object value)
        {
            OF_LeagueRewardData rewardData = (OF_LeagueRewardData) value;
            DataHolder component = go.GetComponent<DataHolder>();
            TextureStyles.OfficialLeagueLevelIcon(UIUtils.Find<UITexture>(go, "League/Icon/Texture"), rewardData.type);
            UIUtils.Find<UISprite>(go, "League").color = (component.Index % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
            for (int i = 0; i < rewardData.rankRewards.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    UIUtils.Find(go, "{0}/Grid/Reward_{1}", new object[] { rewardData.rankRewards[i].rank, j }).SetActive(j < rewardData.rankRewards[i].rewards.Count);
                    if ((j < rewardData.rankRewards[i].rewards.Count) && (rewardData.rankRewards[i].rewards[j].id > 0))
                    {
                        ItemData itemData = CommonData.gameData.GetItemData(rewardData.rankRewards[i].rewards[j].id);
                        TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "{0}/Grid/Reward_{1}/Item", new object[] { rewardData.rankRewards[i].rank, j }), itemData);
                        UIUtils.Find<UILabel>(go, "{0}/Grid/Reward_{1}/RewardLabel", new object[] { rewardData.rankRewards[i].rank, j }).text = string.Format("{0} {1:N0}", itemData.Name, rewardData.rankRewards[i].rewards[j].amount);
                    }
                }
                UIUtils.Find<UIGrid>(go, "{0}/Grid", new object[] { rewardData.rankRewards[i].rank }).repositionNow = true;
                // Position 0 is dark and position 1 light in every row.
                UIUtils.Find<UISprite>(go, "{0}/Rank", new object[] { rewardData.rankRewards[i].rank }).color = (i % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
                UIUtils.Find<UISprite>(go, "{0}/Rank/Sprite", new object[] { rewardData.rankRewards[i].rank }).color = (i % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
            }
        }

        /// <summary>
        /// A top-player row has one reward list, shown in up to three slots, and both the League
        /// sprite and its child sprite take the row's alternating colour.
        /// </summary>
        private void OnRender_TopPlayer(GameObject go, object value)
        {
            OF_RewardData rewardData = (OF_RewardData) value;
            DataHolder component = go.GetComponent<DataHolder>();
            for (int i = 0; i < 3; i++)
            {
                UIUtils.Find(go, "Grid/Reward_{0}", new object[] { i }).SetActive(i < rewardData.rewards.Count);
                if ((i < rewardData.rewards.Count) && (rewardData.rewards[i].id > 0))
                {
                    ItemData itemData = CommonData.gameData.GetItemData(rewardData.rewards[i].id);
                    TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Grid/Reward_{0}/Item", new object[] { i }), itemData);
                    UIUtils.Find<UILabel>(go, "Grid/Reward_{0}/RewardLabel", new object[] { i }).text = string.Format("{0} {1:N0}", itemData.Name, rewardData.rewards[i].amount);
                }
            }
            UIUtils.Find<UIGrid>(go, "Grid").repositionNow = true;
            TextureStyles.OfficialLeagueLevelIcon(UIUtils.Find<UITexture>(go, "League/Icon/Texture"), rewardData.type);
            UIUtils.Find<UISprite>(go, "League").color = (component.Index % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
            UIUtils.Find<UISprite>(go, "League/Sprite").color = (component.Index % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
        }

        /// <summary>
        /// Only the first reward of each rank is shown. An empty list or an id of 0 leaves that
        /// rank's icon and label as they were, though the stripe colour is still set.
        /// </summary>
        private void OnRender_Round(GameObject go, object value)
        {
            OF_LeagueRewardData rewardData = (OF_LeagueRewardData) value;
            DataHolder component = go.GetComponent<DataHolder>();
            UnityEngine.Color32 color = new UnityEngine.Color32();
            TextureStyles.OfficialLeagueLevelIcon(UIUtils.Find<UITexture>(go, "League/Icon/Texture"), rewardData.type);
            UIUtils.Find<UISprite>(go, "League").color = (component.Index % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
            for (int i = 0; i < rewardData.rankRewards.Count; i++)
            {
                if (rewardData.rankRewards[i].rewards.Count > 0)
                {
                    Item item = rewardData.rankRewards[i].rewards[0];
                    if (item.id > 0)
                    {
                        ItemData itemData = CommonData.gameData.GetItemData(item.id);
                        TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "{0}/Reward/Item", new object[] { rewardData.rankRewards[i].rank }), itemData);
                        UIUtils.Find<UILabel>(go, "{0}/Reward/Label", new object[] { rewardData.rankRewards[i].rank }).text = string.Format("{0} {1:N0}", itemData.Name, item.amount);
                    }
                }
                // Uses the same parity offset as the regular-season rows, applied to the rank's
                // Sprite and Reward backgrounds.
                if ((component.Index % 2) == 0)
                {
                    color = (i % 2) == 0 ? new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff) : new UnityEngine.Color32(0x2b, 0x35, 60, 0xff);
                }
                else
                {
                    color = (i % 2) == 0 ? new UnityEngine.Color32(0x2b, 0x35, 60, 0xff) : new UnityEngine.Color32(0x18, 0x1f, 0x22, 0xff);
                }
                UIUtils.Find<UISprite>(go, "{0}/Sprite", new object[] { rewardData.rankRewards[i].rank }).color = color;
                UIUtils.Find<UISprite>(go, "{0}/Reward", new object[] { rewardData.rankRewards[i].rank }).color = color;
            }
        }

        /// <summary>
        /// Names the four reward sections in the order their panels are bound in OnFirstShow.
        /// </summary>
        private enum Tab
        {
            RegularSeason,
            PostSeason,
            TopPlayer,
            Round
        }
    }
}
