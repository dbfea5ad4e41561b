/*
 * Pairs a stat type with its leader, matching one entry of the topPlayers dictionaries.
 */
namespace BRIDEREN
{
    public class TopPlayerData
    {

		public PlayerStatType type;


		public StatTopPlayer stats;

	}
}
