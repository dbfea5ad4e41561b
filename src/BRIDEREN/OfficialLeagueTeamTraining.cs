/*
 * Holds the training point budgets for batters and pitchers, a total ability limit, the reset
 * cost, and the trained ability values.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
	public class OfficialLeagueTeamTraining
	{

		[JsonProperty("btp")]
		public int batterTrainingAblePoint;

		[JsonProperty("ptp")]
		public int pitcherTrainingAblePoint;

		[JsonProperty("tal")]
		public int totalAbilityLimit;

		[JsonProperty("trc")]
		public int trainingResetCost;

		[JsonProperty("tab")]
		public PlayerAbility trainingAbility;
	}
}
