/*
 * Shows reward items together with a clan-experience gain and an info text, and plays a sound when
 * opened. Open sets the texts, shows the popup and starts SetInfo. SetInfo binds the rewards to
 * the grid, restarts the alpha and scale tweens over `duration` seconds, waits that long, and then
 * redraws the grid. OnDisable rewinds both tweens and clears the grid data, so every opening
 * animates from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Clan_ItemRewardPopup : NGUIPopup
    {
        [SerializeField]
        private TweenAlpha tweenAlpha;

        [SerializeField]
        private TweenScale tweenScale;

        /// <summary>
        /// Seconds for both tweens and for the wait before the grid redraw; the default is 0.5.
        /// </summary>
        [SerializeField]
        private float duration = 0.5f;

        private List<Item> rewards = new List<Item>();

        /// <summary>
        /// 보상 아이템 연출 팝업 보기
        /// </summary>
        /// <param name="reward">보상 아이템</param>
        /// <param name="infoText">보상 관련 정보 텍스트</param>
        /// <returns>팝업 상태</returns>
        public PopupState Open(Item reward, int clanExp, string infoText = "")
        {
            SoundManager.Instance.PlaySoundByKey("STAR_REWARD_POPUP");

            // Reuses the rewards list object; after the list overload has run, that object is the
            // caller's list, so this clears and refills it.
            rewards.Clear();
            rewards.Add(reward);

            SetClanExpText(clanExp);
            SetRewardInfoText(infoText);

            ShowPopup();

            // Started after ShowPopup, so the grid is bound and the tweens play once the popup is
            // showing.
            StartCoroutine(SetInfo());

            return state;
        }

        /// <summary>
        /// 보상 아이템 연출 팝업 보기
        /// </summary>
        /// <param name="rewards">보상 아이템</param>
        /// <param name="infoText">보상 관련 정보 텍스트</param>
        /// <returns>팝업 상태</returns>
        public PopupState Open(List<Item> rewards, int clanExp, string infoText = "")
        {
            SoundManager.Instance.PlaySoundByKey("STAR_REWARD_POPUP");

            // Keeps a reference to the caller's list rather than copying it.
            this.rewards = rewards;

            SetClanExpText(clanExp);
            SetRewardInfoText(infoText);

            ShowPopup();

            StartCoroutine(SetInfo());

            return state;
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Item;
            Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents() { OnPress = NPBUIManager.Instance.OnPress_ItemInfo });
        }

        private void OnDisable()
        {
            tweenAlpha.ResetToBeginning();
            tweenScale.ResetToBeginning();

            Find<DataHolder>("Info/List/Scroll/Data").Data = null;
        }

        private void SetClanExpText(int clanExp)
        {
            if (clanExp >= 0)
            {
                // Example: clanExp 25 gives "(+25)" and is shown. A value of 0 sets "(+0)" but is
                // hidden, and a negative value leaves the old text and is hidden.
                NGUIUtils.Text(Find<UILabel>("Info/ClanEXP"), "(+{0})", clanExp);
            }

            Find("Info/ClanEXP").SetActive(clanExp > 0);
        }

        private void SetRewardInfoText(string infoText)
        {
            Find<UILabel>("Info/RewardInfo").text = infoText;
        }

        private IEnumerator SetInfo()
        {
            Find<DataHolder>("Info/List/Scroll/Data").Data = rewards;
            Find<UIGrid>("Info/List/Scroll/Data").repositionNow = true;

            // The tweens are rewound before playing so that each opening replays the animation
            // from its start.
            tweenAlpha.ResetToBeginning();
            tweenScale.ResetToBeginning();

            tweenAlpha.duration = duration;
            tweenScale.duration = duration;

            tweenAlpha.PlayForward();
            tweenScale.PlayForward();

            yield return new WaitForSeconds(duration);

            Find<DataGridPanel>("Info/List/Scroll/Data").Redraw(OnRedraw_Item);
        }

        //////////////////////////////////////////////////////////
        #region Item

        private void OnRender_Item(GameObject go, object value)
        {
            Item item = (Item)value;
            ItemData itemData = CommonData.gameData.GetItemData(item.id);

            // An id with no item data leaves that grid cell unchanged.
            if (itemData != null)
            {
                // N0 adds group separators, for example 12345 becomes "12,345" under a culture
                // that uses commas.
                go.Find<UILabel>("Amount").text = item.amount.ToString("N0");
                go.Find("Amount/Label").SetActive(false);

                TextureStyles.ItemIcon(
                    go.Find<UITexture>("Icon"),
                    itemData);

                go.Find<UILabel>("Name").text = itemData.Name;
            }
        }

        private void OnRedraw_Item(GameObject go, object value)
        {
        }

        #endregion
    }
}
