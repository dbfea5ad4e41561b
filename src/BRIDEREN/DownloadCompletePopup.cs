/*
 * Download-complete popup whose escape key quits the application instead of closing the popup.
 */
using Valvador;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIDEREN {
    public class DownloadCompletePopup : NGUIPopup {
        public PopupState Open() {
            return ShowPopup();
        }

        internal override void OnEscapePressed() {
            NPBUIManager.Instance.ApplicationQuit();
        }
    }
}
