/*
 * Requires the player to tick both the contents and the privacy checkbox before the OK button
 * works. Each agreement has a button that opens its full text through SdkManager. OK ends the
 * popup with an OK result, and Escape quits the application instead of closing the popup.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	public class TermsAndConditionsAgreementPopup : NGUIPopup
	{

		public PopupState Open()
		{
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(this.Find<UIToggle>("Info/ContentsAgree/CheckboxAgree").onChange, OnToggle_AgreeContents);
			EventDelegate.Add(this.Find<UIToggle>("Info/PrivacyAgree/CheckboxAgree").onChange, OnToggle_AgreePrivacy);
			EventDelegate.Add(this.Find<UIButton> ("Info/ContentsAgree/ViewFullBtn").onClick, OnClick_ContentsTerms);
			EventDelegate.Add(this.Find<UIButton> ("Info/PrivacyAgree/ViewFullBtn").onClick , OnClick_PrivacyTerms);
			EventDelegate.Add (this.Find<UIButton> ("Info/Ok_Btn").onClick, OnClick_Ok);

		}

		protected override void OnShow()
		{
            // Runs on every show, so the button matches the checkboxes' current state.
            UpdateButtonState();
        }

        void UpdateButtonState()
        {
			// Both boxes must be ticked. The collider is switched off so clicks are blocked, and
			// SetState gives the button its matching disabled look.
			bool isEnable = this.Find<UIToggle>("Info/ContentsAgree/CheckboxAgree").value && this.Find<UIToggle>("Info/PrivacyAgree/CheckboxAgree").value;
   
			this.Find<BoxCollider>("Info/Ok_Btn").enabled = isEnable;

			this.Find<UIButton> ("Info/Ok_Btn").SetState (isEnable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
        }

		void OnToggle_AgreeContents()
        {
			UpdateButtonState();
        }

		void OnToggle_AgreePrivacy()
        {
			UpdateButtonState();
        }

		void OnClick_ContentsTerms() {
			SdkManager.Instance.ShowPlugSdk (SdkManager.PlugArticleId_Contents);
		}

		void OnClick_PrivacyTerms() {
			SdkManager.Instance.ShowPlugSdk (SdkManager.PlugArticleId_Privacy);
		}

		void OnClick_Ok() {
			
            OnResult(PopupResults.OK);
		}

        internal override void OnEscapePressed()
        {
            // Escape leaves the application rather than dismissing the popup, so the terms cannot
            // be skipped by backing out.
            NPBUIManager.Instance.ApplicationQuit();
        }
    
    }
}
