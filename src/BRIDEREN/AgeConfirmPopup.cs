/*
 * Runs the shop's age check. AgeConfirmPopup offers three age buttons. Each button stores an
 * AgeConfirmType and opens AgeConfirmMessagePopup with a localized message. For OVER_19, OK on
 * that message completes the check. For UNDER_19 and AGE_19 it chains to
 * AgeConfirmParentAgreePopup, whose OK or Cancel becomes AgeConfirmPopup's own result. The
 * ageConfirmType field is shared by the click handlers and the nested callbacks, so it is set
 * before any message popup opens. On OK the type is saved through PurchaseManager and returned as
 * ResultParam.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class AgeConfirmMessagePopup : NGUIPopup
	{
		[SerializeField]
		private UILabel messageLabel;
		[SerializeField]
		private UILabel titleLabel;

		/// <summary>
		/// Both arguments are localization keys resolved before showing. The returned PopupState
		/// lets callers attach OnOK.
		/// </summary>
		public PopupState Open(string message, string title = "")
		{
			titleLabel.text = Localization.Get (title);
			messageLabel.text = Localization.Get (message);

			return ShowPopup ();
		}
	}

	public class AgeConfirmParentAgreePopup : NGUIPopup
	{
		/// <summary>
		/// Kept so OnResult can hand the confirmed type back as ResultParam.
		/// </summary>
		private AgeConfirmType ageConfirmType;

		protected override void OnFirstShow()
		{
		}

		protected override void OnShow()
		{
		}

		public PopupState Open(AgeConfirmType confirmType)
		{
			ageConfirmType = confirmType;
			// At most one explanation node is active: UNDER_19 shows one, AGE_19 the other, and
			// any other type hides both.
			Find("Info/UNDER_19").SetActive (confirmType == AgeConfirmType.UNDER_19);
			Find("Info/AGE_19").SetActive (confirmType == AgeConfirmType.AGE_19);
			
			return ShowPopup();
		}

		protected override void OnResult(PopupResults result)
		{
			// Only OK attaches the type; every other result passes through unchanged.
			if (result == PopupResults.OK) {
				state.ResultParam = ageConfirmType;
			}

			base.OnResult(result);
		}
	}

	public class AgeConfirmPopup : NGUIPopup
	{
		private AgeConfirmType ageConfirmType;

		/// <summary>
		/// Button handlers are added in OnFirstShow rather than in OnShow.
		/// </summary>
		protected override void OnFirstShow() {
			EventDelegate.Add(Find<UIButton> ("Info/Btn_Under19").onClick, OnClick_Under19);
			EventDelegate.Add(Find<UIButton> ("Info/Btn_Age19").onClick, OnClick_Age19);
			EventDelegate.Add(Find<UIButton> ("Info/Btn_Over19").onClick, OnClick_Over19);
		}

		protected override void OnShow() {

		}

		public PopupState Open() {
			return ShowPopup ();
		}

		private void OnClick_Under19() {
			ageConfirmType = AgeConfirmType.UNDER_19;

			// This handler does not set the popup's result; that comes later from the callbacks
			// attached by SetUnder20PopupCallback.
			PopupState popupState = NPBUIManager.Instance.Popup<AgeConfirmMessagePopup> ().Open ("currencyShop_ageConfirm_minor01", "currencyShop_ageConfirm_title01");
			SetUnder20PopupCallback (popupState);
		}

		private void OnClick_Age19() {
			ageConfirmType = AgeConfirmType.AGE_19;

			PopupState popupState = NPBUIManager.Instance.Popup<AgeConfirmMessagePopup> ().Open ("currencyShop_ageConfirm_minor02", "currencyShop_ageConfirm_title01");
			SetUnder20PopupCallback (popupState);
		}

		private void OnClick_Over19() {
			ageConfirmType = AgeConfirmType.OVER_19;

			PopupState popupState = NPBUIManager.Instance.Popup<AgeConfirmMessagePopup> ().Open ("currencyShop_ageConfirm_adult01", "currencyShop_ageConfirm_title01");
			// No OnCancel is attached here, so cancelling the message does not produce a result
			// for this popup.
			popupState.OnOK = delegate(PopupState m) {
				OnResult(PopupResults.OK);
			};
		}

		/// <summary>
		/// Shared by the UNDER_19 and AGE_19 paths. The parent-agree popup is opened with the
		/// ageConfirmType value current when OK fires, and its OK or Cancel is forwarded as this
		/// popup's result.
		/// </summary>
		private void SetUnder20PopupCallback(PopupState popupState) {
			popupState.OnOK = delegate(PopupState p) {
				PopupState ageConfirmPopup = NPBUIManager.Instance.Popup<AgeConfirmParentAgreePopup> ().Open (ageConfirmType);
				ageConfirmPopup.OnOK = delegate(PopupState m) {
					OnResult(PopupResults.OK);
				};
				ageConfirmPopup.OnCancel = delegate(PopupState m) {
					OnResult(PopupResults.Cancel);
				};
			};
		}

		protected override void OnResult(PopupResults result)
		{
			if (result == PopupResults.OK) {
				// The choice is persisted before ResultParam is set, and base.OnResult runs
				// afterwards for every result.
				PurchaseManager.Instance.SaveAgeConfirmInfo (ageConfirmType);

				state.ResultParam = ageConfirmType;
			}

			base.OnResult(result);
		}
	}
}
