/*
 * Lets the user choose tactics for a set of games, paying for each with league points (LP), and
 * save the choice to the server; in Confirm mode it only lists the tactics. Open keeps two
 * DeepClone results of the given data: tacticsData is edited by the apply, cancel and reset
 * handlers, while tacticsData_init is the baseline they are compared with to enable Refresh and
 * Save, and is what an OK result returns. leaguePoint is a local balance lowered on apply and
 * raised on removal. Nothing goes to the server until Save posts the applied IDs and makes the
 * response the new baseline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;
using Enumerable = System.Linq.Enumerable;

namespace BRIDEREN
{
    public class OF_OperationSelectPopup : NGUIPopup
    {
        private OF_TacticsData tacticsData;
        private OF_TacticsData tacticsData_init;
        private OF_OperationPopupType type;
        private int leaguePoint;
        /// <summary>
        /// Set only after a successful save; closing then reports OK instead of Close.
        /// </summary>
        private bool isChangeTactics;

        // 팝업 열때 open 함수 불리우면서 클래스 전부 초기화하는 듯 - 변수 및 변수 할당
        public PopupState Open(OF_OperationPopupType type, OF_TacticsData tacticsData)
        {
            this.type = type;
            // tacticsData is the copy the handlers edit; tacticsData_init is kept as the
            // comparison point for IsSameTactics.
            this.tacticsData = ObjectCopy.DeepClone(tacticsData);
            this.tacticsData_init = ObjectCopy.DeepClone(tacticsData);
            // Starts from the user's stored LP; apply and remove change only this local value.
            leaguePoint = CommonData.user.leaguePoint;
            isChangeTactics = false;

            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("Info/Edit/LP/InfoBtn").onClick, OnClick_LPInfoBtn);
            EventDelegate.Add(Find<UIButton>("Info/Edit/Buttons/ResetAllBtn").onClick, OnClick_ResetAllBtn);
            EventDelegate.Add(Find<UIButton>("Info/Edit/Buttons/RefreshBtn").onClick, OnClick_RefreshBtn);
            EventDelegate.Add(Find<UIButton>("Info/Edit/Buttons/SaveBtn").onClick, OnClick_SaveBtn);
            EventDelegate.Add(Find<UIButton>("Info/Edit/Buttons/CloseBtn").onClick, OnClick_CloseBtn);
            // Row buttons are bound once per created row and read the row's DataHolder data at
            // click time, so they act on the data the row holds when clicked.
            Find<DataScrollPanel>("Info/Edit/Scroll/Data").OnCreateItem = OnCreate_Tactics;
            Find<DataScrollPanel>("Info/Edit/Scroll/Data").RenderItem = OnRender_Tactics;
            Find<DataScrollPanel>("Info/Edit/ApplyTacticList/Scroll/Data").RenderItem = OnRender_ApplyTactics;
            // Clicking an entry in the applied list removes that tactic and refunds its cost.
            Find<DataScrollPanel>("Info/Edit/ApplyTacticList/Scroll/Data").AddChildEventListener(new DataEvents()
            {
                OnClick = OnClick_ApplyTacticsList
            });
            // Confirm rows share OnRender_Tactics, which skips the cost and button state outside
            // Edit mode.
            Find<DataScrollPanel>("Info/Confirm/Scroll/Data").RenderItem = OnRender_Tactics;
        }


        protected override void OnShow()
        {
            SetInfo();
        }

        #region clear code 영역
        void SetInfo()
        {
            // Exactly one of the two panels is active for Edit or Confirm; any other type hides
            // both, and the switch fills neither.
            Find("Info/Edit").SetActive(type == OF_OperationPopupType.Edit);
            Find("Info/Confirm").SetActive(type == OF_OperationPopupType.Confirm);

            switch (type)
            {
                case OF_OperationPopupType.Edit:
                    SetInfo_Edit();
                    break;
                case OF_OperationPopupType.Confirm:
                    SetInfo_Confirm();
                    break;
            }
        }

        void SetInfo_Edit()
        {
            SetInfo_EditTacticList();
            SetInfo_EditApplyTacticList();
            SetState_EditButtons();
        }

        void SetInfo_EditTacticList()
        {
            var editObj = Find("Info/Edit");
            // Shows the local balance, which may already include unsaved spending or refunds.
            UIUtils.Find<UILabel>(editObj, "LP").text = leaguePoint.ToString("N0");
            UIUtils.Find<UILabel>(editObj, "MatchInfo").text = tacticsData.MatchText;
            UIUtils.Find(editObj, "NextMatch").SetActive(tacticsData.nextMatch);
            UIUtils.Find<DataHolder>(editObj, "Scroll/Data").Data = tacticsData != null ? tacticsData.propertyInfos : null;
        }

        void SetInfo_EditApplyTacticList()
        {
            var editObj = Find("Info/Edit");
            UIUtils.Find<DataHolder>(editObj, "ApplyTacticList/Scroll/Data").Data = tacticsData != null ? tacticsData.GetApplyTacticsPropertyInfos() : null;
            // The Empty marker appears only when no tactic is applied; otherwise the list scrolls
            // so its last item, index Count - 1 (2 when three are applied), is visible.
            UIUtils.Find(editObj, "ApplyTacticList/Empty").SetActive(tacticsData != null && tacticsData.applyTactics.Count == 0);
            if (tacticsData != null && tacticsData.applyTactics.Count > 0)
            {
                UIUtils.Find<DataScrollPanel>(editObj, "ApplyTacticList/Scroll/Data").EnsureItemVisible(tacticsData.applyTactics.Count - 1);
            }
        }

        void SetState_EditButtons()
        {
            if (tacticsData != null)
            {
                // Refresh and Save are enabled only while the working copy differs from the
                // baseline.
                Find<UIButton>("Info/Edit/Buttons/RefreshBtn").isEnabled = !tacticsData.IsSameTactics(tacticsData_init);
                Find<UIButton>("Info/Edit/Buttons/SaveBtn").isEnabled = !tacticsData.IsSameTactics(tacticsData_init);
            }
        }

        void SetInfo_Confirm()
        {
            var confirmObj = Find("Info/Confirm");
            UIUtils.Find<DataHolder>(confirmObj, "Scroll/Data").Data = tacticsData != null ? tacticsData.propertyInfos : null;
        }

        void RemoveApplyTactics(OF_TacticsPropertyInfo info)
        {
            // The refund and redraw happen only when the tactic is actually applied; the button
            // state is updated either way.
            int cost = info.property.costLP;
            if (tacticsData.IsApplyTactics(info.property.id))
            {
                tacticsData.RemoveTactics(info.property.id);
                leaguePoint += cost;
                Find<UILabel>("Info/Edit/LP").text = leaguePoint.ToString("N0");
                Find<DataScrollPanel>("Info/Edit/Scroll/Data").Redraw(OnRedraw_Tactics);
                SetInfo_EditApplyTacticList();
            }
            SetState_EditButtons();
        }

        void OnSyncUser()
        {
            leaguePoint = CommonData.user.leaguePoint;
            Find<UILabel>("Info/Edit/LP").text = leaguePoint.ToString("N0");
        }

        /// <summary>
        /// Posts the applied tactic IDs for the games and waits one frame at a time until the
        /// request ends. The finally block clears Loading on every exit, including the early yield
        /// break when the result is not OK. On an error, the custom handler sends the user home.
        /// </summary>
        IEnumerator PostOF_ApplyTactics()
        {
            try
            {
                Loading = true;
                var param = new OfficialLeagueTacticsParam()
                {
                    gameIds = tacticsData.gameIds,
                    tactics = tacticsData.applyTactics
                };
                using (var req = HttpApi.PostOF_ApplyTactics(param))
                {
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => NPBUIManager.Instance.GoToHome(), false);
                    while (!req.State.IsFinal()) yield return null;
                    if (!req.ResultState.IsOK()) yield break;

                    // A null response becomes an empty list, so later Count and Clear calls on
                    // applyTactics don't hit null.
                    tacticsData.applyTactics = HttpApiUtils.GetResponse<List<int>>(req);
                    if (tacticsData.applyTactics == null)
                    {
                        tacticsData.applyTactics = new List<int>();
                    }
                    // The saved list becomes the new baseline before the redraw, so Refresh and
                    // Save are disabled again.
                    tacticsData_init = ObjectCopy.DeepClone(tacticsData);
                    SetInfo_Edit();
                    isChangeTactics = true;

                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("OF_Toast_OperationSave");
                }
            }
            finally
            {
                Loading = false;
            }
        }

        void OnCreate_Tactics(GameObject go)
        {
            UIUtils.Find<UICustomButton>(go, "ApplyBtn").IgnoreDragging = true;
            // Each closure captures the row object, not its data.
            EventDelegate.Set(UIUtils.Find<UIButton>(go, "ApplyBtn").onClick, () => OnClick_TacticsApplyBtn(go));
            EventDelegate.Set(UIUtils.Find<UIButton>(go, "CancelBtn").onClick, () => OnClick_TacticsCancelBtn(go));
        }

        /// <summary>
        /// Fills the name, condition, effect and the REGULAR and PO series badges; in Edit mode it
        /// also sets the cost and the button state.
        /// </summary>
        void OnRender_Tactics(GameObject go, object value)
        {
            var info = (OF_TacticsPropertyInfo)value;
            UIUtils.Find(go, "RS_Badge").SetActive(info.property.FindOfficialLeagueSeries(OfficialLeagueSeries.REGULAR));
            UIUtils.Find(go, "PS_Badge").SetActive(info.property.FindOfficialLeagueSeries(OfficialLeagueSeries.PO));
            UIUtils.Find<UILabel>(go, "Name").text = info.property.Name;
            UIUtils.Find<UILabel>(go, "Condition").text = info.property.Condition;
            UIUtils.Find<UILabel>(go, "Effect").text = info.property.EffectDesc;
            if (type == OF_OperationPopupType.Edit)
            {
                UIUtils.Find<UILabel>(go, "ApplyBtn/Cost").text = info.property.costLP.ToString("N0");
                OnRedraw_Tactics(go, value);
            }
        }

        /// <summary>
        /// Picks one of four row states from usable and applied. Usable and not applied gets an
        /// enabled Apply; usable and applied gets Cancel with Selected; applied but not usable gets
        /// Cancel with Unabled, so it can still be removed; neither gets a disabled Apply with
        /// Disabled. The three overlays are cleared first so one left from an earlier draw doesn't
        /// stay on.
        /// </summary>
        void OnRedraw_Tactics(GameObject go, object value)
        {
            var info = (OF_TacticsPropertyInfo)value;
            bool isApplyTactics = tacticsData.IsApplyTactics(info.property.id);

            UIUtils.Find(go, "Selected").SetActive(false);
            UIUtils.Find(go, "Unabled").SetActive(false);
            UIUtils.Find(go, "Disabled").SetActive(false);
            if (info.bUsable && !isApplyTactics)
            {
                UIUtils.Find(go, "ApplyBtn").SetActive(true);
                UIUtils.Find<UIButton>(go, "ApplyBtn").isEnabled = true;
                UIUtils.Find(go, "CancelBtn").SetActive(false);
            }
            else if (info.bUsable && isApplyTactics)
            {
                UIUtils.Find(go, "ApplyBtn").SetActive(false);
                UIUtils.Find(go, "CancelBtn").SetActive(true);
                UIUtils.Find(go, "Selected").SetActive(true);
            }
            else if (!info.bUsable && isApplyTactics)
            {
                UIUtils.Find(go, "ApplyBtn").SetActive(false);
                UIUtils.Find(go, "CancelBtn").SetActive(true);
                UIUtils.Find(go, "Unabled").SetActive(true);
            }
            else if (!info.bUsable && !isApplyTactics)
            {
                UIUtils.Find(go, "ApplyBtn").SetActive(true);
                UIUtils.Find<UIButton>(go, "ApplyBtn").isEnabled = false;
                UIUtils.Find(go, "CancelBtn").SetActive(false);
                UIUtils.Find(go, "Disabled").SetActive(true);
            }
        }

        void OnRender_ApplyTactics(GameObject go, object value)
        {
            var info = (OF_TacticsPropertyInfo)value;
            UIUtils.Find<UILabel>(go, "Name").text = info.property.Name;
            UIUtils.Find(go, "Unabled").SetActive(!info.bUsable);
        }

        /// <summary>
        /// An OK result carries the baseline, which is the last saved tactics, not unsaved edits.
        /// </summary>
        protected override void OnResult(PopupResults result)
        {
            if (result == PopupResults.OK)
            {
                state.ResultParam = tacticsData_init;
            }
            base.OnResult(result);
        }

        void OnClick_LPInfoBtn()
        {
            UIManager.Instance.Popup<OF_LPInfoPopup>().Open();
        }

        /// <summary>
        /// Refunds each applied tactic's cost, looked up by ID, then empties the list: with LP 650
        /// and applied costs 100 and 250, LP becomes 1000. The toast shows even when nothing was
        /// applied.
        /// </summary>
        void OnClick_ResetAllBtn()
        {
            if (tacticsData.applyTactics.Count > 0)
            {
                foreach (var id in tacticsData.applyTactics)
                {
                    leaguePoint += CommonData.gameData.GetOfficialLeagueTacticsCost(id);
                }
            }
            tacticsData.applyTactics.Clear();
            Find<UILabel>("Info/Edit/LP").text = leaguePoint.ToString("N0");
            Find<DataScrollPanel>("Info/Edit/Scroll/Data").Redraw(OnRedraw_Tactics);
            SetInfo_EditApplyTacticList();
            SetState_EditButtons();

            NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("OF_Toast_OperationClear");
        }

        void OnClick_RefreshBtn()
        {
            // Discards unsaved edits and resets LP to the user's stored value; SetInfo_Edit
            // redraws the label, both lists and the buttons.
            tacticsData = ObjectCopy.DeepClone(tacticsData_init);
            leaguePoint = CommonData.user.leaguePoint;
            SetInfo_Edit();
        }

        void OnClick_SaveBtn()
        {
            StartCoroutine(PostOF_ApplyTactics());
        }

        void OnClick_CloseBtn()
        {
            // OK is reported only when at least one save succeeded while the popup was open.
            if (isChangeTactics)
            {
                OnResult(PopupResults.OK);
            }
            else
            {
                OnResult(PopupResults.Close);
            }
        }

        void OnClick_TacticsApplyBtn(GameObject go)
        {
            var info = (OF_TacticsPropertyInfo)go.GetComponent<DataHolder>().Data;
            int cost = info.property.costLP;
            // Applying needs the tactic not yet applied and enough LP. With 300 LP, a cost of 300
            // is allowed and leaves 0, while a cost of 301 shows a toast and changes nothing.
            if (!tacticsData.IsApplyTactics(info.property.id))
            {
                if (leaguePoint >= cost)
                {
                    tacticsData.AddTactics(info.property.id);
                    leaguePoint -= cost;
                    Find<UILabel>("Info/Edit/LP").text = leaguePoint.ToString("N0");
                    Find<DataScrollPanel>("Info/Edit/Scroll/Data").Redraw(OnRedraw_Tactics);
                    SetInfo_EditApplyTacticList();
                }
                else
                {
                    NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("OF_Toast_CannotTaticDesc");
                }
            }
            SetState_EditButtons();
        }

        void OnClick_TacticsCancelBtn(GameObject go)
        {
            var info = (OF_TacticsPropertyInfo)go.GetComponent<DataHolder>().Data;
            RemoveApplyTactics(info);
        }

        void OnClick_ApplyTacticsList(DataEventSource source)
        {
            var dataHolder = source as DataHolder;
            // This uses the same removal path as the row's Cancel button.
            RemoveApplyTactics((OF_TacticsPropertyInfo)dataHolder.Data);
        }
        #endregion

    }
}
