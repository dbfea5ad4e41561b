/*
 * Lists the regional provinces 0 to 7 with localization keys. NATIONAL jumps to 99, and no
 * Prefecture entry uses it.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum PrefectureProvince
	{
		[Localization("hokkaido")]HOKKAIDO,
		[Localization("tohoku")]TOHOKU,
		[Localization("kanto")]KANTO,
		[Localization("chubu")]CHUBU,
		[Localization("kinki")]KINKI,
		[Localization("chugoku")]CHUGOKU,
		[Localization("shikoku")]SHIKOKU,
		[Localization("kyushu")]KYUSHU,
		[Localization("national")]NATIONAL = 99
	}
}
