/*
 * Lists product kinds numbered from 1, so 0 matches no member.
 */
namespace BRIDEREN
{
	public enum ProductType
	{
		CURRENCY = 1,
		ITEM,
		PACKAGE,
		MONTH,
		GACHA,
		ONCE
	}
}
