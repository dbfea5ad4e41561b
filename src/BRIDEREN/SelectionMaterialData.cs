/*
 * Holds one material choice as a player id, an origin id or a ticket flag; zero ids with no ticket
 * mean empty, and SetEmpty restores that state.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN {
	public class SelectionMaterialData {
		public long		playerId;
		public long		playerOriginId;
		public bool		useTicket;
		
		public bool IsEmpty {
			get {
				return (this.playerId == 0 && this.playerOriginId == 0 && !this.useTicket);
			}
		}
		
		/// <summary>
		/// Not the exact inverse of IsEmpty: a negative id, such as -1, makes both IsEmpty and
		/// IsFill false.
		/// </summary>
		public bool IsFill {
			get {
				return (this.playerId > 0 || this.playerOriginId > 0 || this.useTicket);
			}
		}
		
		public void SetEmpty() {
			this.playerId = 0;
			this.playerOriginId = 0;
			this.useTicket = false;
		}
	}
}
