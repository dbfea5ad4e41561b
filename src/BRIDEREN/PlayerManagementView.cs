/*
 * Shows the player-management menu: a list of rows that each open another player view, plus help
 * buttons that start guide tutorials. Entry goes through Show or ShowView, which store an optional
 * guide type and then start one of two coroutines. With no type, the coroutine fetches the user's
 * notification flags and lights the skill row's new icon. With a type, it waits for any running
 * scenario popup and then points a tutorial touch at the matching row. Button handlers are bound
 * once in OnFirstShow, while OnShow refreshes the mixer event badge each time the view is
 * displayed.
 */
using Valvador;
using System.Collections;
using UnityEngine;
namespace BRIDEREN
{
    public class PlayerManagementView : UIView
    {
        /// <summary>
        /// Guide type requested by the caller; null means a normal visit. Tutorial_PromoteGuide
        /// reads it with .Value, and it is only started after ShowView has found it non-null.
        /// </summary>
        private PromoteGuideType? SelectedPromoteGuideType;
        
        /// <summary>
        /// Last notification data fetched from the server; it is left unchanged when a fetch fails,
        /// because UpdateNotification only runs after a successful response.
        /// </summary>
        private UserNotification userNotification;
        public PlayerManagementView()
            : base()
        {
        }

        
        /// <summary>
        /// Plain entry point that clears any guide type, so ShowView takes the notification path.
        /// </summary>
        public void Show()
        {
            SoundManager.Instance.PlayBgm(BgmKey);
            SelectedPromoteGuideType = null;
            ShowView(null);
        }

        /// <summary>
        /// The parameter shadows the field of the same name, hence the this. qualifier when storing
        /// it. A null type starts GetUserNotification; any other value starts the promote-guide
        /// tutorial instead, so the notification fetch does not happen in that case.
        /// </summary>
        public void ShowView(PromoteGuideType? SelectedPromoteGuideType = null)
        {
            SoundManager.Instance.PlayBgm(BgmKey);
            this.SelectedPromoteGuideType = SelectedPromoteGuideType;
            ShowLayer();
            if (SelectedPromoteGuideType == null)
            {
                StartCoroutine(GetUserNotification());
            }
            else
            {
                StartCoroutine(Tutorial_PromoteGuide());
            }
        }

