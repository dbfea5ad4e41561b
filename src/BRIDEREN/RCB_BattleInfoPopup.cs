/*
 * Shows a two-tab info popup: Open shows it and resets it to the Basic tab, and the tab buttons
 * wired once in OnFirstShow switch which of the Basic and Synastry contents is active under the
 * shared scroll view.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class RCB_BattleInfoPopup : Valvador.NGUIPopup
    {
        public Valvador.PopupState Open()
        {
            var ret = ShowPopup();

            Init();

            return ret;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/TabBtn/Tap_Basic").onClick, OnClickTapBasic);
            EventDelegate.Add(Find<UIButton>("Info/TabBtn/Tap_Synastry").onClick, OnClickTapSynastry);
        }

        private void Init()
        {
            // Both the toggle value and the button's pressed look are set, so the highlighted tab
            // matches the content that SetTab(true) shows, whichever tab was left selected last
            // time.
            Find<UIToggle>("Info/TabBtn/Tap_Basic").value = true;
            Find<UICustomButton>("Info/TabBtn/Tap_Basic").SetState(UIButtonColor.State.Pressed, true);
            SetTab(true);
        }

        /// <summary>
        /// Only one of the two content roots is active at a time. The shared scroll view is rewound
        /// so the newly shown tab starts at its top.
        /// </summary>
        private void SetTab(bool basic)
        {
            Find("Info/Scroll/Basic").SetActive(basic);
            Find("Info/Scroll/Synastry").SetActive(!basic);
            Find<UIScrollView>("Info/Scroll").ResetPosition();
        }

        private void OnClickTapBasic()
        {
            SetTab(true);
        }

        private void OnClickTapSynastry()
        {
            SetTab(false);
        }
    }
}
