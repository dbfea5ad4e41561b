/*
 * Shows ranking rewards in two scroll lists: the reward table by rank, and the history of top-rank
 * rewards with a received state for each. The static Open fetches the reward info and then opens
 * the popup with it. The instance Open scrolls both lists to their first item, shows the popup and
 * binds each list through its DataHolder. The tab controller reports the selected index, which
 * OnShow restores; Open resets it to 0, so every new Open starts on the first tab.
 */
using System;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Ranking_RewardListPopup : Valvador.NGUIPopup
    {
        private TabButtonController tabControl;
        /// <summary>
        /// Written by OnSelectedTap and read by OnShow; Open sets it to 0 before showing the popup.
        /// </summary>
        private int currentTabIndex;

        public static void Open()
        {
            Valvador.UIManager.Instance.WaitForResponse(HttpApi.GetRankingCompleteRewardInfo(), (CompetitionRankingReward res) =>
            {
                Valvador.UIManager.Instance.Popup<Ranking_RewardListPopup>().Open(res);
            });
        }

        public Valvador.PopupState Open(CompetitionRankingReward rankingRewardData)
        {
            currentTabIndex = 0;

            InitScroll();

            ShowPopup();
            
            Find<Valvador.DataHolder>("Info/TopRankRewardList/Scroll/Data").Data = rankingRewardData.histories;
            Find<Valvador.DataHolder>("Info/RankRewardList/Scroll/Data").Data = rankingRewardData.rewards;

            return state;
        }

        protected override void OnFirstShow()
        {
            tabControl = Find<TabButtonController>("Info/TabBtn");
            tabControl.onSelected = OnSelectedTap;
            Find<Valvador.DataScrollPanel>("Info/RankRewardList/Scroll/Data").RenderItem = OnRender_Reward;
            Find<Valvador.DataScrollPanel>("Info/TopRankRewardList/Scroll/Data").RenderItem = OnRender_TopRankReward;
        }

        protected override void OnShow()
        {
            tabControl.SelectIndex = currentTabIndex;
        }

        private void OnRender_Reward(GameObject go, object value)
        {
            CompetitionReward reward = (CompetitionReward)value;

            var holder = go.GetComponent<Valvador.DataHolder>();
            // Rows alternate between two dark background colors by item index, with even rows
            // using the darker one.
            go.Find<UISprite>("BgSprite1").color = holder.Index % 2 == 0 ? new Color32(24,31,37,255) : new Color32(45,53,60,255);
            go.Find<UISprite>("BgSprite2").color = holder.Index % 2 == 0 ? new Color32(24,31,37,255) : new Color32(45,53,60,255);

            // RANK rows show a single rank when rankMin equals rankMax, and otherwise a min-max
            // range, both through localized formats. Other rank types show percentages: a row
            // whose rankMax is 100 or more reads like 50%~ from rankMin, and any other row reads
            // like ~10% from rankMax.
            if (reward.rankType == CompetitionRewardRankType.RANK)
            {
                go.Find<UILabel>("RankLabel").text = reward.rankMin == reward.rankMax ? string.Format(Localization.Get("ranking_battle_common_text01"), reward.rankMax) :
                        string.Format(Localization.Get("ranking_battle_common_text02"), reward.rankMin, reward.rankMax);
            }
            else
            {
                if (reward.rankMax >= 100)
                {
                    go.Find<UILabel>("RankLabel").text = string.Format("{0}%~", reward.rankMin);
                }
                else
                {
                    go.Find<UILabel>("RankLabel").text = string.Format("~{0}%", reward.rankMax);
                }
            }

            if (reward.rewards != null)
            {
                // There are three fixed reward slots, and slots past the reward count are hidden.
                // For example, 2 rewards show Reward_0 and Reward_1 and hide Reward_2. Rewards
                // beyond the third are not drawn, and the grid is re-laid out after the slots are
                // toggled.
                for (int i = 0; i < 3; i++)
                {
                    go.Find("Grid/Reward_{0}", i).SetActive(i < reward.rewards.Count);
                    if (i < reward.rewards.Count)
                    {
                        var rewardData = CommonData.gameData.GetItemData(reward.rewards[i].id);
                        TextureStyles.ItemIcon(go.Find<UITexture>("Grid/Reward_{0}/Item", i), rewardData);
                        go.Find<UILabel>("Grid/Reward_{0}/RewardLabel", i).text = string.Format("{0} {1:N0}", rewardData.Name, reward.rewards[i].amount);
                    }
                }
                go.Find<UIGrid>("Grid").repositionNow = true;
            }
        }

        private void OnRender_TopRankReward(GameObject go, object value)
        {
            var info = (CompetitionRankingCompleteRewardHistory)value;

            var reward = CommonData.gameData.GetItemData(info.itemId);

            // The Get and Normal variants each have their own label and icon. Only the variant
            // that matches received is filled in and then shown.
            NGUIUtils.Text(go.Find<UILabel>("{0}/RankLabel", info.received ? "Get" : "Normal"), Localization.Get("ranking_battle_common_text01"), info.rewardRanking);

            TextureStyles.ItemIcon(go.Find<UITexture>("{0}/Item", info.received ? "Get" : "Normal"), reward);

            NGUIUtils.Text(go.Find<UILabel>("{0}/RewardLabel", info.received ? "Get" : "Normal"), "{0} {1:N0}", reward.Name, info.itemCount);

            go.Find("Get").SetActive(info.received);
            go.Find("Normal").SetActive(!info.received);
        }

        private void OnSelectedTap(int selectedIndex)
        {
            currentTabIndex = selectedIndex;
        }

        void InitScroll()
        {
            // Runs before the lists are bound again, so each new Open starts both lists at their
            // first item.
            Find<Valvador.DataScrollPanel>("Info/RankRewardList/Scroll/Data").EnsureItemVisible(0);
            Find<Valvador.DataScrollPanel>("Info/TopRankRewardList/Scroll/Data").EnsureItemVisible(0);
        }
    }
}
