/*
 * Lists three skin colour values, from WHITE at 0 to BLACK at 2.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum SkinColor
	{
		WHITE,
		YELLOW,
		BLACK
	}
}
