/*
 * Data classes for team and title responses, mapped from short JSON keys, plus helpers for team
 * origins. Each TeamOrigin enum field can carry a TeamOriginAttribute. The extension methods find
 * it by reflection on the field named after the value and return one of its settings. When the
 * field has no attribute, most of them fall back to null, an empty string or int.MaxValue. Uniform
 * sprite names and helmet colors come from fixed switches instead.
 */
using System;
using System.Collections.Generic;
using Valvador.LitJson;
using Valvador.SSData;
using UnityEngine;

namespace BRIDEREN {

	public class Team {

		[JsonProperty("uid")]
		public long userId;

		[JsonProperty("nme")]
		public string name;

		[JsonProperty("bse")]
		public Prefecture prefecture = Prefecture.NONE;

		[JsonProperty("ptm")]
		public TeamOrigin? preferedTeam;

		[JsonProperty("lvl")]
		public int level;

		[JsonProperty("mlv")]
		public int maxTeamLevel;

		[JsonProperty("apw")]
		public int aiPower;

		[JsonProperty("tps")]
		public Dictionary<LineupType, int> teamPowers;

		[JsonProperty("exp")]
		public int currentExp;

		[JsonProperty("sve")]
		public int savedExp;

		[JsonProperty("spt")]
		public int skillPoint;

		[JsonProperty("eid")]
		public long emblemId;

		/// <summary>
		/// Without a teamPowers map, the single aiPower value is returned for every lineup type.
		/// With a map, a type missing from it gives 0.
		/// </summary>
		public int GetTeamPower(LineupType type) => teamPowers != null ? (teamPowers.TryGetValue(type, out int power) ? power : 0) : aiPower;
	}

	public class TeamLineupResponse {

		public Team team;

		public Lineup lineup;

		public List<Player> players;

		public Dictionary<long, PlayerStats> playerStats;

		public int aiTeamBuff;

		public Clan clan;

		public string friendAuthId;

		public List<EmblemItem> emblems;
	}

	/// <summary>
	/// Restricted to fields, so it marks TeamOrigin enum members, which TeamOriginExtensions then
	/// reads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class TeamOriginAttribute : Attribute {

		public League League;

		public string FullName;

		public string ShortName;

		public string SpriteName;

		public int SortOrder;

		public string AbbName;

		public string EmblemSSName;

		public int Year;

		public int Win;
	}

	public static class TeamOriginExtensions {

		/// <summary>
		/// Finds the enum field by the value's name and returns its attribute, or null when the
		/// field carries none.
		/// </summary>
		private static TeamOriginAttribute GetAttribute(TeamOrigin team) =>
			Attribute.GetCustomAttribute(typeof(TeamOrigin).GetField(team.ToString()), typeof(TeamOriginAttribute)) as TeamOriginAttribute;

		public static League GetLeague(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr.League;
		}

		public static string GetLocalizedName(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			// ShortName holds a localization key, so the returned text comes from
			// Localization.Get.
			return attr == null ? null : Localization.Get(attr.ShortName);
		}

		public static string GetFullName(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr == null ? null : attr.FullName;
		}

		public static string GetShortName(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr == null ? null : Localization.Get(attr.ShortName);
		}

		public static string GetAbbName(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			// With no attribute this returns an empty string rather than null, unlike the name
			// getters above.
			return attr == null ? string.Empty : Localization.Get(attr.AbbName);
		}

		public static string GetSpriteName(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr == null ? null : attr.SpriteName;
		}

		public static int GetSortOrder(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			// int.MaxValue for a team without an attribute pushes it to the end of an ascending
			// sort.
			return attr == null ? int.MaxValue : attr.SortOrder;
		}

		public static int GetYear(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr == null ? int.MaxValue : attr.Year;
		}

		public static int GetWin(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr == null ? int.MaxValue : attr.Win;
		}

		public static string GetEmblemSSName(this TeamOrigin team) {
			TeamOriginAttribute attr = GetAttribute(team);
			return attr == null ? null : attr.EmblemSSName;
		}

		public static string GetUniformName(this TeamOrigin team, HomeAway homeAway) {
			// AWAY gives the suffix away, and every other HomeAway value gives home. A team with
			// no case here yields, for example, Uniform_default_home.
			string uniformName = homeAway == HomeAway.AWAY ? "away" : "home";
			switch (team) {
				case TeamOrigin.YOMIURI_GIANTS: return "Uniform_giants_" + uniformName;
				case TeamOrigin.CHUNICHI_DRAGONS: return "Uniform_dragons_" + uniformName;
				case TeamOrigin.HANSHIN_TIGERS: return "Uniform_tigers_" + uniformName;
				case TeamOrigin.TOKYO_YAKULT_SWALLOWS: return "Uniform_swallows_" + uniformName;
				case TeamOrigin.HIROSHIMA_TOYO_CARP: return "Uniform_carp_" + uniformName;
				case TeamOrigin.YOKOHAMA_DENA_BAYSTARS: return "Uniform_baystars_" + uniformName;
				case TeamOrigin.SAITAMA_SEIBU_LIONS: return "Uniform_lions_" + uniformName;
				case TeamOrigin.FUKUOKA_SOFTBANK_HAWKS: return "Uniform_hawks_" + uniformName;
				case TeamOrigin.CHIBA_LOTTE_MARINES: return "Uniform_marines_" + uniformName;
				case TeamOrigin.HOKKAIDO_NIPPONHAM_FIGHTERS: return "Uniform_fighters_" + uniformName;
				case TeamOrigin.ORIX_BUFFALOES: return "Uniform_buffaloes_" + uniformName;
				case TeamOrigin.TOHOKU_RAKUTEN_GOLDEN_EAGLES: return "Uniform_eagles_" + uniformName;
				default: return "Uniform_default_" + uniformName;
			}
		}

		public static Color32 GetHelmetColor(this TeamOrigin team) {
			// Five teams have their own helmet color, and every other team falls back to the
			// default color.
			switch (team) {
				case TeamOrigin.CHUNICHI_DRAGONS: return new Color32(36, 54, 166, 255);
				case TeamOrigin.TOKYO_YAKULT_SWALLOWS: return new Color32(36, 50, 76, 255);
				case TeamOrigin.HIROSHIMA_TOYO_CARP: return new Color32(160, 10, 20, 255);
				case TeamOrigin.YOKOHAMA_DENA_BAYSTARS: return new Color32(30, 60, 200, 255);
				case TeamOrigin.TOHOKU_RAKUTEN_GOLDEN_EAGLES: return new Color32(150, 0, 0, 255);
				default: return new Color32(10, 10, 10, 255);
			}
		}
	}

	public class Title {

		[JsonProperty("titId")]
		public long titleId;

		[JsonProperty("lv")]
		public int level;

		[JsonProperty("iu")]
		public string imageUrl;

		[JsonProperty("hdr")]
		public string header;

		[JsonProperty("tit")]
		public string title;

		[JsonProperty("titdsc")]
		public string titleDescription;

		[JsonProperty("adt")]
		public DateTime acquiredDtm;

		[JsonProperty("new")]
		public bool newTitle;
	}

	public class TitleList {

		public int titleCount;

		public List<Title> titles;
	}
}
