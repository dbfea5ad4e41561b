/*
 * Player grades from R to LR, each backed by a digit character's code.
 */
namespace BRIDEREN {
	public enum PlayerGrade {
		R = '2',
		SR = '3',
		SSR = '4',
		UR = '5',
		LR = '6',
	}
}
