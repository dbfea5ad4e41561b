/*
 * Shows a popup whose button copies the text of its email label to the clipboard and then confirms
 * the copy with a toast message.
 */
using Valvador;

namespace BRIDEREN
{
    public class CBTQuestionPopup : NGUIPopup
    {
        public PopupState Open()
        {
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Set( this.Find<UIButton>("Info/Btn_CopyEmail").onClick, OnClick_CopyId);
        }

        protected override void OnShow()
        {
        }

        void OnClick_CopyId()
        {
            // Copies whatever the label shows at click time, so changing the label text changes
            // what is copied.
            UniClipboard.SetText(this.Find<UILabel>("Info/EmailLabel").text);
            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("CBTQuestionPopup_CopyComplete");
        }
    }
}
