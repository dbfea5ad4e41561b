/*
 * Shows a growth-guide mission with its progress, its reward item and shortcut buttons to four
 * growth tasks. Claiming the reward posts to the server, updates the guide locally, re-renders and
 * opens a reward popup. Picking a task closes the popup with OK and hands the chosen
 * PromoteGuideType back. Any other result hands back the guide object itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
    public class PlayerGrowthGuidePopup : NGUIPopup
    {
        /// <summary>
        /// Set by Open before ShowPopup, because OnShow reads it through SetInfo on every show.
        /// </summary>
        PromoteGuide promoteGuide;
        PromoteGuideType selectedType;
        public PlayerGrowthGuidePopup()
        {
        }

        public PopupState Open(PromoteGuide promoteGuide)
        {
            this.promoteGuide = promoteGuide;
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            // Listeners are registered once here, while SetInfo refreshes the button states on
            // every show.
            EventDelegate.Add(this.Find<UIButton>("Info/Misstion/Complete").onClick, OnClick_Misstion);
            EventDelegate.Add(this.Find<UIButton>("Info/List/Scroll/Grid/SavedExp/MoveBtn").onClick, OnClick_SavedExpBtn);
            EventDelegate.Add(this.Find<UIButton>("Info/List/Scroll/Grid/PlayerSkill/MoveBtn").onClick, OnClick_PlayerSkillBtn);
            EventDelegate.Add(this.Find<UIButton>("Info/List/Scroll/Grid/PlayerTraining/MoveBtn").onClick, OnClick_PlayerTrainingBtn);
            EventDelegate.Add(this.Find<UIButton>("Info/List/Scroll/Grid/PlayerLimit/MoveBtn").onClick, OnClick_PlayerLimitBtn);
        }

        protected override void OnShow()
        {
            SetInfo();
        }

        void SetInfo()
        {
            // All three mission panels get the same progress and reward values; only their
            // visibility differs, and that is set at the end of SetInfo.
            RenderMisstionState(Find("Info/Misstion/Ing"));
            RenderMisstionState(Find("Info/Misstion/Complete"));
            RenderMisstionState(Find("Info/Misstion/Clear"));

            // Each move button is disabled once its task flag on the guide is true, so a finished
            // task cannot be picked again.
            this.Find<UIButton>("Info/List/Scroll/Grid/SavedExp/MoveBtn").isEnabled = !promoteGuide.storedExp;
            this.Find<UIButton>("Info/List/Scroll/Grid/PlayerSkill/MoveBtn").isEnabled = !promoteGuide.playerSkill;
            this.Find<UIButton>("Info/List/Scroll/Grid/PlayerTraining/MoveBtn").isEnabled = !promoteGuide.playerTraining;
            this.Find<UIButton>("Info/List/Scroll/Grid/PlayerLimit/MoveBtn").isEnabled = !promoteGuide.limitPass;

            // Exactly which panel is visible depends on the guide's state flags; rendering all
            // three first means any panel that becomes active is already filled.
            Find("Info/Misstion/Ing").SetActive(promoteGuide.State_Ing);
            Find("Info/Misstion/Complete").SetActive(promoteGuide.State_Complete);
            Find("Info/Misstion/Clear").SetActive(promoteGuide.State_Clear);
        }

        void RenderMisstionState(GameObject go)
        {
            // Both operands are cast to float so the ratio is not truncated by integer division,
            // e.g. 2 of 4 gives 0.5 on the bar and "2/4" on the label.
            go.Find<UIProgressBar>("Progress").value = (float)promoteGuide.CompleteCount / (float)promoteGuide.maxCount;
            go.Find<UILabel>("Progress/Count").text = string.Format("{0}/{1}", promoteGuide.CompleteCount, promoteGuide.maxCount);
            // The reward icon and amount are only written when item data exists for the reward id;
            // otherwise the previous contents stay.
            ItemData itemData = CommonData.gameData.GetItemData(promoteGuide.rewardIem.id);
            if (itemData != null)
            {
                TextureStyles.ItemIcon(go.Find<UITexture>("Reward"), itemData);
                // "N0" prints the amount with group separators and no decimals, e.g. 1500 becomes
                // "1,500" in an English culture.
                go.Find<UILabel>("Reward/Amount").text = promoteGuide.rewardIem.amount.ToString("N0");
            }
        }

        /// <summary>
        /// Loading stays on for the whole request, and the finally block clears it again on both
        /// the early exit and the success path.
        /// </summary>
        IEnumerator PostPromoteGuideReward()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostPromoteGuideReward())
                {
                    while (!req.State.IsFinal()) yield return null;
                    // On a failed result nothing changes locally and no reward popup opens.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    // The local state changes and is re-rendered before the reward popup opens, so
                    // the mission panels already show the received state behind it.
                    promoteGuide.SetState_ReciveReward();
                    SetInfo();

                    UIManager.Instance.Popup<CommonItemRewardPopup>()
                             .Open(req.GetResponse<Item>(), string.Empty);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        protected override void OnResult(PopupResults result)
        {
            // OK carries the picked task type; any other result returns the guide, which may have
            // been updated by a claimed reward.
            if (result == PopupResults.OK)
            {
                state.ResultParam = selectedType;
            }
            else
            {
                state.ResultParam = promoteGuide;
            }

            base.OnResult(result);
        }

        void OnClick_Misstion()
        {
            StartCoroutine(PostPromoteGuideReward());
        }

        void OnClick_SavedExpBtn()
        {
            // Each move handler records its task type first, because OnResult copies selectedType
            // into the result parameter.
            selectedType = PromoteGuideType.STORED_EXP;
            OnResult(PopupResults.OK);
        }

        void OnClick_PlayerSkillBtn()
        {
            selectedType = PromoteGuideType.PLAYER_SKILL;
            OnResult(PopupResults.OK);
        }

        void OnClick_PlayerTrainingBtn()
        {
            selectedType = PromoteGuideType.PLAYER_TRAINING;
            OnResult(PopupResults.OK);
        }

        void OnClick_PlayerLimitBtn()
        {
            selectedType = PromoteGuideType.LIMIT_PASS;
            OnResult(PopupResults.OK);
        }

        void OnClick_MixerBtn()
        {
            selectedType = PromoteGuideType.MIXER;
            OnResult(PopupResults.OK);
        }
    }
}
