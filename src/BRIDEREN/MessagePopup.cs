/*
 * Shows a message popup whose buttons follow the bits of a PopupResults value. Message, title and
 * custom button text are looked up as localization keys when such a key exists, otherwise shown as
 * given. Open stores the text and flags, and OnShow activates the title, sets the message label
 * and turns on each button whose bit is set.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class MessagePopup : NGUIPopup
	{
		[SerializeField]
		UILabel messageLabel;
		[SerializeField]
		UILabel titleLabel;
		[SerializeField]
		UILabel okLabel;
		[SerializeField]
		UILabel closeLabel;

		[SerializeField]
		GameObject title;

		[SerializeField]
		GameObject ok;
		[SerializeField]
		GameObject cancel;
        [SerializeField]
        GameObject close;
		[SerializeField]
		GameObject yes;
		[SerializeField]
		GameObject no;

		PopupResults results;

		string message;
		bool retryButton;

		/// <summary>
		/// 팝업을 띄운다.
		/// </summary>
		/// <param name="message">내용.</param>
		/// <param name="topMost">이 팝업을 제일 상단에 놓을지 여부.</param>
		/// <param name="title">타이틀.</param>
		/// <param name="customText">OK/CLOSE 버튼 대신 표시할 텍스트.</param>
		public PopupState Open(string message, bool retryButton = false, bool topMost = false, string title = "", string customText = "")
		{
			// Defaults to a single Close button.
			TopMost = topMost;

			this.results = PopupResults.Close;
			this.retryButton = retryButton;

			// Trimming first means trailing whitespace cannot hide a final question mark. For
			// example, "Quit? " gives OK and Cancel instead of Close.
			message = GetLocalization(message).Trim();
			if (message.Length > 0 && UnicodeUtils.IsQuestionMark(message[message.Length - 1]))
			{
				this.results = PopupResults.OK | PopupResults.Cancel;
			}

			this.message = message;
			this.titleLabel.text = title == string.Empty ? Localization.Get("warning_message_title") : GetLocalization(title);
			this.okLabel.text = customText == string.Empty ? Localization.Get("common_button_confirm") : GetLocalization(customText);
			this.closeLabel.text = customText == string.Empty ? Localization.Get("common_button_close") : GetLocalization(customText);

			return ShowPopup();
		}

		/// <summary>
		/// Does not touch retryButton or TopMost, so they keep whatever the previous call left.
		/// </summary>
		public PopupState Open(string message, PopupResults results, string title = "", string customText = "")
		{
			this.message = GetLocalization(message);
			this.results = results;
			this.titleLabel.text = title == string.Empty ? Localization.Get("warning_message_title") : GetLocalization(title);
			this.okLabel.text = customText == string.Empty ? Localization.Get("common_button_confirm") : GetLocalization(customText);
			this.closeLabel.text = customText == string.Empty ? Localization.Get("common_button_close") : GetLocalization(customText);

			return ShowPopup();
		}

		protected override void OnShow()
		{
			// The title object shows whenever the label holds any text, including the default
			// warning title.
			this.title.SetActive(this.titleLabel.text != string.Empty);
			if (retryButton)
			{
				// Runs after Open set the close label, so "retry" replaces any customText on that
				// button.
				this.closeLabel.text = Localization.Get("common_button_retry");
			}

			// Each button is active only if its flag bit is set. For OK|Cancel, OK and Cancel show
			// while Close is hidden. The yes and no references are optional.
			this.ok.SetActive((results & PopupResults.OK) == PopupResults.OK);
			this.cancel.SetActive((results & PopupResults.Cancel) == PopupResults.Cancel);
            this.close.SetActive((results & PopupResults.Close) == PopupResults.Close);
			if(yes != null) yes.SetActive((results & PopupResults.Yes) == PopupResults.Yes);
			if(no != null) no.SetActive((results & PopupResults.No) == PopupResults.No);

			if(messageLabel != null) messageLabel.text = message;
		}

		private string GetLocalization(string text)
		{
			return Localization.Exists(text) ? Localization.Get(text) : text;
		}
	}
}