        protected override void OnFirstShow()
        {
            // Handlers are registered once here; the eight row buttons sit under
            // "List/Scroll/Table", and each help button is a child of its row.
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Locker").onClick, OnClick_Locker);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Skill").onClick, OnClick_Skill);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Training").onClick, OnClick_Training);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Limit").onClick, OnClick_Limit);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Mixer").onClick, OnClick_Mixer);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Transfer").onClick, OnClick_Transfer);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Gradeup").onClick, OnClick_Gradeup);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/HallOfFame").onClick, OnClick_HallOfFame);
            
            // The help buttons of the first four rows open the growth guide with a guide type and
            // false; the other four each call their own tutorial guide.
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Locker/HelpBtn").onClick, OnClick_LockerHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Skill/HelpBtn").onClick, OnClick_SkillHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Training/HelpBtn").onClick, OnClick_TrainingHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Limit/HelpBtn").onClick, OnClick_LimitHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Mixer/HelpBtn").onClick, OnClick_MixerHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Transfer/HelpBtn").onClick, OnClick_TransferHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/Gradeup/HelpBtn").onClick, OnClick_GradeupHelpBtn);
            EventDelegate.Add(Find<UIButton>("List/Scroll/Table/HallOfFame/HelpBtn").onClick, OnClick_HallOfFameHelpBtn);
        }

        protected override void OnShow()
        {
            // Runs on every display, so the badge follows the current user flag rather than the
            // value seen the first time.
            Find("List/Scroll/Table/Mixer/EventBadge").SetActive(CommonData.user.mixerEventFlag);
        }

        private void UpdateNotification()
        {
            // The skill row is the only one whose new icon is driven by notification data.
            Find("List/Scroll/Table/Skill/NewIcon").SetActive(userNotification.playerSkill);
        }

        private IEnumerator GetUserNotification()
        {
            try
            {
                // Loading is set before the request and cleared in finally, so it is also cleared
                // when the coroutine leaves through yield break after a failed result.
                Loading = true;

                using (var req = HttpApi.GetUserNotification())
                {
                    // Polls once per frame until the request reaches a final state; the using
                    // block disposes the request however the block is left.
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    // On a non-OK result the method stops without touching userNotification or the
                    // new icon.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    userNotification = HttpApiUtils.GetResponse<UserNotification>(req);
                    UpdateNotification();
                }
            }
            finally
            {
                Loading = false;
            }
        }
        private IEnumerator Tutorial_PromoteGuide()
        {
            // Waits until no scenario popup is active, so the guide does not open over one that is
            // already running.
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            BoxCollider boxCollider = null;
            // Maps each guide type to its row's collider: STORED_EXP to Locker, PLAYER_SKILL to
            // Skill, PLAYER_TRAINING to Training, LIMIT_PASS to Limit, MIXER to Mixer.
            switch (SelectedPromoteGuideType.Value)
            {
                case PromoteGuideType.STORED_EXP:
                    {
                        boxCollider = Find<BoxCollider>("List/Scroll/Table/Locker");
                    }
                    break;
                case PromoteGuideType.PLAYER_SKILL:
                    {
                        boxCollider = Find<BoxCollider>("List/Scroll/Table/Skill");
                    }
                    break;
                case PromoteGuideType.PLAYER_TRAINING:
                    {
                        boxCollider = Find<BoxCollider>("List/Scroll/Table/Training");
                    }
                    break;
                case PromoteGuideType.LIMIT_PASS:
                    {
                        boxCollider = Find<BoxCollider>("List/Scroll/Table/Limit");
                    }
                    break;
                case PromoteGuideType.MIXER:
                    {
                        boxCollider = Find<BoxCollider>("List/Scroll/Table/Mixer");
                    }
                    break;
            }


            // The tutorial is built as a sequence: open, one touch step on the chosen row, then
            // end.
            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            tutorial.AddTouch(boxCollider);
            tutorial.AddEnd();
        }

        private void OnClick_Locker()
        {
            // When RemoveEventLineup returns true for this handler, the click is consumed and no
            // view opens; every row handler below follows the same pattern.
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Locker))
            {
                return;
            }

            UIManager.Instance.View<PlayerLockerView>().Show();
        }

        private void OnClick_Skill()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Skill))
            {
                return;
            }

            // The skill, training and limit-break views are opened with null, while the locker,
            // transfer and grade-up views take no argument.
            UIManager.Instance.View<PlayerSkillView>().Show(null);
        }

        private void OnClick_Training()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Training))
            {
                return;
            }

            UIManager.Instance.View<PlayerTrainingView>().Show(null);

        }

        private void OnClick_Limit()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Limit))
            {
                return;
            }

            UIManager.Instance.View<PlayerLimitBreakView>().Show(null);
        }

        private void OnClick_Mixer()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Mixer))
            {
                return;
            }

            // Mixer and hall of fame go through static Show methods; PlayerMixerBridgeView.Show
            // waits for one or two server responses before its view appears.
            PlayerMixerBridgeView.Show();
        }

        private void OnClick_Transfer()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Transfer))
            {
                return;
            }

            UIManager.Instance.View<PlayerTransferView>().Show();
        }
        private void OnClick_Gradeup()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_Gradeup))
            {
                return;
            }

            UIManager.Instance.View<PlayerRarityUpView>().Show();
        }

        private void OnClick_HallOfFame()
        {
            if (NPBUIManager.Instance.RemoveEventLineup(OnClick_HallOfFame))
            {
                return;
            }

            HallOfFameView.Show();
        }

        private void OnClick_LockerHelpBtn()
        {
            NPBUIManager.Instance.Tutorial_PlayerGrowthGuide(PromoteGuideType.STORED_EXP, false);
        }

        private void OnClick_SkillHelpBtn()
        {
            NPBUIManager.Instance.Tutorial_PlayerGrowthGuide(PromoteGuideType.PLAYER_SKILL, false);
        }

        private void OnClick_TrainingHelpBtn()
        {
            NPBUIManager.Instance.Tutorial_PlayerGrowthGuide(PromoteGuideType.PLAYER_TRAINING, false);
        }

        private void OnClick_LimitHelpBtn()
        {
            NPBUIManager.Instance.Tutorial_PlayerGrowthGuide(PromoteGuideType.LIMIT_PASS, false);
        }

        private void OnClick_MixerHelpBtn()
        {
            NPBUIManager.Instance.TutorialGuide_Mixer();
        }

        private void OnClick_TransferHelpBtn()
        {
            NPBUIManager.Instance.TutorialGuide_Takeover();
        }

        private void OnClick_GradeupHelpBtn()
        {
            NPBUIManager.Instance.TutorialGuide_Gradeup();
        }

        private void OnClick_HallOfFameHelpBtn()
        {
            NPBUIManager.Instance.TutorialGuide_HallOfFame();
        }
    }
}
