/*
 * Reward popup for a timed event. It plays a reward sound, shows the event title and fills up to
 * three item slots. The number of items chooses which of three prebuilt layouts is active. Each
 * shown slot gets its icon, amount, name and data, plus a press listener that opens item info.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class OntimeEventPopup : Valvador.NGUIPopup
    {
        OntimeEvent ontimeEvent;
        /// <summary>
        /// Remembers slot objects that already have the press listener. It is never cleared, so a
        /// slot is bound at most once while this popup object exists.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<GameObject> pressBoundItems = new System.Collections.Generic.HashSet<GameObject>();

        public OntimeEventPopup()
        { }

        public Valvador.PopupState Open(OntimeEvent ontimeEvent)
        {
            this.ontimeEvent = ontimeEvent;

            return this.ShowPopup();
        }

        protected override void OnShow()
        {
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("REWARD_GET_03");
            this.SetInfo();
        }

        private void SetInfo()
        {
            int itemCount = this.ontimeEvent.items.Count;
            // Only three layouts exist, so extra items are dropped; for example, five items show
            // Reward_3 with the first three.
            if (itemCount > 3)
                itemCount = 3;

            this.Find<UILabel>("Info/Title/Label").text = this.ontimeEvent.title;

            // Exactly one layout is active for one to three items, and all stay hidden when there
            // are none.
            Find("Info/Reward/Reward_1").SetActive(itemCount == 1);
            Find("Info/Reward/Reward_2").SetActive(itemCount == 2);
            Find("Info/Reward/Reward_3").SetActive(itemCount == 3);

            for (int k = 0; k < itemCount; k++)
            {
                // Slot paths are one-based inside the layout for this count, e.g. the second item
                // of three goes to Reward_3/2/Item.
                SetItemInfo(this.Find("Info/Reward/Reward_{0}/{1}/Item", itemCount, k+1), this.ontimeEvent.items[k]);
            }
        }

        private void SetItemInfo(GameObject itemObj, Item item)
        {
            var itemData = CommonData.gameData.GetItemData(item.id);
            // An item without game data leaves its slot as it was, with no listener added.
            if (itemData != null)
            {
                TextureStyles.ItemIcon(itemObj.Find<UITexture>("Icon"), itemData);
                itemObj.Find<UILabel>("Amount").text = item.amount.ToString();
                itemObj.Find<UILabel>("Name").text = itemData.Name;
                itemObj.GetComponent<Valvador.DataHolder>().Data = item;
                // The event source is reused if present, and the press listener is added only
                // once per slot.
                var targetES = itemObj.GetComponent<Valvador.DataEventSource>();
                if (targetES == null) targetES = itemObj.AddComponent<Valvador.DataEventSource>();
                if (this.pressBoundItems.Add(itemObj))
                    targetES.OnEvent.Add(new Valvador.DataEvents { OnPress = Valvador.NPBUIManager.Instance.OnPress_ItemInfo });
            }
        }
    }
}
