/*
 * Shows the bingo reward tables from game data: rewards by points used, by lines accumulated, and
 * the per-line rewards, with rows the user has reached highlighted. OnFirstShow finds the tab
 * control and binds the three list renderers once. Each OnShow returns to the first tab and
 * refills every list. The bingo field, set by Open, is the only user state the page reads, and
 * both threshold renderers compare against it.
 */
using Valvador;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class BingoRewardPopup : NGUIPopup
    {
        UserBingo bingo;


        TabButtonController tabControl;

		#region Open
        public BingoRewardPopup()
		{ 
            
		}

		/// <summary>
		/// bingo must be assigned before the popup shows, because SetInfo and the row renderers
		/// read bingo.usedPoint and bingo.accrueLines.
		/// </summary>
		public PopupState Open(UserBingo bingo)
        {
            this.bingo = bingo;

            return ShowPopup();
        }
		#endregion

		protected override void OnFirstShow()
        {
            //Tabs
            tabControl = Find<TabButtonController>("Info/TabBtn");

            //렌더러
            Find<DataScrollPanel>("Info/Point/List/Scroll/Data").RenderItem = OnRender_UsedPoint;
            Find<DataScrollPanel>("Info/Line/List/Scroll/Data").RenderItem = OnRender_AccrueLine;
            Find<DataScrollPanel>("Info/Reward/List/Scroll/Data").RenderItem = OnRender_Reward;
        }

        protected override void OnShow()
        {
            tabControl.SelectIndex = 0;
            SetInfo();
        }

        #region Method
        void SetInfo()
        {
            SetInfo_UsedPointReward();
            SetInfo_AccrueLineReward();

            // The per-line reward list shows no user progress; OnRender_Reward draws only an icon
            // and a name with amount.
            Find<DataHolder>("Info/Reward/List/Scroll/Data").Data = CommonData.gameData.bingoRewardProperty.lineRewards;
        }

        void SetInfo_UsedPointReward()
        {             
            Find<DataHolder>("Info/Point/List/Scroll/Data").Data = CommonData.gameData.bingoRewardProperty.usedPointRewards;            
            // N0 groups thousands with no decimals in the current culture, e.g. 12345 shows as
            // "12,345".
            Find<UILabel>("Info/Point/CurUsePoint").text = bingo.usedPoint.ToString("N0");           
        }

        void SetInfo_AccrueLineReward()
        {
            Find<DataHolder>("Info/Line/List/Scroll/Data").Data = CommonData.gameData.bingoRewardProperty.accrueLineRewards;

            // accrueLineRepeatReward is one entry whose value fills the condition text and whose
            // rewards fill the two fixed slots below it.
            var data = CommonData.gameData.bingoRewardProperty.accrueLineRepeatReward;
            Find<UILabel>("Info/Line/Condition").text = string.Format(Localization.Get("BingoRewardPop_Noti_NextReward"), data.value);

            // Only two reward slots exist, so a third or later reward is never shown; unused slots
            // are hidden.
            for (int i = 0; i < 2; i++)
            {
                Find($"Info/Line/Grid/Reward_{i}").SetActive(i < data.rewards.Count);

                if (i < data.rewards.Count)
                {
                    var item = CommonData.gameData.GetItemData(data.rewards[i].id);

                    TextureStyles.ItemIcon(Find<UITexture>($"Info/Line/Grid/Reward_{i}/Item"), item);
                    Find<UILabel>($"Info/Line/Grid/Reward_{i}/RewardLabel").text = $"{item.Name} {data.rewards[i].amount:N0}";
                }
            }
            // The grid is asked to lay out again because slots were just shown or hidden.
            Find<UIGrid>("Info/Line/Grid").repositionNow = true;
        }


        /// <summary>
        /// Called for each row of the used-points list. The Get marker shows when the user has
        /// reached the row's threshold; e.g. usedPoint 500 against value 300 shows it, against 600
        /// hides it.
        /// </summary>
        void OnRender_UsedPoint(GameObject go, object value)
        {
            BingoRewardData data = (BingoRewardData)value;

            go.Find<UILabel>("Value").text = data.value.ToString();
            go.Find("Get").SetActive(bingo.usedPoint >= data.value);

            for(int i = 0; i < 2; i++)
            {
                go.Find($"Grid/Reward_{i}").SetActive(i < data.rewards.Count);

                if (i < data.rewards.Count)
                {
                    var item = CommonData.gameData.GetItemData(data.rewards[i].id);

                    TextureStyles.ItemIcon(go.Find<UITexture>($"Grid/Reward_{i}/Item"), item);
                    go.Find<UILabel>($"Grid/Reward_{i}/RewardLabel").text = $"{item.Name} {data.rewards[i].amount:N0}";
					// Reached rows get green labels (0x60, 0xFF, 0x00); the others are set back to
					// white, so a reused row does not keep an old colour.
					go.Find<UILabel>($"Grid/Reward_{i}/RewardLabel").color = bingo.usedPoint >= data.value ? new Color32 (0x60, 0xFF, 0x00, 0xFF) : new Color32 (0xFF, 0xFF, 0xFF, 0xFF);

                }
            }
            go.Find<UIGrid>("Grid").repositionNow = true;
        }


        /// <summary>
        /// Works like OnRender_UsedPoint but compares the threshold with bingo.accrueLines, e.g. 4
        /// lines against value 5 leaves the row unmarked and white.
        /// </summary>
        void OnRender_AccrueLine(GameObject go, object value)
        {
            BingoRewardData data = (BingoRewardData)value;

            go.Find<UILabel>("Value").text = data.value.ToString();
            go.Find("Get").SetActive(bingo.accrueLines >= data.value);

            // This loop runs over both reward slots, so a reused row hides the slots that an
            // earlier row with more rewards left visible.
            for (int i = 0; i < 2; i++)
            {
                go.Find($"Grid/Reward_{i}").SetActive(i < data.rewards.Count);

                if(i < data.rewards.Count)
                {
                    var item = CommonData.gameData.GetItemData(data.rewards[i].id);

                    TextureStyles.ItemIcon(go.Find<UITexture>($"Grid/Reward_{i}/Item"), item);
                    go.Find<UILabel>($"Grid/Reward_{i}/RewardLabel").text = $"{item.Name} {data.rewards[i].amount:N0}";
					go.Find<UILabel>($"Grid/Reward_{i}/RewardLabel").color = bingo.accrueLines >= data.value ? new Color32 (0x60, 0xFF, 0x00, 0xFF) : new Color32 (0xFF, 0xFF, 0xFF, 0xFF);
                }
            }
            go.Find<UIGrid>("Grid").repositionNow = true;
        }


        /// <summary>
        /// The value is an Item whose id gives the display data and whose amount is printed beside
        /// the name.
        /// </summary>
        void OnRender_Reward(GameObject go, object value)
        {
            Item reward = (Item)value;

            var item = CommonData.gameData.GetItemData(reward.id);

            TextureStyles.ItemIcon(go.Find<UITexture>("Item"), item); 
            go.Find<UILabel>("RewardLabel").text = $"{item.Name} {reward.amount:N0}";
        }
        #endregion
    }
}
