/*
 * Hosts the player skill screen and switches among four child panels held as inspector references:
 * player list, detail, block mixer and block edit. Show and the Goto methods set the selected
 * player and skill and currentViewState. SetViewState then activates only the matching panel and
 * either shows it directly or first fetches its data from the server in a coroutine. While the
 * player-skill promote guide is unfinished, Show first requests a guide reward, and block edit
 * uses that reward's block status instead of the server count. The help button and the escape key
 * act according to the current state.
 */
using Valvador;
using Valvador.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerSkillView : UIView
    {
        enum ViewState
        {
            Players,
            Detail,
            BlockMixer,
            BlockEdit
        }

        #region Inspector

        [SerializeField] PlayerSkillView_Players viewState_Players;
        [SerializeField] PlayerSkillView_Detail viewState_Detail;
        [SerializeField] PlayerSkillView_BlockMixer viewState_BlockMixer;
        [SerializeField] PlayerSkillView_BlockEdit viewState_BlockEdit;

        #endregion

        #region Properties
        /// <summary>
        /// This is non-null only during the guide flow; there it supplies BlockEdit's block status
        /// and disables the escape key.
        /// </summary>
        public PromoteGuideReward promoteGuideReward { get; set; }

        private Player selectedPlayer;
        private PlayerSkill selectedSkill;

        #endregion

        #region Methods
        ViewState currentViewState;

        public void Show(Player selectedPlayer = null)
        {
            SoundManager.Instance.PlayBgm(BgmKey, false);
            UIManager.Instance.AllHidePopup();
            ShowLayer();

            selectedSkill = null;
            // Every full Show sets this flag; the Goto calls leave it alone.
            viewState_Players.ResetScorllPosition = true;

            // When the guide is not finished, the screen starts at the Players list with no
            // selection. Nothing is drawn until the reward arrives, at which point
            // PostPromoteGuideTempReward calls SetInfo.
            if (!CommonData.user.promoteGuideData.playerSkill)
            {
                this.selectedPlayer = null;
                currentViewState = ViewState.Players;
                StartCoroutine(PostPromoteGuideTempReward());
                
            }
            else
            {
                // When the guide is finished, opening with a player goes straight to Detail.
                // promoteGuideReward is cleared so BlockEdit and escape behave normally, and the
                // player-skill notification request is posted.
                currentViewState = selectedPlayer == null ? ViewState.Players : ViewState.Detail;
                promoteGuideReward = null;

                this.selectedPlayer = selectedPlayer;
                SetInfo();
                StartCoroutine(PostSetUserNotification());
            }
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("HelpBtn").onClick, OnClick_HelpBtn);
        }
        
        private void SetInfo()
        {
            SetViewState();
        }
        private void SetViewState()
        {
            // Exactly one panel is active at a time, because each comparison switches the other
            // three off.
            viewState_Players.gameObject.SetActive(currentViewState == ViewState.Players);
            viewState_Detail.gameObject.SetActive(currentViewState == ViewState.Detail);
            viewState_BlockMixer.gameObject.SetActive(currentViewState == ViewState.BlockMixer);
            viewState_BlockEdit.gameObject.SetActive(currentViewState == ViewState.BlockEdit);

            switch (currentViewState)
            {
                case ViewState.Players:
                    viewState_Players.Show();
                    break;

                case ViewState.Detail:
                    viewState_Detail.Show(selectedPlayer);
                    break;

                case ViewState.BlockMixer:
                    // BlockMixer, and BlockEdit outside the guide, call Show only after their
                    // request succeeds. On failure the panel is active but never shown.
                    StartCoroutine(GetPlayerSkillBlockMixInfos());
                    break;

                case ViewState.BlockEdit:
                    // During the guide, block counts come from the reward rather than from the
                    // server.
                    if (promoteGuideReward == null)
                    {
                        StartCoroutine(GetPlayerSkillBlockCount());
                    }
                    else
                    {
                        viewState_BlockEdit.Show(selectedPlayer, selectedSkill, promoteGuideReward.equipBlockStatus);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each Goto method sets or clears both selections for its target state, so a player or
        /// skill from an earlier state does not carry over.
        /// </summary>
        public void GotoPlayersView()
        {
            selectedPlayer = null;
            selectedSkill = null;
            currentViewState = ViewState.Players;
            SetViewState();
        }
        public void GotoDetailView(Player player)
        {
            selectedPlayer = player;
            selectedSkill = null;
            currentViewState = ViewState.Detail;
            SetViewState();
        }
        public void GotoBlockMixerView()
        {
            selectedPlayer = null;
            selectedSkill = null;
            currentViewState = ViewState.BlockMixer;
            SetViewState();
        }
        public void GotoBlockEditView(Player player, PlayerSkill skill)
        {
            selectedPlayer = player;
            selectedSkill = skill;
            currentViewState = ViewState.BlockEdit;
            SetViewState();
        }

        #endregion

        #region API

        /// <summary>
        /// 플레이어 스킬 추천 응답 요청.
        /// </summary>
        IEnumerator PostPromoteGuideTempReward()
        {
            // Loading covers the whole request and is cleared in finally, so an early yield break
            // on a failed result still turns it off.
            try
            {
                Loading = true;
                using (var req = HttpApi.PostPromoteGuideTempReward(PromoteGuideType.PLAYER_SKILL))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    // The reward is stored before SetInfo so SetViewState can see it. The state is
                    // still Players at this point.
                    promoteGuideReward = req.GetResponse<PromoteGuideReward>();
                    SetInfo();
                }
            }
            finally { Loading = false; }
        }

        /// <summary>
        /// 플레이어스킬 계산기 정보 요청.
        /// </summary>
        IEnumerator GetPlayerSkillBlockMixInfos()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.GetPlayerSkillBlockMixInfos())
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    var blockMixInfos = req.GetResponse<PlayerSkillBlockMixInfos>();
                    viewState_BlockMixer.Show(blockMixInfos);
                }
            }
            finally { Loading = false; }
        }

        /// <summary>
        /// 플레이어스킬 개수 요청.
        /// </summary>
        IEnumerator GetPlayerSkillBlockCount()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.GetPlayerSkillBlockCount())
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;

                    var blockStatus = req.GetResponse<List<PlayerSkillBlockStatus>>();
                    viewState_BlockEdit.Show(selectedPlayer, selectedSkill, blockStatus);
                }
            }
            finally { Loading = false; }
        }

        IEnumerator PostSetUserNotification()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostSetUserNotification(NotificationType.PLAYER_SKILL))
                {
                    while (req.State.IsFinal() == false)
                        yield return null;

                    if (req.ResultState.IsOK() == false)
                        yield break;
                }
            }
            finally
            {
                Loading = false;
            }
        }

        #endregion

        #region UICallBack
        private void OnClick_HelpBtn()
        {
            // Each of the four states passes its own guide key to the tutorial popup.
            string helpText = string.Empty;
            switch (currentViewState)
            {
                case ViewState.Players:
                    helpText = "PlayerSkill_A";
                    break;
                case ViewState.Detail:
                    helpText = "PlayerSkill_B";
                    break;
                case ViewState.BlockEdit:
                    helpText = "PlayerSkill_C";
                    break;
                case ViewState.BlockMixer:
                    helpText = "PlayerSkill_D";
                    break;
            }
            
            UIManager.Instance.Popup<Tutorial_UIGuidePopup>().Open(helpText);
        }

        internal override void OnEscapePressed()
        {
            // While a guide reward is held, escape is ignored so the back key cannot leave the
            // guide flow.
            if (promoteGuideReward != null)
                return;

            // Otherwise escape acts as the back button of the current panel.
            switch (currentViewState)
            {
                case ViewState.Players:
                    viewState_Players.OnClick_BackBtn();
                    break;

                case ViewState.Detail:
                    viewState_Detail.OnClick_BackBtn();
                    break;

                case ViewState.BlockMixer:
                    viewState_BlockMixer.OnClick_BackBtn();
                    break;

                case ViewState.BlockEdit:
                    viewState_BlockEdit.OnClick_BackBtn();
                    break;
            }
        }

        #endregion        
    }
}
