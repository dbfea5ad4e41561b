/*
 * Lists three difficulty levels: EASY 0, NORMAL 1 and HARD 2.
 */
namespace BRIDEREN
{
	public enum ProtoIngameDifficulty
	{
		EASY,
		NORMAL,
		HARD
	}
}
