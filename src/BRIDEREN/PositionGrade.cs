/*
 * Lists grades S, A, B and C, with NONE last at 4.
 */
namespace BRIDEREN
{
	public enum PositionGrade
	{
		S,
		A,
		B,
		C,
		NONE
	}
}
