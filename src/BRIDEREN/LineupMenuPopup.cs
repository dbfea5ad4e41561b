/*
 * Presents the lineup action menu and reports the chosen action to the caller. Each button sets
 * menuType and closes with OK, and OnResult copies that value into the popup state. During the
 * lineup tutorial step, a coroutine waits for any running scenario popup and then points the
 * tutorial at the auto-lineup button.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupMenuPopup : NGUIPopup
    {
        /// <summary>
        /// Returned on OK. It starts as AutoLineup, and Open does not reset it, so it keeps the
        /// last choice made on this instance.
        /// </summary>
        private LineupMenuType menuType = LineupMenuType.AutoLineup;

        public LineupMenuPopup()
        {
        }

        public PopupState Open()
        {
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("LineupChangeBtn").onClick, OnClick_LineupChangeBtn);
            EventDelegate.Add(Find<UIButton>("LineupLoadBtn").onClick, OnClick_LineupLoadBtn);
            EventDelegate.Add(Find<UIButton>("AutoLineupBtn").onClick, OnClick_AutoLineupBtn);
            EventDelegate.Add(Find<UIButton>("ChangeBattingOrderBtn").onClick, OnClick_ChangeBattingOrderBtn);
            EventDelegate.Add(Find<UIButton>("LineupSkillBtn").onClick, OnClick_LineupSkillBtn);
            EventDelegate.Add(Find<UIButton>("LineupInfoBtn").onClick, OnClick_LineupInfoBtn);
            EventDelegate.Add(Find<UIButton>("LineupPresetBtn").onClick, OnClick_LineupPresetBtn);

            // The preset button gets its handler but starts disabled, so its action cannot be
            // chosen from here.
            Find<UIButton>("LineupPresetBtn").isEnabled = false;
        }

        protected override void OnShow()
        {
            // Only runs during the lineup tutorial step.
            if (CommonData.user.tutorialStep == TutorialStep.LINE_UP)
            {
                UIManager.Instance.StartCoroutine(Tutorial());
            }
        }

        /// <summary>
        /// Only an OK result carries the menu action. Other results leave ResultParam untouched.
        /// </summary>
        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                state.ResultParam = menuType;
            }

            base.OnResult(result);
        }

        private void OnClick_LineupChangeBtn()
        {
            menuType = LineupMenuType.ChangeLineup;
            OnResult(PopupResults.OK);
        }
        
        private void OnClick_LineupLoadBtn()
        {
            menuType = LineupMenuType.LoadLineup;
            OnResult(PopupResults.OK);
        }

        private void OnClick_AutoLineupBtn()
        {
            menuType = LineupMenuType.AutoLineup;
            OnResult(PopupResults.OK);
        }

        private void OnClick_ChangeBattingOrderBtn()
        {
            menuType = LineupMenuType.ChangeBattingOrder;
            OnResult(PopupResults.OK);
        }

        private void OnClick_LineupSkillBtn()
        {
            menuType = LineupMenuType.LineupSkill;
            OnResult(PopupResults.OK);
        }

        private void OnClick_LineupInfoBtn()
        {
            menuType = LineupMenuType.LineupInfo;
            OnResult(PopupResults.OK);
        }

        private void OnClick_LineupPresetBtn()
        {
            menuType = LineupMenuType.LineupPreset;
            OnResult(PopupResults.OK);
        }

        /// <summary>
        /// Waits frame by frame until any scenario popup closes, so two tutorials never overlap. It
        /// then opens a new one whose touch target is the auto-lineup button's collider and ends
        /// the sequence there.
        /// </summary>
        private IEnumerator Tutorial()
        {
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            tutorial.AddTouch(Find<BoxCollider>("AutoLineupBtn"));
            tutorial.AddEnd();
        }
    }
}
