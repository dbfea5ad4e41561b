/*
 * Opens the mixer grade-selection screen and routes the player to one of five grade mixers. The
 * static Show checks whether the mixer promote guide is already done. If it is not, Show first
 * requests a temporary guide reward; either way, Show_Default then fetches the mix infos and hands
 * both to the instance Show. That method stores them, shows the layer and, when a reward is
 * present, runs the mixer tutorial. SetState turns the mix infos into per-grade button, lock and
 * event states, and each grade button passes the stored reward on to the main mixer view.
 */
using Valvador;
using System.Collections;
using UnityEngine;

namespace BRIDEREN
{
    public class PlayerMixerBridgeView : UIView
    {
        /// <summary>
        /// Mix data from the server for all five grades; SetState and the grade buttons read it, so
        /// it must be set before the view is shown.
        /// </summary>
        private PlayerMixInfos mixInfos;
        /// <summary>
        /// Non-null only on a visit that went through the guide path; it is forwarded unchanged to
        /// whichever grade view the player opens.
        /// </summary>
        private PromoteGuideReward promoteGuideReward;

        public PlayerMixerBridgeView()
              : base()
        {
        }
        public static void Show()
        {
            // A true mixer flag means the guide is done, so the reward request is skipped.
            if (CommonData.user.promoteGuideData.mixer)
            {
                Show_Default();
            }
            else
            {
                Show_PromotoGuide();
            }
        }
        public static void Show_PromotoGuide()
        {
            // Posts a temporary MIXER reward; the response callback continues into Show_Default,
            // so the mix infos are fetched only after the reward arrives.
            UIManager.Instance.WaitForResponse<PromoteGuideReward>(HttpApi.PostPromoteGuideTempReward(PromoteGuideType.MIXER), (res) => 
            {
                Show_Default(res);
            });
        }

        public static void Show_Default(PromoteGuideReward promoteGuideReward = null)
        {
            // Both static paths end here; the callback captures promoteGuideReward and passes it,
            // together with the mix infos, to the instance Show.
            UIManager.Instance.WaitForResponse<PlayerMixInfos>(HttpApi.GetPlayerPlayerMixInfo(), (res) =>
            {
                UIManager.Instance.View<PlayerMixerBridgeView>().Show(res, promoteGuideReward);
            });
        }
        
            
        public void Show(PlayerMixInfos mixInfos, PromoteGuideReward promoteGuideReward = null)
        {
            SoundManager.Instance.PlayBgm(BgmKey);
            // Both fields are stored before ShowLayer, so SetState, run from OnShow, sees the new
            // mix infos.
            this.mixInfos = mixInfos;
            this.promoteGuideReward = promoteGuideReward;
            ShowLayer();

            // The tutorial runs only when a reward came in, which happens on the guide path of the
            // static Show.
            if(promoteGuideReward != null)
            {
                StartCoroutine(Tutorial_MixerStart());
            }

        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("TitleBar/HelpBtn").onClick, OnClick_HelpBtn);
            EventDelegate.Add(Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(Find<UIButton>("MixerBtn/NBtn/Btn").onClick, OnClick_N_Btn);
            EventDelegate.Add(Find<UIButton>("MixerBtn/RBtn/Btn").onClick, OnClick_R_Btn);
            EventDelegate.Add(Find<UIButton>("MixerBtn/SRBtn/Btn").onClick, OnClick_SR_Btn);
            EventDelegate.Add(Find<UIButton>("MixerBtn/SSRBtn/Btn").onClick, OnClick_SSR_Btn);
            EventDelegate.Add(Find<UIButton>("MixerBtn/URBtn/Btn").onClick, OnClick_UR_Btn);
        }

        protected override void OnShow()
        {
            SetState();
        }

