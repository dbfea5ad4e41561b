/*
 * A titled list of Item objects read from JSON.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class OntimeEvent
	{
		[Valvador.LitJson.JsonProperty("tit")]
		public string title;

		[Valvador.LitJson.JsonProperty("its")]
		public List<Item> items;
	}
}
