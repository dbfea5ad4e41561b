/*
 * Orders missions so that complete ones come first, sorted by missionId, then in-progress ones
 * ahead of clear ones, with any remaining tie broken by missionId.
 */
using System.Collections.Generic;

namespace BRIDEREN
{
	public class CompareMissionState : IComparer<MissionState>
	{
		public int Compare(MissionState a, MissionState b)
		{
			if (a.State_Complete && b.State_Complete)
			{
				return a.missionId.CompareTo(b.missionId);
			}
			if (a.State_Complete && !b.State_Complete)
			{
				return -1;
			}
			if (!a.State_Complete && b.State_Complete)
			{
				return 1;
			}
			if (a.State_Ing && b.State_Clear)
			{
				return -1;
			}
			if (a.State_Clear && b.State_Ing)
			{
				return 1;
			}
			// Reached when both missions are Ing or both are Clear.
			return a.missionId.CompareTo(b.missionId);
		}
	}
}
