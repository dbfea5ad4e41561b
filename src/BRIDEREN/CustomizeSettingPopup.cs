/*
 * Stores the defense-player flag passed to Open before the popup is shown, and wires the
 * Info/ExitBtn button's click on first show.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	// 커스터마이징 세팅 팝업
	public class CustomizeSettingPopup : Valvador.NGUIPopup
	{
		bool					bDenfensePlayer			= false;

		// 열기
		public PopupState				Open(bool bDenfensePlayer)
		{
			this.bDenfensePlayer	= bDenfensePlayer;

			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/ExitBtn").onClick, OnClickExit);
		}

		private void OnClickExit()
		{
		}
	}
}
