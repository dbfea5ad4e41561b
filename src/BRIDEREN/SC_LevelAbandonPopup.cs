/*
 * Shows the warning message when a reward is still possible, or the confirmation otherwise, before
 * displaying the popup and returning its state.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class SC_LevelAbandonPopup : NGUIPopup
	{
		public PopupState Open(bool isPossibleReward)
		{
			Find("Info/WarningMessage").SetActive(isPossibleReward);
			Find("Info/ConfirmMessage").SetActive(!isPossibleReward);			
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			
		}

		protected override void OnShow()
		{
			
		}
	
		
		
	}
}
