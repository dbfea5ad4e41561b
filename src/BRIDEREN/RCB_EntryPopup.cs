/*
 * Asks the user for a number and returns it as a long through the PopupState<long> that Open
 * returns. The Entry button goes through the OnResult override, which passes OK on only when the
 * input parses as a long, storing the value as ResultParam first. Cancel passes straight through,
 * and OnShow clears the input on every show.
 */
using UnityEngine;

namespace BRIDEREN
{
    public class RCB_EntryPopup : Valvador.NGUIPopup
    {
        public Valvador.PopupState<long> Open()
        {
            return ShowPopup<long>();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/EntryBtn").onClick, OnClickEntryBtn);
            EventDelegate.Add(Find<UIButton>("Info/CancelBtn").onClick, OnClickCancelBtn);
        }

        protected override void OnResult(Valvador.PopupResults result)
        {
            if (result == Valvador.PopupResults.OK)
            {
                string input = Find<UIInput>("Info/Input").value;
                long value = 0;

                // Empty or non-numeric text, such as "12a" or a number beyond long's range,
                // returns without calling base, so the Entry press reports nothing.
                if (!string.IsNullOrEmpty(input)
                    && long.TryParse(input, out value))
                {
                    this.state.ResultParam = value;
                    base.OnResult(result);
                }
            }
            else
            {
                base.OnResult(result);
            }
        }

        protected override void OnShow()
        {
            Find<UIInput>("Info/Input").value = string.Empty;
        }

        private void OnClickEntryBtn()
        {
            OnResult(Valvador.PopupResults.OK);
        }

        private void OnClickCancelBtn()
        {
            OnResult(Valvador.PopupResults.Cancel);
        }
    }
}
