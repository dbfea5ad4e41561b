/*
 * Shows a fixed popup with no content set in code, and returns its state.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Valvador;

namespace BRIDEREN
{
	public class SC_StageLockPopup : NGUIPopup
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
