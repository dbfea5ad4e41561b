/*
 * Kinds of condition a max-level buff can depend on.
 */
namespace BRIDEREN {
	public enum PlayerMaxLevelDataType {

		// スキルレベルの合計値
		PLAYER_SKILL_LEVEL = 1,
	}
}
