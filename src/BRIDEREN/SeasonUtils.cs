using System;
using Tsumugi;

namespace BRIDEREN {
	public static class SeasonUtils {
		private static YearAttribute GetYearAttribute(Season season) {
			return Attribute.GetCustomAttribute(typeof(Season).GetField(season.ToString()), typeof(YearAttribute)) as YearAttribute;
		}

		/// <summary>
		/// The TextAttribute of the season, e.g. "2020 S1".
		/// </summary>
		public static string GetText(this Season season) {
			return TextAttribute.GetText(season);
		}

		public static int GetYear(this Season season) {
			return GetYearAttribute(season).Year;
		}

		/// <summary>
		/// The half of the year, 1 or 2.
		/// </summary>
		public static int GetSeason(this Season season) {
			return GetYearAttribute(season).Season;
		}

		/// <summary>
		/// Sprite name of the season mark, "{year}s{half}" as the card textures name it, e.g. "2020s1".
		/// </summary>
		public static string GetSprite(this Season season) {
			return string.Format("{0}s{1}", GetYear(season), GetSeason(season));
		}
	}
}
