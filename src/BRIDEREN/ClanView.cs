/*
 * Top-level clan screen that switches between the clan list, lobby and chat sub-views. Show plays
 * the BGM and runs GetMyClanTop: a null ClanTop leads to fetching the clan list and showing
 * CLANLIST, otherwise LOBBY is shown. ShowView hides whatever currentPage names first, so
 * currentPage must always match the visible page. Escape goes from chat back to the lobby and from
 * anywhere else to home.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvador;

namespace BRIDEREN
{
	public class ClanView : UIView  
	{
		[SerializeField]
		ClanView_ClanList clanListView;
		[SerializeField]
		ClanView_Lobby lobbyView;
		[SerializeField]
		ClanView_Chat chatView;

		ClanTop clanTop;
		ClanListModel clanListModel;


		public enum ClanPage {CLANLIST , LOBBY, CHAT};

		ClanPage currentPage;
		GameObject currentPageObj;

		public void Show()
		{
			SoundManager.Instance.PlayBgm(BgmKey, false);
			UIManager.Instance.StartCoroutine(GetMyClanTop());
		}

		protected override void OnShow()
		{
			HideAll();
		}

		IEnumerator GetMyClanTop()
		{

			// The finally block clears Loading on every exit, including both yield break paths.
			try
			{
				Loading = true;
				using (var req = HttpApi.GetMyClanTop())
				{
					// A failed request sends the player home through the custom error handler.
					HttpApiUtils.SetCustomErrorHandler(req, (r) =>
					{
						NPBUIManager.Instance.GoToHome();
					},
					false);

					

					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					clanTop = HttpApiUtils.GetResponse<ClanTop>(req);

					ShowLayer();
					if (clanTop == null)
					{
						using (var clanListReq = HttpApi.GetClanList())
						{
							HttpApiUtils.SetCustomErrorHandler(clanListReq, (r) =>
							{
								NPBUIManager.Instance.GoToHome();
							},
							false);

							while (!clanListReq.State.IsFinal())
							{
								yield return null;
							}

							if (!clanListReq.ResultState.IsOK())
							{
								yield break;
							}

							clanListModel = HttpApiUtils.GetResponse<ClanListModel>(clanListReq);

							ShowView(ClanPage.CLANLIST);
						}
					}
					else
					{
						ShowView(ClanPage.LOBBY);
					}
				}

			}
			finally
			{
				Loading = false;
			}
		}

		public void RestartClanView()
		{
			// Started by name on this component, whereas Show runs the coroutine on UIManager.
			StartCoroutine("GetMyClanTop");
		}

		public void ShowLobbyPage(ClanTop clanTop)
		{
			this.clanTop = clanTop;
            ShowView(ClanPage.LOBBY);
		}


		public void ShowChatPage()
		{
			ShowView(ClanPage.CHAT);
		}

		void ShowView(ClanPage showPage)
		{
			// Before any page has been set, currentPage holds its default CLANLIST, so the first
			// call hides the clan list.
			HideView(currentPage);
			switch (showPage)
			{
				case ClanPage.CLANLIST:
					clanListView.Show(clanListModel);
					break;
				case ClanPage.LOBBY:
					lobbyView.Show(clanTop);
					break;
				case ClanPage.CHAT:
					chatView.Show(clanTop);
					break;
			}
			currentPage = showPage;
		}

		void HideView(ClanPage hidePage)
		{
			switch (hidePage)
			{
				case ClanPage.CLANLIST:
					clanListView.Hide();
					break;
				case ClanPage.LOBBY:
					lobbyView.Hide();
					break;
				case ClanPage.CHAT:
					chatView.Hide();
					break;
			}
		}

		internal override void OnEscapePressed()
		{
			if (currentPage == ClanPage.CHAT)
			{
				ShowLobbyPage(clanTop);
			}
			else
			{
				NPBUIManager.Instance.GoToHome();
			}
		}


		private void HideAll()
		{
			clanListView.Hide();
			lobbyView.Hide();
			chatView.Hide();
		}

		public void OnChatSystemMessageAction(ChatSystemType systemType, ClanChatController chatController)
		{
			switch (systemType)
			{
				// A kick shuts the chat down and disconnects before going home. The toast names
				// the clan from the stored clanTop.
				case ChatSystemType.KICK:
					chatController.DisableController();
					ChatManager.Instance.Disconnect();
					NPBUIManager.Instance.GoToHome();
					UIManager.Instance.Popup<ToastMessagePopup>().Open(string.Format(Localization.Get("Clan_ChatSystem_Toast01"), clanTop.clan.name));
					break;
			}
		}
	}
}
