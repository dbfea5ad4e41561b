/*
 * Settings for a simulated game. They cover tactic points, per-tactic ability buffs and bonus
 * points for offense and defense, limits on the player-power debuff, and a tactic timeout. The
 * lookup methods return null or 0 when a dictionary or its entry is missing. CalcPlayerPowerDebuff
 * turns a power gap into a penalty that is never positive.
 */
using System.Collections.Generic;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN
{
	public class SimulationGameSetting
	{
		[JsonProperty("rtp")]
		public int restTacticPoint;

		/// <summary>
		/// Dictionaries keyed by tactic enum; the JsonEnum option controls how those keys are read.
		/// </summary>
		[JsonProperty("otb")]
		[JsonEnum(Option = JsonEnumOptions.UseAlias)]
		public Dictionary<OffensiveTactics, PlayerAbility> offensiveTacticBuff;

		[JsonProperty("dtb")]
		[JsonEnum(Option = JsonEnumOptions.UseAlias)]
		public Dictionary<DefensiveTactics, PlayerAbility> defensiveTacticBuff;

		[JsonProperty("obo")]
		[JsonEnum(Option = JsonEnumOptions.UseAlias)]
		public Dictionary<OffensiveTactics, int> offensiveTacticBonus;

		[JsonProperty("dbo")]
		[JsonEnum(Option = JsonEnumOptions.UseAlias)]
		public Dictionary<DefensiveTactics, int> defensiveTacticBonus;

		// DBデータで管理
        [JsonProperty("tpt")]
		public int tacticPoint = 5;

        [JsonProperty("xtp")]
		public int maxTacticPoint = 15;

        [JsonProperty("mii")]
		public int minInterruptionIndex = 15;

        [JsonProperty("dbf")]
		public double ppDebuffFactor = 0.00014285714285714287;

        [JsonProperty("mdb")]
		public double maxPpDebuff = 0.4;

		[JsonProperty("tto")]
		public int tacticTimeout = 6000;


		/// <summary>
		/// Null when the buff map is absent or has no entry for the tactic.
		/// </summary>
		public PlayerAbility GetTacticBuff(OffensiveTactics tactic)
		{
			PlayerAbility buff = null;
			if (offensiveTacticBuff != null)
			{
				offensiveTacticBuff.TryGetValue(tactic, out buff);
			}

			return buff;
		}

		public PlayerAbility GetTacticBuff(DefensiveTactics tactic)
		{
			PlayerAbility buff = null;
			if (defensiveTacticBuff != null)
			{
				defensiveTacticBuff.TryGetValue(tactic, out buff);
			}

			return buff;
		}

		/// <summary>
		/// TryGetValue leaves 0 for a missing tactic, and an absent map also gives 0.
		/// </summary>
		public int GetTacticBonusPoint(OffensiveTactics tactic)
		{
			int buff = 0;
			if (offensiveTacticBonus != null)
			{
				offensiveTacticBonus.TryGetValue(tactic, out buff);
			}
			return buff;
		}

		public int GetTacticBonusPoint(DefensiveTactics tactic)
		{
			int buff = 0;
			if (defensiveTacticBonus != null)
			{
				defensiveTacticBonus.TryGetValue(tactic, out buff);
			}
			return buff;
		}

		/// <summary>
		/// Scales the power gap by ppDebuffFactor and clamps it to [-maxPpDebuff, 0]. Only a weaker
		/// player is penalized: a positive product becomes 0, and a product of -0.6 becomes -0.4
		/// with maxPpDebuff at 0.4.
		/// </summary>
		public float CalcPlayerPowerDebuff(int playerPower, int enemyPlayerPower)
		{
			return Mathf.Clamp(
				(float)ppDebuffFactor * (playerPower - enemyPlayerPower),
				(float)-maxPpDebuff,
				0.0f);
		}

		public float CalcPlayerPowerDebuff(IngamePlayer player, IngamePlayer enemy)
		{
			return CalcPlayerPowerDebuff(player.playerPower, enemy.playerPower);
		}
	}
}
