/*
 * Runner names the batter-runner and three bases. Runners packs the occupied bases as bit flags,
 * so B_12 = B_1 | B_2 = 3 and B_123 = 7.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum Runner
	{
		BR,
		B1,
		B2,
		B3
	}
	[Flags]
	public enum Runners
	{
		NONE = 0,
		/// <summary>
		/// A Runner base b maps to flag 1 &lt;&lt; (b - 1), so B3 = 3 gives 4 = B_3. Each
		/// localization passes the base numbers it names as arguments.
		/// </summary>
		[Localization("common_Base01", 1)]B_1 = 1,
		[Localization("common_Base01", 2)]B_2 = 2,
		[Localization("common_Base01", 3)]B_3 = 4,
		[Localization("common_Base02", 1, 2)]B_12 = 3,
		[Localization("common_Base02", 1, 3)]B_13 = 5,
		[Localization("common_Base02", 2, 3)]B_23 = 6,
		[Localization("common_Base03")]B_123 = 7,
	}
}
