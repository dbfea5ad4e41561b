/*
 * Groups one player with four PlayerRecord sets kept apart by source.
 */
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN {
	public class PlayerDetailData {
		public Player player;
		public PlayerRecord originRecord;
		public PlayerRecord singleRecord;
		public PlayerRecord rankingRecord;
		public PlayerRecord clanBattleRecord;

	}
}
