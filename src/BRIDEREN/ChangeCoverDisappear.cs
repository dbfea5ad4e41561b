/*
 * Shows a team-logo cover and plays its exit. Show sets the logo and activates the object,
 * CoverDisappear replays "Disappear" and clears AnimationEnd until AniEvent_CoverDisappearEnd sets
 * it, and Hide turns the camera off.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class ChangeCoverDisappear : MonoBehaviour
	{
		[SerializeField]
		private Animator animator;

		[SerializeField]
		private TeamLogo_ChangeMeshFilter changeMeshFilter;

		public bool AnimationEnd
		{
			get;
			private set;
		}

		public void Show(TeamOrigin teamOrigin)
		{
			NPBUIManager.Instance.SetActive_UI3DCamera(true, true);
			this.changeMeshFilter.SetTeamLogo(teamOrigin);
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			NPBUIManager.Instance.SetActive_UI3DCamera(false, true);
			base.gameObject.SetActive(false);
		}

		public void CoverDisappear()
		{
			this.AnimationEnd = false;
			// Layer 0 at normalized time 0 restarts the state from its start even while it is
			// already playing.
			this.animator.Play("Disappear", 0, 0f);
		}

		public void AniEvent_CoverDisappearEnd()
		{
			this.AnimationEnd = true;
		}
	}
}
