/*
 * Notice popup that shows the pending download size; its gacha button opens a practice card draw
 * after an OK/Cancel confirmation.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN {
    public class DownloadNoticePopup : NGUIPopup {
        public PopupState Open(long fileSize) {
            // Converts bytes to megabytes: 5,242,880 bytes gives 5.0, shown as "5.00" in the
            // localized message.
            float size = fileSize / 1024.0f / 1024.0f;
            NGUIUtils.LocalizedText(Find<UILabel>("Msg"), "download_start_text01", size.ToString("0.00"));
            return ShowPopup();
        }

        public PopupState OpenComplete() {
            return ShowPopup();
        }

        protected override void OnFirstShow() {
            EventDelegate.Add(Find<UIButton>("Frame/GachaBtn").onClick, OnClick_GachaBtn);
        }

        // 테스트 가챠
        void OnClick_GachaBtn() {
            var popup = NPBUIManager.Instance.MessagePopup.Open("testgacha_popup_text01", PopupResults.OK | PopupResults.Cancel, "testgacha_popup_title");
            popup.OnOK = (p) => {
                GachaPracticeCardOpenPopup.Open();
            };
        }
    }
}
