/*
 * Shows a static popup with no inputs and returns its popup state.
 */
using Valvador;

namespace BRIDEREN
{
    public class LineupPPpaneltyPopup : NGUIPopup
    {
        public LineupPPpaneltyPopup()
        {
        }

        public PopupState Open()
        {
            return ShowPopup();
        }
    }
}
