/*
 * Opens a popup that takes no data; its first-show and show hooks do nothing.
 */
using Valvador;

namespace BRIDEREN {
    public class OF_LeagueJoinPopup : NGUIPopup {

        public PopupState Open() {
            return ShowPopup();
        }

        protected override void OnFirstShow() {
        }

        protected override void OnShow() {
        }

    }
}
