namespace BRIDEREN
{
	using Valvador;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class MailBoxView : UIView
	{
		TabButtonController tabControl;
		bool isDescending = true;
		int currentTabIndex;
		MailRespone respone;
		List<Mail> itemMails = new List<Mail>();
		List<Mail> playerCardMails = new List<Mail>();

		// Import ------------------------------------------
		public void Show()
		{
			//메일 리스트를 받아옴.
			UIManager.Instance.WaitForResponse(HttpApi.GetMailList(), (MailRespone res) =>
			{
				UIManager.Instance.View<MailBoxView>().Show(res);
			});
		}

		// Import ------------------------------------------
		public void Show(MailRespone respone)
		{
			//BGM을 송출함.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey);
			this.respone = respone;
			//내림차순을 펼침.
			isDescending = true;
			// Each new response resets the view to the item tab in descending order. OnShow then
			// applies the tab index and fills the lists.
			currentTabIndex = 0;
			ShowLayer();
		}

		protected override void OnFirstShow()
		{
			// The developer mail button is shown only when IsShowTestBtn(false) returns true.
			Find("DevMailSendBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(false));

			tabControl = Find<TabButtonController>("TabBtn");
			tabControl.onSelected = OnSelectedTap;
			//클릭시 일괄 수신.
			EventDelegate.Add(Find<UIButton>("Button/ReciveAllBtn").onClick, OnClick_ReciveAllBtn);
			//이름이 RefreshBtn의 버튼.
			EventDelegate.Add(Find<UIButton>("RefreshBtn").onClick, OnClick_RefreshBtn);
			//이름이 SubBar/SortBtn.
			EventDelegate.Add(Find<UIButton>("SubBar/SortBtn").onClick, OnClick_SortBtn);
			EventDelegate.Add(Find<UIButton>("DevMailSendBtn").onClick, OnClick_DevMailSendBtn);

			//패널을 리스너에 부착.
			Find<DataScrollPanel>("Item/Scroll/Data").OnCreateItem = OnCreate_MailItem;
			Find<DataScrollPanel>("Item/Scroll/Data").RenderItem = OnRender_MailItem;
			Find<DataScrollPanel>("Card/Scroll/Data").OnCreateItem = OnCreate_MailItem;
			Find<DataScrollPanel>("Card/Scroll/Data").RenderItem = OnRender_MailItem;

			//해당 업무의 리스너에 정보공개.
			Find<DataScrollPanel>("Item/Scroll/Data").AddChildEventListener(new DataEvents()
			{
				OnPress = NPBUIManager.Instance.OnPress_ItemInfo
			});

			//해당 업무의 리스너에 정보공개.
			Find<DataScrollPanel>("Card/Scroll/Data").AddChildEventListener(new DataEvents()
			{
				OnPress = NPBUIManager.Instance.OnPress_ItemInfo
			});
		}

		protected override void OnShow()
		{
			//DataScrollPanel에서 데이터 리스트를 표시하는 경우, 컨트롤러에 인덱스를 적용합니다.
			tabControl.SelectIndex = currentTabIndex;

			//각 구성요소에 정보를 뿌림.
			SetInfo();
		}

		/// <summary>
		/// 각 구성요소에 정보를 뿌림.
		/// </summary>
		void SetInfo()
		{
			SetSubBarDesc();
			SetListData();
		}

		void SetSubBarDesc()
		{
			Find<UILabel>("SubBar/Desc").text =
				Localization.Get(currentTabIndex == 0 ? "MailBox_item_text01" : "MailBox_item_text05");
		}

		void SetNoticeCount()
		{
			GameObject tabGo = Find("TabBtn");
			// Both tab badges are counted from the full response, so they stay correct whichever
			// tab is showing.
			List<Mail> itemList = (respone.mails != null) ? respone.mails.FindAll(p => p.itemType != ItemType.PLAYER_CARD) : new List<Mail>();
			List<Mail> playerList = (respone.mails != null) ? respone.mails.FindAll(p => p.itemType == ItemType.PLAYER_CARD) : new List<Mail>();

			//아이템 리스트를 표시.
			tabGo.Find("Tab_Item/Notice").SetActive(itemList.Count > 0);
			//플레이어 카드의 리스트를 표시.
			tabGo.Find("Tab_Card/Notice").SetActive(playerList.Count > 0);
			//99이상인 경우 +99, 99이하인 경우 해당 리스트 낱개 수 표시.
			tabGo.Find<UILabel>("Tab_Item/Notice/Label").text = (itemList.Count > 99) ? "+99" : itemList.Count.ToString();
			//99이상인 경우 +99, 99이하인 경우 해당 리스트 낱개 수 표시.
			tabGo.Find<UILabel>("Tab_Card/Notice/Label").text = (playerList.Count > 99) ? "+99" : playerList.Count.ToString();
		}

		void SetListData()
		{
			// respone.mails is read without a null check here, while SetNoticeCount guards against
			// null. Every response handler must therefore set a list before this method runs.
			itemMails = respone.mails.FindAll(p => p.itemType != ItemType.PLAYER_CARD);
			playerCardMails = respone.mails.FindAll(p => p.itemType == ItemType.PLAYER_CARD);

			// The lists have to be sorted before they are assigned to the DataHolders below, so
			// that the panels render in the chosen order.
			SortMailList();
			SetNoticeCount();
			//일괄수신 버튼을 실행.
			SetStateReciveAllBtn();
			// Flipping the Y scale to -1 points the arrow the other way for ascending order. It
			// stays 1 for descending.
			Find<Transform>("SubBar/SortBtn/Arrow").localScale = new Vector3(1, isDescending ? 1 : -1, 1);

			Find<DataHolder>("Item/Scroll/Data").Data = itemMails;
			Find<DataHolder>("Card/Scroll/Data").Data = playerCardMails;

			Find("Item/Empty").SetActive(itemMails.Count == 0);
			Find("Card/Empty").SetActive(playerCardMails.Count == 0);
		}

		void SortMailList()
		{
			//내림차순 새로고침 데이터 리스트.
			if (isDescending)
			{
				// Mails are ordered by id, not by remainTime. Descending puts the highest id
				// first.
				itemMails.Sort((x, y) => y.id.CompareTo(x.id));
				playerCardMails.Sort((x, y) => y.id.CompareTo(x.id));
			}
			//오름차순 새로고침 데이터 리스트.
			else
			{
				itemMails.Sort((x, y) => x.id.CompareTo(y.id));
				playerCardMails.Sort((x, y) => x.id.CompareTo(y.id));
			}
		}

		void SetStateReciveAllBtn()
		{
			//아이템 리스트라면.
			if (currentTabIndex == 0)
			{
				// The button is enabled only if at least one item mail reports ReceiveAllPossible.
				// An empty or null list leaves it disabled.
				bool mailsEmpty = itemMails != null && itemMails.Count > 0 && itemMails.Exists(m => m.ReceiveAllPossible());
				//유효하지 않은 경우 비활성화.
				Find<UIButton>("Button/ReciveAllBtn").isEnabled = mailsEmpty;
			}
			//플레이어 카드 리스트라면.
			else
			{
				//비활성화.
				Find<UIButton>("Button/ReciveAllBtn").isEnabled = false;
			}
		}

		void SetRemainTeme(GameObject go, long remainTime)
		{
			string labelText = string.Empty;
			Color32 nowColor;
			long day = 0;
			long hour = 0;
			long minute = 0;

			// remainTime is read as minutes: one day is 24*60 = 1440. For example, 1500 gives day
			// 1, hour 25 and minute 0, so the day branch wins.
			day = remainTime / (24 * 60);
			// hour is the total number of hours, not hours past the last full day. It is only used
			// once day is 0, so it stays below 24 there.
			hour = remainTime / 60;
			// minute is the remainder within the hour. It is shown only when both day and hour are
			// 0, that is, when remainTime is below 60.
			minute = remainTime % 60;

			//30일 초과.
			if (day > 30)
			{
				labelText = Localization.Get("MailBox_time_text04");
				nowColor = new Color32(234, 234, 234, 255);
			}
			//30~1일.
			else if (day <= 30 && day >= 1)
			{
				labelText = string.Format(Localization.Get("MailBox_time_text03"), day);
				nowColor = new Color32(255, 255, 255, 255);
			}
			//24시간 미만.
			else if (hour < 24 && hour >= 1)
			{
				labelText = string.Format(Localization.Get("MailBox_time_text02"), hour);
				nowColor = new Color32(255, 228, 0, 255);
			}
			//1시간 미만.
			else
			{
				labelText = string.Format(Localization.Get("MailBox_time_text01"), minute);
				nowColor = new Color32(255, 0, 0, 255);
			}

			go.Find<UILabel>("Time").text = labelText;
			go.Find<UILabel>("Time").color = nowColor;
		}

		void ReceiveLockerExpansion(int mailId)
		{
			//라커 확장이 가능하다면.
			if (CommonData.user.IsPossibleAddLockerSize)
			{
				//라커 확장 정보를 요청.
				UIManager.Instance.WaitForResponse(HttpApi.PostLockerExpansionInfo(true), (LockerExpansion res) =>
				{
					//라커 팝업창을 열기.
					PopupState popup = UIManager.Instance.Popup<PlayerLockerExtendPopup>().Open(true, res);
					//OK가 눌리면 실행.
					popup.OnOK = delegate (PopupState p)
					{
						//라커 확장문서 교부.
						StartCoroutine(PostReceiveLockerExpansion(mailId));
					};
				});
			}
			else
			{
				UIManager.Instance.Popup<MessagePopup>().Open("Player_locker_extend_text10", PopupResults.Close, "Player_locker_extend_main10");

			}
		}

		void ReceiveRandomPackItem(Mail mail)
		{
			//아이템 리스트의 아이템 ID를 찾음.
			List<Mail> allRandomPackList = itemMails.FindAll(p => p.itemId == mail.itemId);

			//수량이 1개보다 많다면.
			if (allRandomPackList.Count > 1)
			{
				//개수.
				int amount = allRandomPackList.Count;
				//20개가 넘는 경우.
				if (amount > 20)
				{
					//최대치를 20개로 제한.
					amount = 20;
				}

				//다중 수령.
				PopupState popup = UIManager.Instance.Popup<MailBoxPackItemOpenSelectPopup>().Open(mail, amount);
				//YES 실행.
				popup.OnYes = delegate (PopupState p)
				{
					//아이템 전체 교부 문서를 보냄.
					StartCoroutine(PostReceiveRandomItemAll(mail.itemId));
				};
				//NO 실행.
				popup.OnNo = delegate (PopupState p)
				{
					//메일삭제 송신.
					StartCoroutine(PostReceiveOne(mail));
				};
			}
			else
			{
				//메일삭제 송신.
				StartCoroutine(PostReceiveOne(mail));
			}
		}


		#region HTTP

		IEnumerator GetMailList()
		{
			try
			{
				//이동화면 블럭시작.
				Loading = true;
				using (HttpRequest req = HttpApi.GetMailList())
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					// On a failed result the current list is left as it is.
					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					respone = HttpApiUtils.GetResponse<MailRespone>(req);
					//리스트 구성.
					SetListData();
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		/// <summary>
		/// 메일 1개 수신.
		/// </summary>
		IEnumerator PostReceiveOne(Mail mail)
		{
			//해당 네트워크에 동작중이며, 팝업이 의도치 않은 경우가 연계되면 CS 처리쪽에 문제가 발생합니다.
			try
			{
				//이동화면 블럭시작.
				Loading = true;

				using (HttpRequest req = HttpApi.PostReceiveOne(mail.id))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					var container = HttpApiUtils.GetResponse<MailReciveOneContainer>(req);
					// The server sends back the remaining mail list, which replaces the local one.
					// The list is rebuilt before the result popup opens.
					respone.mails = container.mails;
					//리스트 구성.
					SetListData();

					switch (mail.itemType)
					{
						//랜덤팩인 경우.
						case ItemType.PLAYER_SKILL_BLOCK_PACK:
							// A random pack can yield several items, so it reuses the bulk-claim
							// popup instead of the single-item toast.
							UIManager.Instance.Popup<MailBoxAllRecivePopup>().Open(container.receivedItems);
							break;
						//랜덤팩 이외의 아이템인 경우.
						default:
							//단일 수령 팝업.
							Item recivedItem = container.receivedItems[0];
							ItemData getItem = CommonData.gameData.GetItemData(recivedItem.id);
							if (getItem != null)
							{
								string desc = string.Format(Localization.Get("MailBox_item_get01"), getItem.Name, recivedItem.amount.ToString("N0"));
								UIManager.Instance.Popup<ToastMessagePopup>().Open(desc);
							}
							break;
					}
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		/// <summary>
		/// 메일 일괄 수신.
		/// </summary>
		IEnumerator PostReceiveAll()
		{
			//해당 네트워크에 동작중이며, 팝업이 의도치 않은 경우가 연계되면 CS 처리쪽에 문제가 발생합니다.
			try
			{
				//이동화면 블럭시작.
				Loading = true;

				// The mail type sent to the server follows the current tab. The button is disabled
				// on the card tab, so in practice this sends ITEM.
				using (HttpRequest req = HttpApi.PostReceiveAll(currentTabIndex == 0 ? MailType.ITEM : MailType.PLAYER_CARD))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					MailReciveAllContainer container = HttpApiUtils.GetResponse<MailReciveAllContainer>(req);
					respone.mails = container.mails;
					//리스트 구성.
					SetListData();

					//일괄 수령 팝업.
					UIManager.Instance.Popup<MailBoxAllRecivePopup>().Open(container.receivedItems);
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		/// <summary>
		/// 메일 플레이어 카드 수신.
		/// </summary>
		IEnumerator PostReceivePlayerCard(long mailId)
		{
			//해당 네트워크에 동작중이며, 팝업이 의도치 않은 경우가 연계되면 CS 처리쪽에 문제가 발생합니다.
			try
			{
				//이동화면 블럭시작.
				Loading = true;

				using (HttpRequest req = HttpApi.PostReceivePlayerCard(mailId))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					MailReciveOneContainer container = HttpApiUtils.GetResponse<MailReciveOneContainer>(req);
					respone.mails = container.mails;
					//리스트 구성.
					SetListData();
					//카드 오픈 팝업을 엽니다.
					PopupState popup = UIManager.Instance.Popup<GachaShopCardOpenPopup>().Open(container.receivedPlayers);
					//닫힌 경우 실행.
					popup.OnClose = delegate (PopupState p)
					{
						//뽑기 완료창을 표시.
						UIManager.Instance.Popup<GachaGetPlayerPopup>().Open(container.receivedPlayers, false);
					};
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		/// <summary>
		/// 라커 확장 수령.
		/// </summary>
		IEnumerator PostReceiveLockerExpansion(long mailId)
		{
			//해당 네트워크에 동작중이며, 팝업이 의도치 않은 경우가 연계되면 CS 처리쪽에 문제가 발생합니다.
			try
			{
				//이동화면 블럭시작.
				Loading = true;

				using (HttpRequest req = HttpApi.PostReceiveLockerExpansion(mailId))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					respone.mails = HttpApiUtils.GetResponse<MailResponeLockerExpansion>(req).mails;
					//리스트 구성.
					SetListData();
					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("Player_locker_extend_text02");
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		/// <summary>
		/// 랜덤팩 아이템 ID를 받아서 아이템 리스트에 있는 갯수만큼 수령.
		/// </summary>
		IEnumerator PostReceiveRandomItemAll(int itemId)
		{
			//해당 네트워크에 동작중이며, 팝업이 의도치 않은 경우가 연계되면 CS 처리쪽에 문제가 발생합니다.
			try
			{
				//이동화면 블럭시작.
				Loading = true;

				using (HttpRequest req = HttpApi.PostReceiveRandomItemAll(itemId))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					MailReciveAllContainer container = HttpApiUtils.GetResponse<MailReciveAllContainer>(req);
					respone.mails = container.mails;
					//리스트 구성.
					SetListData();

					//일괄 수령 팝업.
					UIManager.Instance.Popup<MailBoxAllRecivePopup>().Open(container.receivedItems);
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		/// <summary>
		/// 개발자 전용 인 게임 메일 문서 전송.
		/// </summary>
		IEnumerator PostDevSendMail()
		{
			//해당 네트워크에 동작중이며, 팝업이 의도치 않은 경우가 연계되면 CS 처리쪽에 문제가 발생합니다.
			try
			{
				//이동화면 블럭시작.
				Loading = true;

				using (HttpRequest req = HttpApi.PostDevSendMail())
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					respone.mails = HttpApiUtils.GetResponse<List<Mail>>(req);
					//리스트 구성.
					SetListData();
				}
			}
			finally
			{
				//이동화면 블록 해제.
				Loading = false;
			}
		}

		#endregion

		#region UI_EVENT
		//콜백 인스턴스화.
		void OnCreate_MailItem(GameObject go)
		{
			//수령 버튼 클릭 이벤트 등록.
			EventDelegate.Add(go.Find<UIButton>("ReceiveBtn").onClick, () => { OnClick_ReciveBtn(go); });

		}

		//콜백 렌더링.
		void OnRender_MailItem(GameObject go, object value)
		{
			//DataHolder.Data에 바인딩된 동일한 데이터 인스턴스를 가져옵니다.
			Mail item = (Mail)value;
			ItemData itemData = CommonData.gameData.GetItemData(item.itemId);
			if (itemData != null)
			{
				go.Find<UILabel>("Item/Amount").text = item.itemCount.ToString("N0");
				go.Find("Item/Amount/Label").SetActive(false);
				TextureStyles.ItemIcon(go.Find<UITexture>("Item/Icon"), itemData);
				go.Find<UILabel>("ItemName").text = itemData.Name;
			}
			//-1의 경우 기간 무제한.
			if (item.remainTime == -1)
			{
				go.Find<UILabel>("Time").text = Localization.Get("MailBox_time_text05");
				go.Find<UILabel>("Time").color = new Color32(234, 234, 234, 255);
			}
			else
			{
				SetRemainTeme(go, item.remainTime);
			}
			go.Find<UILabel>("Aquire").text = item.message;
		}
		#endregion

		#region EVENTS
		//탭 버튼 핸들.
		void OnSelectedTap(int selectedIndex)
		{
			//탭이 변경될 때마다 다른 리스트가 표시되기 때문에 일괄수신 버튼도 바꿀 필요가 있다.
			currentTabIndex = selectedIndex;
			//일괄수신 버튼을 실행.
			SetStateReciveAllBtn();
			SetSubBarDesc();
		}

		//새로고침 클릭.
		void OnClick_RefreshBtn()
		{
			//서버 패킷을 송신.
			StartCoroutine(GetMailList());
		}

		//정렬 클릭.
		void OnClick_SortBtn()
		{
			//반전시켜 차이를 즉시 정렬.
			isDescending = !isDescending;
			//리스트 구성을 다시짬.
			SetListData();
		}

		//메시지 수령 버튼 클릭.
		void OnClick_ReciveBtn(GameObject go)
		{
			//DataHolder.Data에 바인딩된 동일한 데이터 인스턴스를 가져옵니다.
			Mail mail = go.GetComponent<DataHolder>().Data as Mail;

			//볼에 대한 주의 사항.
			if (mail.mailReceivedType == MailReceivedType.BALL && (mail.itemCount + CommonData.user.ball) > CommonData.user.maxObtainBallCount)
			{
				NPBUIManager.Instance.Popup<ToastMessagePopup>().Open(string.Format(Localization.Get("MailBox_BallChargeFull_Noti"), CommonData.user.maxObtainBallCount));

				return;
			}

			switch (mail.itemType)
			{
				case ItemType.CHANGE_BASE:   // 기지 교통비.
					OpenChangePrefectureMail(mail.id);
					break;
				case ItemType.PLAYER_CARD:
					//만족할 수 있는 경우.
					if (CommonData.user.IsPossibleAquirePlayer(mail.itemCount))
					{
						//플레이어 카드 수령.
						StartCoroutine(PostReceivePlayerCard(mail.id));
					}
					else
					{
						//라커 부족 팝업을 엽니다.
						UIManager.Instance.Popup<PlayerLockerShortagePopup>().Open();
					}
					break;
				case ItemType.LOCKER_EXPANSION:
					ReceiveLockerExpansion(mail.id);
					break;
				case ItemType.PLAYER_SKILL_BLOCK_PACK:
					ReceiveRandomPackItem(mail);
					break;
				default:
					StartCoroutine(PostReceiveOne(mail));
					break;
			}
		}

		void OpenChangePrefectureMail(long mailId)
		{
			PopupState popup = NPBUIManager.Instance.Popup<RegionChangePopup>().Open();
			popup.OnOK = delegate (PopupState state)
			{
				// ResultParam from the region popup is cast to Prefecture and sent together with
				// the mail id.
				UIManager.Instance.WaitForResponse(HttpApi.ChangePrefecture(mailId, (Prefecture)state.ResultParam), (MailReciveOneContainer res) =>
				{
					respone.mails = res.mails;
					SetListData();

					NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("settings_userInfo_confirm_text01");
				});
			};
		}

		//일괄 수신 클릭.
		void OnClick_ReciveAllBtn()
		{
			//서버 패킷을 송신.
			StartCoroutine(PostReceiveAll());
		}

		void OnClick_DevMailSendBtn()
		{
			StartCoroutine(PostDevSendMail());
		}
		#endregion


	}
}
