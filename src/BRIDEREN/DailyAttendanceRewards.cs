/*
 * Attendance data read from JSON: a receiving flag, today's reward as an int, and one
 * DailyAttendanceReward per day.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class DailyAttendanceRewards
	{
		[Valvador.LitJson.JsonProperty("rcv")]
		public bool receiving;

		[Valvador.LitJson.JsonProperty("tdr")]
		public int todayReward;

		[Valvador.LitJson.JsonProperty("rwd")]
		public List<DailyAttendanceReward> rewards;
	}

	[Serializable]
	public class DailyAttendanceReward
	{
		/// <summary>
		/// Each reward gives its day, an ItemType enum value, an item id and an amount.
		/// </summary>
		[Valvador.LitJson.JsonProperty("day")]
		public int day;

		[Valvador.LitJson.JsonProperty("typ")]
		public ItemType type;

		[Valvador.LitJson.JsonProperty("id")]
		public int id;

		[Valvador.LitJson.JsonProperty("amt")]
		public int amount;
	}
}
