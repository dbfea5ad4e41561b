/*
 * Lists two survey values. MARKET is 0, so it is the default.
 */
namespace BRIDEREN
{
	public enum SatisfactionSurvey
	{
		MARKET,
		NONE
	}
}
