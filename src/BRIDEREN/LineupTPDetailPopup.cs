/*
 * Breaks the lineup builder's team power into its parts: the total added TP, the level-up, lineup
 * skill, training and limit-break bonuses, and the position penalty, all refreshed on each show.
 * Non-zero bonuses are green, zero values white, and a negative total or a non-zero penalty red.
 * Open must be given a builder before the popup shows.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupTPDetailPopup : NGUIPopup {

        private LineupBuilder builder;

        public PopupState Open(LineupBuilder builder) {
            this.builder = builder;
            return ShowPopup();
        }

        protected override void OnShow() {
            TeamPower tp = builder.GetTeamPower();

            // A non-negative value gets an explicit plus; a negative one already carries its minus
            // from formatting, for example -1,200 shows as "TP -1,200".
            string text = tp.AddedTeamPower >= 0 ? "TP +{0}" : "TP {0}";
            Find<UILabel>("Info/TP").text = string.Format(text, tp.AddedTeamPower.ToString("N0"));
            Find<UILabel>("Info/TP").color = tp.AddedTeamPower >= 0
                ? new Color32(96, 255, 0, 255)
                : new Color32(255, 64, 64, 255);

            // The penalty note shows only for a competition-ranking lineup that does not meet the
            // competition lineup condition.
            Find("Info/PPpanelty").SetActive(builder.lineupType == LineupType.COMPETITION_RANKING && !builder.IsMatch_CompetitionLineupCondition());
            // The bonus TP row is always hidden here.
            Find("Info/BonusTP").SetActive(false);
            Find<UILabel>("Info/Levelup/Value").text = tp.levelupPP.ToString("N0");
            Find<UILabel>("Info/Levelup/Value").color = tp.levelupPP == 0
                ? new Color32(255, 255, 255, 255)
                : new Color32(96, 255, 0, 255);
            Find<UILabel>("Info/LineupSkill/Value").text = tp.lineupSkillPowers.ToString("N0");
            Find<UILabel>("Info/LineupSkill/Value").color = tp.lineupSkillPowers == 0
            ? new Color32(255, 255, 255, 255)
                : new Color32(96, 255, 0, 255);
            Find<UILabel>("Info/Training/Value").text = tp.trainingPowers.ToString("N0");
            Find<UILabel>("Info/Training/Value").color = tp.trainingPowers == 0
            ? new Color32(255, 255, 255, 255)
                : new Color32(96, 255, 0, 255);
            Find<UILabel>("Info/LimitBreak/Value").text = tp.limitBreakPowers.ToString("N0");
            Find<UILabel>("Info/LimitBreak/Value").color = tp.limitBreakPowers == 0
            ? new Color32(255, 255, 255, 255)
                : new Color32(96, 255, 0, 255);
            // A non-zero penalty gets a minus sign in front; a penalty of 150 shows "-150".
            text = tp.positionPenalty == 0 ? "{0}" : "-{0}";
            Find<UILabel>("Info/Penalty/Value").text = string.Format(text, tp.positionPenalty.ToString("N0"));
            Find<UILabel>("Info/Penalty/Value").color = tp.positionPenalty == 0
            ? new Color32(255, 255, 255, 255)
                : new Color32(255, 64, 64, 255);

            // The AI team buff marker shows only when the buff is greater than zero.
            Find("Info/AiTeamBuff").SetActive(tp.aiTeamBuff > 0);
        }
    }
}
