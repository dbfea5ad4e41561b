/*
 * Shows the clan's weekly missions in a scrolling list and lets the player claim rewards for
 * completed ones, then reports the outcome back to the menu that opened it. Opening the popup
 * starts the fetch coroutine, which polls the request, groups the missions as complete, in
 * progress or cleared, and binds them to the list holder. Rendering a row picks one of three state
 * panels and fills it. Tapping a complete row posts a claim, shows the reward popup, refetches and
 * waits for the list, then writes the updated clan and whether any claimable mission remains into
 * the popup state's result.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    /// <summary>
    /// 클랜 주간 미션.
    /// </summary>
    public class Clan_WeeklyMissionPopup : NGUIPopup
    {
        /// <summary>
        /// 미션 정보.
        /// </summary>
        private DataHolder missionHolder;

        /// <summary>
        /// 미션 정보 스크롤뷰.
        /// </summary>    
        private DataScrollPanel missionDataScrollView;

        #region 상위 메뉴에 넘겨주는 파라미터
        /// <summary>
        /// One instance is reused for every claim: each successful claim overwrites both fields and
        /// assigns it to the state again, so the caller sees only the latest claim's values.
        /// </summary>
        private ClanWeeklyMissionResultParam resultParam = new ClanWeeklyMissionResultParam();
        #endregion

        #region Public 메소드

        /// <summary>
        /// 파라미터가 있는 팝업을 열 때 사용하는 메소드
        /// </summary>
        /// <returns>팝업 상태</returns>
        public PopupState<ClanWeeklyMissionResultParam> Open()
        {
            // The type given here is what the caller reads back; PostReceiveMissionReward fills it
            // after each successful claim.
            return ShowPopup<ClanWeeklyMissionResultParam>();
        }
        #endregion

        #region Protected 오버라이드 메소드

        /// <summary>
        /// 최초 보여줄 때 미션리스트 이벤트 핸들러 연결.
        /// </summary>
        protected override void OnFirstShow()
        {
            missionHolder = Find<DataHolder>("Info/MissionList/ScrollView/Data");
            // Holder and scroll panel sit on the same object: the holder carries the mission list
            // and the panel builds one row per entry.
            missionDataScrollView = Find<DataScrollPanel>("Info/MissionList/ScrollView/Data");
            // The child listener passes the clicked row's DataHolder to OnClick_Mission as the
            // event source.
            missionDataScrollView.AddChildEventListener(new DataEvents
            {
                OnClick = OnClick_Mission
            });

            missionDataScrollView.OnCreateItem = this.OnCreate_Mission;
            missionDataScrollView.RenderItem = this.OnRender_Mission;
        }

        /// <summary>
        /// 보여줄 때 미션리스트 데이터 셋팅.
        /// </summary>
        protected override void OnShow()
        {
            ResetListOffset();

            // Started on UIManager rather than on this popup, so the fetch coroutine belongs to
            // the manager's object.
            UIManager.Instance.StartCoroutine(GetClanWeeklyMissions());
        }
        #endregion

        #region Private 메소드

        /// <summary>
        /// 미션리스트 출력.
        /// </summary>
        /// <param name="missions">미션 데이터</param>
        private void SetMissions(List<ClanMissionState> missions)
        {
            missionHolder.Data = missions;
        }

        /// <summary>
        /// 미션 비동기 출력.
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator GetClanWeeklyMissions()
        {
            try
            {
                Loading = true;
                using (HttpRequest req = HttpApi.GetClanMissions())
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    // On a failed result the coroutine stops without touching the holder, so the
                    // previous list stays shown; the finally block still clears Loading.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    var missions = HttpApiUtils.GetResponse<List<ClanMissionState>>(req);

                    SortMissionList(missions);
                    SetMissions(missions);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// 미션리스트 정렬.
        /// </summary>
        /// <param name="list">미션리스트</param>
        private void SortMissionList(List<ClanMissionState> list)
        {
            var ing = new List<ClanMissionState>();
            var complete = new List<ClanMissionState>();
            var clear = new List<ClanMissionState>();

            // Each mission lands in exactly one group: in progress is tested first, then complete,
            // and anything else counts as cleared.
            for (int i = 0; i < list.Count; i++)
            {
                var mission = new ClanMissionState();
                mission = list[i];
                if (list[i].State_Ing)
                {
                    ing.Add(mission);
                }
                else if (list[i].State_Complete)
                {
                    complete.Add(mission);

                }
                else
                {
                    clear.Add(mission);
                }
            }

            // Each group is ordered on its own by ascending missionId before the groups are
            // joined.
            ing.Sort((x, y) => x.missionId.CompareTo(y.missionId));
            complete.Sort((x, y) => x.missionId.CompareTo(y.missionId));
            clear.Sort((x, y) => x.missionId.CompareTo(y.missionId));

            // The caller's list is rebuilt in place with claimable missions first, then in
            // progress, then cleared; e.g. ids 3 in progress, 1 complete, 2 cleared, 4 complete
            // become 1, 4, 3, 2.
            list.Clear();
            list.AddRange(complete);
            list.AddRange(ing);
            list.AddRange(clear);
        }

        /// <summary>
        /// 미션 보상 출력 핸들러 연결.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        private void OnCreate_Mission(GameObject go)
        {
            // Each row has three reward grids, one per state panel, all sharing the same handlers
            // because SetDefaultMissionUI shows only one panel at a time.
            UIUtils.Find<DataGridPanel>(go, "Ing/RewardList").OnCreateItem = this.OnCreate_MissionRewards;
            UIUtils.Find<DataGridPanel>(go, "Ing/RewardList").RenderItem = this.OnRender_MissionRewards;

            UIUtils.Find<DataGridPanel>(go, "Complete/RewardList").OnCreateItem = this.OnCreate_MissionRewards;
            UIUtils.Find<DataGridPanel>(go, "Complete/RewardList").RenderItem = this.OnRender_MissionRewards;

            UIUtils.Find<DataGridPanel>(go, "Clear/RewardList").OnCreateItem = this.OnCreate_MissionRewards;
            UIUtils.Find<DataGridPanel>(go, "Clear/RewardList").RenderItem = this.OnRender_MissionRewards;
        }

        /// <summary>
        /// 미션 리스트 선택.
        /// </summary>
        /// <param name="source">DataEventSource를 상속받은 객체</param>
        private void OnClick_Mission(DataEventSource source)
        {
            var dataHolder = source as DataHolder;

            var mission = (ClanMissionState)dataHolder.Data;
            // Only rows in the complete state start a claim; taps on in-progress or cleared rows
            // do nothing.
            if (!mission.State_Complete)
            {
                return;
            }

            StartCoroutine(PostReceiveMissionReward(mission.missionId));
        }

        /// <summary>
        /// 미션 정보들 갱신.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="value">미션 리스트</param>
        private void OnRender_Mission(GameObject go, object value)
        {
            var mission = value as ClanMissionState;

            SetDefaultMissionUI(go, mission);
        }

        /// <summary>
        /// 미션 기본 ui 출력.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="mission">미션 리스트</param>
        private void SetDefaultMissionUI(GameObject go, ClanMissionState mission)
        {
            // State_ObjName names the child panel to fill; the three SetActive calls below show
            // only the panel whose name matches it.
            var targetObj = UIUtils.Find(go, mission.State_ObjName);

            UIUtils.Find(go, "Ing").SetActive(mission.State_ObjName == "Ing");
            UIUtils.Find(go, "Complete").SetActive(mission.State_ObjName == "Complete");
            UIUtils.Find(go, "Clear").SetActive(mission.State_ObjName == "Clear");

            UIUtils.Find<UILabel>(targetObj, "Title").text = mission.content;
            UIUtils.Find<UILabel>(targetObj, "Title/Shadow").text = mission.content;
            UIUtils.Find<UILabel>(targetObj, "Desc").text = mission.description;
            // The bar takes the ratio as a float, e.g. progress 3 of completeValue 10 gives 0.3,
            // and the label below reads "3/10".
            UIUtils.Find<UIProgressBar>(targetObj, "Progress").value = (float)mission.progress / (float)mission.completeValue;
            UIUtils.Find<UILabel>(targetObj, "Progress/Count").text = string.Format("{0}/{1}", mission.progress, mission.completeValue);
            UIUtils.Find<UILabel>(targetObj, "ClanExp").Text("+{0}", mission.clanExp);
            UIUtils.Find<DataHolder>(targetObj, "RewardList").Data = mission.rewards;
        }

        /// <summary>
        /// 보상 아이템 생성 시 호출.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        private void OnCreate_MissionRewards(GameObject go)
        {
        }

        /// <summary>
        /// 보상 선택 시 출력.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="isPressed">선택 유무</param>
        private void OnPress_RewardIcon(GameObject go, bool isPressed)
        {
            Item item = go.transform.parent.GetComponent<DataHolder>().Data as Item;
            if (isPressed)
            {
                UIManager.Instance.Popup<Tooltip_ItemPopup>().Open(item.id);
            }
            else
            {
                UIManager.Instance.Popup<Tooltip_ItemPopup>().Close();
            }
        }

        /// <summary>
        /// 보상 갱신.
        /// </summary>
        /// <param name="go">UICenteredItem을 상속받은 클래스 객체</param>
        /// <param name="value">미션 리스트</param>
        private void OnRender_MissionRewards(GameObject go, object value)
        {
            Item reward = (Item)value;
            ItemData data = CommonData.gameData.GetItemData(reward.id);
            // When the item has no game data, the slot is left as it was last rendered.
            if (data != null)
            {
                TextureStyles.ItemIcon(UIUtils.Find<UITexture>(go, "Icon"), data);
                // "N0" prints the amount with group separators and no decimals in the current
                // culture, e.g. 12000 as 12,000.
                UIUtils.Find<UILabel>(go, "Amount").text = reward.amount.ToString("N0");
            }
        }

        /// <summary>
        /// 미션 보상 비동기 수령.
        /// </summary>
        /// <param name="missionId">수령 보상의 미션 아이디</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator PostReceiveMissionReward(int missionId)
        {
            try
            {
                Loading = true;
                using (HttpRequest req = HttpApi.PostClanMissionRewardReceive(missionId))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    ClanMissionRewardReceivedResult result = HttpApiUtils.GetResponse<ClanMissionRewardReceivedResult>(req);
                    // The reward popup opens before the refetch, so it is on screen while the list
                    // reloads.
                    UIManager.Instance.Popup<Clan_ItemRewardPopup>().Open(result.rewards, result.clanExp, Localization.Get("Clan_WeeklyMission_Txt03"));
                    // Started by method name on this popup and awaited, so the holder has the
                    // refreshed list before completeness is checked; renaming
                    // GetClanWeeklyMissions breaks this lookup without a compile error.
                    yield return StartCoroutine("GetClanWeeklyMissions");

                    resultParam.clan = result.clan;
                    // Checked against the list bound to the holder once the refetch above has
                    // finished.
                    resultParam.isEmptyCompleteMission = IsEmptyCompleteMission();
                    // Assigning the result to the popup state hands the clan and the flag to the
                    // menu that opened the popup.
                    state.ResultParam = resultParam;
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// 미션 완료 시 모든 미션 완료 여부 확인 결과 저장하기.
        /// </summary>
        /// <returns>클랜 수령 버튼 결과</returns>
        private bool IsEmptyCompleteMission()
        {
            List<ClanMissionState> missions = missionHolder.Data as List<ClanMissionState>;
            // True when no mission in the bound list is in the complete state, meaning nothing is
            // left to claim.
            return missions.Find(p => p.State_Complete) == null ? true : false;
        }

        /// <summary>
        /// 미션 리스트 뷰를 top으로 초기화.
        /// </summary>
        private void ResetListOffset()
        {
            // Resetting the scroll view's transform and clip offset to zero together returns the
            // list to its top position.
            Find<Transform>("Info/MissionList/ScrollView").localPosition = Vector3.zero;
            Find<UIPanel>("Info/MissionList/ScrollView").clipOffset = Vector2.zero;
        }
        #endregion
    }
}
