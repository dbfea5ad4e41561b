/*
 * Lists stamp labels. NOTHING is 0, so the default value is NOTHING.
 */
namespace BRIDEREN
{
	public enum StampType
	{
		NOTHING = 0,
		FREE,
		NEW,
		EVENT,
		HOT
	}
}
