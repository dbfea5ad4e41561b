/*
 * Request data naming the material type and the player used as material in a limit pass.
 */
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {

	public class PlayerLimitPassParam  {

		// 素材選択タイプ
		[JsonProperty("mtp")]
		public PlayerLimitPassMaterialType materialType;

		// 素材にする選手ID
		[JsonProperty("mpi")]
		public long materialPlayerId;
		
	}
}
