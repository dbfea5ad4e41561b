/*
 * Plain data classes for achievements: a top-level listing of categories, user progress entries
 * and a string list, result shapes for claiming one reward or all rewards, and the catalog entries
 * they nest. A UserAchievement wraps an Achievement, which points to its AchievementCategory,
 * AchievementDetailCategory and reward Item, so one entry carries everything needed to show it.
 */
using Valvador;
using Valvador.LitJson;
using System;
using System.Collections.Generic;

namespace BRIDEREN
{
	/// <summary>
	/// Unlike the entity classes below, the fields of this and the other result wrappers carry no
	/// JsonProperty key.
	/// </summary>
	public class AchievementTop
	{
		public List<AchievementCategory> achievementCategory;
		public List<UserAchievement> achievement;
		public List<string> achievementSns;
	}

	public class AchievementReceivedAllResult
	{
		public List<AchievementCategory> achievementCategory;
		public List<UserAchievement> achievement;
		public List<Item> achievedItems;
	}
	
	public class AchievementCategory
	{
		[JsonProperty("id")]
		public int id;

		[JsonProperty("nme")]
		public string name;

		[JsonProperty("tit")]
		public string title;

		[JsonProperty("nac")]
		public bool newAchieved; // 새로배출된 업적
	}

	/// <summary>
	/// Carries the achievement just rewarded, the one after it and the refreshed category list.
	/// </summary>
	public class AchievementRewardResult
	{
		public UserAchievement userAchievement;
		public UserAchievement userNextAchievement;
		public List<AchievementCategory> achievementCategory;
	}

	public class UserAchievement
	{
		[JsonProperty("vlu")]
		public int value;

		[JsonProperty("acd")]
		public bool achieved;

		/// <summary>
		/// Nullable, so an entry can hold no achieve time or reward time.
		/// </summary>
		[JsonProperty("adt")]
		public DateTime? achieveDtm;

		[JsonProperty("rdt")]
		public DateTime? rewardDtm;

		[JsonProperty("ach")]
		public Achievement achievement;
	}

	public class Achievement
    {
		[JsonProperty("avl")]
        public int achieveValue;
		[JsonProperty("aat")]
        public bool appleAchievement;
		[JsonProperty("aai")]
        public string appleAchievementId;
		[JsonProperty("amc")]
        public AchievementCategory category;
		[JsonProperty("ctt")]
        public string contentText;
		[JsonProperty("cty")]
        public string contentType;
		[JsonProperty("gat")]
        public bool googleAchievement;
		[JsonProperty("gai")]
        public string googleAchievementId;
		[JsonProperty("id")]
        public int id;
		[JsonProperty("lvl")]
        public int level;
		[JsonProperty("nid")]
        public int nextId;
		[JsonProperty("rit")]
        public Item rewardItem;
		[JsonProperty("tit")]
        public string title;
		[JsonProperty("val")]
        public bool valueAccumulating;
		[JsonProperty("lur")]
		public string linkUrl;
		[JsonProperty("adc")]
        public AchievementDetailCategory achievementDetailCategory;
    }

	public class AchievementDetailCategory
	{
		[JsonProperty("id")]
		public int id;

		[JsonProperty("nam")]
		public string name;
	}
}
