/*
 * Drives the realtime command battle lobby. Show clears the cached server state and starts GetTop,
 * whose reply decides which of four action buttons are enabled and whether the invitation panel
 * appears. Each button then starts a coroutine: CreateRoom for a clan-targeted or open match,
 * Challenge for joining by room code, and DoContinueGame for resuming a game already in progress.
 * Every network step polls its request until it is final and quietly ends the flow on a non-OK
 * result. Loading is raised only inside try/finally, so the spinner is lowered on every early
 * exit. Each successful path ends in MoveToIngame, which hands the room and its sync data to the
 * loading scene.
 */
using Valvador;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN
{
	public class RealtimeCommandBattleView : UIView
	{
		/// <summary>
		/// Clan of the current user as reported by GetTop; 0 means no clan, which keeps the clan
		/// member button disabled, and it is also the value Show resets it to.
		/// </summary>
		private long clanId;
		/// <summary>
		/// Room the user was invited to; non-null shows the invitation panel, and its roomId is
		/// what the copy button puts on the clipboard.
		/// </summary>
		private MatchRoomInfo invitedMatchRoomInfo;
		/// <summary>
		/// Game the user is already in; null enables the new-match buttons, non-null enables only
		/// the continue button and is the room DoContinueGame rejoins.
		/// </summary>
		private MatchRoomInfo playingGameMatchRoomInfo;

		protected override void OnFirstShow()
		{
			// 도움말 버튼
			EventDelegate.Add(Find<UIButton>("Title/InfoBtn").onClick, OnClick_Info);

			// 클랜 멤버 선택 버튼
			EventDelegate.Add(Find<UIButton>("PVPMemberBtn").onClick, OnClick_SelectClanMember);

			// 매칭 시작하기 버튼
			EventDelegate.Add(Find<UIButton>("PVPMatchBtn").onClick, OnClick_Start);

			// 참가하기 버튼
			EventDelegate.Add(Find<UIButton>("InvitationMatchBtn").onClick, OnClick_Join);

			// 계속하기 버튼
			EventDelegate.Add(Find<UIButton>("ReEntryBtn").onClick, OnClick_Continue);


			// 초대 팝업 - 비밀번호 복사하기 버튼
			EventDelegate.Add(Find<UIButton>("Invitation/CopyBtn").onClick, OnClick_CopyPassword);

			// 테스트 게임 버튼
			EventDelegate.Add(Find<UIButton>("TestGame").onClick, OnClick_TestGame);
		}

		/// <summary>
		/// Server-derived fields are cleared first so stale room data from an earlier visit is not
		/// used while GetTop is still pending.
		/// </summary>
		public void Show()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

			clanId = 0;
			invitedMatchRoomInfo = null;
			playingGameMatchRoomInfo = null;

			ShowLayer();

			StartCoroutine(nameof(GetTop));
		}

		/// <summary>
		/// Every action button starts disabled and the invitation panel hidden; only a successful
		/// GetTop re-enables them, so a failed request leaves all four disabled.
		/// </summary>
		protected override void OnShow()
		{
			SetButtonEnabled("PVPMemberBtn", false);
			SetButtonEnabled("PVPMatchBtn", false);
			SetButtonEnabled("InvitationMatchBtn", false);
			SetButtonEnabled("ReEntryBtn", false);
			Find("Invitation").SetActive(false);

			// 테스트 게임 버튼은 숨김
			Find("TestGame").SetActive(false);
		}
		
		/// <summary>
		/// Buttons differ in which children they carry, so each optional child (Disabled overlay,
		/// CharacterImg, Circle, Effect) is adjusted only when it is found.
		/// </summary>
		private void SetButtonEnabled(string buttonName, bool isEnabled)
		{
			var button = Find<UIButton>(buttonName);

			// 각 버튼마다 Disabled와 Enabled 오브젝트 상태가 다름. 찾아서 설정
			var disbledTranform = button.transform.Find("Disabled");
			var iconTransform = button.transform.Find("CharacterImg");
			var activeCircleTransform = button.transform.Find("Circle");
			var effectTransform = button.transform.Find("Effect");

			button.isEnabled = isEnabled;

			if (disbledTranform != null)
			{
				disbledTranform.gameObject.SetActive(!isEnabled);
			}

			//해당 버튼의 UiWidget Color값을 수정하여 비활성화 표시
			if (iconTransform != null)
			{
				// A disabled icon is tinted to 0xBF, which is 191 of 255 or about 75% brightness,
				// on each colour channel, with alpha kept full.
				iconTransform.GetComponent<UIWidget>().color = isEnabled
					? new Color32(0xFF, 0xFF, 0xFF, 0xFF)
					: new Color32(0xBF, 0xBF, 0xBF, 0xFF);
			}

			if (activeCircleTransform != null)
			{
				// Like the Disabled overlay, the Circle child is visible only while the button is
				// disabled.
				activeCircleTransform.gameObject.SetActive(!isEnabled);
			}
			
			if (effectTransform != null)
			{
				effectTransform.GetComponent<EffectManager>().Set(isEnabled);
			}
		}


		//서버에 클랜 ID와, 내가 초대받은 방, 참여한 게임이 있는지 확인하는 요청
		private IEnumerator GetTop()
		{
			// The finally block lowers the spinner on every exit, including the yield break after
			// a failed request.
			try
			{
				Loading = true; 	// Spinner 띄움

				using (var req = HttpApi.GetRealtimeCommandBattleTop())
				{
					// Polls once per frame until the request is final; the using block disposes
					// the request however the coroutine leaves.
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					var top = req.GetResponse<RealtimeCommandBattleTop>();

                    this.clanId = top.clanId;
                    this.invitedMatchRoomInfo = top.invitedMatchRoomInfo;
					// Example: clanId 0 with no game in progress gives PVPMemberBtn off,
					// PVPMatchBtn and InvitationMatchBtn on, and ReEntryBtn off.
					this.playingGameMatchRoomInfo = top.playingGameMatchRoomInfo;

					// 클랜 소속 & 참가 중인 게임이 없으면 클랜 멤버 선택 버튼 활성화
					SetButtonEnabled("PVPMemberBtn", this.playingGameMatchRoomInfo == null && this.clanId != 0);

					// 참가 중인 게임이 없으면 매칭시작 버튼 활성화
					SetButtonEnabled("PVPMatchBtn", this.playingGameMatchRoomInfo == null);

					// 참가 중인 게임이 없으면 초대받은 매칭코드에 들어가기 활성화
					SetButtonEnabled("InvitationMatchBtn", this.playingGameMatchRoomInfo == null);

					// 참가 중인 게임이 있으면 계속하기 활성화
					SetButtonEnabled("ReEntryBtn", this.playingGameMatchRoomInfo != null);

					// 시합신청 온 방이 있으면 초대코드 팝업 보여줌
					if (this.invitedMatchRoomInfo != null)
					{
						// 초대한 팀 이름과 방 번호 표시
						Find<UILabel>("Invitation/ID").text = this.invitedMatchRoomInfo.hostTeamName;
						// The room id doubles as the code typed into the entry popup, which
						// Challenge later checks against the room the server returns.
						Find<UILabel>("Invitation/PasswordText").text = this.invitedMatchRoomInfo.roomId.ToString();
						Find("Invitation").SetActive(true);
					}
				}
			}
			finally
			{
				Loading = false;	// Spinner 가림
			}

		}

		// 방 만들기
		private IEnumerator CreateRoom(bool clan, bool test)
		{
			// Stays 0 for an open match; in clan mode it is replaced by the chosen member's teamId
			// before the room is created.
			long opponentUserId = 0;

			MatchRoomInfo roomInfo = null;

			// test is only carried into the options given to OpenPvPRoom; both click handlers
			// shown pass false.
			PvPGameOptions options = new PvPGameOptions()
			{
				testGame = test
			};

			if (clan)
			{
				List<ClanMember> members = null;
				// The member list is fetched in its own try/finally so the spinner is lowered
				// before the selection popup opens; a failed fetch ends the flow without opening
				// it.
				try
				{
					Loading = true;

					using (var req = HttpApi.GetSearchClanMembers(this.clanId))
					{
						while (req.State.IsFinal() == false)
						{
							yield return null;
						}

						if (req.ResultState.IsOK() == false)
						{
							yield break;
						}

						members = req.GetResponse<List<ClanMember>>();
					}
				}
				finally
				{
					Loading = false;
				}

				// Waits for the popup to close; cancelling, or confirming with no member, ends the
				// flow before any room is created.
				var maybeSelectedMember = UIManager.Instance.Popup<RCB_ClanMemberPopup>().Open(members);
				while (maybeSelectedMember.State != PopupStates.Closed)
				{
					yield return null;
				}

				if (maybeSelectedMember.Result != PopupResults.OK)
				{
					yield break;
				}

				ClanMember member = maybeSelectedMember.ResultParam;
				if (member == null)
				{
					yield break;
				}

				// 요청에 opponentUserId 를 줘서 대전 신청
				opponentUserId = member.teamId;
			}

			try
			{
				Loading = true;
				// 게임 상대와 방 정보를 매칭으로 생성
				using (var req = HttpApi.Post_RCB_CreateRoom(opponentUserId))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					// This roomInfo is what the next request opens and what the ready popup later
					// receives.
					roomInfo = req.GetResponse<MatchRoomInfo>();
				}

				// 생성된 방으로 입장
				using (var req = HttpApi.OpenPvPRoom(roomInfo, options))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}
				}
			}
			finally
			{
				Loading = false;
			}

			// No challenge state exists on the creating side, so null is passed; the popup's
			// ResultParam is the room handed to MoveToIngame.
			var readyPopup = UIManager.Instance.Popup<RCB_GameReadyPopup>().Open(roomInfo, null);
			while (readyPopup.State != PopupStates.Closed)
			{
				yield return null;
			}

			if (readyPopup.Result != PopupResults.OK)
			{
				yield break;
			}
			
			MoveToIngame(readyPopup.ResultParam);
		}
		
		// 초대를 받아 도전하는 대전 (도전코드 방식)
		private IEnumerator Challenge()
		{
			// Takes the code typed into the entry popup; the initial 0 is never sent, because a
			// non-OK popup result ends the coroutine first.
			long? resultRoomId = 0;

			MatchRoomInfo roomInfo = null;
			MatchChallengeState challenge = null;

			var maybeEntry = UIManager.Instance.Popup<RCB_EntryPopup>().Open();
			while (maybeEntry.State != PopupStates.Closed)
			{
				yield return null;
			}

			if (maybeEntry.Result != PopupResults.OK)
			{
				yield break;
			}

			resultRoomId = maybeEntry.ResultParam;

			try
			{
				Loading = true;

				// 입력한 도전코드로 방 참여
				using (var req = HttpApi.Post_RCB_JoinRoom(resultRoomId.Value))
				{
					HttpApiUtils.DisableResync(req);

					// API 응답 때까지 스피너 돌아감
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					roomInfo = req.GetResponse<MatchRoomInfo>();

					// 입력한 번호, 서버 응답 번호 불일치시 실패
					if (roomInfo == null
						|| roomInfo.roomId != resultRoomId.Value
					)
					{
						// A null reply or a different room id, for instance entering 1234 but
						// getting room 1235, ends the flow before PvPChallenge is tried.
						yield break;
					}
				}

				// 참여한 방으로 대전 도전
				using (var req = HttpApi.PvPChallenge(roomInfo))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					challenge = req.GetResponse<MatchChallengeState>();

					// The challenge goes on only if it names the current user as challenger and
					// was not denied; any other status proceeds to the ready popup.
					if (challenge.challengerId != CommonData.user.id || challenge.status == MatchChallengeStatus.DENY)
					{
						// 도전이 거절되었다면 종료
						yield break;
					}
				}
			}
			finally
			{
				Loading = false;
			}

			// Unlike CreateRoom, the challenge state is passed along so the ready popup receives
			// it.
			var readyPopup = UIManager.Instance.Popup<RCB_GameReadyPopup>().Open(roomInfo, challenge);
			while (readyPopup.State != PopupStates.Closed)
			{
				yield return null;
			}

			if (readyPopup.Result != PopupResults.OK)
			{
				yield break;
			}

			MoveToIngame(readyPopup.ResultParam);
		}

		private void OnClick_SelectClanMember()
		{
			// Clan mode requires choosing an opponent first; GetTop enables this button only for a
			// clan member with no game in progress.
			StartCoroutine(CreateRoom(true, false));
		}

		private void OnClick_Start()
		{
			StartCoroutine(CreateRoom(false, false));
		}

		private void OnClick_Join()
		{
			StartCoroutine(nameof(Challenge));
		}

		private void OnClick_Continue()
		{
			StartCoroutine(nameof(DoContinueGame));
		}

		private void OnClick_CopyPassword()
		{
			// Reads invitedMatchRoomInfo directly; the copy button sits in the Invitation panel,
			// which GetTop shows only after setting that field.
			UniClipboard.SetText(invitedMatchRoomInfo.roomId.ToString());
			UIManager.Instance.Popup<ToastMessagePopup>().Open("PVP_InvitationPop_Toast01");
		}

		private void OnClick_TestGame()
		{
		}
		
		private void OnClick_Info()
		{
			UIManager.Instance.Popup<RCB_BattleInfoPopup>().Open();
		}

		private void MoveToIngame(MatchRoomInfo roomInfo)
		{
			// SetReceived is called on the sync, which is then detached from the room, so it
			// reaches the game only through param.sync.
			var sync = roomInfo.sync;
			sync.SetReceived();
			roomInfo.sync = null;
			
			// 게임 시작에 필요한 데이터를 입력
			GameStartDataParam param = new GameStartDataParam();
			{
				param.type = LeagueType.RealtimeCommandBattle;	// 게임타입
				param.gameId = roomInfo.gameId;	// 게임 아이디
				param.roomInfo = roomInfo;
				param.sync = sync;		// sync 초기값 설정
				// simpleIngame is read from the same sync object, so the room must carry a
				// non-null sync when this runs.
				param.simpleIngame = sync.game;
				param.playType = GamePlayingType.Playing;
				param.viewName = "GameEntryView"; // 게임 입장 첫 화면을 보여줌
			}
			UIManager.Instance.LoadLevel("LoadingScene", param);
		}
		
		// 참가 중인 대전 재개
		private IEnumerator DoContinueGame()
		{
			try
			{
				Loading = true;
								
				// Rejoins the room remembered by GetTop; the continue button is enabled only when
				// that field is non-null.
				using (HttpRequest req = HttpApi.JoinPvPRoom(this.playingGameMatchRoomInfo))
				{
					while (req.State.IsFinal() == false)
					{
						yield return null;
					}

					if (req.ResultState.IsOK() == false)
					{
						yield break;
					}

					// The fresh ingame sync from the rejoin reply is attached to the room, and
					// MoveToIngame then moves it into the start parameters.
					this.playingGameMatchRoomInfo.sync = req.ResponseJson<IngameApiResult>().ingameSync;

					MoveToIngame(this.playingGameMatchRoomInfo);
				}
			}
			finally
			{
				Loading = false;
			}
		}

		// Android 백 버튼 입력
		internal override void OnEscapePressed()
		{
			// The back key leaves this view through NPBUIManager's GoToGameModeBridge.
			NPBUIManager.Instance.GoToGameModeBridge();
		}
	}
}
