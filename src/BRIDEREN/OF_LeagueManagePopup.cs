/*
 * Shows the player's league points and current operation level, and lets a slider pick how to
 * apply a level change. The Apply button is enabled only when the points meet the threshold for
 * that choice; pressing it posts the change. Open stores the level, top data and points and fills
 * the labels before ShowPopup. OnFirstShow wires the slider and button handlers once. The slider
 * handler writes applyType, and the post coroutine later reads it, so the request sends whatever
 * the slider chose last.
 */
using UnityEngine;
using System.Collections;
using Valvador;


namespace BRIDEREN
{
	public class OF_LeagueManagePopup : NGUIPopup
	{
		[SerializeField] private UISlider levelSlider;

		/// <summary>
		/// Set by IsEnableSlideState on every slider change, even when the choice is disabled.
		/// PostOfficialLeagueOperationLevelApply sends it.
		/// </summary>
		private LeagueOperationApplyType applyType;
		private OfficialLeagueTop top;
		private int selectedLevel;
		private int myLeaguePoint;
        /// <summary>
        /// Open always overwrites this, so the default of 1 matters only before the first Open.
        /// </summary>
        private int leagueOperationLevel = 1;
		
		public Valvador.PopupState Open(OfficialLeagueTop top, int myLeaguePoint, int leagueOperationLevel)
		{
			this.leagueOperationLevel = leagueOperationLevel;
			this.top = top;
			this.myLeaguePoint = myLeaguePoint;
			// SetMyLP reads leagueOperationLevel, so the field must be assigned first, as it is
			// above.
			SetMyLP (top, myLeaguePoint);
			SetOperationLevelLP ();
			return ShowPopup ();
		}

		protected override void OnFirstShow ()
		{
			 // Runs once per popup instance, so each handler is added a single time and does not
			 // stack across reopenings.
			 EventDelegate.Add (Find<UISlider> ("SelectLevel/LevelSlider").onChange, new EventDelegate.Callback (OnChanceOperationLevel));
			 EventDelegate.Add (Find<UIButton> ("Frame/ApplyBtn").onClick, new EventDelegate.Callback (OnClickApplyBtn));
		}

		private void SetMyLP (OfficialLeagueTop top, int myLeaguePoint)
		{
			Find<UILabel> ("Frame/LP").text = myLeaguePoint.ToString ();
			    Valvador.NGUIUtils.Text (Find<UILabel> ("Frame/LPMax"), "/{0}", top.maxLeaguePoint);
			    Valvador.NGUIUtils.Text (Find<UILabel> ("Frame/Level"), "Lv.{0}", leagueOperationLevel);
		}

		private void SetOperationLevelLP ()
		{
			// Level 1 and level 5 are the ends of the range: at 1 the down control is swapped for
			// its disabled twin, and at 5 the up control is.
			Find ("SelectLevel/DownGrade").SetActive (!(leagueOperationLevel == 1));
			Find ("SelectLevel/DownDisable").SetActive (leagueOperationLevel == 1);
			Find ("SelectLevel/UpGrade").SetActive (!(leagueOperationLevel == 5));
			Find ("SelectLevel/UpDisable").SetActive (leagueOperationLevel == 5);
			Find<UILabel> ("SelectLevel/DownGrade").text = "0";
			        // Both thresholds come from officialLeagueOperationLevelLP keyed by the
			        // current level, so that table needs an entry for it; the localized text
			        // receives the point value as its argument.
			        Valvador.NGUIUtils.Text (Find<UILabel> ("SelectLevel/Current"), Localization.Get ("League_manage_text05"), CommonData.gameData.officialLeagueOperationLevelLP [leagueOperationLevel].needKeepLeaguePoint.ToString ());
			        Valvador.NGUIUtils.Text (Find<UILabel> ("SelectLevel/UpGrade"), Localization.Get ("League_manage_text05"), CommonData.gameData.officialLeagueOperationLevelLP [leagueOperationLevel].needUpgradeLeaguePoint.ToString ());
		}

