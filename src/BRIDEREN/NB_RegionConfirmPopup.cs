/*
 * Shows a confirmation popup whose two labels are filled from localized templates with the
 * prefecture's name and its province's name. Open renders the text before showing the popup.
 */
using Valvador;

namespace BRIDEREN
{
	public class NB_RegionConfirmPopup : NGUIPopup
	{
		public PopupState Open(Prefecture prefecture)
		{
			this.RenderText(prefecture);
			return this.ShowPopup();
		}

		protected override void OnFirstShow()
		{
		}

		protected override void OnShow()
		{
		}

		private void RenderText(Prefecture prefecture)
		{
			// The first template gets the prefecture and then its province; the second gets only
			// the province.
			NGUIUtils.Text(this.Find<UILabel>("Info/RegionText"), Localization.Get("NB_RegionConfirm_Pop_txt01"), new object[]
			{
				prefecture.ToLocalizedString(),
				prefecture.GetProvince().ToLocalizedString()
			});
			NGUIUtils.Text(this.Find<UILabel>("Info/InfoText"), Localization.Get("NB_RegionConfirm_Pop_txt02"), new object[]
			{
				prefecture.GetProvince().ToLocalizedString()
			});
		}
	}
}
