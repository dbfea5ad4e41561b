using System;

namespace Tsumugi {
	/// <summary>
	/// Year and half (1 or 2) of a Season member.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class YearAttribute : Attribute {
		public int Year { get; private set; }
		public int Season { get; private set; }

		public YearAttribute(int year, int season) {
			Year = year;
			Season = season;
		}
	}
}
