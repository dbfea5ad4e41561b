/*
 * Lets the team pick a new emblem from a grid and sends the change to the server. The list comes
 * either from the caller or from an HTTP fetch in the parameterless Open. Init then takes the
 * team's emblem as both current and selected. Clicking a cell records the selection, highlights it
 * and fills the change preview; the confirm button posts the change, closes the popup and shows a
 * toast.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN {
    public class EmblemChangePopup : NGUIPopup {
        private List<EmblemItem> emblemItems;
        /// <summary>
        /// The emblem equipped when the popup was opened; the confirm handler compares the
        /// selection against it.
        /// </summary>
        private long currentEmblemId;
        private long selectedEmblemId;
        public PopupState Open(List<EmblemItem> emblemItems)
        {
            this.emblemItems = emblemItems;
            Init();
            return ShowPopup();
        }

        /// <summary>
        /// Fetches the list first; the popup appears only when the response callback calls the
        /// overload above.
        /// </summary>
        public void Open()
        {
            UIManager.Instance.WaitForResponse<List<EmblemItem>>(HttpApi.GetEmblemList(), delegate (List<EmblemItem> res) {
                Open(res);
            });
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/ConfirmBtn").onClick, OnClick_ChangeEmblem);
            // Each created cell's button passes its own GameObject, so the click handler reads
            // that cell's item from its DataHolder.
            this.Find<DataGridPanel>("Info/EmblemList/Scroll/Grid").OnCreateItem = delegate(GameObject go) {
                EventDelegate.Add(go.GetComponent<UIButton>().onClick, () => OnClick_SelectEmblem(go));
            };
            this.Find<DataGridPanel>("Info/EmblemList/Scroll/Grid").RenderItem = OnRender_Emblem;
        }
        protected override void OnShow()
        {
            this.Find<DataHolder>("Info/EmblemList/Scroll/Grid").Data = emblemItems;
            RenderCurrentEmblemData();
        }

        void Init()
        {
            // Both ids start equal, so confirming before any selection sends no request. The
            // preview is reset to the notice on each Open.
            selectedEmblemId = currentEmblemId = CommonData.team.emblemId;
            Find("Info/ChangeNotice").SetActive(true);
            Find("Info/ChangeInfo").SetActive(false);
        }

        void OnRender_Emblem(GameObject go, object value)
        {
            EmblemItem emblemItem = (EmblemItem)value;
            TextureStyles.EmblemTexture(UIUtils.Find<UITexture>(go, "EmblemTexture"), emblemItem.emblemId);
            // The equipped emblem is marked and its collider is disabled, so it cannot be clicked.
            // Alpha example: owned and not equipped gives 1; owned and equipped gives 0.3; not
            // owned gives 0.3.
            UIUtils.Find(go, "Equiped").SetActive(emblemItem.emblemId == CommonData.team.emblemId);
            UIUtils.Find<BoxCollider>(go, string.Empty).enabled = !(emblemItem.emblemId == CommonData.team.emblemId);
            UIUtils.Find<UITexture>(go, "EmblemTexture").alpha = emblemItem.own
                                                               ? (emblemItem.emblemId == CommonData.team.emblemId) ? 0.3f : 1f
                                                               : 0.3f;
        }

        void OnClick_SelectEmblem(GameObject go)
        {
            EmblemItem data = go.GetComponent<DataHolder>().Data as EmblemItem;
            // Unowned emblems stay clickable and show their description, but the confirm button is
            // disabled for them.
            IsEnableSelectBtn(data.own);
            selectedEmblemId = data.emblemId;

            // Redraw only toggles each cell's Selected marker, comparing it against the newly
            // selected id.
            this.Find<DataGridPanel>("Info/EmblemList/Scroll/Grid").Redraw((gridItemGo, value) => {
                UIUtils.Find(gridItemGo, "Selected").SetActive(((EmblemItem)value).emblemId == selectedEmblemId);
            });
            RenderSelectedEmblemDesc();
        }

        void IsEnableSelectBtn(bool isEnable)
        {
            NGUIUtils.IsEnabled(this.Find<UIButton>("Info/ConfirmBtn"), isEnable);
        }

        void RenderCurrentEmblemData()
        {
            ItemData currentEmblem = CommonData.gameData.GetItemData((int)CommonData.team.emblemId);
            TextureStyles.EmblemTexture(this.Find<UITexture>("Info/CurrentEmblem"), CommonData.team.emblemId);
            this.Find<UILabel>("Info/CurrentEmblemName").text = currentEmblem.Name;
            this.Find<UILabel>("Info/CurrentEmblemDesc").text = currentEmblem.Description;
        }

        void RenderSelectedEmblemDesc()
        {
            ItemData selectedEmblemData = CommonData.gameData.GetItemData((int)selectedEmblemId);
            TextureStyles.EmblemTexture(this.Find<UITexture>("Info/ChangeInfo/ChangeEmblem"), (int)selectedEmblemId);
            this.Find<UILabel>("Info/ChangeInfo/ChangeEmblemName").text = selectedEmblemData.Name;
            this.Find<UILabel>("Info/ChangeInfo/ChangeEmblemDesc").text = selectedEmblemData.Description;
            Find("Info/ChangeNotice").SetActive(false);
            Find("Info/ChangeInfo").SetActive(true);
        }

        void OnClick_ChangeEmblem()
        {
            // Re-picking the emblem that was equipped at open is a no-op, with no request.
            if (currentEmblemId == selectedEmblemId)
            {
                return;
            }

            UIManager.Instance.WaitForResponse<object>(HttpApi.ChangeEmblem(selectedEmblemId), res => {
                Close();
                NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_userInfo_confirm_text01");
            });
        }
    }
}
