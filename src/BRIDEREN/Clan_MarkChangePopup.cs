/*
 * Lets the player pick a clan mark from a grid that holds every ClanMark enum value. Clicking a
 * cell highlights it, clears the previous highlight, and stores that mark in state.ResultParam.
 * Rendering selects CLANMARK_10001 automatically, so the result already holds that default mark
 * before any click.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class Clan_MarkChangePopup : NGUIPopup
    {
        private GameObject selectedMarkObj;
        private List<ClanMark> clanMarkList = new List<ClanMark>();

        public PopupState<ClanMark> Open()
        {
            return ShowPopup<ClanMark>();
        }

        protected override void OnFirstShow()
        {
            Find<DataGridPanel>("Info/ClanMarkList/ScrollView/Data").OnCreateItem = OnCreate_ClanMark;
            Find<DataGridPanel>("Info/ClanMarkList/ScrollView/Data").RenderItem = OnRender_ClanMark;

            // The list is built once; building it on each showing would append duplicate marks,
            // because it is never cleared.
            InitClanMarkList();
        }

        protected override void OnShow()
        {
            SetClanMarkList();
        }

        private void InitClanMarkList()
        {
            foreach (ClanMark clanMark in System.Enum.GetValues(typeof(ClanMark)))
            {
                clanMarkList.Add(clanMark);
            }
        }

        private void SetClanMarkList()
        {
            Find<DataHolder>("Info/ClanMarkList/ScrollView/Data").Data = clanMarkList;
        }

        private void OnCreate_ClanMark(GameObject go)
        {
            EventDelegate.Add(go.Find<UIButton>(string.Empty).onClick, () => OnClick_ClanMark(go));
        }

        private void OnClick_ClanMark(GameObject go)
        {
            SelectMark(go);

            // The result is overwritten on every click, so the last mark clicked is the one
            // returned.
            state.ResultParam = (ClanMark)go.GetComponent<DataHolder>().Data;
        }

        /// <summary>
        /// Tracks a single highlighted cell. Clicking the same cell again returns early, and any
        /// other click turns off the old highlight before turning on the new one.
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
                    return;
                selectedMarkObj.Find("Selected").SetActive(false);
            }

            markObj.Find("Selected").SetActive(true);
            selectedMarkObj = markObj;
        }

        private void OnRender_ClanMark(GameObject go, object value)
        {
            ClanMark clanMark = (ClanMark)value;

            TextureStyles.ClanMarkTexture(go.Find<UITexture>("Mark"), ClanMarkExtensions.GetClanMarkId(clanMark), false);

            // Each render of the default mark re-selects it, so after rendering the selection and
            // the result are back to CLANMARK_10001. All other cells have their highlight switched
            // off.
            if (clanMark == ClanMark.CLANMARK_10001)
            {
                OnClick_ClanMark(go);
            }
            else
            {
                go.Find("Selected").SetActive(false);
            }
        }
    }
}
