/*
 * Shows a popup that closes itself two seconds after opening, using a coroutine started by name.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class NB_ResearchPopup : NGUIPopup
	{
		public PopupState Open()
		{
			this.ShowPopup();
			base.StartCoroutine("PlaySearchEffect");
			return this.state;
		}

		protected override void OnFirstShow()
		{
		}

		protected override void OnShow()
		{
		}

		private IEnumerator PlaySearchEffect()
		{
			yield return new WaitForSeconds(2f);
			this.Close();
			yield break;
		}
	}
}
