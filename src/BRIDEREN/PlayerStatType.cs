/*
 * Names each player statistic the game can show and, through attributes, gives its side
 * (isBatter), a page number, a field name string and a localization key. Batter members come
 * first, then pitcher members from ERA onward. Each filled page holds five stats per side; for
 * example, batter page 1 is BA, B_G, PA, AB and H. Values follow declaration order (BA = 0, R =
 * 19, ERA = 20, WHIP = 42), so a new member belongs at the end, because inserting one mid-list
 * renumbers every later member.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum PlayerStatType
	{
		[PlayerStatTypeInfo(isBatter = true, page = 1, fieldName = "ba"), Localization("League_Record_common_text13")]
		BA,
		[PlayerStatTypeInfo(isBatter = true, page = 1, fieldName = "g"), Localization("League_Record_common_text04")]
		B_G,
		[PlayerStatTypeInfo(isBatter = true, page = 1, fieldName = "pa"), Localization("League_Record_common_text16")]
		PA,
		[PlayerStatTypeInfo(isBatter = true, page = 1, fieldName = "ab"), Localization("League_Record_common_text17")]
		AB,
		[PlayerStatTypeInfo(isBatter = true, page = 2, fieldName = "h2"), Localization("League_Record_common_text19")]
		H2,
		[PlayerStatTypeInfo(isBatter = true, page = 2, fieldName = "h3"), Localization("League_Record_common_text20")]
		H3,
		[PlayerStatTypeInfo(isBatter = true, page = 2, fieldName = "hr"), Localization("League_Record_common_text11")]
		HR,
		[PlayerStatTypeInfo(isBatter = true, page = 2, fieldName = "rbi"), Localization("League_Record_common_text21")]
		RBI,
		[PlayerStatTypeInfo(isBatter = true, page = 3, fieldName = "so"), Localization("League_Record_common_text22")]
		B_SO,
		/// <summary>
		/// BB and P_BB share one localization key, as B_HBP and P_HBP do and B_G and P_G do, so one
		/// label serves both sides.
		/// </summary>
		[PlayerStatTypeInfo(isBatter = true, page = 3, fieldName = "bb"), Localization("League_Record_common_text23")]
		BB,
		[PlayerStatTypeInfo(isBatter = true, page = 3, fieldName = "hbp"), Localization("League_Record_common_text24")]
		B_HBP,
		[PlayerStatTypeInfo(isBatter = true, page = 3, fieldName = "sh"), Localization("League_Record_common_text25")]
		SH,
		[PlayerStatTypeInfo(isBatter = true, page = 3, fieldName = "sb"), Localization("League_Record_common_text26")]
		SB,
		[PlayerStatTypeInfo(isBatter = true, page = 4, fieldName = "obp"), Localization("League_Record_common_text27")]
		OBP,
		[PlayerStatTypeInfo(isBatter = true, page = 4, fieldName = "slg"), Localization("League_Record_common_text28")]
		SLG,
		[PlayerStatTypeInfo(isBatter = true, page = 4, fieldName = "basp"), Localization("League_Record_common_text29")]
		RISP,
		[PlayerStatTypeInfo(isBatter = true, page = 4, fieldName = "gdp"), Localization("League_Record_common_text30")]
		DP,
		[PlayerStatTypeInfo(isBatter = true, page = 4, fieldName = "e"), Localization("League_Record_common_text31")]
		E,
		/// <summary>
		/// H and R are declared after E but carry pages 1 and 2, so declaration order is not page
		/// order and grouping by page has to read the attribute.
		/// </summary>
		[PlayerStatTypeInfo(isBatter = true, page = 1, fieldName = "h"), Localization("League_Record_common_text18")]
		H,
		[PlayerStatTypeInfo(isBatter = true, page = 2, fieldName = "r"), Localization("League_Record_common_text09")]
		R,
		/// <summary>
		/// Pitcher members start here; isBatter = false is what separates them from the batter
		/// block above.
		/// </summary>
		[PlayerStatTypeInfo(isBatter = false, page = 1, fieldName = "era"), Localization("League_Record_common_text32")]
		ERA,
		/// <summary>
		/// fieldName repeats across sides ("g" here and on B_G; also "h", "hr", "bb", "r"), so only
		/// isBatter together with fieldName picks out one member; within each side every fieldName
		/// is distinct.
		/// </summary>
		[PlayerStatTypeInfo(isBatter = false, page = 1, fieldName = "g"), Localization("League_Record_common_text04")]
		P_G,
		[PlayerStatTypeInfo(isBatter = false, page = 1, fieldName = "w"), Localization("League_Record_common_text05")]
		W,
		[PlayerStatTypeInfo(isBatter = false, page = 1, fieldName = "l"), Localization("League_Record_common_text06")]
		L,
		/// <summary>
		/// HLD sets only isBatter, as NBBW and WP do, so these three give no page or fieldName and
		/// take whatever defaults the attribute has.
		/// </summary>
		[PlayerStatTypeInfo(isBatter = false), Localization("League_Record_common_text33")]
		HLD,
		[PlayerStatTypeInfo(isBatter = false, page = 2, fieldName = "sv"), Localization("League_Record_common_text34")]
		SV,
		[PlayerStatTypeInfo(isBatter = false, page = 2, fieldName = "cg"), Localization("League_Record_common_text36")]
		CG,
		[PlayerStatTypeInfo(isBatter = false, page = 2, fieldName = "sho"), Localization("League_Record_common_text37")]
		SHO,
		[PlayerStatTypeInfo(isBatter = false), Localization("common_record_pitcher_mu")]
		NBBW,
		[PlayerStatTypeInfo(isBatter = false, page = 3, fieldName = "ip"), Localization("League_Record_common_text38")]
		IP,
		[PlayerStatTypeInfo(isBatter = false, page = 3, fieldName = "h"), Localization("League_Record_common_text39")]
		P_H,
		[PlayerStatTypeInfo(isBatter = false, page = 3, fieldName = "hr"), Localization("League_Record_common_text40")]
		P_HR,
		[PlayerStatTypeInfo(isBatter = false, page = 3, fieldName = "bb"), Localization("League_Record_common_text23")]
		P_BB,
		[PlayerStatTypeInfo(isBatter = false, page = 4, fieldName = "hb"), Localization("League_Record_common_text24")]
		P_HBP,
		[PlayerStatTypeInfo(isBatter = false), Localization("common_record_pitcher_wp")]
		WP,
		[PlayerStatTypeInfo(isBatter = false, page = 4, fieldName = "r"), Localization("League_Record_common_text44")]
		P_R,
		[PlayerStatTypeInfo(isBatter = false, page = 4, fieldName = "er"), Localization("League_Record_common_text45")]
		ER,
		/// <summary>
		/// WR and the members after it are appended out of page order, so earlier values stay
		/// fixed; WR = 37 still sits on pitcher page 1.
		/// </summary>
		[PlayerStatTypeInfo(isBatter = false, page = 1, fieldName = "wr"), Localization("League_Record_common_text03")]
		WR,
		[PlayerStatTypeInfo(isBatter = false, page = 2, fieldName = "hldp"), Localization("common_record_pitcher_hp")]
		HLDP,
		[PlayerStatTypeInfo(isBatter = false, page = 3, fieldName = "k"), Localization("League_Record_common_text41")]
		SO,
		[PlayerStatTypeInfo(isBatter = false, page = 2, fieldName = "bs"), Localization("League_Record_common_text35")]
		BS,
		[PlayerStatTypeInfo(isBatter = false, page = 4, fieldName = "qs"), Localization("League_Record_common_text42")]
		QS,
		[PlayerStatTypeInfo(isBatter = false, page = 4, fieldName = "whip"), Localization("League_Record_common_text43")]
		WHIP
	}
}
