/*
 * Lists four position kinds, from Inside at 0 to Pitcher at 3.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum R_PositionType
	{
		Inside,
		Outside,
		Catcher,
		Pitcher
	}
}
