/*
 * Shows a read-only list of the cards about to be moved out of the store box, for confirmation.
 */
using System.Linq;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class PlayerStoreBoxMoveConfirmPopup : NGUIPopup
    {
		[UnityEngine.SerializeField] private PlayerCardList playerList;

		/// <summary>
		/// Holds the caller's list reference. OnShow renders it as it is each time.
		/// </summary>
		private List<Player> movePlayers;

		public PlayerStoreBoxMoveConfirmPopup()
		{
		}

		public PopupState Open(List<Player> movePlayers)
		{
			this.movePlayers = movePlayers;

			return ShowPopup();
		}

		protected override void OnShow()
		{
			this.playerList.Init(this.movePlayers, PlayerFilterType.All, null, null, null, true, true);
		}
    }
}
