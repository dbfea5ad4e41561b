/*
 * Tracks a guide made of flag steps and its reward. CompleteCount counts four of the six flags
 * against maxCount, and the state properties then split on whether rewardDtm is set.
 * SetState_ReciveReward sets those four flags and rewardDtm so the guide reads as Clear.
 * PromoteGuideReward and PromoteGuideApplyRespone carry reply data.
 */
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	[Serializable]
	public class PromoteGuide
	{
		[Valvador.LitJson.JsonProperty("ste")]
		public bool storedExp;

		[Valvador.LitJson.JsonProperty("psk")]
		public bool playerSkill;

		[Valvador.LitJson.JsonProperty("ptr")]
		public bool playerTraining;

		[Valvador.LitJson.JsonProperty("lmp")]
		public bool limitPass;

		[Valvador.LitJson.JsonProperty("mxr")]
		public bool mixer;

		[Valvador.LitJson.JsonProperty("psb")]
		public bool playerSkillBlockMixer;

		[Valvador.LitJson.JsonProperty("rwd")]
		public DateTime? rewardDtm;

		[Valvador.LitJson.JsonProperty("tit")]
		public string title;

		[Valvador.LitJson.JsonProperty("rit")]
		public Item rewardIem;

		/// <summary>
		/// Defaults to 4, which is the most CompleteCount can return.
		/// </summary>
		public int maxCount = 4;

		public bool State_Ing {
			get
			{
				return CompleteCount < maxCount;
			}
		}

		public bool State_Complete {
			get
			{
				// Complete means all counted flags are set but rewardDtm is still null; e.g. four
				// flags true and no date.
				return (rewardDtm == null && CompleteCount >= maxCount);
			}
		}

		public bool State_Clear {
			get
			{
				// Clear needs both a reward date and a full count.
				return (rewardDtm != null && CompleteCount >= maxCount);
			}
		}

		public int CompleteCount {
			get
			{
				int num = 0;
				// mixer and playerSkillBlockMixer are not counted here.
				if (storedExp)
				{
					num++;
				}
				if (playerSkill)
				{
					num++;
				}
				if (playerTraining)
				{
					num++;
				}
				if (limitPass)
				{
					num++;
				}
				return num;
			}
		}

		public void SetState_ReciveReward()
		{
			storedExp = (playerSkill = (playerTraining = (limitPass = true)));
			// default(DateTime) assigned to a nullable is not null, so once the flags are set this
			// alone makes State_Clear true.
			rewardDtm = default(DateTime);
		}
	}

	[Serializable]
	public class PromoteGuideReward
	{
		[Valvador.LitJson.JsonProperty("pls")]
		public List<Player> player;

		[Valvador.LitJson.JsonProperty("mps")]
		public List<Player> materialPlayer;

		[Valvador.LitJson.JsonProperty("trs")]
		public TrainingResult trainingResult;

		[Valvador.LitJson.JsonProperty("psk")]
		public PlayerSkill playerSkill;

		[Valvador.LitJson.JsonProperty("ebs")]
		public List<PlayerSkillBlockStatus> equipBlockStatus;

		[Valvador.LitJson.JsonProperty("mbs")]
		public List<PlayerSkillBlockStatus> mixBlockStatus;

		[Valvador.LitJson.JsonProperty("mir")]
		public PlayerSkillBlock mixResult;

		[Valvador.LitJson.JsonProperty("exp")]
		public int exp;
	}

	public class PromoteGuideApplyRespone
	{
		public Player player;

		public List<PlayerSkillBlockStatus> status;
	}
}
