/*
 * Shows the end-of-game result. Show turns on the UI 3D camera, passes both origins and the
 * nullable win flag to the mesh filter, then activates the object.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class InGameResultState : MonoBehaviour
	{
		[SerializeField]
		private GameResult_ChangeMeshFilter gameResult_ChangeMesh;

		public void Show(TeamOrigin myTeamOrigin, TeamOrigin otherTeamOrigin, bool? bMyWin)
		{
			NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
			gameResult_ChangeMesh.SetTeamGameResult(myTeamOrigin, otherTeamOrigin, bMyWin);
			base.gameObject.SetActive(true);
		}

		public void PlaySound(string soundkey)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(soundkey);
		}
	}
}
