/*
 * Shows how the standing points from one national battle game add up. Open stores the result and
 * shows the popup. OnShow writes the total score and the two star thresholds, then gives
 * standingPoints to a grid whose rows are drawn by OnRender_Standing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class NB_StandingPointPopup : NGUIPopup
    {
        private NationalBattleGameResult result;

        public NB_StandingPointPopup() : base() { }

        public PopupState Open(NationalBattleGameResult result)
        {
            this.result = result;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Standing;
        }

        protected override void OnShow()
        {
            Find<UILabel>("Info/TotalScore").text = result.TotalScore.ToString("N0");
            // Both star labels use the same localized format; only the threshold value differs,
            // and it is formatted with N0.
            Find<UILabel>("Info/StarCondition/Star_2").text = string.Format(Localization.Get("StarChallenge_Start_Reward_info_text09"), result.starTwoStandingPoint.ToString("N0"));
            Find<UILabel>("Info/StarCondition/Star_3").text = string.Format(Localization.Get("StarChallenge_Start_Reward_info_text09"), result.starThreeStandingPoint.ToString("N0"));

            Find<DataHolder>("Info/List/Scroll/Data").Data = result.standingPoints;
        }

        void OnRender_Standing(GameObject go, object value)
        {
            DataHolder holder = go.GetComponent<DataHolder>();

            GameStandingPoint standingPoint = (GameStandingPoint)value;

            UIUtils.Find<UILabel>(go, "Score").text = standingPoint.score.ToString();
            // The type name gets "xN" only when count is above 1, so count 3 shows the type
            // followed by x3, while count 1 or 0 shows the type alone.
            UIUtils.Find<UILabel>(go, "Type").text = standingPoint.count > 1 ? string.Format("{0} x{1}", standingPoint.type.ToLocalizedString(), standingPoint.count) : standingPoint.type.ToLocalizedString();
        }
    }
}