		private void OnChanceOperationLevel ()
		{
			// Maps the slider's 0..1 value onto -1, 0 or 1: 0 gives (int)0 - 1 = -1, 0.5 gives 1 -
			// 1 = 0, and 1 gives 2 - 1 = 1. A value such as 0.25 truncates to 0 and also yields
			// -1.
			int value = (int)(levelSlider.value * 2) - 1;

			// At level 1 the -1 position is disabled outright, and at level 5 the +1 position is.
			// At other levels every position passes on to the point checks in IsEnableSlideState.
			if (leagueOperationLevel == 1 || leagueOperationLevel == 5) 
			{
				if (leagueOperationLevel == 1) {
					IsEnableSlideState (value == -1 ? false : true, (LeagueOperationApplyType)value);
				} else if (leagueOperationLevel == 5) {
					IsEnableSlideState (value == 1 ? false : true, (LeagueOperationApplyType)value);
				}
			} 
			else 
			{
				IsEnableSlideState (true, (LeagueOperationApplyType)value);
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey ("COMMON_RADIO_BTN");
		}

		/// <summary>
		/// Any type other than KEEP or INCREASE skips the point check and keeps the enable flag it
		/// was given. For example, with a keep threshold of 500 and 450 points, KEEP is disabled.
		/// </summary>
		private void IsEnableSlideState (bool isEnable, LeagueOperationApplyType type)
		{
			applyType = type;

			if (isEnable) 
			{
				if (type == LeagueOperationApplyType.KEEP) 
				{
					// Keeping the level is allowed only if the points cover the keep threshold of the
					// current level, and an increase only if they cover its upgrade threshold.
					if (CommonData.gameData.officialLeagueOperationLevelLP [leagueOperationLevel].needKeepLeaguePoint > myLeaguePoint ) 
					{
						isEnable = false;
					}
				} 
				else if (type == LeagueOperationApplyType.INCREASE) 
				{
					if (CommonData.gameData.officialLeagueOperationLevelLP [leagueOperationLevel].needUpgradeLeaguePoint > myLeaguePoint ) 
					{
						isEnable = false;
					}	
				}
			}

			// Both the normal and pressed sprites are swapped so that a disabled button also looks
			// off while it is pressed.
			Find<UIButton> ("Frame/ApplyBtn").normalSprite = isEnable ? "btn_A_green_on" : "btn_A_off";
			Find<UIButton> ("Frame/ApplyBtn").pressedSprite = isEnable ? "btn_A_green_on" : "btn_A_off";
			Valvador.NGUIUtils.IsEnabled (Find<UIButton> ("Frame/ApplyBtn"), isEnable);
		}

		private void OnClickApplyBtn ()
		{
			// The coroutine is started by its name as a string, so renaming the method stops this
			// call from finding it without any compile error.
			StartCoroutine ("PostOfficialLeagueOperationLevelApply");
		}

		IEnumerator PostOfficialLeagueOperationLevelApply ()
		{
			try {
				Loading = true;
				// Waits one frame after Loading is set before the request is built.
				yield return null;

				using (var req = HttpApi.PostOF_OperationChangeLevel (applyType)) {
					// On a request error the handler sends the player back to the home screen.
					HttpApiUtils.SetCustomErrorHandler (req, r => {
						NPBUIManager.Instance.GoToHome ();   
					}, false);


					// Polls once per frame until the request reaches a final state.
					while (!req.State.IsFinal()) {
						yield return null;
					}

					// A failed result leaves the popup open. The finally block still clears
					// Loading.
					if (!req.ResultState.IsOK ()) {
						yield break;
					}

					// Casts the current view to OfficialLeagueView, so this path assumes the popup
					// was opened over that view. Clearing needOperationChange marks the pending
					// change as handled.
					int currentLevel = (Valvador.UIManager.Instance.CurrentView as OfficialLeagueView).GetOfficialLeagueSummary ().leagueOperationLevel;
					(Valvador.UIManager.Instance.CurrentView as OfficialLeagueView).GetOfficialLeagueSummary ().needOperationChange = false;

					Valvador.UIManager.Instance.Popup<ToastMessagePopup> ().Open (Localization.Get ("League_manage_common_text01"));
					// Closes the popup with OK only after the toast is shown.
					OnResult (Valvador.PopupResults.OK);
				}

			} finally {
				// Clears Loading on both the success path and the early-exit path.
				Loading = false;
			}
		}
	}
}
