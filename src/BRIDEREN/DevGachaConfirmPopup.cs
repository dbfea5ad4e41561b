/*
 * Shows a plain scrolling list of the players handed to Open. Open stores the list and shows the
 * popup, OnFirstShow registers OnRender_List as the scroll panel's row renderer, and OnShow gives
 * the list to the panel so each row is bound to one Player.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class DevGachaConfirmPopup : NGUIPopup
    {
        private List<Player> players;

        public PopupState Open(List<Player> players)
        {
            this.players = players;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            Find<DataScrollPanel>("Info/List/Scroll/Data").RenderItem = OnRender_List;
        }

        protected override void OnShow()
        {
            Find<DataHolder>("Info/List/Scroll/Data").Data = players;
        }

        private void OnRender_List(GameObject go, object value)
        {
            // Each row's own DataHolder receives the Player, and its child widgets are left to
            // draw from that.
            go.GetComponent<DataHolder>().Data = (Player)value;
        }
    }
}
