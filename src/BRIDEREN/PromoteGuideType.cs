/*
 * Lists six promotion guide kinds, numbered 0 to 5 in order.
 */
namespace BRIDEREN
{
	public enum PromoteGuideType
	{
		STORED_EXP,
		PLAYER_SKILL,
		PLAYER_TRAINING,
		LIMIT_PASS,
		MIXER,
		PLAYER_SKILL_BLOCK_MIXER
	}
}
