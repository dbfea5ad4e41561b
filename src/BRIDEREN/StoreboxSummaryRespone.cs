using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Reply of POST /players/storebox/summary?action=read.
	/// </summary>
	public class StoreboxSummaryRespone {

		[JsonProperty("npl")]
		public bool newPlayer;

		[JsonProperty("spc")]
		public int storePlayerCount;
	}
}
