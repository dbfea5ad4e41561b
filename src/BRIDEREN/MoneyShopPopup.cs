/*
 * Lists gold, diamond or ball products and starts purchases. Open stores the mode and product
 * data, and OnShow binds the matching product list to a scroll panel. OnShow also shows the mode's
 * title and the user's balance, then checks for incomplete purchases. Rows are drawn by
 * OnRender_ShopProduct. Each row's buy button, wired in OnFirstShow, passes its GameObject to
 * OnClick_Buy. OnClick_Buy reads the row's Product and hands it to PurchaseManager, and success
 * opens ChargeCurrencyCompletePopup.
 */
using UnityEngine;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class MoneyShopPopup : NGUIPopup
	{
		/// <summary>
		/// The mode selects the product list, the title and whether the balance labels get real
		/// values.
		/// </summary>
		public enum MoneyShopMode
		{
			GOLD,
			DIAMOND,
			BALL,
		}

		private MoneyShopMode shopMode;
		private MoneyProductData moneyProductData;

		/// <summary>
		/// Returns null when no product data was given, so the list is bound to null in that case.
		/// </summary>
		private List<Product> currentModeProducts
		{
			get {
				if (moneyProductData != null) {
					switch (shopMode) {
					case MoneyShopMode.GOLD:
						return moneyProductData.goldProducts;
					case MoneyShopMode.DIAMOND:
						return moneyProductData.diamondProducts;
					case MoneyShopMode.BALL:
						return moneyProductData.ballProducts;
					default:
						return null;
					}
				}
				return null;
			}
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/Sub_Bar/Btn_PurchaceList").onClick, OnClick_PurchaseList);
			EventDelegate.Add(Find<UIButton>("Info/Sub_Bar/Btn_Terms").onClick, OnClick_Terms);

			// OnCreateItem hooks each row's buy button with that row's GameObject captured.
			// OnClick_Buy then reads the Product from the row's DataHolder.
			Find<DataScrollPanel> ("Info/ProductList/ScrollView/Data").OnCreateItem = (go) => {
				EventDelegate.Add(UIUtils.Find<UIButton>(go, "Btn_Buy").onClick, () => {
					OnClick_Buy(go);
				});
			};
			Find<DataScrollPanel> ("Info/ProductList/ScrollView/Data").RenderItem = OnRender_ShopProduct;
		}
		
		protected override void OnShow()
		{
			var iconItemId = 0;
			var currentMoney = 0;
			var separateCostStr = string.Empty;		//유료/무료 재화 비용 설명
			var moneyAndBallShopTitle = string.Empty;

			// The data is rebound on every show, so reopening with another mode replaces the rows.
			Find<DataHolder>("Info/ProductList/ScrollView/Data").Data = currentModeProducts;
			Find("Info/Sub_Bar").SetActive (true);
			// The purchase-list button is hidden; its handler only shows a toast.
			Find ("Info/Sub_Bar/Btn_PurchaceList").SetActive (false);
			Find ("Info/Sub_Bar/Btn_Terms").SetActive (true);

			switch (shopMode) {
			case MoneyShopMode.DIAMOND:
				// BALL mode leaves iconItemId and currentMoney at 0 and the detail text empty.
				// Gold mode reuses the same paid/free format key as diamond mode.
				iconItemId = 10002;
				moneyAndBallShopTitle = Localization.Get ("charge_dia_main01");
				currentMoney = CommonData.user.diamond;
				separateCostStr = string.Format (Localization.Get ("charge_dia_text02"), CommonData.user.paidDiamond.ToString ("N0"), CommonData.user.freeDiamond.ToString ("N0"));
				break;
			case MoneyShopMode.GOLD:
				iconItemId = 10001;
				moneyAndBallShopTitle = Localization.Get ("charge_gold_main01");
				currentMoney = CommonData.user.gold;
				separateCostStr = string.Format (Localization.Get ("charge_dia_text02"), CommonData.user.paidGold.ToString ("N0"), CommonData.user.freeGold.ToString ("N0"));
				break;
			case MoneyShopMode.BALL:
				moneyAndBallShopTitle = Localization.Get ("charge_ball_main01");
				break;
			}

			Find<UILabel> ("Info/Title_Bar/Label").text = moneyAndBallShopTitle;

			SpriteStyles.CurrencyItemIcon (Find<UISprite> ("Info/UserMoney/CurrentMoneySprite"), iconItemId);
			Find<UILabel> ("Info/UserMoney/AmountLabel").text = currentMoney.ToString("N0");
			Find<UILabel> ("Info/UserMoney/AmountDetailLabel").text = separateCostStr;

			// Runs on every show, after the labels are filled.
			PurchaseManager.Instance.CheckIncompletePurchase ();
		}

		private void OnSyncUser()
		{
			// Recomputes only the balance labels with the same per-mode values as OnShow. In BALL
			// mode they become 0 and empty.
			int currentMoney = 0;
			var separateCostStr = string.Empty;		//유료/무료 재화 비용 설명

			switch (shopMode) {
			case MoneyShopMode.DIAMOND:
				currentMoney = CommonData.user.diamond;
				separateCostStr = string.Format (Localization.Get ("charge_dia_text02"), CommonData.user.paidDiamond.ToString ("N0"), CommonData.user.freeDiamond.ToString ("N0"));
				break;
			case MoneyShopMode.GOLD:
				currentMoney = CommonData.user.gold;
				separateCostStr = string.Format (Localization.Get ("charge_dia_text02"), CommonData.user.paidGold.ToString ("N0"), CommonData.user.freeGold.ToString ("N0"));
				break;
			}

			Find<UILabel> ("Info/UserMoney/AmountLabel").text = currentMoney.ToString("N0");
			Find<UILabel> ("Info/UserMoney/AmountDetailLabel").text = separateCostStr;
		}

		public PopupState Open(MoneyShopMode mode, MoneyProductData productData)
		{
			// OnShow reads both fields, so they are stored before ShowPopup.
			shopMode = mode;
			moneyProductData = productData;
			
			return ShowPopup();
		}

		private void OnRender_ShopProduct(GameObject go, System.Object value) {
			Product product = (Product)value;

			// A row whose product has no items is left untouched and keeps whatever it showed
			// before.
			if (product.itemList != null && product.itemList.Count > 0) {
				UIUtils.Find (go, "EventBadge").SetActive (!string.IsNullOrEmpty (product.stampType));

				if (!string.IsNullOrEmpty (product.stampType)) {
					UIUtils.Find<UISprite> (go, "EventBadge").spriteName = string.Format ("iconBadge_common_{0}", product.stampType.ToLower ());
				}

				// IAP rows show only the money price. Other rows show an item price, or the
				// previous/discount pair when priceItemDiscountAmount is positive, as in
				// ChargeBallConfirmPopup.
				if (product.purchaseMethod == PurchaseMethod.IAP) {
					UIUtils.Find (go, "Btn_Buy/IAPPriceLabel").SetActive (true);
					UIUtils.Find (go, "Btn_Buy/CurrencyPriceLabel").SetActive (false);
					UIUtils.Find (go, "Btn_Buy/PrevPriceLabel").SetActive (false);
					// The yen sign is prefixed to price formatted with thousands separators, e.g.
					// 1200 gives ￥1,200.
					UIUtils.Find<UILabel> (go, "Btn_Buy/IAPPriceLabel").text = string.Format ("￥{0}", product.price.ToString ("N0"));
				} else {
					UIUtils.Find (go, "Btn_Buy/IAPPriceLabel").SetActive (false);
					UIUtils.Find (go, "Btn_Buy/CurrencyPriceLabel").SetActive (product.priceItemDiscountAmount <= 0);
					UIUtils.Find (go, "Btn_Buy/PrevPriceLabel").SetActive (product.priceItemDiscountAmount > 0);

					if (product.priceItemDiscountAmount <= 0) {
						UIUtils.Find<UILabel> (go, "Btn_Buy/CurrencyPriceLabel").text = product.priceItemAmount.ToString ("N0");
						SpriteStyles.CurrencyItemIcon (UIUtils.Find<UISprite> (go, "Btn_Buy/CurrencyPriceLabel/Sprite"), product.priceItemId);
					} else {
						UIUtils.Find<UILabel> (go, "Btn_Buy/PrevPriceLabel").text = product.priceItemAmount.ToString ("N0");
						UIUtils.Find<UILabel> (go, "Btn_Buy/PrevPriceLabel/DiscountPriceLabel").text = product.salesPrice.ToString ("N0");
						SpriteStyles.CurrencyItemIcon (UIUtils.Find<UISprite> (go, "Btn_Buy/PrevPriceLabel/PriceSprite"), product.priceItemId);
					}
				}

				// A shopType that is neither GOLD nor DIAMOND hides both backgrounds.
				UIUtils.Find (go, "GoldBG").SetActive (product.shopType == ShopType.GOLD);
				UIUtils.Find (go, "DiaBG").SetActive (product.shopType == ShopType.DIAMOND);
				TextureStyles.MoneyShopProductTexture (UIUtils.Find<UITexture> (go, "ProductTexture"), product);
				// The amount shown includes the bonus, e.g. 1,000 + 200 shows 1,200. The bonus
				// line below then lists base and bonus separately.
				UIUtils.Find<UILabel> (go, "AmountLabel").text = string.Format (Localization.Get ("charge_dia_text03"), (product.itemList [0].amount + product.bonusAmount).ToString ("N0"));

				// The branches differ only in the colour tag put in front of the localized bonus
				// text.
				if (product.shopType == ShopType.DIAMOND) {
					UIUtils.Find<UILabel> (go, "BonusLabel").text = product.bonusAmount > 0 ? string.Format ("[FF4080FF]" + Localization.Get ("charge_dia_text04"), product.itemList [0].amount.ToString ("N0"), product.bonusAmount.ToString ("N0")) : string.Empty;	
				} else {
					UIUtils.Find<UILabel> (go, "BonusLabel").text = product.bonusAmount > 0 ? string.Format ("[FF6000FF]" + Localization.Get ("charge_dia_text04"), product.itemList [0].amount.ToString ("N0"), product.bonusAmount.ToString ("N0")) : string.Empty;
				}
			}
		}

		private void OnClick_PurchaseList() {
			NPBUIManager.Instance.Popup<ToastMessagePopup> ().Open ("common_preparing");
		}

		private void OnClick_Terms() {
			NPBUIManager.Instance.Popup<TermsOfUsePopup> ().Open ();
		}

		private void OnClick_Buy(GameObject go) {
			// The DataHolder on the row holds the Product assigned when the list was bound.
			var product = (Product)go.GetComponent<DataHolder>().Data;
			PurchaseManager.Instance.BuyProduct (product, SuccessBuyProduct, FailBuyProduct);
		}

		private void SuccessBuyProduct(object result) {
			// Only a PurchaseResult opens the completion popup; any other object is logged as an
			// error.
			if (result is PurchaseResult) {
				NPBUIManager.Instance.Popup<ChargeCurrencyCompletePopup> ().Open((PurchaseResult)result);
			} else {
				Debug.LogError ("PurchaseResult is wrong");
			}
		}

		private void FailBuyProduct() {
		}
	}
}
