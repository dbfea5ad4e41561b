/*
 * Shows a list of reward items. Open stores the list and shows the popup, OnShow gives the list to
 * the grid, and OnRender_Item fills each row from the item's game data, with a press on a row
 * opening item info.
 */
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class GameAquirepItemPopup : NGUIPopup
    {
        List<Item> rewards;


        public PopupState Open(List<Item> rewards)
        {
            this.rewards = rewards;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            // Wired in OnFirstShow so the handlers are attached only once, however often the popup
            // is reopened.
            Find<DataGridPanel>("List/Scroll/Data").RenderItem = OnRender_Item;
            Find<DataGridPanel>("List/Scroll/Data").AddChildEventListener(
                new DataEvents()
                {
                    OnPress = NPBUIManager.Instance.OnPress_ItemInfo,
                }
            );
        }

        protected override void OnShow()
        {
            // Assigned on every show, so reopening with a different list redraws the grid.
            Find<DataHolder>("List/Scroll/Data").Data = rewards;
        }

        void OnRender_Item(GameObject go, System.Object value)
        {
            Item reward = (Item)value;
            // Icon and name come from the game data looked up by id, while the amount comes from
            // the reward itself.
            ItemData item = CommonData.gameData.GetItemData(reward.id);

            TextureStyles.ItemIcon(go.Find<UITexture>("Icon"), item);
            go.Find<UILabel>("Name").text = item.Name;
            // The N0 format groups thousands and drops decimals, so 12500 becomes 12,500 under an
            // English culture.
            go.Find<UILabel>("Amount").text = reward.amount.ToString("N0");
            go.Find("Amount/Label").SetActive(false);
        }
    }
}
