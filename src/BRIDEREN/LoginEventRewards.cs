/*
 * Login event data read from JSON: an image name, today's reward, a start and end time, and a list
 * of per-day LoginEventReward entries.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class LoginEventRewards
	{
        [Valvador.LitJson.JsonProperty("imn")]
		public string imageName;

		[Valvador.LitJson.JsonProperty("trw")]
		public int todayReward;

		/// <summary>
		/// Unlike EventBanner, these times are parsed as DateTime values.
		/// </summary>
		[Valvador.LitJson.JsonProperty("std")]
		public DateTime startDtm;

		[Valvador.LitJson.JsonProperty("end")]
		public DateTime endDtm;

		[Valvador.LitJson.JsonProperty("rwd")]
		public List<LoginEventReward> rewards;
	}

	[Serializable]
	public class LoginEventReward
	{
		/// <summary>
		/// Same shape as DailyAttendanceReward: day, ItemType, id and amount.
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
