/*
 * Fetches the Hall of Fame reward table and shows each grade's rewards in a label found by that
 * grade's code. Each label holds one "name amount" line per reward, separated by newlines.
 */
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class HF_RewardNoticePopup : NGUIPopup
    {
        public static void Open()
        {
            UIManager.Instance.WaitForResponse(HttpApi.GetHallOfFameRewardList(), (List<HallOfFameReward> res) =>
            {
                UIManager.Instance.Popup<HF_RewardNoticePopup>().Open(res);
            });
        }

        public PopupState Open(List<HallOfFameReward> rewardInfos)
        {
            // Labels are filled before ShowPopup.
            SetRewardInfos(rewardInfos);
            ShowPopup();
            return state;
        }

        private void SetRewardInfos(List<HallOfFameReward> rewardInfos)
        {
            for (int i = 0; i < rewardInfos.Count; i++)
            {
                string text = string.Empty;
                for (int j = 0; j < rewardInfos[i].rewards.Count; j++)
                {
                    ItemData itemData = CommonData.gameData.GetItemData(rewardInfos[i].rewards[j].id);
                    // E.g. two rewards give "NameA 10\nNameB 5"; a grade with no rewards gets an
                    // empty label.
                    text += string.Format("{0} {1}", itemData.Name, rewardInfos[i].rewards[j].amount);
                    // The newline is left off after the last reward so no blank line trails.
                    if (j != rewardInfos[i].rewards.Count - 1)
                    {
                        text += "\n";
                    }
                }
                Find<UILabel>("Info/Rewards/{0}/Reward", rewardInfos[i].grade.GetCode()).text = text;
            }
        }
    }
}
