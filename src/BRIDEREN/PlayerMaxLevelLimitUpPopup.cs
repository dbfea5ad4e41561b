/*
 * Shows a player's max level before and after a raise, taking the old value from the passed
 * snapshot and the new one from the current record found by its id.
 */
using UnityEngine;
using Valvador;

namespace BRIDEREN
{    
    public class PlayerMaxLevelLimitUpPopup : NGUIPopup
    {
        Player beforePlayer;

        public PlayerMaxLevelLimitUpPopup()
        {
        }

        public PopupState Open(Player beforePlayer)
        {
            this.beforePlayer = beforePlayer;
            return ShowPopup();
        }

        protected override void OnShow()
        {
            // Looked up on every show so the current max level is used.
            Player player = CommonData.FindPlayer(beforePlayer.id);
            this.Find<UILabel>("Info/PrevLevel").text = string.Format(Localization.Get("player_maxlevel_popup_text03"), beforePlayer.maxLevel);
            this.Find<UILabel>("Info/CurLevel").text = string.Format(Localization.Get("player_maxlevel_popup_text03"), player.maxLevel);
        }
    }
}
