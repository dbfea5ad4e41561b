/*
 * Lists the chosen players, shows the total gold and XP they refund, and on release posts their
 * ids to the server. On success it shows a toast and reports OK, which PlayerReleaseAllPopup uses
 * to close itself. Loading is set for the whole request and cleared in finally, so it is also
 * cleared when the coroutine leaves early on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class PlayerReleaseConfirmPopup : NGUIPopup
	{
		[SerializeField] PlayerCardList playerList;
		List<Player> selectedPlayers;

		public PopupState Open(List<Player> selectedPlayers)
		{
			this.selectedPlayers = selectedPlayers;
			return ShowPopup();
		}

		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("Info/ReleaseBtn").onClick, OnClick_ReleaseBtn);
		}

		protected override void OnShow()
		{
			playerList.Init(selectedPlayers, PlayerFilterType.All, null, null, null);
			Find<UILabel>("Info/Title/Select").text = selectedPlayers.Count.ToString();
			Find<UILabel>("Info/Refund_Gold").text = Calculate_RefundGold().ToString("N0");
			Find<UILabel>("Info/Refund_XP").text = Calculate_RefundXP().ToString("N0");
		}

		/// <summary>
		/// Gold is a flat amount per player, looked up by grade and summed.
		/// </summary>
		int Calculate_RefundGold()
		{
			int result = 0;
			foreach (var player in selectedPlayers)
			{
				result += CommonData.gameData.GetPlayerReleaseRefund_Gold(player.PlayerOrigin.grade);
			}
			return result;
		}
		/// <summary>
		/// Each player refunds exp/50 using integer division, plus a flat amount by grade; exp 120
		/// with a flat 30 gives 2 + 30 = 32.
		/// </summary>
		int Calculate_RefundXP()
		{
			int result = 0;
			int flat = 0;
			foreach (var player in selectedPlayers)
			{
				flat = CommonData.gameData.GetPlayerReleaseRefund_XP(player.PlayerOrigin.grade);
				result += (player.exp / 50) + flat;
			}
			return result;
		}

		IEnumerator PostPlayerRelease()
		{
			try
			{
				Loading = true;

				var selectedIDs = selectedPlayers.ConvertAll(p => p.id);
				using (var req = HttpApi.PostPlayerRelease(selectedIDs.ToArray()))
				{
					// Polls once per frame until the request reaches a final state.
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					// 실패 및 에러 처리
					if (!req.ResultState.IsOK())
					{
						// On failure the popup stays open and reports no result.
						yield break;
					}

					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Player_locker_release_text03");

					OnResult(PopupResults.OK);
				}
			}
			finally
			{
				Loading = false;
			}
		}

		void OnClick_ReleaseBtn()
		{
			StartCoroutine(PostPlayerRelease());
		}
	}
}
