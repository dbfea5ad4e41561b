/*
 * Shows a package description: Open stores the text, and OnShow writes it into the scrolling label
 * each time the popup appears.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class ShopPackageInfoPopup : NGUIPopup
	{
		private string description;
		
		public PopupState Open(string description)
		{
			this.description = description;
			return ShowPopup();
		}

		protected override void OnShow()
		{
			Find<UILabel>("Info/Desc/Scroll/Label").text = description;
		}

	}
}
