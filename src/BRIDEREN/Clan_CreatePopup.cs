/*
 * Creates a clan from a name, a mark and a join type. OnFirstShow wires the controls and builds
 * the mark grid from every ClanMark value. Each showing resets the form and shows the level and
 * diamond cost the ClanListModel requires. Create checks diamonds, then team level, on the client
 * before posting creationParam. On success the returned ClanTop becomes the popup's result.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class Clan_CreatePopup : NGUIPopup
    {
        private UIInput clanNameInput;
        private GameObject selectedMarkObj;
        private ClanListModel clanListModel;

        private List<ClanMark> clanMarkList = new List<ClanMark>();
        private List<UIToggle> toggles = new List<UIToggle>();
        /// <summary>
        /// Reused across showings; InitPopup resets name and autoJoin, and clanMark is set again
        /// when the default mark's cell renders.
        /// </summary>
        private ClanCreationParam creationParam = new ClanCreationParam();

        public Clan_CreatePopup()
        {
        }

        public PopupState<ClanTop> Open(ClanListModel clanListModel)
        {
            this.clanListModel = clanListModel;
            return ShowPopup<ClanTop>();
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/ClanMarkList/ScrollView/Data").OnCreateItem = OnCreate_ClanMark;
            Find<DataGridPanel>("Info/ClanMarkList/ScrollView/Data").RenderItem = OnRender_ClanMark;
            
            toggles.Add(Find<UIToggle>("Info/AcceptBox"));
            toggles.Add(Find<UIToggle>("Info/AutoBox"));

            EventDelegate.Add(toggles[0].onChange, OnChange_JoinTypeToggle);
            EventDelegate.Add(toggles[1].onChange, OnChange_JoinTypeToggle);

            clanNameInput = Find<UIInput>("Info/Input");
            EventDelegate.Add(clanNameInput.onChange, OnChange_ClanNameInput);
            clanNameInput.onValidate = UnicodeUtils.ValidateInput;

            EventDelegate.Add(Find<UIButton>("Info/CreateBtn").onClick, OnClick_CreateBtn);

            InitClanMarkList();
        }

        protected override void OnShow()
        {
            InitPopup();
            SetClanMarkList();

            SetClanCreateCondition();
        }

        #region Method
        private void InitPopup()
        {
            // Manual accept starts on, which matches creationParam.autoJoin being false.
            toggles[0].Set(true, true);
            toggles[1].Set(false, true);

            // Clearing the old selection keeps SelectMark from trying to unmark a cell left from
            // an earlier showing.
            selectedMarkObj = null;
            creationParam.autoJoin = false;
            creationParam.name = string.Empty;
            clanNameInput.value = string.Empty;

            // Create stays disabled until a name is typed.
            IsEnableInputUI(false);
        }

        private void SetClanCreateCondition()
        {
            Find<UILabel>("Info/Frame/CreateCondition").Text(Localization.Get("ClanCreationPop_Condition"), new object[] { clanListModel.clanCreationLevel });
            Find<UILabel>("Info/Frame/CreateCost").Text(Localization.Get("ClanCreationPop_Cost"), new object[] { clanListModel.clanCreationDiamondCost });
        }

        private void InitClanMarkList()
        {
            clanMarkList.Clear();
            // Enum.GetValues returns the values in order of their underlying numbers, so each
            // ClanMark gets one cell in that order.
            foreach (ClanMark mark in System.Enum.GetValues(typeof(ClanMark)))
            {
                clanMarkList.Add(mark);
            }
        }

        private void SetClanMarkList()
        {
            Find<DataHolder>("Info/ClanMarkList/ScrollView/Data").Data = clanMarkList;
        }

        private void OnCreate_ClanMark(GameObject go)
        {
            EventDelegate.Add(go.Find<UIButton>().onClick, delegate ()
            {
                OnClick_ClanMark(go);
            });
        }

        private void OnClick_ClanMark(GameObject go)
        {
            SelectMark(go);
            ClanMark mark = (ClanMark)go.GetComponent<DataHolder>().Data;
            creationParam.clanMark = mark.GetClanMarkId();
        }

        /// <summary>
        /// The first pick only records the cell. Picking the same cell again returns early and
        /// keeps it marked. Otherwise the old cell's Selected is hidden before the new one is
        /// shown, so only one cell stays marked.
        /// </summary>
        private void SelectMark(GameObject markObj)
        {
            if (selectedMarkObj == null)
            {
                selectedMarkObj = markObj;
            }
            else
            {
                if (markObj.Equals(selectedMarkObj))
                {
                    return;
                }
                selectedMarkObj.Find("Selected").SetActive(false);
            }
            markObj.Find("Selected").SetActive(true);
            selectedMarkObj = markObj;
        }

        private void OnRender_ClanMark(GameObject go, object value)
        {
            ClanMark mark = (ClanMark)value;
            TextureStyles.ClanMarkTexture(go.Find<UITexture>("Mark"), mark.GetClanMarkId());
            // Rendering CLANMARK_10001 selects it as if clicked, which makes it the default mark
            // in creationParam. Every other cell has its Selected marker cleared.
            if (mark == ClanMark.CLANMARK_10001)
            {
                OnClick_ClanMark(go);
            }
            else
            {
                go.Find("Selected").SetActive(false);
            }
        }

        private void OnChange_JoinTypeToggle()
        {
            UIToggle toggle = UIToggle.current;
            if (!toggle.value)
            {
                return;
            }
            creationParam.autoJoin = toggle.Equals(toggles[0]) ? false : true;
        }

        private void IsEnableInputUI(bool isEnable)
        {
            // The Label child is shown only while no name has been entered.
            Find("Info/Input/Label").SetActive(!isEnable);
            Find<UIButton>("Info/CreateBtn").isEnabled = isEnable;
        }

        private void OnChange_ClanNameInput()
        {
            string inputValue = clanNameInput.text;
            // Newlines are removed from the name, e.g. "ab\ncd" becomes "abcd".
            if (inputValue.Contains("\n"))
            {
                clanNameInput.value = inputValue.Replace("\n", string.Empty);
            }

            IsEnableInputUI(!string.IsNullOrEmpty(clanNameInput.value));

            // The name sent is the input value after newline removal.
            creationParam.name = clanNameInput.value;
        }

        private void OnClick_CreateBtn()
        {
            // Diamonds are checked before level; each failed check shows a message and sends no
            // request.
            if(CommonData.user.diamond < clanListModel.clanCreationDiamondCost)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Dia);
                return;
            }
            if (CommonData.team.level < clanListModel.clanCreationLevel)
            {
                NPBUIManager.Instance.Popup<MessagePopup>().Open("Clan_ClanList_Popup_Text04");
                return;
            }
            StartCoroutine(PostCreateClan());
        }        

        /// <summary>
        /// Stores the created clan as the result only for OK, then lets the base class finish the
        /// result.
        /// </summary>
        private void OnResult(PopupResults result, ClanTop clanTop)
        {
            if (result == PopupResults.OK)
            {
                state.ResultParam = clanTop;
            }
            base.OnResult(result);
        }

        private IEnumerator PostCreateClan()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.PostCreateClan(creationParam))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    // A failed request leaves the popup open so the user can try again.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                    OnResult(PopupResults.OK, req.GetResponse<ClanTop>());
                }
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion
    }
}
