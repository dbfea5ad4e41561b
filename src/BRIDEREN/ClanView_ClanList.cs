/*
 * Clan list page for a player without a clan. The first show wires the buttons, sort popup, search
 * input and list callbacks, and builds clanSortTypeDic to map the popup's localization keys back
 * to sort types. Each show resets search and sort to level-descending and re-sorts the list. The
 * model's clans flow through SortClans into SetClanListData, while search results replace the
 * display until cancelled. requestClanId records a pending join request, with -1 meaning none, and
 * enables or disables the request-status button. Server calls run as coroutines that set Loading
 * inside try/finally.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Valvador;

namespace BRIDEREN
{
	public class ClanView_ClanList : UILayer   
	{
		private ClanView clanView;

		private ClanListModel clanListModel;
		private Valvador.DataHolder clanListHolder;

		private GameObject clanListEmptyTxt;

		private UIPopupList sortPopupList;
		private ClanSortType currentSortType = ClanSortType.LEVEL_DESCENDING;

		private Dictionary<string, ClanSortType> clanSortTypeDic = new Dictionary<string, ClanSortType>();
		private static UIInput.OnValidate cdv;

		public override UILayerTypes LayerType { get { return UILayerTypes.Default; } }

		public void Show( ClanListModel clanListModel )
		{
			this.clanListModel = clanListModel;
			ShowLayer();
			gameObject.SetActive(true);
		}

		protected override void OnFirstShow()
		{
			clanView = transform.parent.GetComponent<ClanView>();
			EventDelegate.Add(Find<UIButton>("Buttons/SearchBtn").onClick, OnClick_SearchBtn);
			EventDelegate.Add(Find<UIButton>("Buttons/RefreshBtn").onClick, OnClick_RefreshBtn);
			EventDelegate.Add(Find<UIButton>("Buttons/RequestStatusBtn").onClick, OnClick_RequestStatusBtn);
			EventDelegate.Add(Find<UIButton>("Buttons/CreateBtn").onClick, OnClick_CreateBtn);
			EventDelegate.Add(Find<UIButton>("Buttons/SearchCancelBtn").onClick, OnClick_SearchCancelBtn);
			sortPopupList = Find<UIPopupList>("Sort/SortBtn");
			EventDelegate.Add(sortPopupList.onChange, OnChange_SortPopupList);
			EventDelegate.Add(Find<UIInput>("Buttons/SearchBtn").onSubmit, OnSubmit_SearchTeamName);


			Find<UIInput>("Buttons/SearchBtn").onValidate = UnicodeUtils.ValidateInput;
            
			clanListHolder = Find<Valvador.DataHolder>("ClanList/ScrollView/Data");
        
			clanListEmptyTxt = Find("ClanList/Empty");

			Find<Valvador.DataScrollPanel>("ClanList/ScrollView/Data").OnCreateItem = OnCreate_Clan;
			Find<Valvador.DataScrollPanel>("ClanList/ScrollView/Data").RenderItem = OnRender_Clan;

			// Registers enum values 1 to 4 only. Each needs the attribute, and a repeated key
			// would make Dictionary.Add throw. Popup values are looked up here, so popup entries
			// must match these keys exactly.
			for (int i = 1; i < 5; ++i)
			{
				clanSortTypeDic.Add(((ClanSortType)i).GetLocalizationKey(), (ClanSortType)i);
			}

			EventDelegate.Add(Find<UIInput>("Buttons/SearchBtn").onCanceled, OnCancel_SearchInput);
		}

		protected override void OnShow()
		{
			ResetSearchUI();
			ResetViewData();

			SortClans(clanSortTypeDic[currentSortType.GetLocalizationKey()]);
		}

		private void ResetViewData()
		{
			 sortPopupList.Set(ClanSortType.LEVEL_DESCENDING.GetLocalizationKey(), true);
			 currentSortType = ClanSortType.LEVEL_DESCENDING;
			 // Restores the request button from the requestClanId the server sent.
			 SetRequestClan(clanListModel.requestClanId);
		}

		private void SetRequestStateButton(bool isRequestState)
		{
			Find<UIButton>("Buttons/RequestStatusBtn").isEnabled = isRequestState;
		}


		void OnCreate_Clan( GameObject go )
		{
			// The lambda captures go, so a click reads whichever Clan is bound to that item at
			// click time.
			EventDelegate.Add( UIUtils.Find<UIButton>( go, "ClanInfoBtn" ).onClick, () => OnClick_ClanInfoBtn( go ) );
		}

		void OnClick_ClanInfoBtn(GameObject go)
		{
			Clan infoClan = (Clan)go.GetComponent<Valvador.DataHolder>().Data;
			PopupState<ClanInfoPopupResultParam> popup = UIManager.Instance.Popup<Clan_InfoPopup>().Open(infoClan,clanListModel);

			// A returned clanTop means the player joined and moves to the lobby. REQUEST records
			// this clan as pending, and any other result clears the request to -1.
			popup.OnOK = (PopupState p) =>
			{
				if( popup.ResultParam.clanTop != null ) 
				{
					clanView.ShowLobbyPage(popup.ResultParam.clanTop);
				}
				else if( popup.ResultParam.state == ClanInfoPopupResultState.REQUEST )
				{
					SetRequestClan(infoClan.clanId);
				}
				else
				{
					SetRequestClan(-1);	
				}
			};
		}

		void OnRender_Clan( GameObject go, object value )
		{

			Clan clan = (Clan)value;

			TextureStyles.ClanMarkTexture( UIUtils.Find<UITexture>( go, "Mark" ), clan.clanMark, false );

			UIUtils.Find<UILabel>( go, "Name" ).text = clan.name;

			NGUIUtils.Text( UIUtils.Find<UILabel>( go, "Level" ), "Lv.{0}", clan.clanLevel );
			// N0 adds group separators and no decimals, so 12345 shows as 12,345 under an English
			// culture.
			UIUtils.Find<UILabel>( go, "ClanPower" ).text = clan.clanPower.ToString("N0");
			UIUtils.Find<UILabel>( go, "MemberCount" ).text = clan.memberCount.ToString();
			UIUtils.Find<UILabel>( go, "ApplyStatus" ).text = clan.autoJoin ? Localization.Get("Clan_ClanList_Signup_TypeTxt01") : Localization.Get("Clan_ClanList_Signup_TypeTxt02");

		}

		/// <summary>
		/// On refresh the new model is sorted by the popup's current selection, and the search UI
		/// is then reset.
		/// </summary>
		IEnumerator GetClanList()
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

					clanListModel = HttpApiUtils.GetResponse<ClanListModel>(req);

					SortClans(clanSortTypeDic[sortPopupList.value]);

					ResetSearchUI();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// With no argument the full model list is shown and the empty indicator is updated; search
		/// results leave that indicator as it is. Either way the scroll is reset.
		/// </summary>
		void SetClanListData(List<Clan> renderClans = null)
		{
			if (renderClans != null)
			{
				clanListHolder.Data = renderClans;
			}
			else
			{
				clanListHolder.Data = clanListModel.clans;
				clanListEmptyTxt.SetActive(clanListModel.clans == null || clanListModel.clans.Count == 0);
			}

			ResetClanListOffset();
		}

		void ResetClanListOffset()
		{
			Find<Transform>("ClanList/ScrollView").localPosition = Vector3.zero;
			Find<UIPanel>("ClanList/ScrollView").clipOffset = Vector2.zero;
		}



		void OnChange_SortPopupList()
		{
			string selectedValue = sortPopupList.value;
			// Picking the type already in use does nothing.
			if (currentSortType.Equals(clanSortTypeDic[selectedValue]))
			{
				return;
			}

			currentSortType = clanSortTypeDic[selectedValue];
			SortClans(clanSortTypeDic[selectedValue]);
		}

		/// <summary>
		/// Sorts the model's list in place, so later SetClanListData calls keep the order. Level
		/// types compare clanLevel; every other type compares memberCount and is descending only
		/// for MEMBERCOUNT_DESCENDING. For example, levels 3, 7, 5 become 7, 5, 3 under
		/// LEVEL_DESCENDING. Ties return 0, so equal clans may land in any order. The list is
		/// rebound even when empty, which shows the empty text.
		/// </summary>
		void SortClans(ClanSortType sortType)
		{
			if (clanListModel.clans != null && clanListModel.clans.Count > 0)
			{
				clanListModel.clans.Sort((Clan A, Clan B) =>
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
						else
						{
							return 0;
						}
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
						else
						{
							return 0;
						}
					}
				});
			}

			SetClanListData();
		}


		void OnClick_SearchBtn()
		{
			SetSearchButtonState(true);
		}

		void OnClick_ResetSearchBtn()
		{
			ResetSearchUI();

			SetClanListData();
		}

		void OnSubmit_SearchTeamName()
		{
			// An empty submit only resets the marker and input without searching.
			if (!string.IsNullOrEmpty(Find<UIInput>("Buttons/SearchBtn").value))
			{
				StartCoroutine("PostSearchClan");
			}
			else
			{
				SetSearchButtonState(false);
			}
		}

		void OnCancel_SearchInput()
		{
			SetSearchButtonState(false);
		}

		void ResetSearchUI()
		{
			IsEnableSearchCancelBtn(false);
			SetSearchButtonState(false);
		}

		void IsEnableSearchCancelBtn(bool isEnable)
		{
			Find("Buttons/SearchCancelBtn").SetActive(isEnable);
		}

		/// <summary>
		/// Every call also clears the typed text, which includes each ResetSearchUI call.
		/// </summary>
		void SetSearchButtonState(bool isCrossOnActive)
		{
			Find("Buttons/SearchBtn/CrossOn").SetActive(isCrossOnActive);
			Find<UIInput>("Buttons/SearchBtn").value = string.Empty;
		}

		IEnumerator PostSearchClan()
		{
			try
			{
				Loading = true;

				// The query is read from the input when the request is built, before anything
				// clears it.
				using (var req = HttpApi.GetSearchClan_Name(Find<UIInput>("Buttons/SearchBtn").value))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					List<Clan> searchClans = HttpApiUtils.GetResponse<List<Clan>>(req);

					// No match shows a popup, clears the input and drops focus, leaving the
					// current list unchanged. Matches replace the displayed list and show the
					// cancel button, while the model's full list is kept.
					if (searchClans == null || searchClans.Count == 0)
					{
						UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("Clan_ClanList_Popup_Text01"), false, false, string.Empty, string.Empty);					
						SetSearchButtonState(false);
						RemoveSearchInputFocus();
					}
					else
					{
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

		void OnClick_SearchCancelBtn()
		{
			// Restores the model's full list that was hidden by search results.
			SetClanListData();
			SetSearchButtonState(false);
			IsEnableSearchCancelBtn(false);
			RemoveSearchInputFocus();
		}

		void RemoveSearchInputFocus()
		{
			Find<UIInput>("Buttons/SearchBtn").RemoveFocus();
		}

		void OnClick_RefreshBtn()
		{
			StartCoroutine("GetClanList");
		}

		void OnClick_RequestStatusBtn()
		{
			// Looks for the pending clan in the loaded list first and fetches it by id only when
			// it is absent.
			if (clanListModel.requestClanId != -1)
			{
				Clan requestClan = clanListModel.clans.Find(p => p.clanId == clanListModel.requestClanId)    ;

				if (requestClan == null)
				{								
					StartCoroutine((PostSearchClanId(clanListModel.requestClanId)));
				}
				else
				{
					OpenClanInfoPopup(requestClan);
				}	
			}
		}

		IEnumerator PostSearchClanId(long clanId)
		{
			try
			{
				Loading = true;

				using (var req = HttpApi.GetSearchClan_Id(clanId))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

                    Clan searchClan = HttpApiUtils.GetResponse<Clan>(req);

					OpenClanInfoPopup(searchClan);          
				}
			}
			finally
			{
				Loading = false;
			}
		}

		void OpenClanInfoPopup(Clan requestClan)
		{
			PopupState<ClanInfoPopupResultParam> popup = UIManager.Instance.Popup<Clan_InfoPopup>().Open(requestClan,clanListModel);
			popup.OnOK = (PopupState p) =>
			{
				// Only a CANCEL result clears the request; other results keep it.
				if(popup.ResultParam.state == ClanInfoPopupResultState.CANCEL)
				{
					SetRequestClan(-1);
				}
			};
		}

		void SetRequestClan(long clanId)
		{
			clanListModel.requestClanId = clanId;

			// The value -1 disables the button, and any other id enables it.
			SetRequestStateButton(clanId == -1 ? false : true);
		}


		void OnClick_CreateBtn()
		{
			PopupState<ClanTop> popup = UIManager.Instance.Popup<Clan_CreatePopup>().Open(clanListModel);

			popup.OnOK = (PopupState p) =>
			{
				// A successful create moves to the lobby with the ClanTop the popup returns.
				clanView.ShowLobbyPage(popup.ResultParam);
			};
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
