/*
 * Lists the lineup skills of one grade at a time, with one tab per grade that shows that grade's
 * applied count and TP bonus, plus the total TP from all applied skills. Open takes the lineup
 * holder and an optional skill, and OnShow selects the tab for that skill's grade, or S if no
 * skill is given. SetInfo runs only from OnSelectedTap, the tab controller's onSelected callback,
 * which stores the grade and rebuilds the list. Clicking a skill opens LineupSkillDetailPopup with
 * the same holder. The help button opens a guide for the current grade and its applied count.
 */
using Valvador;
using System;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupSkillPopup : NGUIPopup {

        private TabButtonController tabControl;

        private LineupDataHolder lineupDataHolder;
        private LineupSkill selectedSkill;
        /// <summary>
        /// Starts at S and is overwritten each time a tab is selected.
        /// </summary>
        private LineupSkillGrade currentTab = LineupSkillGrade.S;

        public PopupState Open(LineupDataHolder lineupDataHolder, LineupSkill selectedSkill = null) {
            this.lineupDataHolder = lineupDataHolder;
            this.selectedSkill = selectedSkill;

            return ShowPopup();
        }

        protected override void OnFirstShow() {
            this.tabControl = Find<TabButtonController>("Info/TabBtn");
            // Tab changes reach this popup only through this callback, which also fills the list.
            this.tabControl.onSelected = OnSelectedTap;

            this.Find<DataScrollPanel>("Info/SkillList/Scroll/Data").RenderItem = OnRender_Skill;
            this.Find<DataScrollPanel>("Info/SkillList/Scroll/Data").AddChildEventListener(new DataEvents {
                OnClick = OnClick_Skill,
            });

            EventDelegate.Add(Find<UIButton>("Info/HelpBtn").onClick, OnClick_HelpBtn);
        }

        protected override void OnShow() {
            var tab = LineupSkillGrade.S;
            if (this.selectedSkill != null) {
                tab = this.selectedSkill.GetSkillData().grade;
            }
            // The tab index is the grade value minus one, so grades are numbered from 1 in tab
            // order; a grade with value 3 selects index 2. OnSelectedTap maps it back.
            this.tabControl.SelectIndex = (int)tab - 1;
        }

        private void SetInfo() {
            var skillList = this.lineupDataHolder.Builder.GetLineupSkills(this.currentTab);
            // Hidden skills are dropped before sorting, so they never appear in the list or count
            // as a scroll position.
            skillList.RemoveAll(p => p.GetSkillData().hidden);
            skillList.Sort(new CompareLineupSkill());

            this.Find<DataHolder>("Info/SkillList/Scroll/Data").Data = skillList;

            var index = 0;
            if (this.selectedSkill != null) {
                // If the selected skill is not in this grade's list, FindIndex returns -1, and
                // that value goes to EnsureItemVisible.
                index = skillList.FindIndex(p => p.skillCode == selectedSkill.skillCode);
            }
            this.Find<DataScrollPanel>("Info/SkillList/Scroll/Data").EnsureItemVisible(index);

            // The total covers applied skills across all grades, not only the current tab.
            this.Find<UILabel>("Info/TP").text = this.lineupDataHolder.Builder.GetAllApplyLineupSkillTP().ToString("N0");

            // The localized format gets the applied skill count for the current grade as its only
            // argument.
            Find<UILabel>("Info/ApplyCount").text = string.Format(Localization.Get("order_skill_current_state"), this.lineupDataHolder.Builder.GetApplyLineupSkillCount(this.currentTab));

            SetState_TapBtn();

            this.Find<FadeInUIWidget>("Info/SkillList").FadeIn();
        }

        private void SetState_TapBtn() {
            GameObject go = Find("Info/TabBtn");
            // Every grade in the enum updates a "Tap_<grade name>" object, so each grade needs a
            // matching tab object.
            foreach (LineupSkillGrade grade in Enum.GetValues(typeof(LineupSkillGrade))) {
                // For example, 2 applied skills in a grade whose game-data maximum is 5 shows
                // "2/5".
                go.Find<UILabel>("Tap_{0}/Count", grade.ToString()).text = string.Format("{0}/{1}", this.lineupDataHolder.Builder.GetApplyLineupSkillCount(grade), CommonData.gameData.GetMaxConditionLineupSkillAddTP(grade));
                int tp = this.lineupDataHolder.Builder.GetApplyLineupSkillTP(grade);
                go.Find<UILabel>("Tap_{0}/TP", grade.ToString()).text = string.Format("+TP {0}", tp.ToString("N0"));
                // The TP label is dimmed to 0.3 alpha when the grade adds no TP.
                go.Find<UILabel>("Tap_{0}/TP", grade.ToString()).alpha = tp > 0 ? 1.0f : 0.3f;
            }
        }

        private void OnRender_Skill(GameObject go, object value) {
            var skill = (LineupSkill)value;

            go.Find("Applyed").SetActive(skill.apply);

            go.Find<UILabel>("Name").text = CommonData.gameData.GetLineupSkillName(skill.skillCode);
            go.Find<UILabel>("Name").color = skill.apply ? new Color32(255, 208, 84, 255) : new Color32(255, 255, 255, 255);
            go.Find<UILabel>("Desc").text = CommonData.gameData.GetLineupSkillDesc(skill.skillCode);
            go.Find<UILabel>("Desc").color = skill.apply ? new Color32(96, 255, 0, 255) : new Color32(132, 140, 148, 255);

            SpriteStyles.LineupSkillGrade(go.Find<UISprite>("Grade/Sprite"), skill.GetSkillData().grade);

            go.Find<UILabel>("Gauge/Count").text = string.Format("{0}/{1}", skill.EffectedPlayerCount, skill.condition);
            // ConditionRate fills the gauge; an applied skill also switches the gauge to the max
            // sprite.
            go.Find<UIProgressBar>("Gauge").value = skill.ConditionRate;
            go.Find<UISprite>("Gauge/Progress").spriteName = skill.apply ? "order_skill_gauge_max" : "order_skill_gauge";
        }

        private void OnSelectedTap(int selectedIndex) {
            // Reverses the mapping in OnShow; index 0 becomes grade value 1.
            this.currentTab = (LineupSkillGrade)(selectedIndex + 1);
            SetInfo();
        }

        private void OnClick_HelpBtn() {
            var count = this.lineupDataHolder.Builder.GetApplyLineupSkillCount(this.currentTab);
            UIManager.Instance.Popup<LineupSkillAddTPGuidePopup>().Open(this.currentTab, count);
        }

        private void OnClick_Skill(DataEventSource source) {
            var holder = source as DataHolder;
            var skill = holder.Data as LineupSkill;

            UIManager.Instance.Popup<LineupSkillDetailPopup>().Open(this.lineupDataHolder, skill);
        }
    }
}
