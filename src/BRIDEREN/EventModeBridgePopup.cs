/*
 * Lists the current event modes as image banners with their start and end times, and leaves the
 * list when one is picked. The static Open fetches the list from the server and, once the response
 * arrives, opens the popup with it. The instance Open stores the list. OnFirstShow registers the
 * grid's renderer and click listener, and OnShow hands the list to the grid. A click plays a
 * sound, then opens a ranking view or a bingo view, or opens a browser link according to the event
 * type, and then closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class EventModeBridgePopup : NGUIPopup
    {
        private List<EventModeBridge> eventModes;

        public static void Open()
        {
            // The popup only opens inside the response callback, so it never appears with an empty
            // or stale list while the request is in flight.
            UIManager.Instance.WaitForResponse<List<EventModeBridge>>(HttpApi.GetEventModeBridge(), res =>
            {
                UIManager.Instance.Popup<EventModeBridgePopup>().Open(res);
            });
        }

        public PopupState Open(List<EventModeBridge> eventModes)
        {
            this.eventModes = eventModes;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_EventMode;
            Find<DataGridPanel>("Info/List/Scroll/Data").AddChildEventListener(new DataEvents() { OnClick = OnClick_EventMode });
        }

        protected override void OnShow()
        {
            SetInfo();
        }

        private void SetInfo()
        {
            Find<DataHolder>("Info/List/Scroll/Data").Data = eventModes;
        }

        private void OnRender_EventMode(GameObject go, object value)
        {
            var eventMode = (EventModeBridge)value;

            NGUIUtils.Load(go.Find<UITexture>(string.Empty), eventMode.imageUrl, true);
            // Both ends use year.month.day and a 24-hour hour:minute, joined by " ~ ", so the
            // label shows the start time, then a tilde, then the end time.
            go.Find<UILabel>("Date").text = string.Format("{0} ~ {1}", eventMode.startDtm.ToString("yyyy.MM.dd HH:mm"), eventMode.endDtm.ToString("yyyy.MM.dd HH:mm"));
        }

        private void OnClick_EventMode(DataEventSource source)
        {
            SoundManager.Instance.PlaySoundByKey("COMMON_RADIO_BTN");

            var holder = source as DataHolder;
            var eventMode = (EventModeBridge)holder.Data;

            // Event types not listed here run no action, but the popup still closes below.
            switch (eventMode.eventType)
            {
                case EventModeType.COMPETITION:
                    UIManager.Instance.View<RankingView>().Show();
                    break;
                case EventModeType.BINGO:
                    BingoView.Show();
                    break;
                case EventModeType.LINK:
                    Application.OpenURL(eventMode.linkUrl);
                    break;
                case EventModeType.LINK_AUTH_ID:
                    // Here linkUrl serves as a format string: the user's authId replaces its {0}
                    // placeholder before the browser opens it.
                    Application.OpenURL(string.Format(eventMode.linkUrl, CommonData.user.authId));
                    break;
            }

            // Runs after every branch, so any click ends the popup.
            Close();
        }
    }
}
