/*
 * Shows a static popup with no handlers of its own.
 */
using Valvador;

namespace BRIDEREN
{
    public class FontLicensePopup : NGUIPopup
    {
        public PopupState Open()
        {
            return ShowPopup();
        }
    }
}
