/*
 * Holds separate batter and pitcher buffs, each an ability type paired with an integer ability
 * value.
 */
namespace BRIDEREN
{
	public class PlayerAbilityBuff
	{
		[Valvador.LitJson.JsonProperty("bgt")]
		public PlayerAbilityType batterBuffGrowthType;

		[Valvador.LitJson.JsonProperty("bba")]
		public int batterBuffAbility;

		[Valvador.LitJson.JsonProperty("pgt")]
		public PlayerAbilityType pitcherBuffGrowthType;

		[Valvador.LitJson.JsonProperty("pba")]
		public int pitcherBuffAbility;
	}
}
