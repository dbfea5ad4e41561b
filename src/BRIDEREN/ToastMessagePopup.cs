/*
 * Shows a localized message with a sound and a "Show" animation, then closes itself. SetInfo
 * records startTime, and Update closes the popup once displayTime seconds have passed.
 */
using UnityEngine;

using Valvador;

namespace BRIDEREN
{
	public class ToastMessagePopup : NGUIPopup
	{
		[SerializeField]
		float displayTime = 2.0f;

		[SerializeField]
		Animator animator;

		string message;
		float startTime;

		public PopupState Open(string message)
		{
			this.message = GetMessage(message);
			
			ShowPopup();
			SetInfo();

			return state;
		}

		void SetInfo()
		{
			Find<UILabel>("Info/Message").text = message;
			SoundManager.Instance.PlaySoundByKey("TOAST_MESSAGE");
			animator.Play("Show", 0, 0.0f);

			startTime = Time.time;
		}

		void Update()
		{
			// A startTime of 0 means no timer is running. It is reset before Close so Close runs
			// only once.
			if (startTime > 0.0f && Time.time - startTime >= displayTime)
			{
				startTime = 0.0f;
				Close();
			}
		}

		private string GetMessage(string message)
		{
			return Localization.Exists(message) ? Localization.Get(message) : message;
		}
	}
}
