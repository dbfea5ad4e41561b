/*
 * Reports a completed currency charge. Two Open overloads reduce a Product or a PurchaseResult to
 * an item id and an amount, and the int overload fills the icon and amount labels. When the stored
 * useCurrency is gold, it also shows a paid/free cost line. useCurrency is set before delegating,
 * so calling the int overload directly reuses the last stored value.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN {
public class ChargeCurrencyCompletePopup : NGUIPopup {
	Currency useCurrency;

	public PopupState Open(Product product)
	{
		// Product purchases carry no spending currency, so the cost line stays hidden. The amount
		// adds the bonus, e.g. 100 + 20 shows 120.
		useCurrency = null;
		return Open (product.itemList [0].id, product.itemList [0].amount + product.bonusAmount);
	}

	public PopupState Open(PurchaseResult purchaseResult)
	{
		var itemId = 0;
		var itemAmount = 0;
		if (purchaseResult != null && purchaseResult.receivedItems != null) {
			// Amounts are summed across all received items, while the icon uses the last item's
			// id. A null result or list gives id 0 and amount 0.
			for (var i = 0; i < purchaseResult.receivedItems.Count; i++) {
				itemId = purchaseResult.receivedItems [i].id;
				itemAmount += purchaseResult.receivedItems [i].amount;
			}
		}
		useCurrency = purchaseResult != null ? purchaseResult.useCurrency : null;
		return Open (itemId, itemAmount);
	}

	public PopupState Open(int itemId, int amount)
	{
		SpriteStyles.ChargeCompleteCurrencyItemIcon (Find<UISprite> ("Info/CurrencySprite"), itemId);
		Find<UILabel> ("Info/AmountLabel").text = amount.ToString ("N0");
		
		// The cost line is active only for gold spending, and its text is written only in that
		// case.
		Find ("Info/GetCostLabel").SetActive (useCurrency != null && useCurrency.currencyType == CurrencyType.GOLD);

		if (useCurrency != null && useCurrency.currencyType == CurrencyType.GOLD) {
			Find<UILabel> ("Info/GetCostLabel").text = string.Format (Localization.Get ("charge_gold_separate_cost"), useCurrency.paidAmount.ToString ("N0"), useCurrency.freeAmount.ToString ("N0"));
		}

		return ShowPopup ();
	}
}
}
