/*
 * Lists the 47 prefectures, each with a localization key and a Prefecture attribute. The attribute
 * gives the east or west half, the province, a paired neighbouring province, a neighbour league
 * name with its index, and a sort number. Declaration order is not display order: AICHIKEN has
 * value 0 but sortNum 23, while HOKKAIDO, declared near the end, has sortNum 1. The sortNum values
 * cover 1 to 47 once each, so sorting on them gives a full order with no ties. NONE is -1 and has
 * no attribute, so code that reads the attribute has to handle NONE on its own.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum Prefecture
	{
		/// <summary>
		/// Because NONE sits below the range, the real members keep the values 0 to 46, and a cast
		/// from an index in that range never yields NONE.
		/// </summary>
		NONE = -1,
		/// <summary>
		/// In every entry, neighborLeague is "Neighbor_" followed by neighborLeagueIndex
		/// (Neighbor_1 with 1 here), so the two must be changed together to stay in agreement.
		/// </summary>
		[Localization("Aichiken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 23)]AICHIKEN = 0,
		/// <summary>
		/// AOMORIKEN is the only TOHOKU entry in league 0, next to HOKKAIDO. The other TOHOKU
		/// members (AKITAKEN, IWATEKEN, MIYAGIKEN, YAMAGATAKEN, FUKUSHIMAKEN) use league 2, so the
		/// league cannot be derived from the province.
		/// </summary>
		[Localization("Aomoriken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.TOHOKU, neighborhood = PrefectureProvince.HOKKAIDO, neighborLeague = "Neighbor_0", neighborLeagueIndex = 0, sortNum = 2)]AOMORIKEN,
		[Localization("Akitaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.TOHOKU, neighborhood = PrefectureProvince.HOKKAIDO, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 5)]AKITAKEN,
		[Localization("Ishikawaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 17)]ISHIKAWAKEN,
		/// <summary>
		/// neighborhood pairs provinces both ways: KANTO points to CHUBU and CHUBU to KANTO.
		/// HOKKAIDO pairs with TOHOKU, KINKI with CHUGOKU and SHIKOKU with KYUSHU in the same way.
		/// </summary>
		[Localization("Ibarakiken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 8)]IBARAKIKEN,
		[Localization("Iwateken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.TOHOKU, neighborhood = PrefectureProvince.HOKKAIDO, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 3)]IWATEKEN,
		/// <summary>
		/// eastNWest follows the province in every entry: HOKKAIDO, TOHOKU, KANTO and CHUBU are
		/// EAST, while KINKI, CHUGOKU, SHIKOKU and KYUSHU, starting with this entry, are WEST.
		/// </summary>
		[Localization("Ehimeken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.SHIKOKU, neighborhood = PrefectureProvince.KYUSHU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 38)]EHIMEKEN,
		[Localization("oitaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 44)]OITAKEN,
		/// <summary>
		/// League 1 holds exactly the KANTO and CHUBU entries. League 2 holds KINKI, CHUGOKU and
		/// every TOHOKU entry but AOMORIKEN. League 3 holds SHIKOKU and KYUSHU.
		/// </summary>
		[Localization("osakafu"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 27)]OSAKAFU,
		[Localization("Okayamaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.CHUGOKU, neighborhood = PrefectureProvince.KINKI, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 33)]OKAYAMAKEN,
		/// <summary>
		/// OKINAWAKEN has the highest sortNum, 47, so it sorts last even though its enum value is
		/// only 10.
		/// </summary>
		[Localization("Okinawaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 47)]OKINAWAKEN,
		[Localization("Kagawaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.SHIKOKU, neighborhood = PrefectureProvince.KYUSHU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 37)]KAGAWAKEN,
		[Localization("Kagoshimaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 46)]KAGOSHIMAKEN,
		[Localization("Kanagawaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 14)]KANAGAWAKEN,
		[Localization("Gifuken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 21)]GIFUKEN,
		[Localization("Kyotofu"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 26)]KYOTOFU,
		[Localization("Kumamotoken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 43)]KUMAMOTOKEN,
		[Localization("Gunmaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 10)]GUNMAKEN,
		[Localization("Kochiken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.SHIKOKU, neighborhood = PrefectureProvince.KYUSHU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 39)]KOCHIKEN,
		[Localization("Saitamaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 11)]SAITAMAKEN,
		[Localization("Sagaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 41)]SAGAKEN,
		[Localization("Shigaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 25)]SHIGAKEN,
		[Localization("Shizuokaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 22)]SHIZUOKAKEN,
		[Localization("Shimaneken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.CHUGOKU, neighborhood = PrefectureProvince.KINKI, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 32)]SHIMANEKEN,
		[Localization("Chibaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 12)]CHIBAKEN,
		/// <summary>
		/// sortNum keeps each province in one run, in PrefectureProvince order: HOKKAIDO 1, TOHOKU
		/// 2 to 7, KANTO 8 to 14 (TOKYOTO is 13), CHUBU 15 to 23, KINKI 24 to 30, CHUGOKU 31 to 35,
		/// SHIKOKU 36 to 39 and KYUSHU 40 to 47.
		/// </summary>
		[Localization("Tokyoto"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 13)]TOKYOTO,
		[Localization("Tokushimaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.SHIKOKU, neighborhood = PrefectureProvince.KYUSHU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 36)]TOKUSHIMAKEN,
		[Localization("Tochigiken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.KANTO, neighborhood = PrefectureProvince.CHUBU, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 9)]TOCHIGIKEN,
		[Localization("Tottoriken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.CHUGOKU, neighborhood = PrefectureProvince.KINKI, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 31)]TOTTORIKEN,
		[Localization("Toyamaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 16)]TOYAMAKEN,
		[Localization("Nagasakiken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 42)]NAGASAKIKEN,
		[Localization("Naganoken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 20)]NAGANOKEN,
		[Localization("Naraken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 29)]NARAKEN,
		[Localization("Niigataken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 15)]NIIGATAKEN,
		[Localization("Hyogoken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 28)]HYOGOKEN,
		[Localization("Hiroshimaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.CHUGOKU, neighborhood = PrefectureProvince.KINKI, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 34)]HIROSHIMAKEN,
		[Localization("Fukuiken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 18)]FUKUIKEN,
		[Localization("Fukuokaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 40)]FUKUOKAKEN,
		[Localization("Fukushimaken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.TOHOKU, neighborhood = PrefectureProvince.HOKKAIDO, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 7)]FUKUSHIMAKEN,
		/// <summary>
		/// HOKKAIDO takes sortNum 1 and is one of only two entries in league 0.
		/// </summary>
		[Localization("Hokkaido"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.HOKKAIDO, neighborhood = PrefectureProvince.TOHOKU, neighborLeague = "Neighbor_0", neighborLeagueIndex = 0, sortNum = 1)]HOKKAIDO,
		[Localization("Mieken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 24)]MIEKEN,
		[Localization("Miyagiken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.TOHOKU, neighborhood = PrefectureProvince.HOKKAIDO, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 4)]MIYAGIKEN,
		[Localization("Miyazakiken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KYUSHU, neighborhood = PrefectureProvince.SHIKOKU, neighborLeague = "Neighbor_3", neighborLeagueIndex = 3, sortNum = 45)]MIYAZAKIKEN,
		[Localization("Yamagataken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.TOHOKU, neighborhood = PrefectureProvince.HOKKAIDO, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 6)]YAMAGATAKEN,
		[Localization("Yamaguchiken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.CHUGOKU, neighborhood = PrefectureProvince.KINKI, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 35)]YAMAGUCHIKEN,
		[Localization("Yamanashiken"), Prefecture(eastNWest = EastNWest.EAST, province = PrefectureProvince.CHUBU, neighborhood = PrefectureProvince.KANTO, neighborLeague = "Neighbor_1", neighborLeagueIndex = 1, sortNum = 19)]YAMANASHIKEN,
		/// <summary>
		/// WAKAYAMAKEN has value 46. A prefecture appended after it would get 47 and leave the
		/// others unchanged, while inserting one mid-list would renumber every later member.
		/// </summary>
		[Localization("Wakayamaken"), Prefecture(eastNWest = EastNWest.WEST, province = PrefectureProvince.KINKI, neighborhood = PrefectureProvince.CHUGOKU, neighborLeague = "Neighbor_2", neighborLeagueIndex = 2, sortNum = 30)]WAKAYAMAKEN
	}
}