        private void SetState()
        {
            // eventDesc collects the long event text of every grade that has an event; factor is
            // reused by each block.
            string eventDesc = string.Empty;
            bool isOpen = false;
            bool isEvent = false;
            int factor = 0;

            // N
            isOpen = mixInfos.IsOpen(PlayerGrade.NORMAL);
            // The five blocks below are identical except for the grade and paths. Open and event
            // states are set independently, so a locked grade can still show its event badge. Each
            // event block writes the short text with the factor onto the grade's badge and appends
            // the long text to eventDesc, adding a newline first only when text is already there.
            // For example, with events on R and UR only, eventDesc ends as the R text, a newline,
            // then the UR text.
            isEvent = mixInfos.IsEvent(PlayerGrade.NORMAL);
            Find<UIButton>("MixerBtn/NBtn/Btn").isEnabled = isOpen;
            Find("MixerBtn/NBtn/Lock").SetActive(!isOpen);
            Find("MixerBtn/NBtn/Event").SetActive(isEvent);
            if (isEvent)
            {
                factor = mixInfos.FindFirstUpgradeGradeFactor(PlayerGrade.NORMAL);
                Find<UILabel>("MixerBtn/NBtn/Event/Label").text = string.Format(Localization.Get("Mixer_EventCondition_N_short"), factor);
                if (eventDesc != string.Empty)
                {
                    eventDesc += "\n";
                }
                eventDesc += string.Format(Localization.Get("Mixer_EventCondition_N"), factor);
            }

            // R
            isOpen = mixInfos.IsOpen(PlayerGrade.RARE);
            isEvent = mixInfos.IsEvent(PlayerGrade.RARE);
            Find<UIButton>("MixerBtn/RBtn/Btn").isEnabled = isOpen;
            Find("MixerBtn/RBtn/Lock").SetActive(!isOpen);
            Find("MixerBtn/RBtn/Event").SetActive(isEvent);
            if (isEvent)
            {
                factor = mixInfos.FindFirstUpgradeGradeFactor(PlayerGrade.RARE);
                Find<UILabel>("MixerBtn/RBtn/Event/Label").text = string.Format(Localization.Get("Mixer_EventCondition_R_short"), factor);
                if (eventDesc != string.Empty)
                {
                    eventDesc += "\n";
                }
                eventDesc += string.Format(Localization.Get("Mixer_EventCondition_R"), factor);
            }

            // S_RARE
            isOpen = mixInfos.IsOpen(PlayerGrade.S_RARE);
            isEvent = mixInfos.IsEvent(PlayerGrade.S_RARE);
            Find<UIButton>("MixerBtn/SRBtn/Btn").isEnabled = isOpen;
            Find("MixerBtn/SRBtn/Lock").SetActive(!isOpen);
            Find("MixerBtn/SRBtn/Event").SetActive(isEvent);
            if (isEvent)
            {
                factor = mixInfos.FindFirstUpgradeGradeFactor(PlayerGrade.S_RARE);
                Find<UILabel>("MixerBtn/SRBtn/Event/Label").text = string.Format(Localization.Get("Mixer_EventCondition_SR_short"), factor);
                if (eventDesc != string.Empty)
                {
                    eventDesc += "\n";
                }
                eventDesc += string.Format(Localization.Get("Mixer_EventCondition_SR"), factor);
            }

            // SS_RARE
            isOpen = mixInfos.IsOpen(PlayerGrade.SS_RARE);
            isEvent = mixInfos.IsEvent(PlayerGrade.SS_RARE);
            Find<UIButton>("MixerBtn/SSRBtn/Btn").isEnabled = isOpen;
            Find("MixerBtn/SSRBtn/Lock").SetActive(!isOpen);
            Find("MixerBtn/SSRBtn/Event").SetActive(isEvent);
            if (isEvent)
            {
                factor = mixInfos.FindFirstUpgradeGradeFactor(PlayerGrade.SS_RARE);
                Find<UILabel>("MixerBtn/SSRBtn/Event/Label").text = string.Format(Localization.Get("Mixer_EventCondition_SSR_short"), factor);
                if (eventDesc != string.Empty)
                {
                    eventDesc += "\n";
                }
                eventDesc += string.Format(Localization.Get("Mixer_EventCondition_SSR"), factor);
            }

            // U_RARE
            isOpen = mixInfos.IsOpen(PlayerGrade.U_RARE);
            isEvent = mixInfos.IsEvent(PlayerGrade.U_RARE);
            Find<UIButton>("MixerBtn/URBtn/Btn").isEnabled = isOpen;
            Find("MixerBtn/URBtn/Lock").SetActive(!isOpen);
            Find("MixerBtn/URBtn/Event").SetActive(isEvent);
            if (isEvent)
            {
                factor = mixInfos.FindFirstUpgradeGradeFactor(PlayerGrade.U_RARE);
                Find<UILabel>("MixerBtn/URBtn/Event/Label").text = string.Format(Localization.Get("Mixer_EventCondition_UR_short"), factor);
                if (eventDesc != string.Empty)
                {
                    eventDesc += "\n";
                }
                eventDesc += string.Format(Localization.Get("Mixer_EventCondition_UR"), factor);
            }

            // With no grade in an event, eventDesc stays empty and the notice is hidden.
            Find<UILabel>("EventNotice").text = eventDesc;
            Find("EventNotice").SetActive(eventDesc != string.Empty);
        }

