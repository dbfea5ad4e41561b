/*
 * Lets the user pick one player from a card list as the transfer material and returns it on OK.
 * Open stores the inputs, fills the list, clears its selection and updates the OK button. Every
 * selection change goes through OnClick_MaterialPlayer, which keeps materialPlayer and the OK
 * button in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	public class PlayerTransferMaterialPopup : NGUIPopup
	{
		[SerializeField]
		private PlayerCardList materialPlayerList;

		/// <summary>
		/// Supplies a fresh material list when OnSyncPlayers rebuilds the card list.
		/// </summary>
		private PlayerTransferView.GetOnSyncPlayers getOnSyncPlayers;
		private Player targetPlayer;
		private Player materialPlayer;
		private List<Player> materialList;

		public PopupState<Player> Open(Player targetPlayer, List<Player> materialList, PlayerTransferView.GetOnSyncPlayers getOnSyncPlayers)
		{
			this.targetPlayer = targetPlayer;
			this.materialList = materialList;
			this.getOnSyncPlayers = getOnSyncPlayers;
			InitPopupUI();

			return ShowPopup<Player>();
		}

		private void InitPopupUI()
		{
			InitMaterialPlayers();
			SetMaterialPlayersCount();
			OnClick_MaterialPlayer(null);
		}

		private void InitMaterialPlayers()
		{
			PlayerFilter filter = new PlayerFilter(PlayerFilterType.All);
			filter.grades = null;
			materialPlayerList.AvailableFilterValues = filter;
			materialPlayerList.Init(materialList, PlayerFilterType.All, null, null, null);
			materialPlayerList.OnSelectionChange = () =>
			{
				// Only the first selection counts; an empty selection yields null, which disables
				// OK.
				OnClick_MaterialPlayer(materialPlayerList.Selections.Count > 0 ? materialPlayerList.Selections[0] : null);
			};
			materialPlayerList.ClearSelection();

			materialPlayerList.GetComponent<FadeInUIWidget>().FadeIn();
		}

		private void Test(GameObject go, object value)
		{
		}

		private void SetState_SelectBtn()
		{
			// OK needs a selected player that also reports IsValidTransferMaterial.
			Find<UIButton>("Info/Frame/OK").isEnabled = materialPlayer != null && materialPlayer.IsValidTransferMaterial;
		}

		private void SetMaterialPlayersCount()
		{
			NGUIUtils.Text(Find<UILabel>("Info/PlayerList/Frame/PlayerCount"), Localization.Get("PlayerSet_PlayerCount"), materialList.Count);
		}

		private void OnSyncPlayers()
		{
			materialList = getOnSyncPlayers();
			materialPlayerList.Init(materialList, PlayerFilterType.All, null, null, null);
		}

		protected override void OnResult(PopupResults result)
		{
			if (result == PopupResults.OK)
			{
				// Only OK returns the selected player; other results leave ResultParam untouched.
				state.ResultParam = materialPlayer;
			}
			base.OnResult(result);
		}

		private void OnClick_MaterialPlayer(Player player)
		{
			materialPlayer = player;
			SetState_SelectBtn();
		}
	}
}
