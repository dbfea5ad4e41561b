/*
 * Transcendence costs read from JSON: a map from an int key to the material player count, ticket
 * cost and gold cost, plus the user's ticket amount.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class TranscendenceMaterialContainer
	{
		[Valvador.LitJson.JsonProperty("mtm")]
		public Dictionary<int, TranscendenceMaterial> materialMap;

		[Valvador.LitJson.JsonProperty("utm")]
		public int userTicketAmount;
	}

	[Serializable]
	public class TranscendenceMaterial
	{
		[Valvador.LitJson.JsonProperty("mpc")]
		public int materialPlayerCount;

		[Valvador.LitJson.JsonProperty("tct")]
		public int ticketCost;

		[Valvador.LitJson.JsonProperty("gct")]
		public int goldCost;
	}
}
