/*
 * Confirms a ball purchase. Open stores the product, and OnShow fills the amount, the event badge
 * and the price labels from it.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ChargeBallConfirmPopup : NGUIPopup
	{
		private Product product;

		public PopupState Open(Product ballProduct)
		{
			product = ballProduct;

			return ShowPopup();
		}

		protected override void OnShow ()
		{
			// A null product skips every update, so the labels keep whatever they last showed.
			if (product != null) {
				if (product.itemList != null && product.itemList.Count > 0) {
					// Only the first item's amount is shown; an empty or null itemList leaves the
					// label unchanged.
					Find<UILabel> ("Info/AmountLabel").text = product.itemList [0].amount.ToString ("N0");
				}

				Find ("Info/EventBadge").SetActive (!string.IsNullOrEmpty (product.stampType));

				if (!string.IsNullOrEmpty (product.stampType)) {
					// The badge sprite name comes from the lowercased stampType, e.g. "NEW" gives
					// iconBadge_common_new.
					Find<UISprite> ("Info/EventBadge").spriteName = string.Format ("iconBadge_common_{0}", product.stampType.ToLower ());
				}

				// A positive priceItemDiscountAmount swaps the plain price for the previous price
				// with salesPrice beneath it. Zero or negative shows only priceItemAmount.
				Find ("Info/PriceLabel").SetActive (product.priceItemDiscountAmount <= 0);
				Find ("Info/PrevPriceLabel").SetActive (product.priceItemDiscountAmount > 0);

				if (product.priceItemDiscountAmount <= 0) {
					Find<UILabel> ("Info/PriceLabel").text = product.priceItemAmount.ToString ("N0");
					SpriteStyles.CurrencyItemIcon (Find<UISprite> ("Info/PriceLabel/PriceSprite"), product.priceItemId);
				} else {
					Find<UILabel> ("Info/PrevPriceLabel").text = product.priceItemAmount.ToString ("N0");
					Find<UILabel> ("Info/PrevPriceLabel/DiscountPriceLabel").text = product.salesPrice.ToString ("N0");
					SpriteStyles.CurrencyItemIcon (Find<UISprite> ("Info/PrevPriceLabel/PriceSprite"), product.priceItemId);
				}
			}
		}
	}
}
