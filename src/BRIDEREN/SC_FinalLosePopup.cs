/*
 * Shows a fixed popup; Open only displays it and returns its state.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class SC_FinalLosePopup : NGUIPopup
	{
		public PopupState Open()
		{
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
