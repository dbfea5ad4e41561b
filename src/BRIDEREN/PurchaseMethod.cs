/*
 * Lists payment kinds from 0. NONE is 0, so the default value is NONE.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum PurchaseMethod
	{
		NONE,
		IAP,
		GOLD,
		DIAMOND,
		BALL,
		BALL_CHARGE_TICKET,
		EVENT_COIN,
		SP,
		LP,
		MIXER_COIN,
		CLAN_POINT,
		CLAN_GOLD,
		CLAN_DIA,
		CLAN_BALL,
	}
}
