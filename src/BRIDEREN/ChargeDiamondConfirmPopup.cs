/*
 * Confirms a diamond purchase. Open stores the product, and OnShow writes the price description,
 * product texture, base amount and an optional bonus line.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ChargeDiamondConfirmPopup : NGUIPopup
	{
		private Product product;

		protected override void OnFirstShow()
		{
		}
		
		protected override void OnShow()
		{
			// product is read without a null check, so Open must set it before the popup shows. An
			// empty itemList leaves every label unchanged.
			if (product.itemList != null && product.itemList.Count > 0) {
				Find<UILabel> ("Info/DescLabel").text = string.Format (Localization.Get("currencyShop_buyDia_text01"), product.price.ToString ("N0"));
				TextureStyles.MoneyShopProductTexture (Find<UITexture> ("Info/ProductTexture"), product);
				Find<UILabel> ("Info/AmountLabel").text = string.Format(Localization.Get("charge_dia_text03"), product.itemList [0].amount.ToString ("N0"));
				// The bonus label is empty when bonusAmount is zero or less. Otherwise it is
				// formatted with a fixed colour argument and the bonus.
				Find<UILabel> ("Info/BonusLabel").text = product.bonusAmount > 0 ? string.Format(Localization.Get ("charge_dia_text05"), "ffffff", product.bonusAmount.ToString ("N0")) :  string.Empty;
			}
		}

		public PopupState Open(Product diamondProduct)
		{
			product = diamondProduct;
			
			return ShowPopup();
		}

		protected override void OnResult(PopupResults result)
		{
			base.OnResult(result);
		}
	}
}
