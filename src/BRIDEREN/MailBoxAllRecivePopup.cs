/*
 * Shows the items received from collecting all mail in a scrolling grid, and plays a reward sound
 * on each show. Each cell renders the item's icon, name and formatted amount. Pressing a cell is
 * passed to the shared item-info handler.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class MailBoxAllRecivePopup : NGUIPopup
    {
        /// <summary>
        /// Set by Open before ShowPopup, so OnShow can bind the list to the grid.
        /// </summary>
        List<Item> items;
        public PopupState Open(List<Item> items)
        {
            this.items = items;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            this.Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Item;
            this.Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents
                {
                    OnPress = delegate(DataEventSource source, bool isPress) {
                        NPBUIManager.Instance.OnPress_ItemInfo(source, isPress);
                    }
                }
            );
        }

        protected override void OnShow()
        {
            SoundManager.Instance.PlaySoundByKey("STAR_REWARD_POPUP");
            this.Find<DataHolder>("Info/List/Scroll/Data").Data = items;
        }

        void OnRender_Item(GameObject go, object value)
        {
            var item = (Item)value;

            var itemData = CommonData.gameData.GetItemData(item.id);
            TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), itemData);
            UIUtils.Find<UILabel>(go, "Name").text = itemData.Name;
            // N0 adds group separators and no decimals, so 12345 shows as 12,345 under an English
            // culture. The Amount/Label child is hidden.
            UIUtils.Find<UILabel>(go, "Amount").text = item.amount.ToString("N0");
            UIUtils.Find(go, "Amount/Label").SetActive(false);
        }
    }
}
