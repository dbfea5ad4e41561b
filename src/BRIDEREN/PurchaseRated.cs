/*
 * Lists three purchase rating values, numbered 0 to 2 in order.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum PurchaseRated
	{
		G,
		R19,
		R20
	}
}
