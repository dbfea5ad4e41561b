/*
 * Lists five shop reward kinds. NORMAL is 0 and thus the default.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum ShopRewardType
	{
		NORMAL,
		FIRST,
		DAILY,
		BONUS,
		EVENT
	}
}
