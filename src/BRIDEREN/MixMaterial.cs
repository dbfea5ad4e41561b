/*
 * Mix costs read from JSON: a map from PlayerGrade to the ticket and gold cost at that grade, plus
 * the user's ticket amount.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class MixMaterialContainer
	{
		[Valvador.LitJson.JsonProperty("mtm")]
		public Dictionary<PlayerGrade, MixMaterial> materialMap;

		[Valvador.LitJson.JsonProperty("utm")]
		public int userTicketAmount;
	}

	[Serializable]
	public class MixMaterial
	{
		[Valvador.LitJson.JsonProperty("tct")]
		public int ticketCost;

		[Valvador.LitJson.JsonProperty("gct")]
		public int goldCost;
	}
}
