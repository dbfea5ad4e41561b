/*
 * Each season's value is year * 100 + half (2020 and 2 give 202002), so numeric order is
 * chronological order.
 */
using Tsumugi;

namespace BRIDEREN
{
	public enum Season
	{
		[Text("2019 S1"), Year(2019, 1)]Y2019_S1 = 201901,
		[Text("2019 S2"), Year(2019, 2)]Y2019_S2 = 201902,
		[Text("2020 S1"), Year(2020, 1)]Y2020_S1 = 202001,
		[Text("2020 S2"), Year(2020, 2)]Y2020_S2 = 202002,
		[Text("2021 S1"), Year(2021, 1)]Y2021_S1 = 202101,
		[Text("2021 S2"), Year(2021, 2)]Y2021_S2 = 202102
	}
}
