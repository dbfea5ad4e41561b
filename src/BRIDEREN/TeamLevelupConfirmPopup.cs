/*
 * Shows a team level-up: the before and after levels, then each reward revealed in turn (balls,
 * opened modes, opened functions) with a sound for each. Only after the last reward are the Next
 * button and the list tap enabled, and either one closes the popup. Open shows the layer and runs
 * the SetInfo coroutine directly rather than calling ShowPopup, and returns the popup state.
 * InitData turns IncreasedTeamExp into the reward list that SetInfo reveals.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class TeamLevelupConfirmPopup : NGUIPopup
    {
        private IncreasedTeamExp increasedTeamExp;
        private List<TeamLevelupRewardData> rewardDatas;
        /// <summary>
        /// Seconds between reveals; three rewards take about 0.9 s after the initial one-second
        /// pause.
        /// </summary>
        [SerializeField] private float duration = 0.3f;

        public TeamLevelupConfirmPopup() : base()
        {

        }



        public PopupState Open(IncreasedTeamExp increasedTeamExp)
        {
            this.increasedTeamExp = increasedTeamExp;

            ShowLayer();
            StartCoroutine(SetInfo());

            return state;
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/NextBtn").onClick, OnClick_NextBtn);
            EventDelegate.Add(Find<UIButton>("Info/List").onClick, OnClick_NextBtn);
            Find<DataScrollPanel>("Info/List/Scroll/Data").RenderItem = OnRender_Reward;
        }

        void InitData()
        {
            rewardDatas = new List<TeamLevelupRewardData>();

            TeamLevelupRewardData data = new TeamLevelupRewardData();

            // A null increasedTeamExp leaves the list empty; otherwise balls come first, then
            // opened modes, then opened functions, each mode or function as its own entry.
            if (increasedTeamExp != null)
            {
                if (increasedTeamExp.levelupBallGift > 0)
                {
                    data = new TeamLevelupRewardData();
                    data.type = TeamLevelupRewardType.Ball;
                    data.value = increasedTeamExp.levelupBallGift;
                    rewardDatas.Add(data);
                }

                if (increasedTeamExp.openModes != null && increasedTeamExp.openModes.Count > 0)
                {
                    foreach (var mode in increasedTeamExp.openModes)
                    {
                        data = new TeamLevelupRewardData();
                        data.type = TeamLevelupRewardType.OpenMode;
                        data.value = mode;
                        rewardDatas.Add(data);
                    }
                }

                if (increasedTeamExp.openFunctions != null && increasedTeamExp.openFunctions.Count > 0)
                {
                    foreach (var function in increasedTeamExp.openFunctions)
                    {
                        data = new TeamLevelupRewardData();
                        data.type = TeamLevelupRewardType.OpenFunction;
                        data.value = function;
                        rewardDatas.Add(data);
                    }
                }
            }
        }

        IEnumerator SetInfo()
        {
            InitData();

            Find("Info/NextBtn").SetActive(false);
            Find<UIButton>("Info/List").isEnabled = false;

            if (increasedTeamExp != null)
            {
                Find<UILabel>("Info/PrevLevel").text = increasedTeamExp.beforeLevel.ToString();
                Find<UILabel>("Info/CurLevel").text = increasedTeamExp.afterLevel.ToString();
            }
            else
            {
                // Without level-up data, placeholder levels 1 and 2 are shown.
                Find<UILabel>("Info/PrevLevel").text = "1";
                Find<UILabel>("Info/CurLevel").text = "2";
            }

            yield return new WaitForSeconds(1f);

            if (rewardDatas.Count > 0)
            {
                // The list grows by one entry per step and is set on the DataHolder again each
                // time, so rows appear one at a time, each with a sound and a wait.
                List<TeamLevelupRewardData> itemList = new List<TeamLevelupRewardData>();
                for (int i = 0; i < rewardDatas.Count; i++)
                {
                    itemList.Add(rewardDatas[i]);
                    Find<DataHolder>("Info/List/Scroll/Data").Data = itemList;

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("INGAME_SKILL");

                    yield return new WaitForSeconds(duration);
                }
            }

            // Enabled only after every reward has been revealed, so the popup cannot be closed
            // partway through.
            Find("Info/NextBtn").SetActive(true);
            Find<UIButton>("Info/List").isEnabled = true;
            yield break;
        }

        void OnRender_Reward(GameObject go, object value)
        {
            var data = (TeamLevelupRewardData)value;
            string rewardText = string.Empty;

            switch (data.type)
            {
                case TeamLevelupRewardType.Ball:
                    // A ball reward's value is cast to int and put into the localized format text.
                    rewardText = string.Format(Localization.Get("team_levelup_text01"), (int)data.value);
                    break;

                case TeamLevelupRewardType.OpenMode:
                    rewardText = ((ModeType)data.value).ToLocalizedString();
                    break;

                case TeamLevelupRewardType.OpenFunction:
                    rewardText = ((FunctionType)data.value).ToLocalizedString();
                    break;
            }

            UIUtils.Find<UILabel>(go, "Label").text = rewardText;
        }

        private void OnClick_NextBtn()
        {
            // Reports the new team level through the SDK manager before the popup closes with
            // Close.
            SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustTeamLevelUpEvent(increasedTeamExp.afterLevel);
            OnResult(PopupResults.Close);
        }
    }
}
