/*
 * Asks whether to open one pack item from a mail or all duplicates of it. Open stores the mail and
 * the duplicate count. OnShow builds an Item from the mail and fills the icon, amount and
 * description. The two buttons end the popup with No or Yes for the caller to act on.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN {
    public class MailBoxPackItemOpenSelectPopup : NGUIPopup {
        private Mail mail;
        int duplicationCount;
        /// <summary>
        /// Keeps repeated shows from stacking press listeners on the same event source.
        /// </summary>
        bool pressListenerAdded;
        public PopupState Open(Mail mail, int duplicationCount)
        {
            this.mail = mail;
            this.duplicationCount = duplicationCount;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/Button/OpenBtn").onClick, OnClick_OpenBtn);
            EventDelegate.Add(this.Find<UIButton>("Info/Button/OpenAllBtn").onClick, OnClick_OpenAllBtn);
        }

        protected override void OnShow()
        {
            var item = new Item();
            item.id = mail.itemId;
            item.amount = mail.itemCount;
            item.type = mail.itemType;
            var go = Find("Info/Item");
            go.GetComponent<DataHolder>().Data = item;
            // A press listener is added once, on the first show, and kept for later shows.
            var eventSource = go.GetComponent<DataEventSource>();
            // Adds the event source when the Info/Item object does not already have one.
            if (eventSource == null) eventSource = go.AddComponent<DataEventSource>();
            if (!pressListenerAdded) {
                pressListenerAdded = true;
                eventSource.OnEvent.Add(new DataEvents {
                    OnPress = delegate(DataEventSource source, bool isPress) {
                        NPBUIManager.Instance.OnPress_ItemInfo(source, isPress);
                    }
                });
            }
            var itemData = CommonData.gameData.GetItemData(item.id);
            TextureStyles.ItemIcon(this.Find<UITexture>("Info/Item/Icon"), itemData);
            // N0 shows the amount with group separators and no decimals; the Amount/Label child is
            // hidden.
            this.Find<UILabel>("Info/Item/Amount").text = item.amount.ToString("N0");
            Find("Info/Item/Amount/Label").SetActive(false);
            // The duplicate count is inserted into the localized description format.
            this.Find<UILabel>("Info/Desc").text = string.Format(Localization.Get("MainBox_OpenSelectPop_Desc"), duplicationCount);
        }

        void OnClick_OpenBtn()
        {
            // The single-open button answers No and the open-all button answers Yes, so callers
            // must read the result with this mapping.
            OnResult(PopupResults.No);
        }

        void OnClick_OpenAllBtn()
        {
            OnResult(PopupResults.Yes);
        }
    }
}
