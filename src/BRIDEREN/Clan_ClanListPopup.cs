/*
 * Lists clans and lets the user sort them, search them by name and refresh them. The static Open
 * fetches every clan and opens the popup with the response; the instance Open stores the list and
 * sorts it. The clans field always holds the full list, while search results are bound to the list
 * view without replacing it, so cancelling a search or changing the sort shows the full list
 * again. Each showing resets the sort to level descending and hides the search cancel button.
 */
using Valvador;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
    public class Clan_ClanListPopup : NGUIPopup
    {        
        private UIPopupList sortPopupList;
        private DataHolder clanListHolder;
        private GameObject clanListEmptyTxt;

        /// <summary>
        /// Maps each sort option's localization key, which is also the value the sort popup list
        /// reports, to its sort type. A lookup with a key that is missing throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ClanSortType> clanSortTypeDic = new Dictionary<string, ClanSortType>();
        private List<Clan> clans = new List<Clan>();
        private ClanSortType currentSortType = ClanSortType.LEVEL_DESCENDING;

        public Clan_ClanListPopup()
        {
        }

        public static void Open()
        {
            // The popup opens only after the request answers, with the fetched list as its data.
            UIManager.Instance.WaitForResponse(HttpApi.GetClanListAll(), delegate (ClanListModel res)
            {
                UIManager.Instance.Popup<Clan_ClanListPopup>().Open(res);
            });
        }

        public PopupState Open(ClanListModel clanListModel)
        {
            this.clans = clanListModel.clans;
            ShowPopup();
            // Sorts the newly stored clans by currentSortType and binds them to the list.
            RenderPopup();
            return this.state;
        }

        protected override void OnFirstShow()
        {
            clanListHolder = Find<DataHolder>("Info/ClanList/ScrollView/Data");
            clanListEmptyTxt = base.Find("Info/ClanList/Empty");

            sortPopupList = Find<UIPopupList>("Info/SortBtn");
            EventDelegate.Add(sortPopupList.onChange, OnChange_SortPopupList);

            EventDelegate.Add(Find<UIButton>("Info/SearchBtn").onClick, OnClick_SearchBtn);
            EventDelegate.Add(Find<UIButton>("Info/SearchCancelBtn").onClick, OnClick_SearchCancel);
            EventDelegate.Add(Find<UIButton>("Info/RefreshBtn").onClick, OnClick_RefreshBtn);
            EventDelegate.Add(Find<UIInput>("Info/SearchBtn").onSubmit, OnSubmit_SearchTeamName);

            Find<DataScrollPanel>("Info/ClanList/ScrollView/Data").OnCreateItem = OnCreate_Clan;
            Find<DataScrollPanel>("Info/ClanList/ScrollView/Data").RenderItem = OnRender_Clan;

            // Fills the map from the sort types with values 1 through 4. Dictionary.Add throws if
            // two of them share a key, and this must run only once, since a second run would add
            // duplicate keys.
            for (int i = 1; i < 5; i++)
            {
                clanSortTypeDic.Add(((ClanSortType)i).GetLocalizationKey(), (ClanSortType)i);
            }
        }

        protected override void OnShow()
        {
            ResetClanList();
            IsEnableSearchCancelBtn(false);
        }

        #region Method
        private void RenderPopup()
        {
            // The lookup round-trips to currentSortType itself, as long as its key is in the map.
            SortClans(clanSortTypeDic[currentSortType.GetLocalizationKey()]);
        }

        private void ResetClanList()
        {
            // The popup list and currentSortType are both set back to level descending, so the two
            // agree before the sort.
            sortPopupList.Set(ClanSortType.LEVEL_DESCENDING.GetLocalizationKey(), true);
            currentSortType = ClanSortType.LEVEL_DESCENDING;
            SortClans(clanSortTypeDic[currentSortType.GetLocalizationKey()]);
        }

        private void OnClick_SearchBtn()
        {
            // A click only shows the CrossOn marker and clears the text; the search runs when the
            // input is submitted.
            SetSearchButtonState(isCrossOnActive: true);
        }

        private void OnSubmit_SearchTeamName()
        {
            // An empty submit starts no request and only resets the search field.
            if (!string.IsNullOrEmpty(Find<UIInput>("Info/SearchBtn").value))
            {
                StartCoroutine(PostSearchClan());
            }
            else
            {
                SetSearchButtonState();
            }
        }

        private void SetSearchButtonState(bool isCrossOnActive = false)
        {
            Find("Info/SearchBtn/CrossOn").SetActive(isCrossOnActive);
            Find<UIInput>("Info/SearchBtn").value = string.Empty;
        }

        /// <summary>
        /// Besides showing or hiding the cancel button, this always clears the search text and
        /// hides CrossOn.
        /// </summary>
        private void IsEnableSearchCancelBtn(bool isEnable)
        {
            Find("Info/SearchCancelBtn").SetActive(isEnable);
            SetSearchButtonState();
        }

        private IEnumerator PostSearchClan()
        {
            // The finally block clears Loading whether the request fails, finds nothing or returns
            // clans.
            try
            {
                Loading = true;
                string clanName = Find<UIInput>("Info/SearchBtn").value;
                using (var req = HttpApi.GetSearchClan_Name(clanName))
                {
                    // Polls once per frame until the request reaches a final state.
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    // On a failed request nothing changes and the current list stays shown.
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                    List<Clan> searchClans = req.GetResponse<List<Clan>>();
                    // A null or empty result shows a message and resets the search field, leaving
                    // the shown list as it was.
                    if (searchClans == null || searchClans.Count == 0)
                    {
                        UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("Clan_ClanList_Popup_Text01"));
                        SetSearchButtonState();
                        RemoveSearchInputFocus();
                    }
                    else
                    {
                        // Only the view gets the results; clans keeps the full list for cancel and
                        // sorting. Picking another sort while results are shown rebinds the full
                        // list.
                        SetClanListData(searchClans);
                        IsEnableSearchCancelBtn(true);                        
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// A null list leaves the previous data bound but still shows the empty text; an empty list
        /// is bound and shows it too.
        /// </summary>
        private void SetClanListData(List<Clan> renderClans)
        {
            if (renderClans != null)
            {
                clanListHolder.Data = renderClans;
            }
            clanListEmptyTxt.SetActive(renderClans == null || renderClans.Count == 0);
            ResetClanListOffset();
        }

        /// <summary>
        /// Returns the scroll view to its start by zeroing both the panel's position and its clip
        /// offset.
        /// </summary>
        private void ResetClanListOffset()
        {
            Find<Transform>("Info/ClanList/ScrollView").localPosition = Vector3.zero;
            Find<UIPanel>("Info/ClanList/ScrollView").clipOffset = Vector2.zero;
        }

        private void OnChange_SortPopupList()
        {
            string currentSortTypeKey = sortPopupList.value;
            // Choosing the sort that is already active does nothing, so the list is not sorted
            // again for no change.
            if (currentSortType.Equals(clanSortTypeDic[currentSortTypeKey]))
            {
                return;
            }
            currentSortType = clanSortTypeDic[currentSortTypeKey];
            SortClans(clanSortTypeDic[currentSortTypeKey]);
        }

        /// <summary>
        /// Sorts clans in place, which also changes the order used by later cancel and refresh
        /// calls. The two level types compare clanLevel and every other type compares memberCount;
        /// e.g. with LEVEL_DESCENDING, levels 5 and 3 return -1, so the level 5 clan comes first.
        /// List.Sort is not stable, so clans with equal keys may change order.
        /// </summary>
        private void SortClans(ClanSortType sortType)
        {
            if (clans != null && clans.Count > 0)
            {
                clans.Sort(delegate (Clan A, Clan B)
                {
                    if (sortType == ClanSortType.LEVEL_DESCENDING || sortType == ClanSortType.LEVEL_ASCENDING)
                    {
                        if (A.clanLevel > B.clanLevel)
                        {
                            return sortType == ClanSortType.LEVEL_DESCENDING ? -1 : 1;
                        }
                        else if (A.clanLevel < B.clanLevel)
                        {
                            return sortType == ClanSortType.LEVEL_DESCENDING ? 1 : -1;
                        }
                        return 0;
                    }
                    else
                    {
                        if (A.memberCount > B.memberCount)
                        {
                            return sortType == ClanSortType.MEMBERCOUNT_DESCENDING ? -1 : 1;
                        }
                        else if (A.memberCount < B.memberCount)
                        {
                            return sortType == ClanSortType.MEMBERCOUNT_DESCENDING ? 1 : -1;
                        }
                        return 0;
                    }
                });
            }
            // Binds even when the list is null or empty.
            Find<DataHolder>("Info/ClanList/ScrollView/Data").Data = clans;
        }

        private void OnCreate_Clan(GameObject go)
        {
            // The click handler is added once for each created row and reads the row's DataHolder
            // at click time, so a reused row opens the clan it shows now.
            EventDelegate.Add(go.Find<UIButton>("InfoBtn").onClick, delegate ()
            {
                OnClick_ClanInfoBtn(go);
            });
        }

        private void OnClick_ClanInfoBtn(GameObject go)
        {
            var clan = (Clan)go.GetComponent<DataHolder>().Data;
            UIManager.Instance.Popup<Clan_InfoPopup>().Open(clan);
        }

        private void OnRender_Clan(GameObject go, object value)
        {
            Clan clan = (Clan)value;
            TextureStyles.ClanMarkTexture(go.Find<UITexture>("Mark"), clan.clanMark);
            go.Find<UILabel>("Name").text = clan.name;
            go.Find<UILabel>("Level").Text("Lv.{0}", new object[] { clan.clanLevel });
            go.Find<UILabel>("MemberCount").text = clan.memberCount.ToString();
            go.Find<UILabel>("ClanPower").text = clan.clanPower.ToString("N0");
            // autoJoin picks which of the two join type texts is shown.
            go.Find<UILabel>("ApplyStatus").text = clan.autoJoin == true ? Localization.Get("Clan_ClanList_Signup_TypeTxt01") : Localization.Get("Clan_ClanList_Signup_TypeTxt02");
        }

        private void OnClick_RefreshBtn()
        {
            StartCoroutine(GetClanList());
        }

        /// <summary>
        /// Refresh uses HttpApi.GetClanList and replaces clans, then binds them in the order
        /// received. They are sorted again only when the sort choice changes or the popup is opened
        /// again.
        /// </summary>
        private IEnumerator GetClanList()
        {
            try
            {
                Loading = true;
                using (var req = HttpApi.GetClanList())
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }
                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                    this.clans = req.GetResponse<ClanListModel>().clans;
                    SetClanListData(this.clans);
                    IsEnableSearchCancelBtn(false);
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Restores the full list that was kept while search results were shown.
        /// </summary>
        private void OnClick_SearchCancel()
        {
            SetClanListData(this.clans);
            IsEnableSearchCancelBtn(false);
            RemoveSearchInputFocus();
        }

        private void RemoveSearchInputFocus()
        {
            Find<UIInput>("Info/SearchBtn").RemoveFocus();
        }
        #endregion
    }
}
