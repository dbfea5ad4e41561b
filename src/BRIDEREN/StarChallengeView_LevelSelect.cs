/*
 * Shows the star challenge level list. It fetches the user's difficulty entries from the server,
 * binds them to a data grid and scrolls to the highest open level. It also plays a one-time unlock
 * animation for the newest open level. Show starts a coroutine that loads a PlayerPrefs
 * dictionary, keyed by level number, of the animations already played; it must load before the
 * unlock index is computed and before the animation writes back to it. Clicking a row hides this
 * layer and passes the level to the stage view, and a tutorial runs at the star challenge tutorial
 * step.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// Used as a Default-type UI layer. Its grid and button handlers are wired once in OnFirstShow,
    /// and its data is refreshed on every Show.
    /// </summary>
    public class StarChallengeView_LevelSelect : UILayer
    {
        [SerializeField]
        private StarChallengeView_Stage stageView;
        /// <summary>
        /// The server list held for this view. The unlock animation flips one entry's open flag
        /// back to true after rendering.
        /// </summary>
        private List<StarChallengeUserDifficulty> difficulties;
        private EventBanner banner;
        /// <summary>
        /// Maps a level number (list position + 1) to whether its unlock animation has been shown.
        /// It stays null until LoadStarChallengeStagePlayerPrefs runs, so GetEffectObjLastIndex and
        /// the save method depend on that load.
        /// </summary>
        private Dictionary<int, bool> prefsLevelOpenEffect = null;

        public override UILayerTypes LayerType
        {
            get { return UILayerTypes.Default; }
        }

        protected override void OnFirstShow()
        {
            // The grid creates item objects through OnCreateDifficulty and fills them through
            // OnRenderDifficulty, so both handlers work on the same pooled items.
            Find<DataGridPanel>("LevelList/ScrollView/Data").OnCreateItem = OnCreateDifficulty;
            Find<DataGridPanel>("LevelList/ScrollView/Data").RenderItem = OnRenderDifficulty;
            Find<DataGridPanel>("LevelList/ScrollView/Data").AddChildEventListener(new DataEvents { OnClick = OnClickLevelBtn });

            EventDelegate.Add(Find<UIButton>("Title/InfoBtn").onClick, OnClick_InfoBtn);
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// param is not used; only the banner is kept, and it is opened as a popup after the list
        /// loads.
        /// </summary>
        public void Show(LoadingParam_StarChallenge param = null, EventBanner banner = null)
        {
            this.banner = banner;
            // Runs on UIManager's coroutine host rather than on this layer.
            UIManager.Instance.StartCoroutine(GetStarChallengeDifficulties());
        }

        /// <summary>
        /// 解放演出の対象となる最後の解放済みレベルのインデックスを取得（演出済みなら -1）
        /// </summary>
        /// <param name="difficulties"></param>
        /// <returns></returns>
        private int GetEffectObjLastIndex(List<StarChallengeUserDifficulty> difficulties)
        {
            // Counts the open entries and subtracts one. For example, with levels 1 to 3 open the
            // result is 2, which is the last open position when the open levels form the start of
            // the list. With none open it stays -1.
            int result = -1;
            for (int i = 0; i < difficulties.Count; i++)
            {
                if (difficulties[i].open)
                {
                    result = result + 1;
                }
            }

            // prefsに記録されている可能性がある
            if (prefsLevelOpenEffect.ContainsKey(result + 1) && prefsLevelOpenEffect[result + 1] == true)
            {
                // A key of result + 1 set to true means this level's animation already played.
                // With none open the key is 0, which the load never adds, so -1 is kept.
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// 難易度一覧表示
        /// </summary>
        /// <param name="difficulties"></param>
        private void RenderDifficulties(List<StarChallengeUserDifficulty> difficulties)
        {
            // Setting Data on the DataHolder makes the grid render one item per entry through
            // OnRenderDifficulty.
            UIUtils.Find<DataHolder>(gameObject, "LevelList/ScrollView/Data").Data = difficulties;
        }

        private void OnCreateDifficulty(GameObject go)
        {
            // The lambda reads DataHolder.Data at click time, so a reused item opens the reward
            // popup for whatever entry it currently shows.
            EventDelegate.Add(
                UIUtils.Find<UIButton>(go, "RewardBtn").onClick,
                () => { OnClickRewardInfoBtn(go.GetComponent<DataHolder>().Data as StarChallengeUserDifficulty); });
        }

        private void OnRenderDifficulty(GameObject go, object value)
        {
            StarChallengeUserDifficulty data = (StarChallengeUserDifficulty)value;
            UIUtils.Find<UILabel>(go, "Level").text               = string.Format(Localization.Get("StarChallenge_LevelChoice_level"), data.level);
            UIUtils.Find<UILabel>(go, "TP").text                  = data.recommentTP.ToString("n0");
            // A negative remainStar is shown as 0.
            UIUtils.Find<UILabel>(go, "GetStar").text             = data.remainStar < 0 ? "0" : data.remainStar.ToString(); // 初回起動で -1 状態が帰ってくる
            UIUtils.Find<UILabel>(go, "SeriesWinCount").Text(Localization.Get("StarChallenge_LevelChoice_text03"), data.clearCount);
            UIUtils.Find<UILabel>(go, "Level_Per").Text(string.Format("{0}%", data.progress));
            // progress is a percentage, so 50 gives an x scale of 0.5 for the gauge.
            UIUtils.Find<Transform>(go, "Level_Gauge").localScale = new Vector3(data.progress / 100.0f, 1, 1);
            UIUtils.Find        (go, "Locked").SetActive(!data.open);
            // Naming the item level - 1 lets NewLevelOpenEffect find it by list index. For
            // example, level 3 becomes "2".
            go.name = (data.level - 1).ToString();
            // Turns the unlock effect off on every render so only NewLevelOpenEffect turns it on.
            UIUtils.Find<EffectManager>(go, string.Empty).Set(false);
        }

        /// <summary>
        /// レベル解放演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator NewLevelOpenEffect(int index, List<StarChallengeUserDifficulty> difficulties)
        {
            //前回起動時にこの演出を見たという情報を保存
            SaveStarChallengeStagePlayerPrefs(index + 1);

            // Finds the grid item named by index, which matches the go.name set in
            // OnRenderDifficulty.
            var effectObj = UIUtils.Find(this.gameObject, "LevelList/ScrollView/Data/{0}", index);
            UIUtils.Find<EffectManager>(effectObj, string.Empty).Set(true);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_DIFFICULTY_OPEN_01");
            // The two sounds are spaced 0.3 s apart, and the lock stays visible for another 0.7 s.
            yield return new WaitForSeconds(0.3f);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_DIFFICULTY_OPEN_02");
            yield return new WaitForSeconds(0.7f);
            UIUtils.Find(effectObj, "Locked").SetActive(false);
            // Restores the open flag that GetStarChallengeDifficulties cleared, so later renders
            // show this level as open.
            difficulties[index].open = true;
        }

        /// <summary>
        /// 目指すべきレベルの位置を調整
        /// </summary>
        /// <param name="level"></param>
        private void SetLevelScrollPosition(int level)
        {
            // Levels 1 to 6 scroll by 140 per step above level 1, so level 6 gives 700. Level 7
            // and above clamp at 778.
            if (level < 7)
            {
                // The transform and the clipOffset move by opposite amounts, so the clip area
                // follows the contents and the target row comes into view.
                Find<Transform>("LevelList/ScrollView").localPosition = new Vector3(0, 140 * (level - 1), 0);
                Find<UIPanel>("LevelList/ScrollView").clipOffset = new Vector2(0, -140 * (level - 1));
            }
            else
            {
                Find<Transform>("LevelList/ScrollView").localPosition = new Vector3(0, 778, 0);
                Find<UIPanel>("LevelList/ScrollView").clipOffset = new Vector2(0, -778);
            }
        }

        /// <summary>
        /// 次に目指すべきレベルを取得
        /// </summary>
        /// <param name="difficulties"></param>
        /// <returns></returns>
        private int GetBestChallengeLevel(List<StarChallengeUserDifficulty> difficulties)
        {
            // Returns the level of the last open entry in list order, or 1 if none are open.
            int result = 1;
            for (int i = 0; i < difficulties.Count; i++)
            {
                if (difficulties[i].open)
                {
                    result = difficulties[i].level;
                }
            }
            return result;
        }

        private void OnClick_InfoBtn()
        {
            UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.StarChallenge);
        }

        /// <summary>
        /// 報酬詳細ボタン
        /// </summary>
        /// <param name="difficulty"></param>
        private void OnClickRewardInfoBtn(StarChallengeUserDifficulty difficulty)
        {
            UIManager.Instance.Popup<StarChallengeRewardNoticePopup>().Open(difficulty.level);
        }

        private void OnClickLevelBtn(DataEventSource source)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("STAR_DIFFICULTY_PANEL");
            // The grid's click source is expected to be the item's DataHolder carrying a
            // StarChallengeUserDifficulty.
            var dataHolderObj = source as DataHolder;
            StarChallengeUserDifficulty clickedData = (StarChallengeUserDifficulty)dataHolderObj.Data;
            Hide();
            stageView.Show(clickedData.level);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// チュートリアル演出
        /// </summary>
        private IEnumerator Tutorial()
        {
            // Waits until no other scenario popup is active before opening a new one.
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            var tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            tutorial.Open();
            var data = new Tutorial_MentData();

            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_StarChallenge_text02";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);

            // ここから
            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_StarChallenge_text03";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            tutorial.AddMent(data);

            // このボタンを
            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_B;
            data.ment = "tutorial_scenario_StarChallenge_text04";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "SmileTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "SmileIdle", loop = true });
            tutorial.AddMent(data);
            // Restricts the touch step to the first grid item's collider, which is the top row.
            tutorial.AddTouch(Find<DataGridPanel>("LevelList/ScrollView/Data").GetChild(0).GetComponent<BoxCollider>());

            // Sends the tutorial analytics event from a queued callback so it runs at that point
            // in the sequence.
            tutorial.AddCallback(() =>
            {
                SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_StarChallenge_Level1);
            });

            tutorial.AddEnd();
        }

        private IEnumerator GetStarChallengeDifficulties()
        {
            try
            {
                // Loading is cleared in finally, so it also resets on the early yield break or if
                // the coroutine stops.
                Loading = true;
                yield return null;
                using (var req = HttpApi.GetStarChallengeDifficulties())
                {
                    // On a request error the custom handler returns the user to home.
                    HttpApiUtils.SetCustomErrorHandler(req, (r) =>
                    {
                        NPBUIManager.Instance.GoToHome();
                    }, false);

                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    // A failed result leaves the list unrendered and the layer unshown.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    difficulties = HttpApiUtils.GetResponse<List<StarChallengeUserDifficulty>>(req);

                    // 前回起動時のレベルエフェクト表示済み状態を読み込んでおく
                    LoadStarChallengeStagePlayerPrefs();

                    ShowLayer();

                    // 新規解放ステージかを判定
                    int index = GetEffectObjLastIndex(difficulties);
                    // Index 0 (only level 1 open) and -1 are excluded, so level 1 never animates.
                    // For a newer level the entry is marked locked so it renders with its lock
                    // before the animation.
                    if (index > 0)
                    {
                        difficulties[index].open = false;
                    }

                    RenderDifficulties(difficulties);
                    // Runs after the open flag is cleared, so it scrolls to the level before the
                    // new one. For example, with levels 1 to 3 open it scrolls to level 2.
                    SetLevelScrollPosition(GetBestChallengeLevel(difficulties));

                    // Starts the animation only when the stored flag for level index + 1 is still
                    // false.
                    if (index > 0 && prefsLevelOpenEffect.ContainsKey(index + 1) && prefsLevelOpenEffect[index + 1] == false)
                    {
                        StartCoroutine(NewLevelOpenEffect(index, difficulties));
                    }

                    // The tutorial runs alongside the unlock animation when the user is at the
                    // star challenge step.
                    if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE)
                    {
                        StartCoroutine(Tutorial());
                    }

                    if (banner != null)
                    {
                        UIManager.Instance.Popup<PromotionPopup>().Open(banner);
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// PlayerPrefs から イベント演出番号をロード
        /// </summary>
        private void LoadStarChallengeStagePlayerPrefs()
        {
            // The stored value is a JSON dictionary from level number to its animation-shown flag.
            string openPrefsJson = PlayerPrefs.GetString("SC_LevelOpenEffect", String.Empty);

            if (openPrefsJson != String.Empty)
            {
                prefsLevelOpenEffect = Valvador.LitJson.JsonMapper.ToObject<Dictionary<int, bool>>(openPrefsJson);
                // Adds false for each level from 1 to the list count that is missing, so newly
                // added levels start unplayed.
                for (int i = 0; i < difficulties.Count; i++)
                {
                    if (!prefsLevelOpenEffect.ContainsKey(i + 1)) { prefsLevelOpenEffect.Add(i + 1, false); };
                }
            }
            else
            {
                prefsLevelOpenEffect = new Dictionary<int, bool>();
                for (int i = 0; i < difficulties.Count; i++)
                {
                    prefsLevelOpenEffect.Add(i + 1, false);
                }
            }
        }

        private void SaveStarChallengeStagePlayerPrefs(int level)
        {
            // Marks the level as shown and writes the dictionary back at once, so the animation
            // does not replay on the next launch.
            prefsLevelOpenEffect[level] = true;
            string json = Valvador.LitJson.JsonMapper.ToJson(prefsLevelOpenEffect);
            PlayerPrefs.SetString("SC_LevelOpenEffect", json);
            PlayerPrefs.Save();
        }
    }
}
