/*
 * Growth types, each tagged with the PlayerAbilityType it raises and as a batter or pitcher stat.
 * The numbers are not contiguous (batters 1 to 4 and 6, pitchers 101 to 104 and 400), so they
 * serve as codes, not indexes.
 */
namespace BRIDEREN {
	public enum PlayerGrowthType {
		[PlayerAbilityType(PlayerAbilityType.CONTACT), Batter]		// ミート
		CONTACT = 1,
		[PlayerAbilityType(PlayerAbilityType.POWER), Batter]		// パワー
		POWER = 2,
		[PlayerAbilityType(PlayerAbilityType.EYE), Batter]			// 選球眼
		EYE = 3,
		[PlayerAbilityType(PlayerAbilityType.RUNNING), Batter]		// 足
		RUNNING = 4,
		[PlayerAbilityType(PlayerAbilityType.B_FIELDING), Batter]	// 野手守備
		B_FIELDING = 6,

		[PlayerAbilityType(PlayerAbilityType.CONTROL), Pitcher]		// 制球力
		CONTROL = 101,
		[PlayerAbilityType(PlayerAbilityType.MOVEMENT), Pitcher]	// 変化球
		MOVEMENT = 102,
		[PlayerAbilityType(PlayerAbilityType.OFFSPEED), Pitcher]	// オフスピード（緩急）
		OFFSPEED = 103,
		[PlayerAbilityType(PlayerAbilityType.P_FIELDING), Pitcher]	// 投手守備
		P_FIELDING = 104,
		[PlayerAbilityType(PlayerAbilityType.STAMINA), Pitcher]		// スタミナ
		STAMINA = 400,
	}
}
