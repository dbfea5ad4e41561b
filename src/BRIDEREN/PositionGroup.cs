/*
 * Splits positions into two groups: PITCHER is 0 and BATTER is 1.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum PositionGroup
	{
		PITCHER,
		BATTER
	}
}
