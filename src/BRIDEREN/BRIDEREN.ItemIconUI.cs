/*
 * Shows one item's icon, amount and name on optional NGUI components. Shop products are converted
 * to Item and routed to UpdateUI(Item), which first blanks every display and then fills each
 * assigned component from the game data looked up by the item's id.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// NanoBalls
    /// アイテムアイコン情報
    /// </summary>
    public class ItemIconUI : MonoBehaviour
    {
        ///////////////////////////////////////////////////////////////////////
        // Field
        
        [SerializeField]
        public UITexture iconTexture = null;        //アイコンテクスチャ
        [SerializeField]
        public UILabel amountLabel = null;            // 個数ラベル
        [SerializeField]
        public UILabel nameLabel = null;            // 名前ラベル

        private Item item;                          //対象アイテム
        ///////////////////////////////////////////////////////////////////////
        // method
        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// おそうじ
        /// </summary>
        private void CleanObject()
        {
            this.item = null;
            if (iconTexture != null)
            {
                iconTexture.mainTexture = null;
            }
            if (amountLabel != null)
            {
                amountLabel.text = string.Empty;
            }
            if (nameLabel != null)
            {
                nameLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// ショップデータから表示更新
        /// </summary>
        public void UpdateUI(ShopProductItem item)
        {
            if(item == null)
            {
                return;
            }
            // A null shop product returns without clearing, so the previous display stays; a null
            // Item passed directly leaves the display blank.
            UpdateUI(item.GetConvertedItem());
        }



        /// <summary>
        /// アイテムデータから表示更新
        /// </summary>
        public void UpdateUI(Item item)
        {
            // Clearing first means a null item, or any component left unassigned, never shows data
            // from an earlier item.
            CleanObject();

            if (item != null)
            {
                // Relies on CommonData.gameData, which TextAssetLoader.LoadGameData sets.
                var itemData = CommonData.gameData.GetItemData(item.id);
                if (iconTexture != null)
                {
                    TextureStyles.ItemIcon(iconTexture, itemData);
                }
                if (amountLabel != null)
                {
                    amountLabel.text = item.amount.ToString();
                }
                if (nameLabel != null)
                {
                    nameLabel.text = itemData.Name;
                }
               
                this.item = item;
            }
        }


    }//class  ItemIconUI
}