        private void OnClick_HelpBtn()
        {
            // Shows a toast with the common_preparing key instead of any help content.
            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
        }

        private void OnClick_BackBtn()
        {
            // The back button and the escape key both lead to the player-management view.
            NPBUIManager.Instance.GoToPlayerManagement();
        }

        private void OnClick_N_Btn()
        {
            // Each grade button opens the same main mixer view with that grade's info from
            // mixInfos, the grade itself and the stored reward.
            UIManager.Instance.View<PlayerMixerMainView>().Show(mixInfos.nGradeMixInfo, PlayerGrade.NORMAL, promoteGuideReward);
        }

        private void OnClick_R_Btn()
        {
            UIManager.Instance.View<PlayerMixerMainView>().Show(mixInfos.rGradeMixInfo, PlayerGrade.RARE, promoteGuideReward);
        }

        private void OnClick_SR_Btn()
        {
            UIManager.Instance.View<PlayerMixerMainView>().Show(mixInfos.srGradeMixInfo, PlayerGrade.S_RARE, promoteGuideReward);
        }

        private void OnClick_SSR_Btn()
        {
            UIManager.Instance.View<PlayerMixerMainView>().Show(mixInfos.ssrGradeMixInfo, PlayerGrade.SS_RARE, promoteGuideReward);
        }

        private void OnClick_UR_Btn()
        {
            UIManager.Instance.View<PlayerMixerMainView>().Show(mixInfos.urGradeMixInfo, PlayerGrade.U_RARE, promoteGuideReward);
        }    

        internal override void OnEscapePressed()
        {
            NPBUIManager.Instance.GoToPlayerManagement();
        }

        private IEnumerator Tutorial_MixerStart()
        {
            // Waits for any active scenario popup to close before opening a new one.
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            // Two talk steps are queued, each playing NormalTalk once and then looping Idle.
            var data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_mixer_trigger_text01";
            data.naviDatas.Add(new Tutorial_SpineData()
            {
                ani_name = "NormalTalk",
                loop = false
            });
            data.naviDatas.Add(new Tutorial_SpineData()
            {
                ani_name = "Idle",
                loop = true
            });
            tutorial.AddMent(data);

            // A new object is built for the second step rather than editing the one already handed
            // to AddMent.
            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_mixer_trigger_text02";
            data.naviDatas.Add(new Tutorial_SpineData()
            {
                ani_name = "NormalTalk",
                loop = false
            });
            data.naviDatas.Add(new Tutorial_SpineData()
            {
                ani_name = "Idle",
                loop = true
            });
            tutorial.AddMent(data);

            // The last step asks the player to touch the N grade button, after which the tutorial
            // ends.
            tutorial.AddTouch(Find<BoxCollider>("MixerBtn/NBtn/Btn"));
            
            tutorial.AddEnd();
        }
    }
}
