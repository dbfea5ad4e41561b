/*
 * Shows the result popup at the end of a league stage. Open first resets every panel, position,
 * scale and tween to its starting state, then picks which panels and textures to show from the
 * regular-season flag and the team's rank, and finally shows the popup. The chosen AdvanceState
 * goes to the PlayAdvanceEffect coroutine, which runs a timed sequence of fades, a title slide, a
 * result shrink, sounds and the reward list reveal. The close button collider is disabled in
 * InitPopup and re-enabled only when that coroutine ends. OnDisable rewinds the reward tweens and
 * turns off each reward slot's effect, so a reopened popup starts from its initial state.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 단계 승급 결과 보여주는 팝업입니다.
    /// PS, 준PO, 챔프전 단계가 끝나고 결과를 보여줍니다.
    /// </summary>
	public class OF_AdvanceResultPopup : NGUIPopup {

        /// <summary>
        /// Result case chosen in RenderAdvanceResult: PSFAIL and PSSUCCESS come from the
        /// regular-season branch, and the JSRANK values come from the rank-based branch.
        /// PlayAdvanceEffect branches on this value to pick panels and sounds.
        /// </summary>
        private enum AdvanceState
        {
            PSFAIL, PSSUCCESS, JSRANK4, JSRANK3, JSRANK2, JSRANK1
        }

        /// <summary>
        /// Easing curve for the title slide-in tween that PlayAdvanceEffect creates.
        /// </summary>
        [SerializeField]
        private AnimationCurve posTweenCurve;

        /// <summary>
        /// Fade tween for the reward area. It is rewound in InitPopup and OnDisable, and played
        /// forward near the end of PlayAdvanceEffect together with tweenScale.
        /// </summary>
        [SerializeField]
        private TweenAlpha tweenAlpha;

        [SerializeField]
        private TweenScale tweenScale;

        /// <summary>
        /// Order matters: InitPopup must reset everything before RenderAdvanceResult activates
        /// panels and starts the effect coroutine. ShowPopup runs last, and its state is returned
        /// to the caller.
        /// </summary>
        public PopupState Open(OfficialLeagueTeamRankReward teamRankReward, bool isRegularSeason) {
            InitPopup();
            RenderAdvanceResult(teamRankReward, isRegularSeason);
            return ShowPopup();
        }

        /// <summary>
        /// Wires the reward grid once. Each item is drawn by OnRenderReward, a press opens item
        /// info, and each redraw re-enables the slot effects through OnRedraw_Item.
        /// </summary>
        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Reward").RenderItem = OnRenderReward;
            Find<DataGridPanel>("Reward").AddChildEventListener(new DataEvents() { OnPress = NPBUIManager.Instance.OnPress_ItemInfo });
            Find<DataGridPanel>("Reward").Redraw(OnRedraw_Item);
        }

        /// <summary>
        /// popup을 초기화합니다.
        /// </summary>
        private void InitPopup()
        {
            // 패널들 다 끄기
            Find("PSAdvance").SetActive(false);
            Find("PSResult").SetActive(false);
            Find("PSResult/NoneFinal").SetActive(false);
            Find("PSResult/Final").SetActive(false);
            Find("LeagueData").SetActive(false);
            Find("Reward").SetActive(false);
            // Reward and EmptyReward stay hidden until SetRewardList picks one of them at the
            // reward step of the effect.
            Find("EmptyReward").SetActive(false);

            // 위치 초기화
            Find<Transform>("PSAdvance/TitleTexture").localPosition = new Vector3(1000, 330, 0);
            // Both titles start at x 1000, the same point the slide tween in PlayAdvanceEffect
            // starts from.
            Find<Transform>("PSResult/NoneFinal/TitleTexture").localPosition = new Vector3(1000, 330, 0);

            // 타이틀 & 결과 보여주기 false
            Find("PSAdvance/TitleTexture").SetActive(false);
            Find("PSResult/NoneFinal/TitleTexture").SetActive(false);
            Find("PSAdvance/ResultTexture").SetActive(false);
            Find("PSResult/NoneFinal/ResultTexture").SetActive(false);

            // 이미지 크기 초기화
            Find<Transform>("PSAdvance/ResultTexture").localScale = new Vector3(3, 3, 1);
            // Scale 3 matches the start value of the shrink tween, which animates these images
            // down to 1.
            Find<Transform>("PSResult/NoneFinal/ResultTexture").localScale = new Vector3(3, 3, 1);

            // 리그데이터 알파 0으로 설정
            Find<UIWidget>("LeagueData").alpha = 0;

            // 닫기 끄기
            Find<BoxCollider>("Frame/Close").enabled = false;

            // 트위닝 초기화
            tweenAlpha.ResetToBeginning();
            // Rewinding the reveal tweens here lets each Open replay them from the start.
            tweenScale.ResetToBeginning();
        }

        /// <summary>
        /// 단계 승급 결과를 보여줍니다.
        /// 연출과 보상목록 처리 등
        /// </summary>
        private void RenderAdvanceResult(OfficialLeagueTeamRankReward teamRankReward, bool isRegularSeason)
        {
            // PSFAIL is only a default; every branch below assigns the actual state.
            AdvanceState state = AdvanceState.PSFAIL;

            // In the regular season, the result image and state depend only on advancedNextSeries:
            // true gives advance_successful_txt and PSSUCCESS, false gives advance_failed_txt and
            // PSFAIL.
            if (isRegularSeason)
            {
                // 팝업 연출에서 사용할 이미지 교체 (PS, 본선)
                Find<UITexture>("PSAdvance/ResultTexture").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", teamRankReward.advancedNextSeries ? "advance_successful_txt" : "advance_failed_txt");

                // 리그정보 & 순위 보여주기
                RenderLeagueData(teamRankReward);

                // PS인 경우, 패널만 보여주기
                Find("PSAdvance").SetActive(true);
                state = teamRankReward.advancedNextSeries ? AdvanceState.PSSUCCESS : AdvanceState.PSFAIL;
            }
            else
            {
                // Outside the regular season, the rank picks the layout. Ranks 3 and 4 use the
                // NoneFinal panel with different title textures plus league data. Any other rank
                // uses the Final panel, where 1 shows first place and every other value shows
                // second place.
                if (teamRankReward.rank == 3)
                {
                    Find<UITexture>("PSResult/NoneFinal/TitleTexture").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", "final_stage_title");
                    RenderLeagueData(teamRankReward);
                    Find("PSResult/NoneFinal").SetActive(true);

                    state = AdvanceState.JSRANK3;
                }
                else if (teamRankReward.rank == 4)
                {
                    Find<UITexture>("PSResult/NoneFinal/TitleTexture").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", "playoff_logo");
                    RenderLeagueData(teamRankReward);
                    Find("PSResult/NoneFinal").SetActive(true);

                    state = AdvanceState.JSRANK4;
                }
                else
                {
                    // RenderLeagueData is not called in this branch, so LeagueData stays hidden
                    // with alpha 0.
                    Find<UITexture>("PSResult/Final/ResultTexture").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", teamRankReward.rank == 1 ? "first_place_txt" : "second_place_txt");
                    Find("PSResult/Final").SetActive(true);

                    state = teamRankReward.rank == 1 ? AdvanceState.JSRANK1 : AdvanceState.JSRANK2;
                }

                Find("PSResult").SetActive(true);
            }

            // The coroutine is hosted by UIManager rather than this popup, so it does not depend
            // on this popup's active state, even though it starts before ShowPopup.
            UIManager.Instance.StartCoroutine(PlayAdvanceEffect(teamRankReward, state));
        }

        /// <summary>
        /// 리그정보와 순위를 보여줍니다.
        /// </summary>
        private void RenderLeagueData(OfficialLeagueTeamRankReward teamRankReward)
        {
            // The texture name embeds the enum's integer value; for example, a leagueType of 2
            // loads league_level_2.
            Find<UITexture>("LeagueData/LeagueLevel").mainTexture = ResourceLoader.Instance.LoadFrom<Texture>("common", $"league_level_{(int)teamRankReward.leagueType}");
            Find<UISprite>("LeagueData/LeagueType").spriteName = teamRankReward.leagueGroup == OfficialLeagueGroup.EASTERN ? "main_team_logo_east" : "main_team_logo_west";
            // The rank is passed as the argument to the localized format string.
            NGUIUtils.Text(Find<UILabel>("LeagueData/Rank"), Localization.Get("League_end_common_text02"), teamRankReward.rank);
            Find("LeagueData").SetActive(true);
        }

        /// <summary>
        /// 보상목록을 보여줍니다.
        /// </summary>
        private void SetRewardList(List<Item> rewards)
        {
            // A null or empty list shows the EmptyReward placeholder instead of the grid.
            if (rewards != null && rewards.Count > 0)
            {
                // The list is stored on the Reward object's DataHolder, the same object whose
                // DataGridPanel renders items through OnRenderReward.
                Find<DataHolder>("Reward").Data = rewards;
                Find("Reward").SetActive(true);
                Find("EmptyReward").SetActive(false);
            }
            else
            {
                Find("Reward").SetActive(false);
                Find("EmptyReward").SetActive(true);
            }
        }

        /// <summary>
        /// 보상목록을 렌더합니다.
        /// </summary>
        private void OnRenderReward(GameObject go, object value)
        {
            Item item = (Item)value;
            // Items whose id has no ItemData are skipped, and their slot is left untouched.
            ItemData itemData = CommonData.gameData.GetItemData(item.id);

            if (itemData != null)
            {
                // N0 adds group separators and drops decimals; for example, 12345 becomes 12,345
                // in cultures that group with commas.
                NGUIUtils.Text(UIUtils.Find<UILabel>(go, "Amount"), item.amount.ToString("N0"));
                TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), itemData);
                // The slot's effect is switched on here; OnDisable switches it off for every child
                // of Reward.
                UIUtils.Find<EffectManager>(go, string.Empty).Set(true);
            }
        }

        /// <summary>
        /// 이펙트를 플레이합니다.
        /// 코루틴
        /// </summary>
        private IEnumerator PlayAdvanceEffect(OfficialLeagueTeamRankReward teamRankReward, AdvanceState state)
        {
            // The finally block re-enables the close collider when the sequence ends, or if an
            // exception escapes from it.
            try
            {
                // JSRANK1 and JSRANK2 skip the league data fade and the title animation. They only
                // play their sound, then reach the rewards after one 0.5 s wait.
                if (state == AdvanceState.JSRANK1 || state == AdvanceState.JSRANK2)
                {
                    SoundManager.Instance.PlaySoundByKey(state == AdvanceState.JSRANK1 ? "LEAGUE_SEASON_CHAMPIONSHIP" : "LEAGUE_SEASON_SECOND_PLACE");
                }
                else
                {
                    // Timeline for the other states: wait 0.5 s, fade in the league data over 0.5
                    // s, wait another 0.5 s, then run the title slide and the result shrink, each
                    // lasting 0.5 s.
                    yield return new WaitForSeconds(0.5f);

                    // 리그 정보 보여주기
                    Find<FadeInUIWidget>("LeagueData").FadeIn(0, 1, 0.5f, 0);

                    SoundManager.Instance.PlaySoundByKey("LEAGUE_SEASON_RESULT");

                    yield return new WaitForSeconds(0.5f);

                    GameObject titleObj = null;
                    GameObject resultObj = null;

                    // 단계 승급 여부에 따라 보여줄 패널 판단
                    if (state == AdvanceState.PSSUCCESS || state == AdvanceState.PSFAIL)
                    {
                        titleObj = Find("PSAdvance/TitleTexture");
                        resultObj = Find("PSAdvance/ResultTexture");

                        // Only the PS states play an outcome sound here; JSRANK3 and JSRANK4 rely
                        // on the LEAGUE_SEASON_RESULT sound played above.
                        SoundManager.Instance.PlaySoundByKey(state == AdvanceState.PSSUCCESS ? "LEAGUE_SEASON_ADVANCE" : "LEAGUE_SEASON_FAIL");
                    }
                    else
                    {
                        titleObj = Find("PSResult/NoneFinal/TitleTexture");
                        resultObj = Find("PSResult/NoneFinal/ResultTexture");
                    }

                    // Rewinds any TweenPosition left from a previous open before Begin reuses it.
                    if (titleObj.GetComponent<TweenPosition>() != null)
                    {
                        titleObj.GetComponent<TweenPosition>().ResetToBeginning();
                    }

                    titleObj.SetActive(true);

                    // 타이틀 연출 실행
                    TweenPosition tp = TweenPosition.Begin(titleObj, 0.5f, new Vector3(0, 330, 0));
                    // Setting from and to explicitly after Begin makes the slide always run from x
                    // 1000 to x 0 at y 330, matching the reset in InitPopup.
                    tp.from = new Vector3(1000, 330, 0);
                    tp.to = new Vector3(0, 330, 0);
                    tp.animationCurve = posTweenCurve;

                    if (resultObj.GetComponent<TweenScale>() != null)
                    {
                        resultObj.GetComponent<TweenScale>().ResetToBeginning();
                    }

                    resultObj.SetActive(true);
                    // Scale is forced back to 3 so the shrink to 1 starts from the same size
                    // InitPopup set.
                    resultObj.transform.localScale = new Vector3(3, 3, 1);
                    resultObj.SetActive(true);

                    // 결과(타이틀 아래 이미지) 연출 실행
                    TweenScale ts = TweenScale.Begin(resultObj, 0.5f, new Vector3(1, 1, 1));
                    ts.from = new Vector3(3, 3, 1);
                    ts.to = new Vector3(1, 1, 1);
                }

                // Every state reaches this wait, so the rewards appear 0.5 s after the preceding
                // step.
                yield return new WaitForSeconds(0.5f);

                // 보상 세팅
                SetRewardList(teamRankReward.rewards);

                // 알파 & 줌 연출 초기화
                tweenAlpha.ResetToBeginning();
                tweenScale.ResetToBeginning();

                // 알파 & 줌 연출 실행
                tweenAlpha.PlayForward();
                tweenScale.PlayForward();

                SoundManager.Instance.PlaySoundByKey("LEAGUE_ROUND_CHECK_REWARD");

                // The final wait keeps the close collider disabled while the reveal tweens run.
                yield return new WaitForSeconds(0.5f);
            }
            finally
            {
                // 닫기 활성화
                Find<BoxCollider>("Frame/Close").enabled = true;
            }
        }

        /// <summary>
        /// Runs whenever the popup is deactivated. It rewinds the reveal tweens and turns off the
        /// effect on every reward slot, so each child of Reward must carry an EffectManager.
        /// </summary>
        private void OnDisable()
        {
            tweenAlpha.ResetToBeginning();
            tweenScale.ResetToBeginning();

            foreach (Transform rewardObj in Find("Reward").transform)
            {
                rewardObj.GetComponent<EffectManager>().Set(false);
            }
        }

        /// <summary>
        /// Redraw callback registered in OnFirstShow; it re-enables each slot's effect that
        /// OnDisable turned off.
        /// </summary>
        private void OnRedraw_Item(GameObject go, object value)
        {
            UIUtils.Find<EffectManager>(go, string.Empty).Set(true);
        }
    }
}
