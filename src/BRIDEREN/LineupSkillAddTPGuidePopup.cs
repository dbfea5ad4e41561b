/*
 * Lists the team-power bonuses for one lineup skill grade and marks the ones already reached.
 * OnFirstShow sets the grid's row renderer once, and OnShow feeds it the bonus entries of the
 * chosen grade. Each row's condition label is tinted by grade. Its TP label turns green and its
 * checker appears when applyCount meets the condition.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupSkillAddTPGuidePopup : NGUIPopup
    {
        private LineupSkillGrade lineupSkillGrade;
        /// <summary>
        /// How many times the skill is currently applied; compared against each row's condition.
        /// </summary>
        private int applyCount;

        public LineupSkillAddTPGuidePopup()
        {
        }

        public PopupState Open(LineupSkillGrade lineupSkillGrade, int applyCount)
        {
            this.lineupSkillGrade = lineupSkillGrade;
            this.applyCount = applyCount;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Grade;
        }

        protected override void OnShow()
        {
            // Only entries whose grade equals the grade passed to Open are listed.
            Find<DataHolder>("Info/List/Scroll/Data").Data = CommonData.gameData.lineupSkillAddTpProperty.FindAll(p => p.grade == lineupSkillGrade);
            Find<UILabel>("Info/ApplyCount").text = string.Format(Localization.Get("order_skill_current_state"), applyCount);
        }

        /// <summary>
        /// For example, with applyCount 3, a row with condition 3 shows green TP and the checker,
        /// while a row with condition 5 shows grey TP and no checker. A row with addTP 1200 reads
        /// "TP 1,200" in a comma-grouping culture.
        /// </summary>
        private void OnRender_Grade(GameObject go, object value)
        {
            LineupSkillAddTPProperty addProperty = (LineupSkillAddTPProperty)value;

            // Grades not matched by a case below keep this white.
            Color32 color = new Color32(255, 255, 255, 255);

            switch(addProperty.grade)
            {
                case LineupSkillGrade.C:
                {
                    color = new Color32(255, 255, 255, 255);
                    break;                    
                }
                case LineupSkillGrade.B:
                {
                    color = new Color32(255, 208, 84, 255);
                    break;                    
                }
                case LineupSkillGrade.A:
                {
                    color = new Color32(232, 100, 32, 255);
                    break;                    
                }
                case LineupSkillGrade.S:
                {
                    color = new Color32(255, 64, 64, 255);
                    break;                    
                }
            }            
            SpriteStyles.LineupSkillGrade(UIUtils.Find<UISprite>(go, "Grade/Sprite"), addProperty.grade);
            UIUtils.Find<UILabel>(go, "Condition").text = string.Format(Localization.Get("order_skill_application_info_text03"), addProperty.condition);
            UIUtils.Find<UILabel>(go, "Condition").color = color;
            UIUtils.Find<UILabel>(go, "TP").text = string.Format("TP {0}", addProperty.addTP.ToString("N0"));
            UIUtils.Find<UILabel>(go, "TP").color = applyCount >= addProperty.condition ? new Color32(96, 255, 0, 255) : new Color32(100, 100, 100, 255);
            UIUtils.Find(go, "Checker").SetActive(applyCount >= addProperty.condition);
        }
    }
}
