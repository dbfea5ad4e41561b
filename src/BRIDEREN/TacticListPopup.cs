/*
 * Lists the tactics of the current in-game interruption in a scrolling table. OnShow hands the
 * tactics to the table, or null when there is no interruption. OnRenderTactics draws each row with
 * one of three backgrounds, chosen from two flags.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class TacticListPopup : NGUIPopup
    {
        IngameState ingameState;

        public TacticListPopup() : base()
        {
        }

        public PopupState Open(IngameState ingameState)
        {
            this.ingameState = ingameState;

            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            // The render callback is set once and stays in place for later openings.
            Find<DataTablePanel>("Info/List/Scroll/Data").RenderItem = OnRenderTactics;
        }

        protected override void OnShow()
        {
            var interruption = ingameState.CurrentInterruption;
            var tactics = (interruption != null) ? interruption.tactics : null;

            Find<DataHolder>("Info/List/Scroll/Data").Data = tactics;
        }


        void OnRenderTactics(GameObject go, object value)
        {
            var tactics = (PaTactics)value;
            var isBold = tactics.IsCharacteristicTactics;
            var title = tactics.GetText(ingameState, " ▶ ");
            var desc = tactics.GetDescription(ingameState);
            var contentLabel = Valvador.UIUtils.Find<UILabel>(go, "ContentLabel");

            // isBold and special pick exactly one background: both true gives Special, exactly one
            // true gives Normal, neither gives Default.
            Valvador.UIUtils.Find(go, "Special").SetActive(isBold && tactics.special);
            Valvador.UIUtils.Find(go, "Normal").SetActive(isBold ^ tactics.special);
            Valvador.UIUtils.Find(go, "Default").SetActive(!isBold && !tactics.special);
            Valvador.UIUtils.Find<UILabel>(go, "TitleLabel").text = title;
            contentLabel.text = desc;
            // The background grows with the text, e.g. a 60-pixel label gives a 102-pixel
            // background.
            Valvador.UIUtils.Find<UIWidget>(go, "ContentLabel/ContentBGSprite").height = contentLabel.height + 42;
        }
    }
}
