/*
 * Shows a team-logo cover. CoverAppear clears AnimationEnd, turns on the UI 3D camera, sets the
 * logo and activates the object, and AniEvent_CoverAppearEnd sets AnimationEnd again.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class ChangeCoverAppear : MonoBehaviour
	{
		[SerializeField]
		private TeamLogo_ChangeMeshFilter changeMeshFilter;

		public bool AnimationEnd
		{
			get;
			private set;
		}

		public void CoverAppear(TeamOrigin teamOrigin)
		{
			// Cleared first, so AnimationEnd reads false from this call until the end event runs.
			this.AnimationEnd = false;
			NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
			this.changeMeshFilter.SetTeamLogo(teamOrigin);
			base.gameObject.SetActive(true);
		}

		public void AniEvent_CoverAppearEnd()
		{
			this.AnimationEnd = true;
		}

		public void PlaySound(string soundkey)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(soundkey);
		}
	}
}
