/*
 * Lists shop kinds numbered from 1 up to CLAN_ITEM at 10.
 */
namespace BRIDEREN
{
	public enum ShopType
	{
		DIAMOND = 1,
		BALL,
		GOLD,
		SHOP_ITEM,
		SHOP_EVENT,
		SHOP_PACKAGE,
		GACHA_NORMAL,
		GACHA_SEASON,
		GACHA_MILEAGE,
		CLAN_ITEM
	}
}
