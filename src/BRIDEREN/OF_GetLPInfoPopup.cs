/*
 * Shows a popup whose Reward/Amount label is set to the given LP point count before the popup
 * opens.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN {
    public class OF_GetLPInfoPopup : NGUIPopup {

        public PopupState Open(int lpPoint) {
            RenderPopup(lpPoint);
            return ShowPopup();
        }

        private void RenderPopup(int lpPoint) {
            Find<UILabel>("Reward/Amount").text = lpPoint.ToString();
        }

    }
}
