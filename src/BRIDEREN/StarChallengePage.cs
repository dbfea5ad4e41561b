/*
 * Lists three star-challenge pages, plus PlayerStatus with STORE_BOX at 9999.
 */
namespace BRIDEREN
{
	public enum StarChallengePage
	{
		LEVELSELECT,
		STAGE,
		GAME
	}
	public enum PlayerStatus
	{
		NORMAL = 0,
		STORE_BOX = 9999,
	}
}
