/*
 * Shows a popup that has no data of its own; OnShow does nothing.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class UpdateInfoPopup : NGUIPopup
	{
		public PopupState Open()
		{
			return ShowPopup();
		}

		protected override void OnShow()
		{
		}
	}
}
