/*
 * Shows when a usage restriction ends and the server's message. The end time is converted from a
 * Java timestamp, and month, day, hour and minute are padded to two digits, so 3 becomes "03".
 */
using UnityEngine;

using System;

using Valvador;

namespace BRIDEREN
{
	public class RestrictOfUsagePopup : NGUIPopup
	{
		public PopupState Open(ErrorResult result)
		{
			DateTime date = TimeUtils.JavaTimeStampToDateTime(result.endDtm);
			Find<UILabel>("Info/DateLabel").text = string.Format(Localization.Get("restricted_popup_text03"), date.Year, date.Month.ToString("D2"), date.Day.ToString("D2"), date.Hour.ToString("D2"), date.Minute.ToString("D2"));
			Find<UILabel>("Info/DescLabel").text = result.message;

			return ShowPopup();
		}

		protected override void OnShow()
		{
		}
	}
}
