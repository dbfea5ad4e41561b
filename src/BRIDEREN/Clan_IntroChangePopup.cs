/*
 * Edits a single-line clan text that is prefilled with the given message. The INTRO type allows up
 * to 100 characters, and any other type allows up to 50, with different title and placeholder
 * texts. Each edit strips newlines, enables OK only for non-empty text, hides the placeholder
 * label while text is present, and writes the current text to state.ResultParam, so the caller
 * always gets the latest value.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Clan_IntroChangePopup : NGUIPopup
    {
        private UIInput clanIntroInput;
        private ClanIntroPopupType popupType;
        private string message = string.Empty;

        public PopupState<string> Open(ClanIntroPopupType popupType, string message)
        {
            this.popupType = popupType;
            this.message = message;

            return ShowPopup<string>();
        }

        protected override void OnFirstShow()
        {
            clanIntroInput = Find<UIInput>("Info/Input");
            // Input characters are filtered through UnicodeUtils.ValidateInput.
            clanIntroInput.onValidate = UnicodeUtils.ValidateInput;

            EventDelegate.Add(clanIntroInput.onChange, OnChange_Intro);
            // Submit is routed to the same handler as change, so both keep the OK button and the
            // result in step.
            EventDelegate.Add(clanIntroInput.onSubmit, OnChange_Intro);
        }

        protected override void OnShow()
        {
            // Cleared here, then refilled with the caller's message by SetPopupType.
            clanIntroInput.value = string.Empty;

            Find<UIButton>("Info/OK").isEnabled = false;


            SetPopupType();
        }

        private void SetPopupType()
        {
            if (popupType == ClanIntroPopupType.INTRO)
            {
                Find<UILabel>("Info/Title_Line/Label").text = Localization.Get("Clan_ClanInfo_Txt03");
                Find<UILabel>("Info/Input/Label").text = Localization.Get("Clan_ClanManage_TableTxt01");
                clanIntroInput.characterLimit = 100;
            }
            else
            {
                Find<UILabel>("Info/Title_Line/Label").text = Localization.Get("settings_main_button12");
                Find<UILabel>("Info/Input/Label").text = Localization.Get("Clan_ClanNoti_TableTxt01");
                clanIntroInput.characterLimit = 50;
            }

            clanIntroInput.value = message;
            // Called directly so the OK button, placeholder and result match the prefilled message
            // even before the player types.
            OnChange_Intro();
        }

        private void OnChange_Intro()
        {
            string text = clanIntroInput.text;

            // Pasted or submitted line breaks are removed so the text stays on one line. If
            // setting the value re-enters this handler, the second pass finds no newline and
            // stops.
            if (text.Contains("\n"))
            {
                clanIntroInput.value = text.Replace("\n", string.Empty);
            }

            SetIntroResultBtn();
        }

        private void OnSubmit_Intro()
        {
            SetIntroResultBtn();
        }

        /// <summary>
        /// 클랜 소개 설정 - 결과 버튼
        /// </summary>
        private void SetIntroResultBtn()
        {
            string inptText = Find<UIInput>("Info/Input").value;

            if (string.IsNullOrEmpty(inptText) == false)
            {
                Find<UIButton>("Info/OK").isEnabled = true;
                Find("Info/Input/Label").SetActive(false);
            }
            else
            {
                Find<UIButton>("Info/OK").isEnabled = false;
                Find("Info/Input/Label").SetActive(true);
            }

            // Written on every change, including empty text; the disabled OK button is what
            // prevents an empty submission.
            state.ResultParam = inptText;
        }
    }
}
