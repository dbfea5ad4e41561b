using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// Body of POST /players?action=training: the step to train with either material players and
	/// tickets, or, for a retraining, the cost type.
	/// </summary>
	public class TrainingParam {

		[JsonProperty("tpi")]
		public long targetPlayerId;

		[JsonProperty("stp")]
		public int step;

		[JsonProperty("mpi")]
		public List<long> materialPlayerIds;

		[JsonProperty("tct")]
		public int ticketCount;

		[JsonProperty("cst")]
		public TrainingCostType? costType;
	}
}
