using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 습득한 보상물을 출력하기 위한 공용 아이템 보상 팝업.
    /// </summary>
    public class CommonItemRewardPopup : NGUIPopup
    {
        /// <summary>
        /// 투명 애니메이션.
        /// </summary>
        [SerializeField]
        private TweenAlpha tweenAlpha;

        /// <summary>
        /// 팝업 사이즈 애니메이션.
        /// </summary>
        [SerializeField]
        private TweenScale tweenScale;

        /// <summary>
        /// 애니메이션에 적용할 시간.
        /// </summary>
        [SerializeField]
        private float duration = 0.5f;

        /// <summary>
        /// 보상.
        /// </summary>
        private List<Item> rewards = new List<Item>();

        /// <summary>
        /// 팝업을 연다.
        /// 팝업의 show 이벤트가 발생하면 reward에 지정한 정보를 토대로 UI를 출력한다.
        /// </summary>
        /// <param name="reward">보상.</param>
        /// <param name="infoText">패널 내 표시할 텍스트.</param>
        /// <returns>팝업의 상태.</returns>
        public PopupState Open(Item reward, string infoText = "")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_REWARD_POPUP");
            // The single-reward overload reuses the field list and clears it first, so a previous
            // reward never stays behind.
            rewards.Clear();
            rewards.Add(reward);
            SetRewardInfoText(infoText);

            ShowPopup();
            // Started after ShowPopup because a coroutine cannot run on an inactive object.
            StartCoroutine(SetInfo());
            return this.state;
        }

        /// <summary>
        /// 팝업을 연다.
        /// 팝업의 show 이벤트가 발생하면 rewards에 지정한 정보를 토대로 UI를 출력한다.
        /// </summary>
        /// <param name="rewards">보상.</param>
        /// <param name="infoText">패널 내 표시할 텍스트.</param>
        /// <returns>팝업의 상태.</returns>
        public PopupState Open(List<Item> rewards, string infoText = "")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_REWARD_POPUP");
            // This overload keeps the caller's list itself rather than a copy; the single-item
            // Open will later clear and refill that same list.
            this.rewards = rewards;
            SetRewardInfoText(infoText);

            ShowPopup();
            StartCoroutine(SetInfo());
            return this.state;
        }

        /// <summary>
        /// 보상을 출력하는 그리드 슬롯에 핸들러 연결.
        /// </summary>
        protected override void OnFirstShow()
        {
            this.Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = this.OnRender_Item;
            this.Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents
            {
                OnPress = NPBUIManager.Instance.OnPress_ItemInfo
            });
        }

        /// <summary>
        /// 팝업 Panel이 비활성화될 때 호출됨.
        /// </summary>
        private void OnDisable()
        {
            tweenAlpha.ResetToBeginning();
            tweenScale.ResetToBeginning();
            // Clearing the data on disable keeps old reward slots from showing for a moment on the
            // next open.
            this.Find<DataHolder>("Info/List/Scroll/Data").Data = null;
        }

        /// <summary>
        /// 부가 정보 텍스트 설정.
        /// </summary>
        /// <param name="infoText">부가 정보 텍스트</param>
        private void SetRewardInfoText(string infoText)
        {
            this.Find<UILabel>("Info/RewardInfo").text = infoText;
        }

        /// <summary>
        /// 팝업 UI 출력시 애니메이션 시간까지 기다리는 코루틴.
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator SetInfo()
        {
            this.Find<DataHolder>("Info/List/Scroll/Data").Data = this.rewards;
            this.Find<UIScrollView>("Info/List/Scroll").ResetPosition();

            // The tweens are reset before each play so that a reopen always starts from the
            // beginning state.
            this.tweenAlpha.ResetToBeginning();
            this.tweenScale.ResetToBeginning();

            this.tweenAlpha.duration = this.duration;
            this.tweenScale.duration = this.duration;

            this.tweenAlpha.PlayForward();
            this.tweenScale.PlayForward();

            // The grid redraw waits until the open animation has had its full duration.
            yield return new WaitForSeconds(this.duration);
            this.Find<DataGridPanel>("Info/List/Scroll/Data").Redraw(this.OnRedraw_Item);
        }

        /// <summary>
        /// 보상 UI 갱신.
        /// </summary>
        /// <param name="go">보상 아이템.</param>
        /// <param name="value">아이템.</param>
        private void OnRender_Item(GameObject go, object value)
        {
            Item item = (Item)value;
            ItemData data = CommonData.gameData.GetItemData(item.id);
            if (data != null)
            {
                UIUtils.Find<UILabel>(go, "Amount").text = item.amount.ToString("N0");
                // The amount's extra label is always hidden in this popup.
                UIUtils.Find(go, "Amount/Label").SetActive(false);
                TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), data);
                UIUtils.Find<UILabel>(go, "Name").text = data.Name;
            }
        }

        /// <summary>
        /// 출력된 그리드 슬롯을 다시 그릴 때 호출됨.
        /// </summary>
        /// <param name="go">보상 아이템.</param>
        /// <param name="value">아이템.</param>
        private void OnRedraw_Item(GameObject go, object value)
        {
        }
    }
}
