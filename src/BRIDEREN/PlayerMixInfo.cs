/*
 * Mix settings per PlayerGrade, read from JSON. PlayerMixInfos holds one PlayerMixInfoDetail per
 * grade, maps a grade to its detail and treats a missing detail as closed. Each detail lists
 * PlayerMixInfo entries and can find the smallest material among those flagged upperGradeFactor.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class PlayerMixInfo
	{
		[Valvador.LitJson.JsonProperty("grd")]
		public PlayerGrade grade;

		[Valvador.LitJson.JsonProperty("mtc")]
		public int material;

		[Valvador.LitJson.JsonProperty("ugf")]
		public bool upperGradeFactor;
	}

	[Serializable]
	public class PlayerMixInfoDetail
	{
		[Valvador.LitJson.JsonProperty("mif")]
		public List<PlayerMixInfo> mixInfo;

		[Valvador.LitJson.JsonProperty("evf")]
		public bool eventFlag;

		/// <summary>
		/// Returns 0 when mixInfo is null or no entry is flagged; e.g. flagged materials 5, 3 and 8
		/// give 3.
		/// </summary>
		public int FindFirstUpgradeGradeFactor()
		{
			if (mixInfo != null)
			{
				List<PlayerMixInfo> list = mixInfo.FindAll((PlayerMixInfo p) => p.upperGradeFactor);
				if (list.Count > 0)
				{
					// Sorts the new list returned by FindAll, so mixInfo itself keeps its order.
					list.Sort((PlayerMixInfo x, PlayerMixInfo y) => x.material.CompareTo(y.material));
					return list[0].material;
				}
			}
			return 0;
		}
	}

	[Serializable]
	public class PlayerMixInfos
	{
		[Valvador.LitJson.JsonProperty("ngm")]
		public PlayerMixInfoDetail nGradeMixInfo;

		[Valvador.LitJson.JsonProperty("rgm")]
		public PlayerMixInfoDetail rGradeMixInfo;

		[Valvador.LitJson.JsonProperty("srg")]
		public PlayerMixInfoDetail srGradeMixInfo;

		[Valvador.LitJson.JsonProperty("ssg")]
		public PlayerMixInfoDetail ssrGradeMixInfo;

		[Valvador.LitJson.JsonProperty("ugm")]
		public PlayerMixInfoDetail urGradeMixInfo;

		/// <summary>
		/// Any grade other than the five listed returns null, which the public methods read as
		/// closed, 0 or false.
		/// </summary>
		private PlayerMixInfoDetail GetMixInfoDetail(PlayerGrade grade)
		{
			switch (grade)
			{
			case PlayerGrade.NORMAL:
				return nGradeMixInfo;
			case PlayerGrade.RARE:
				return rGradeMixInfo;
			case PlayerGrade.S_RARE:
				return srGradeMixInfo;
			case PlayerGrade.SS_RARE:
				return ssrGradeMixInfo;
			case PlayerGrade.U_RARE:
				return urGradeMixInfo;
			default:
				return null;
			}
		}

		public int FindFirstUpgradeGradeFactor(PlayerGrade grade)
		{
			PlayerMixInfoDetail mixInfoDetail = GetMixInfoDetail(grade);
			if (mixInfoDetail != null)
			{
				return mixInfoDetail.FindFirstUpgradeGradeFactor();
			}
			return 0;
		}

		public bool IsOpen(PlayerGrade grade)
		{
			// A grade is open only when its detail field is non-null.
			return GetMixInfoDetail(grade) != null;
		}

		public bool IsEvent(PlayerGrade grade)
		{
			// Falls back to false for a grade that has no detail.
			PlayerMixInfoDetail mixInfoDetail = GetMixInfoDetail(grade);
			if (mixInfoDetail != null)
			{
				return mixInfoDetail.eventFlag;
			}
			return false;
		}
	}
}
