/*
 * A list of Item plus a text string, read from the JSON keys itm and txt.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class CouponRedeemResult
	{
        [Valvador.LitJson.JsonProperty("itm")]
		public List<Item> items;

		[Valvador.LitJson.JsonProperty("txt")]
		public string text;
	}
}
