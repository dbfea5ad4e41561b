/*
 * Shows the gacha shop screen: it fetches product lists for three tabs (season, normal, mileage)
 * from the server, binds them to three data tables, and draws each product row with one-pick and
 * ten-pick buttons whose look depends on the gacha type. Show() requests the tutorial or regular
 * shop info and comes back through Show(response), which stores the response and calls SetInfo;
 * SetInfo fills the tables, sets the tab notice stamps, restarts the CheckFreeTime loop and starts
 * the tutorial scenario when needed. A button click checks currency and roster space, asks for
 * confirmation and runs PostGachaBuy, whose result drives the card-open and acquired-player popups
 * and then a refresh of the shop data. Rendering and the countdown loop both read the shared
 * respone field, and CheckFreeTime changes its free-time values in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
	/// <summary>
	/// 가챠 상점 메인 화면
	/// </summary>
	public class GachaShopView : UIView
	{
		/// <summary>
		/// Tab 타입
		/// </summary>
		private enum Tab
		{
			Season = 0,
			Normal = 1,
			Mileage = 2,
		}

		/// <summary>
		/// Found once in OnFirstShow. Its onSelected callback writes currentTab, and OnShow drives
		/// it through SelectIndex.
		/// </summary>
		private TabButtonController tabControl;

		/// <summary>
		/// Decides which product list CheckFreeTime polls and which panel FixedUpdate looks up. Its
		/// int value is used as the tab button index.
		/// </summary>
		private Tab currentTab;

		/// <summary>
		/// Last shop response from the server. Show(res) and PostGachaInfos replace it whole, while
		/// PostTutorialGachaBuy replaces only its gachaNormals list.
		/// </summary>
		private GachaProductRespone respone;

		/// <summary>
		/// Row whose one-pick button Tutorial_Pick1 points its touch guide at. OnRender_GachaBtn_1
		/// sets it only while the tutorial step is GACHA.
		/// </summary>
		private GameObject tutorialPick1Object;

		// DataTablePanel 널 상태 선처리 문제를 보완하기 위한 임시조치
		private bool bTableReposition = false;

        // 플레이어를 회수함하러 보내야하는가?
        private bool bCardMoveStoreBox = false;

        /// <summary>
        /// 화면을 보여준다.
        /// </summary>
        public void Show()
		{
			// 튜토튤 중 가챠에 도낙할 경우 해당 시난리오는 일반 가챠 상점 탭을 보여줘야함
			if(CommonData.user.tutorialStep == TutorialStep.GACHA)
			{
				// During the GACHA tutorial step the tutorial info endpoint is used. The callback
				// goes back through UIManager's GachaShopView instance into Show(res).
				UIManager.Instance.WaitForResponse(HttpApi.PostTutorialGachaInfos(), (GachaProductRespone res) =>
				{
					UIManager.Instance.View<GachaShopView>().Show(res);
				});

			}
			else
			{
				// The regular path uses the same callback shape, so both paths end in
				// Show(GachaProductRespone).
				UIManager.Instance.WaitForResponse(HttpApi.PostGachaInfos(), (GachaProductRespone res) =>
				{
					UIManager.Instance.View<GachaShopView>().Show(res);
				});
			}

		}

		/// <summary>
		/// 응답을 전달받아 화면을 보여준다.
		/// </summary>
		/// <param name="respone">가챠 상점 정보</param>
		public void Show(GachaProductRespone respone)
		{
            // The background music is started again every time a response is shown.
            SoundManager.Instance.PlayBgm(BgmKey);

            // Store the response and clear both flags before the layer is shown. FixedUpdate then
            // forces the tables to reposition again once the active tab is live, and a roster-full
            // flag from an earlier purchase cannot carry over.
            this.respone = respone;
			this.bTableReposition = false;
            this.bCardMoveStoreBox = false;

            ShowLayer();

			// SetInfo reads this.respone, so it must run after the assignment above.
			SetInfo();
		}

		/// <summary>
		/// 최초 1회 초기화
		/// </summary>
		protected override void OnFirstShow()
		{
			// One-time wiring. All three tables share the same create and render callbacks,
			// because each row reads its own GachaProduct from the data passed to it.
			tabControl = Find<TabButtonController>("TabBtn");
			tabControl.onSelected = OnSelectedTab;

			// OnCreate_Gacha attaches the three row buttons when a table creates a row object.
			Find<DataTablePanel>("Season/Scroll/Table").OnCreateItem = OnCreate_Gacha;
			Find<DataTablePanel>("Normal/Scroll/Table").OnCreateItem = OnCreate_Gacha;
			Find<DataTablePanel>("Mileage/Scroll/Table").OnCreateItem = OnCreate_Gacha;

			// OnRender_Gacha fills a row from its GachaProduct each time the table renders it.
			Find<DataTablePanel>("Season/Scroll/Table").RenderItem = OnRender_Gacha;
			Find<DataTablePanel>("Normal/Scroll/Table").RenderItem = OnRender_Gacha;
			Find<DataTablePanel>("Mileage/Scroll/Table").RenderItem = OnRender_Gacha;

			// The mileage info button only shows the "preparing" toast, the same as selecting the
			// mileage tab.
			EventDelegate.Add(Find<UIButton>("TabBtn/MileageInfoBtn").onClick, OnClick_MileageInfoBtn);
		}

		/// <summary>
		/// 화면이 활성화 되었을 때
		/// </summary>
		protected override void OnShow()
		{
			// The tutorial forces the Normal tab, which matches PostTutorialGachaBuy writing only
			// gachaNormals. Any other step opens on Season.
			if(CommonData.user.tutorialStep == TutorialStep.GACHA)
				currentTab = Tab.Normal;
			else
				currentTab = Tab.Season;

			// The cast depends on the Tab values 0, 1 and 2 matching the tab button indexes, which
			// OnSelectedTab casts back into Tab.
			tabControl.SelectIndex = (int)currentTab;
		}

		// 비활성화 될 때 호출
		protected override void OnDisableLayer()
		{
			// The countdown is started by its string name, so it can be stopped here by that same
			// name when the layer is disabled.
			StopCoroutine("CheckFreeTime");
		}

		/// <summary>
		/// Runs each fixed step until bTableReposition turns true. Once the current tab's panel is
		/// active in the hierarchy, it asks all three tables to reposition a single time. Show(res)
		/// clears the flag again.
		/// </summary>
		private void FixedUpdate()
		{
			if(false == bTableReposition)
			{
				// Looks the panel up with the current tab as the argument to the "{0}" pattern.
				// While the result is null or inactive, the flag stays false and the check repeats
				// on the next step.
				var table = Find("{0}", this.currentTab );
				if(null != table)
				{
					if(true == table.activeInHierarchy)
					{
						// Table 초기화 작업을 강제로 하도록 한다.
						this.Find<UITable>("Season/Scroll/Table").repositionNow = true;
						// All three tables are flagged together, not just the visible one, so the
						// other tabs are also laid out when the user switches to them.
						this.Find<UITable>("Normal/Scroll/Table").repositionNow = true;
						this.Find<UITable>("Mileage/Scroll/Table").repositionNow = true;
						// Set only after the request is made, so this block runs once per
						// Show(res).
						this.bTableReposition = true;
					}
				}
			}
		}

		// UI 에 정보를 작성한다.
		private void SetInfo()
		{
			// Each list may be null. SetAcive_TabBtnStamp and CheckFreeTime both guard against
			// null, and the tables receive whatever the server sent.
			Find<DataHolder>("Season/Scroll/Table").Data = respone.gachaSeasons;
			Find<DataHolder>("Normal/Scroll/Table").Data = respone.gachaNormals;
			Find<DataHolder>("Mileage/Scroll/Table").Data = respone.gachaMileage;

			// Notice stamps are worked out from the same response that was just bound to the
			// tables.
			SetAcive_TabBtnStamp();

			// Stopping before starting leaves a single named countdown loop running after each
			// refresh. StopCoroutine by name only affects coroutines that were started by that
			// name.
			StopCoroutine("CheckFreeTime");
			StartCoroutine("CheckFreeTime");

			// 튜토리얼 중이면 해당 시나리오 생성
			if(CommonData.user.tutorialStep == TutorialStep.GACHA)
				Tutorial_Pick1();
		}

		// 탭 버튼의 스템프 상태 셋팅
		private void SetAcive_TabBtnStamp()
		{
			// For each tab, the Notice object is shown when at least one product has a stampType
			// other than NOTHING. A null or empty list hides it. For example, a season list with
			// stamps [NOTHING, NEW] shows the season notice, and [NOTHING] hides it.
			GameObject tabBtn = Find("TabBtn");
			bool visible;

			visible = false;
			if(respone.gachaSeasons != null && respone.gachaSeasons.Count > 0)
				visible = respone.gachaSeasons.FindAll(p => p.stampType != StampType.NOTHING).Count > 0;
			UIUtils.Find(tabBtn, "Tab_Season/Notice").SetActive(visible);

			visible = false;
			if(respone.gachaNormals != null && respone.gachaNormals.Count > 0)
				visible = respone.gachaNormals.FindAll(p => p.stampType != StampType.NOTHING).Count > 0;
			UIUtils.Find(tabBtn, "Tab_Normal/Notice").SetActive(visible);

			visible = false;
			if(respone.gachaMileage != null && respone.gachaMileage.Count > 0)
				visible = respone.gachaMileage.FindAll(p => p.stampType != StampType.NOTHING).Count > 0;
			UIUtils.Find(tabBtn, "Tab_Mileage/Notice").SetActive(visible);
		}

        #region 가챠 연출
        /// <summary>
        /// Chains the post-purchase popups. First the card-open animation runs; when it closes, the
        /// acquired-player popup opens; when that popup's OK is pressed, the shop either moves on
        /// in the tutorial or reloads its data.
        /// </summary>
        private void ShowGachaCardOpen(List<Player> players)
        {
            PopupState state = UIManager.Instance.Popup<GachaShopCardOpenPopup>().Open(players);

            // 애니메이션 연출이 종료되면
            state.OnClose = (p) =>
            {
                // 그 타이밍에 보유 플레이어 리스트를 출력해준다.
                PopupState state2 = UIManager.Instance.Popup<GachaGetPlayerPopup>().Open(players, CheckCardMoveStoreBox());
                // CheckCardMoveStoreBox is evaluated when the second popup opens, so the
                // PlayerPrefs key is written at that moment, whatever the user does next.
                state2.OnOK = (p2) =>
                {
                    // 튜토리얼 진행중일시 안내 연출 시작
                    if (CommonData.user.tutorialStep == TutorialStep.LINE_UP)
                    {
                        // During the LINE_UP tutorial step the shop is not refreshed. Instead the
                        // user is guided to the lineup button.
                        StartCoroutine(Tutorial_LineupAccess());
                    }
                    else
                    {
                        // Outside that step the shop info is fetched again, so counts, timers and
                        // stamps reflect the purchase.
                        StartCoroutine(PostGachaInfos());
                    }
                };
            };          
        }
        /// <summary>
        /// 회수함 이동 조건이 되는지 체크 (유저별로 1회만 true 가 되도록 PlayerPrefs 에 저장)
        /// </summary>
        private bool CheckCardMoveStoreBox()
        {
            // 플레이어를 회수함하러 보내야하면서 이전에 이 연출을 본적이 없을 경우만
            if (bCardMoveStoreBox && PlayerPrefs.GetString(string.Format("CardMoveStoreBox_{0}", CommonData.user.authId), string.Empty) != CommonData.user.authId)
            {
                // 재방문 감지를 위해 PlayerPrefs 에 저장. 지우고 가입할경우 다시 보낸다.  
                PlayerPrefs.SetString(string.Format("CardMoveStoreBox_{0}", CommonData.user.authId), CommonData.user.authId);
                //본적이 없는 유저는 연출 보내기.
                return true;
            }
            // False when the click handler did not set bCardMoveStoreBox, or when the key for this
            // authId already holds the authId. The key is per authId, so another account on the
            // same device gets its own one-time notice.
            return false;
        }
        #endregion
        /// <summary>
        /// 무료 버튼 남은 시간 체크
        /// 1초에 한번씩 확인하여 별도의 추가 요청 없이 처리 가능하도록 함.
        /// </summary>
        private IEnumerator CheckFreeTime()
		{
			// Runs once per second until stopped by name. On the current tab only, any FREE
			// product with either timer at zero or above triggers a redraw of that tab's table,
			// and a timer that has reached exactly 0 is then set to -1. The redraw at zero
			// therefore happens once: with pick1=0 and pick10=-1, the first tick redraws and sets
			// pick1 to -1, and the next tick finds nothing at zero or above.
			while(true)
			{
				switch(currentTab)
				{
				case Tab.Season:
					// A null list is swapped for an empty one, so the loop just does nothing for
					// that tab.
					foreach(GachaProduct product in respone.gachaSeasons ?? new List<GachaProduct>())
					{
						if(product.gachaType == GachaType.FREE)
						{
							if(product.remainPick1FreeTime >= 0 || product.remainPick10FreeTime >= 0)
							{
								// Redraw is called once per qualifying product, so two free
								// products mean two full table redraws in one tick.
								Find<DataTablePanel>("Season/Scroll/Table").Redraw(OnRedraw_Gacha);
							}
							
							if(product.remainPick1FreeTime == 0)
							{
								product.remainPick1FreeTime = -1;
							}

							if(product.remainPick10FreeTime == 0)
							{
								product.remainPick10FreeTime = -1;
							}
						}
					}
					break;
					
				case Tab.Normal:
					foreach(GachaProduct product in respone.gachaNormals ?? new List<GachaProduct>())
					{
						if(product.gachaType == GachaType.FREE)
						{
							// The Normal tab also counts remainResetHistoryTime. That value is
							// never set to -1 here, so while it stays at zero or above, the table
							// is redrawn every second.
							if(product.remainPick1FreeTime >= 0 || product.remainResetHistoryTime >= 0 || product.remainPick10FreeTime >= 0)
							{
								Find<DataTablePanel>("Normal/Scroll/Table").Redraw(OnRedraw_Gacha);
							}
							
							if(product.remainPick1FreeTime == 0)
							{
								product.remainPick1FreeTime = -1;
							}

							if(product.remainPick10FreeTime == 0)
							{
								product.remainPick10FreeTime = -1;
							}
						}
					}
					break;
					
				case Tab.Mileage:
					foreach(GachaProduct product in respone.gachaMileage ?? new List<GachaProduct>())
					{
						if(product.gachaType == GachaType.FREE)
						{
							if(product.remainPick1FreeTime >= 0 || product.remainPick10FreeTime >= 0)
							{
								Find<DataTablePanel>("Mileage/Scroll/Table").Redraw(OnRedraw_Gacha);
							}

							if(product.remainPick1FreeTime == 0)
							{
								product.remainPick1FreeTime = -1;
							}

							if(product.remainPick10FreeTime == 0)
							{
								product.remainPick10FreeTime = -1;
							}
						}
					}


					break;
				}
				// The loop has no exit condition. Only StopCoroutine in SetInfo or OnDisableLayer
				// ends it.
				yield return new WaitForSeconds(1);
			}
		}
		
		#region API
		/// <summary>
		/// 가챠 상점 정보 가져오기
		/// </summary>
		private IEnumerator PostGachaInfos()
		{
			// The try/finally clears Loading on every exit, including the early yield break and
			// the coroutine being stopped while it waits.
			try
			{
				Loading = true;

				using(HttpRequest req = HttpApi.PostGachaInfos())
				{
					// Polls the request once per frame until it reaches a final state.
					while(req.State.IsFinal() == false)
					{
						yield return null;
					}

					if(req.ResultState.IsOK() == false)
					{
						// On a failed request the old respone and the current UI are left as they
						// were.
						yield break;
					}

					respone = HttpApiUtils.GetResponse<GachaProductRespone>(req);

					// A successful refresh swaps the whole response and rebuilds the tables,
					// stamps and countdown through SetInfo.
					SetInfo();
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// 가챠 구매
		/// </summary>
		/// <param name="param">구매 파라미터</param>
		private IEnumerator PostGachaBuy(GachaObtainParams param)
		{
			// Same request pattern as PostGachaInfos. The response body is the list of players
			// obtained, not shop data.
			try
			{
				Loading = true;

				using(HttpRequest req = HttpApi.PostGachaBuy(param))
				{
					while(req.State.IsFinal() == false)
					{
						yield return null;
					}

					if(req.ResultState.IsOK() == false)
					{
                        yield break;
					}

					var recvPlayers = HttpApiUtils.GetResponse<List<Player>>(req);

					// The popup chain ends in PostGachaInfos or the lineup tutorial, so the shop
					// is not refreshed here directly.
					ShowGachaCardOpen(recvPlayers);

					// An SDK event is sent only for the product whose id equals this literal, and
					// only after the popups are opened.
					if (param.productId == "gacha030")
                    {
                        SdkManager.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Release_Gacha);
                    }
				}
			}
			finally
			{
				Loading = false;
			}
		}

		/// <summary>
		/// 튜토리얼 중일 때 가챠 구매
		/// </summary>
		private IEnumerator PostTutorialGachaBuy()
		{
			// Tutorial purchase. It takes no parameters, and its response carries both the updated
			// normal products and the players obtained.
			try
			{
				Loading = true;
				using(HttpRequest req = HttpApi.PostTutorialGachaBuy())
				{
					while(req.State.IsFinal() == false)
					{
						yield return null;
					}

					if(req.ResultState.IsOK() == false)
					{
						yield break;
					}

					GachaProductRespone_Tutorial res = HttpApiUtils.GetResponse<GachaProductRespone_Tutorial>(req);

					// Only the normal list is replaced. The season and mileage lists keep their
					// earlier data.
					respone.gachaNormals = res.gachaNormals;

					// SetInfo runs before the card popups, so the normal table already shows the
					// state after the purchase when they open.
					SetInfo();

					ShowGachaCardOpen(res.players);
				}
			}
			finally
			{
				Loading = false;
			}
		}
		#endregion

		#region Event : Gacha
		/// <summary>
		/// 아이템이 생성될 때 이벤트를 연결한다.
		/// </summary>
		private void OnCreate_Gacha(GameObject go)
		{
			// EventDelegate.Set replaces any earlier handler, so a row that is created again does
			// not stack clicks. The lambdas capture the row object, and each click handler reads
			// the product from the row's DataHolder at click time.
			EventDelegate.Set(UIUtils.Find<UIButton>(go, "InfoBtn").onClick, () => OnClick_InfoBtn(go));
			EventDelegate.Set(UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_1").onClick, () => OnClick_GachaBtn_1(go));
			EventDelegate.Set(UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_10").onClick, () => OnClick_GachaBtn_10(go));
		}

		/// <summary>
		/// 가챠 아이템 렌더링
		/// </summary>
		private void OnRender_Gacha(GameObject go, System.Object value)
		{
			// The table passes the bound item, and a value of any other type fails this cast.
			GachaProduct product = (GachaProduct)value;

			NGUIUtils.Load(UIUtils.Find<UITexture>(go, "ImageBox"), product.imageUrl);
			NGUIUtils.Size(UIUtils.Find<UITexture>(go, "ImageBox"), (int)product.imageWidth, (int)product.imageHeight);

			// endSaleDate is read as milliseconds added to the Unix epoch converted to local time.
			// The DateTime has Unspecified kind, so ToLocalTime treats it as UTC. For example,
			// 3,600,000 gives the local time of 01:00 UTC on the epoch day, shown as "yyyy.MM.dd
			// HH:mm" followed by the localized suffix.
			if(product.endSaleDate != null)
				UIUtils.Find<UILabel>(go, "Time").text = string.Format("~ {0} {1}", new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime().AddMilliseconds(product.endSaleDate.Value).ToString("yyyy.MM.dd HH:mm"), Localization.Get("gacha_date_text01"));
			else
				UIUtils.Find<UILabel>(go, "Time").text = string.Empty;

			// At most one badge is shown, matching the stampType. NOTHING or any other value hides
			// all four.
			UIUtils.Find(go, "Badge/Event").SetActive(product.stampType == StampType.EVENT);
			UIUtils.Find(go, "Badge/Hot").SetActive(product.stampType == StampType.HOT);
			UIUtils.Find(go, "Badge/New").SetActive(product.stampType == StampType.NEW);
			UIUtils.Find(go, "Badge/Free").SetActive(product.stampType == StampType.FREE);
			
			// Each button is shown from its own flag, and the grid repositions so the remaining
			// visible button lays out again.
			UIUtils.Find(go, "Buttons/GachaBtn_1").SetActive(product.pick1Gacha);
			UIUtils.Find(go, "Buttons/GachaBtn_10").SetActive(product.pick10Gacha);
			UIUtils.Find<UIGrid>(go, "Buttons").repositionNow = true;

			// Button details are filled only for visible buttons, so a hidden button keeps
			// whatever state it had before.
			if(product.pick1Gacha)
				OnRender_GachaBtn_1(go, product);
			if(product.pick10Gacha)
				OnRender_GachaBtn_10(go, product);
			
			// Any positive timer starts the countdown by name. Because the name is the same, the
			// StopCoroutine calls in SetInfo and OnDisableLayer also stop loops started here.
			if(product.remainPick1FreeTime > 0 || product.remainPick10FreeTime > 0)
			{
				StartCoroutine("CheckFreeTime");
			}
		}

		/// <summary>
		/// 1회 가차
		/// </summary>
		private void OnRender_GachaBtn_1 ( GameObject go, GachaProduct product)
		{
			// Records the last rendered row that has a one-pick button while in the GACHA tutorial
			// step, for Tutorial_Pick1.
			if(CommonData.user.tutorialStep == TutorialStep.GACHA)
				tutorialPick1Object = go;

			// The price uses the "N0" format, which groups thousands and drops decimals; for
			// example, 5000 shows as "5,000" in cultures that use a comma separator.
			SpriteStyles.CurrencyItemIcon(UIUtils.Find<UISprite>(go, "Buttons/GachaBtn_1/Currency"), product.pick1needItemId);
			UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Price").text = product.pick1needItemCount.ToString("N0");


			// 가챠 종류 분기
			switch(product.gachaType)
			{
			// 노멀 : 얻는 금액만 있으면 언제든 뽑는 일반 뽑기
			case GachaType.NORMAL:
				UIUtils.Find(go, "Buttons/GachaBtn_1/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/StepNum").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/LimitBuyNum").SetActive(false);
				break;
			
			// 정액 : 정해진 시간마다 횟수가 갱신되는 무료 뽑기
			case GachaType.FREE:
				// The free price shows only when free pulls remain and the timer is zero or
				// negative. For example, with Pick1RemainFreeBuyCount=2 and
				// remainPick1FreeTime=-1, the label gets 2 and pick1FreeBuyCount. With a timer of
				// 30, the currency price shows instead.
				bool visible = product.Pick1RemainFreeBuyCount > 0 && product.remainPick1FreeTime<=0;
				UIUtils.Find(go, "Buttons/GachaBtn_1/Currency").SetActive(visible== false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Price").SetActive(visible== false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/PriceFree").SetActive(visible== true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/StepNum").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/LimitBuyNum").SetActive(false);

				if(visible)
				{
					UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(false);
					UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/PriceFree").text = string.Format(Localization.Get("gacha_BtnCost_Free"), product.Pick1RemainFreeBuyCount, product.pick1FreeBuyCount);
				}
				else
				{
					// The countdown notice shows only when at least one of the two timers is
					// positive.
					UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(product.remainPick1FreeTime > 0 || product.remainResetHistoryTime > 0);
					string time = string.Empty;
					if(product.remainPick1FreeTime > 0)
					{
						// When the pick timer is positive, the smaller of it and the reset timer
						// is shown; for example, 4000 and 3000 show 3000.
						int minSecond = (product.remainPick1FreeTime < product.remainResetHistoryTime) ? product.remainPick1FreeTime : product.remainResetHistoryTime;
						// Seconds are split into hours, minutes and seconds; for example, 3725
						// gives 3725/3600=1, 125/60=2 and 125%60=5, shown as "01:02:05".
						time = string.Format("{0:00}:{1:00}:{2:00}", minSecond / 3600, (minSecond % 3600) / 60, (minSecond % 3600) % 60);						
						UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").text = string.Format(Localization.Get("gacha_BtnNotice_Time"), time);
					}
					else
					{
						// With the pick timer at zero or below, only the reset timer is formatted.
						time = string.Format("{0:00}:{1:00}:{2:00}", product.remainResetHistoryTime / 3600, (product.remainResetHistoryTime % 3600) / 60, (product.remainResetHistoryTime % 3600) % 60);						
						UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").text = string.Format(Localization.Get("gacha_BtnNotice_Time"), time);
					}
				}
				break;
			
			// 한정 : 아이템의 구매 총 수량이 정해진 뽑기
			case GachaType.LIMIT:
				UIUtils.Find(go, "Buttons/GachaBtn_1/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/StepNum").SetActive(false);
				// A purchase limit of zero or less hides the limit notice and leaves the button
				// enabled. A positive limit disables the button once Pick1RemainLimitBuyCount
				// reaches 0. The label text is written in both cases.
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/LimitBuyNum").SetActive(product.pick1LimitBuyCount > 0);
				UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/LimitBuyNum").text = string.Format(Localization.Get("gacha_BuyLimitNum"), product.Pick1RemainLimitBuyCount, product.pick1LimitBuyCount);
				if(product.pick1LimitBuyCount > 0)
					UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_1").isEnabled = product.Pick1RemainLimitBuyCount > 0;
				else
					UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_1").isEnabled = true;
				break;
			
			// 등급고정 : 등급이 확정적으로 결정되는 뽑기
			case GachaType.GRADE:
				UIUtils.Find(go, "Buttons/GachaBtn_1/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(false);
				// Visibility comes from pick1UserBuyCountVisible, and the text is
				// pick1UserBuyCount, independent of that visibility.
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/GradeFixed").SetActive(product.pick1UserBuyCountVisible);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/StepNum").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/LimitBuyNum").SetActive(false);
				UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/GradeFixed").text = product.pick1UserBuyCount.ToString();
				break;
			
			// 스텝업 : 뽑기 횟수에 따라 보장 등급에 + 되는 구조의 뽑기
			case GachaType.STEPUP:
				UIUtils.Find(go, "Buttons/GachaBtn_1/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/StepNum").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/LimitBuyNum").SetActive(false);
				UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/StepNum").text = product.DisplayCurrentStep;
				// Rotating step-ups are always enabled. Otherwise the button is enabled while
				// currentStep <= maxStep; for example, maxStep 5 and currentStep 6 disable it.
				UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_1").isEnabled = !product.stepRotation ? (product.currentStep <= product.maxStep): true;
				break;
			}
		}

		/// <summary>
		/// 10회 가챠
		/// </summary>
		private void OnRender_GachaBtn_10 ( GameObject go, GachaProduct product)
		{
			// Mirrors the one-pick rendering for the ten-pick button, using the pick10 fields, and
			// does not touch tutorialPick1Object.
			SpriteStyles.CurrencyItemIcon(UIUtils.Find<UISprite>(go, "Buttons/GachaBtn_10/Currency"), product.pick10needItemId);
			UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Price").text = product.pick10needItemCount.ToString("N0");
			
			switch(product.gachaType)
			{
			case GachaType.NORMAL:
				UIUtils.Find(go, "Buttons/GachaBtn_10/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/StepNum").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/LimitBuyNum").SetActive(false);
				break;
			case GachaType.FREE:
				// Free state for ten picks follows the same rule: free pulls remain and
				// remainPick10FreeTime is zero or below.
				bool visible = product.Pick10RemainFreeBuyCount > 0 && product.remainPick10FreeTime<=0;
				UIUtils.Find(go, "Buttons/GachaBtn_10/Currency").SetActive(visible== false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Price").SetActive(visible== false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/PriceFree").SetActive(visible== true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/StepNum").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/LimitBuyNum").SetActive(false);
				if(visible)
				{
					UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/PriceFree").text = string.Format(Localization.Get("gacha_BtnCost_Free"), product.Pick10RemainFreeBuyCount, product.pick10FreeBuyCount);
				}
				else
				{
					string time = string.Empty;
					// Unlike the one-pick button, a positive pick timer is shown alone, with no
					// minimum taken against the reset timer.
					if(product.remainPick10FreeTime > 0)
					{
						time = string.Format("{0:00}:{1:00}:{2:00}", product.remainPick10FreeTime / 3600, (product.remainPick10FreeTime % 3600) / 60, (product.remainPick10FreeTime % 3600) % 60);
						UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").text = string.Format(Localization.Get("gacha_BtnNotice_Time"), time);
					}
					else
					{
						time = string.Format("{0:00}:{1:00}:{2:00}", product.remainResetHistoryTime / 3600, (product.remainResetHistoryTime % 3600) / 60, (product.remainResetHistoryTime % 3600) % 60);
						UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").text = string.Format(Localization.Get("gacha_BtnNotice_Time"), time);
					}
				}
				break;
			case GachaType.LIMIT:
				UIUtils.Find(go, "Buttons/GachaBtn_10/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/StepNum").SetActive(false);
				// Same limit rule as the one-pick button: a limit of zero or less means always
				// enabled.
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/LimitBuyNum").SetActive(product.pick10LimitBuyCount > 0);
				UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Notice/LimitBuyNum").text = string.Format(Localization.Get("gacha_BuyLimitNum"), product.Pick10RemainLimitBuyCount, product.pick10LimitBuyCount);
				if(product.pick10LimitBuyCount > 0)
					UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_10").isEnabled = product.Pick10RemainLimitBuyCount > 0;
				else
					UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_10").isEnabled = true;
				break;
			case GachaType.GRADE:
				UIUtils.Find(go, "Buttons/GachaBtn_10/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").SetActive(false);
				// Grade-fixed notice visibility and text come from the pick10 user-buy fields.
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/GradeFixed").SetActive(product.pick10UserBuyCountVisible);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/StepNum").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/LimitBuyNum").SetActive(false);
				UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Notice/GradeFixed").text = product.pick10UserBuyCount.ToString();
				break;
			case GachaType.STEPUP:
				UIUtils.Find(go, "Buttons/GachaBtn_10/Currency").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Price").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/PriceFree").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/FreeRemainTime").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/GradeFixed").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/PointAddPercent").SetActive(false);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/StepNum").SetActive(true);
				UIUtils.Find(go, "Buttons/GachaBtn_10/Notice/LimitBuyNum").SetActive(false);
				UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Notice/StepNum").text = product.DisplayCurrentStep;
				// Same step rule as the one-pick button, and both buttons read the same
				// currentStep and maxStep.
				UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_10").isEnabled = !product.stepRotation ? (product.currentStep <= product.maxStep): true;
				break;
			}
		}

		/// <summary>
		/// 아이템 다시 그리기
		/// </summary>
		private void OnRedraw_Gacha(GameObject go, System.Object value)
		{
			// Lighter refresh used by CheckFreeTime through DataTablePanel.Redraw. Only FREE and
			// STEPUP products are updated; other types keep what OnRender_Gacha drew.
			GachaProduct product = (GachaProduct)value;
			
			switch(product.gachaType)
			{
			case GachaType.FREE:
				// For FREE products only the one-pick button is refreshed here. The ten-pick
				// button keeps the state from its last full render.
				if(product.pick1Gacha)
				{
					// Uses the same free-state and countdown rules as OnRender_GachaBtn_1, so a
					// redraw gives the same result as a full render of that button.
					bool visible = product.Pick1RemainFreeBuyCount > 0 && product.remainPick1FreeTime<=0;
					UIUtils.Find(go, "Buttons/GachaBtn_1/Currency").SetActive(visible== false);
					UIUtils.Find(go, "Buttons/GachaBtn_1/Price").SetActive(visible== false);
					UIUtils.Find(go, "Buttons/GachaBtn_1/PriceFree").SetActive(visible== true);

					if(visible)
					{
						UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(false);

						UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/PriceFree").text = string.Format(Localization.Get("gacha_BtnCost_Free"), product.Pick1RemainFreeBuyCount, product.pick1FreeBuyCount);
					}
					else
					{
						UIUtils.Find(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").SetActive(product.remainPick1FreeTime > 0 || product.remainResetHistoryTime > 0);
						string time = string.Empty;
						if(product.remainPick1FreeTime > 0)
						{
							// Takes the smaller of the pick timer and the reset timer, as in the
							// full render.
							int minSecond = (product.remainPick1FreeTime < product.remainResetHistoryTime) ? product.remainPick1FreeTime : product.remainResetHistoryTime;
							time = string.Format("{0:00}:{1:00}:{2:00}", minSecond / 3600, (minSecond % 3600) / 60, (minSecond % 3600) % 60);						
							UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").text = string.Format(Localization.Get("gacha_BtnNotice_Time"), time);
						}
						else
						{
							time = string.Format("{0:00}:{1:00}:{2:00}", product.remainResetHistoryTime / 3600, (product.remainResetHistoryTime % 3600) / 60, (product.remainResetHistoryTime % 3600) % 60);						
							UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/FreeRemainTime").text = string.Format(Localization.Get("gacha_BtnNotice_Time"), time);
						}
					}
				}
				break;

			
			

			case GachaType.STEPUP:
				if(product.pick1Gacha)
				{
					// Step text and enabled state are refreshed for each visible button, using the
					// same rule as the full render.
					UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_1/Notice/StepNum").text = product.DisplayCurrentStep;
					UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_1").isEnabled = !product.stepRotation ? (product.currentStep <= product.maxStep): true;
				}
				if(product.pick10Gacha)
				{
					UIUtils.Find<UILabel>(go, "Buttons/GachaBtn_10/Notice/StepNum").text = product.DisplayCurrentStep;
					UIUtils.Find<UIButton>(go, "Buttons/GachaBtn_10").isEnabled = !product.stepRotation ? (product.currentStep <= product.maxStep): true;
				}
				break;
			}
		}
		#endregion

		#region Event
		/// <summary>
		/// 탭 버튼 클릭
		/// </summary>
		/// <param name="selectedIndex">선택된 인덱스</param>
		private void OnSelectedTab(int selectedIndex)
		{
			// Index 2 is the Mileage tab. It shows the preparing toast but still becomes
			// currentTab on the next line.
			if(selectedIndex == 2)	// 마일리지는 준비중 안내
			{
				NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
			}

			// Changing currentTab makes CheckFreeTime poll the new tab's list on its next tick.
			currentTab = (Tab)selectedIndex;
		}

		/// <summary>
		/// 마일리지 인포 버튼
		/// </summary>
		private void OnClick_MileageInfoBtn()
		{
			NPBUIManager.Instance.Popup<ToastMessagePopup>().Open("common_preparing");
		}

		/// <summary>
		/// 가챠 정보 버튼
		/// </summary>
		private void OnClick_InfoBtn(GameObject go)
		{
			// Reads the product from the row's DataHolder at click time, so a reused row opens the
			// product it currently shows.
			GachaProduct product = (GachaProduct)go.GetComponent<DataHolder>().Data;

			UIManager.Instance.Popup<GachaShopInfoPopup>().Open(product);
		}

		/// <summary>
		/// 1회 가챠 버튼 클릭
		/// </summary>
		private void OnClick_GachaBtn_1(GameObject go)
		{
			// In the GACHA tutorial step every currency, roster and confirmation check is skipped,
			// and the tutorial purchase endpoint is called.
			GachaProduct product = (GachaProduct)go.GetComponent<DataHolder>().Data;

			if(CommonData.user.tutorialStep == TutorialStep.GACHA)
			{
				StartCoroutine(PostTutorialGachaBuy());
			}
			else
			{
				string message = string.Empty;
				ShortageGoodsType? shortgeType = null;

				// 1회 무료 가챠 조건이 되는지
				bool freeGacha = false;
				// Same free-state rule as the render, so a button showing the free price leads to
				// a purchase without cost checks or confirmation.
				if(product.gachaType == GachaType.FREE)
					freeGacha = product.Pick1RemainFreeBuyCount > 0 && product.remainPick1FreeTime <= 0;


				// The code treats currency id 10001 as gold and 10002 as diamond. For example,
				// with 400 gold and a cost of 500, the gold shortage popup opens. Any other id
				// sets neither a shortage nor a message, so the confirmation opens with an empty
				// message.
				if(freeGacha == false)
				{
					// 가챠 1회 비용만큼 소지하고 있는지
					if(product.pick1needItemId == 10001)	// 골드
					{
						if (CommonData.user.gold < product.pick1needItemCount)
							shortgeType = ShortageGoodsType.Gold;
						else
							message = string.Format(Localization.Get("gacha_popup_text03"), Localization.Get("common_money_01"), product.pick1needItemCount.ToString("N0"));
					}
					else if(product.pick1needItemId == 10002)	// 다이아몬드
					{
						if (CommonData.user.diamond < product.pick1needItemCount)
							shortgeType = ShortageGoodsType.Dia;
						else
							message = string.Format(Localization.Get("gacha_popup_text03"), Localization.Get("common_money_02"), product.pick1needItemCount.ToString("N0"));
					}
				}
				
				// A shortage stops the flow here, and no request is sent.
				if(shortgeType != null)
				{
					// 재화가 부족함
					NPBUIManager.Instance.ShowFewerGoodsPopup(shortgeType.Value);
				}
				else
				{
					// 보유 가능한 플레이어 수 검사 체크
					bool bPossibleMore = true;

					// 보유 가능한 플레이어 수 체크 (다이아몬드 가챠는 제외)
					if (product.pick1needItemId != 10002 && CommonData.user.IsPossibleAquirePlayer(1) == false)
						bPossibleMore = false;

					// 보유 가능한 플레이어 수가 초과되었을 때 컨텐츠 중지하고 경고 표출.
					if(bPossibleMore)
					{
                        // 구매후 연출시 회수함으로 이동하게 될 경우 bool 체크.
                        this.bCardMoveStoreBox = CommonData.user.IsPossibleAquirePlayer(1) == false;

						// Diamond purchases skip the roster check. So for an id of 10002 with a
						// full roster, bCardMoveStoreBox is true, and CheckCardMoveStoreBox later
						// reads it when the acquired-player popup opens. For other currencies this
						// point is reached only when a player slot is free, so the flag is false.
						if(freeGacha == false)
						{
							// 구매 확인
							PopupState state = NPBUIManager.Instance.MessagePopup.Open(message, PopupResults.OK | PopupResults.Cancel, "currencyShop_buyDia_title01", string.Empty);
							// The purchase is sent only on OK. Cancel closes the popup without a
							// request.
							state.OnOK = p =>
							{
								GachaObtainParams param = new GachaObtainParams();
								param.productId = product.productId;
								param.pick10Gacha = false;
								StartCoroutine(PostGachaBuy(param));
							};
						}
						else
						{
							// A free pull goes straight to the purchase with pick10Gacha false.
							GachaObtainParams param = new GachaObtainParams();
							param.productId = product.productId;
							param.pick10Gacha = false;
							StartCoroutine(PostGachaBuy(param));
						}	
					}
					else
					{
						// 보유 가능한 플레이어 수 초과 알림 표출
						UIManager.Instance.Popup<PlayerLockerShortagePopup>().Open();
					}
				}
			}
		}

		/// <summary>
		/// 10회 가챠 버튼 클릭
		/// </summary>
		private void OnClick_GachaBtn_10(GameObject go)
		{
			// Same flow as the one-pick click but with the pick10 fields and a roster check for 10
			// players. There is no tutorial branch here.
			GachaProduct product = (GachaProduct)go.GetComponent<DataHolder>().Data;

			ShortageGoodsType? shortgeType = null;
			bool freeGacha = false;
			string message = string.Empty;

			// 10회 무료 가챠 조건이 되는지
			if(product.gachaType == GachaType.FREE)
				freeGacha = product.Pick10RemainFreeBuyCount > 0 && product.remainPick10FreeTime <= 0;

			// Currency is checked only for paid pulls, using the pick10 cost.
			if(freeGacha == false)
			{
				// 가챠 10회 비용만큼 소지하고 있는지
				if(product.pick10needItemId == 10001)	// 골드
				{
					if(CommonData.user.gold < product.pick10needItemCount)
						shortgeType = ShortageGoodsType.Gold;
					else
						message = string.Format(Localization.Get("gacha_popup_text03"), Localization.Get("common_money_01"), product.pick10needItemCount.ToString("N0"));
				}
				else if(product.pick10needItemId == 10002)	// 다이아몬드
				{
					if(CommonData.user.diamond < product.pick10needItemCount)
						shortgeType = ShortageGoodsType.Dia;
					else
						message = string.Format(Localization.Get("gacha_popup_text03"), Localization.Get("common_money_02"), product.pick10needItemCount.ToString("N0"));
				}
			}

			// A shortage opens the currency popup and stops before any roster check.
			if(shortgeType != null)
			{
				// 재화가 부족함
				NPBUIManager.Instance.ShowFewerGoodsPopup(shortgeType.Value);
			}
			else
			{
				// 보유 가능한 플레이어 수 검사 체크
				bool bPossibleMore = true;

				// 보유 가능한 플레이어 수 체크 (다이아몬드 가챠는 제외)
				if (product.pick10needItemId != 10002 && CommonData.user.IsPossibleAquirePlayer(10) == false)
					bPossibleMore = false;

				// 보유 가능한 플레이어 수가 초과되었을 때 컨텐츠 중지하고 경고 표출.
				if(bPossibleMore)
				{
                    // 구매후 연출시 회수함으로 이동하게 될 경우 bool 체크.
                    this.bCardMoveStoreBox = CommonData.user.IsPossibleAquirePlayer(10) == false;

					// As with one pick, diamond purchases can reach this point with a full roster,
					// leaving bCardMoveStoreBox true for the popup chain.
					if(freeGacha == false)
					{
						PopupState state = NPBUIManager.Instance.MessagePopup.Open(message, PopupResults.OK | PopupResults.Cancel, "currencyShop_buyDia_title01", string.Empty);
						// Confirmation sends the purchase with pick10Gacha true. Cancel sends
						// nothing.
						state.OnOK = p =>
						{
							GachaObtainParams param = new GachaObtainParams();
							param.productId = product.productId;
							param.pick10Gacha = true;
							StartCoroutine(PostGachaBuy(param));
						};
					}
					else
					{
						// A free ten-pick is sent without confirmation.
						GachaObtainParams param = new GachaObtainParams();
						param.productId = product.productId;
						param.pick10Gacha = true;
						StartCoroutine(PostGachaBuy(param));
					} 
				}
				else
				{
					// 보유 가능한 플레이어 수 초과 알림 표출
					UIManager.Instance.Popup<PlayerLockerShortagePopup>().Open();
				}
			}
			
		}
		#endregion

		#region 튜토리얼
		/// <summary>
		/// 가챠 상점서 1회 선뽑 시나리오
		/// </summary>
		private void Tutorial_Pick1()
		{
			// Builds the tutorial scenario: three lines, each playing a talk animation once and
			// then looping the idle animation, followed by a touch target on the one-pick button
			// of tutorialPick1Object and an end marker. The entries play in the order they are
			// added.
			Tutorial_ScenarioPopup popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			popup.Open();

			Tutorial_MentData md = new Tutorial_MentData();
			md.type = TutorialMentType.Type_A;		//입모양 O
			md.ment = "tutorial_scenario_Gacha_text04";
			md.naviDatas.Add ( new Tutorial_SpineData(){ ani_name = "NormalTalk", loop = false} );
			md.naviDatas.Add ( new Tutorial_SpineData(){ ani_name = "Idle", loop = true} );
			popup.AddMent(md, false);

			md = new Tutorial_MentData();
			md.type = TutorialMentType.Type_A;		//입모양 O
			md.ment = "tutorial_scenario_Gacha_text05";
			md.naviDatas.Add ( new Tutorial_SpineData(){ ani_name = "NormalTalk", loop = false} );
			md.naviDatas.Add ( new Tutorial_SpineData(){ ani_name = "Idle", loop = true} );
			popup.AddMent(md, false);

			md = new Tutorial_MentData();
			md.type = TutorialMentType.Type_A;		//입모양 O
			md.ment = "tutorial_scenario_Gacha_text06";
			md.naviDatas.Add ( new Tutorial_SpineData(){ ani_name = "NormalTalk", loop = false} );
			md.naviDatas.Add ( new Tutorial_SpineData(){ ani_name = "Idle", loop = true} );
			popup.AddMent(md, false);

			// If no row was recorded during rendering, tutorialPick1Object is null when the
			// collider is looked up here.
			popup.AddTouch(UIUtils.Find<BoxCollider>(tutorialPick1Object, "Buttons/GachaBtn_1") );
			popup.AddEnd();
		}

		/// <summary>
		/// 가챠 후 라인업 버튼으로 유도
		/// </summary>
		private IEnumerator Tutorial_LineupAccess()
		{
			// Waits frame by frame until the previous scenario popup is no longer active, so the
			// new guide does not open on top of it.
			while(Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}
			Tutorial_ScenarioPopup tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();
			CommonButtons btn = UIManager.Instance.Footer<CommonButtons>();
			// Points the touch guide at the lineup button in the common footer, leading the user
			// out of the shop after the first pull.
			tutorial.AddTouch( UIUtils.Find<BoxCollider>(btn.gameObject, "Widget/Lineup") );
			tutorial.AddEnd();
		}
		#endregion


		/// <summary>
		/// Builds a local season list of three products with no network call. The second product
		/// enables only ten picks and the third only one pick, so each button layout is covered.
		/// </summary>
		private void TestGachaData()
		{
			respone = new GachaProductRespone();
			respone.gachaSeasons = new List<GachaProduct>();

			System.DateTime date = new System.DateTime(2018, 7, 1, 23, 0, 0);
			// GachaProduct_1
			GachaProduct product = new GachaProduct();
			product.productId = "100001";
			product.productType = ProductType.GACHA;
			product.stampType = StampType.NOTHING;
			product.imageUrl = "https://cdn.example/assets/gachas/gatcha_sample_01.png";
			product.imageWidth = 672;
			product.imageHeight = 336;

			product.pick1Gacha = true;
			product.pick10Gacha = true;

			product.pick1needItemId = 10001;	// 골드
			product.pick1needItemCount = 500;

			product.pick10needItemId = 10001;	// 골드
			product.pick10needItemCount = 5000;

			// Ticks are stored in endSaleDate, the field that OnRender_Gacha formats as a
			// millisecond offset.
			product.endSaleDate = date.Ticks;

			respone.gachaSeasons.Add(product);


			// GachaProduct_2
			product = new GachaProduct();
			product.productId = "100002";
			product.productType = ProductType.GACHA;
			product.stampType = StampType.NEW;
			product.imageUrl = "https://cdn.example/assets/gachas/gatcha_sample_01.png";
			product.imageWidth = 672;
			product.imageHeight = 636;

			product.pick10Gacha = true;

			product.pick1needItemId = 10002;	// 다이아몬드
			product.pick1needItemCount = 300;

			product.pick10needItemId = 10002;	// 다이아몬드
			product.pick10needItemCount = 3000;

			product.endSaleDate = date.Ticks;

			respone.gachaSeasons.Add(product);

			// GachaProduct_3
			product = new GachaProduct();
			product.productId = "100003";
			product.productType = ProductType.GACHA;
			product.stampType = StampType.NEW;
			product.imageUrl = "https://cdn.example/assets/gachas/gatcha_sample_01.png";
			product.imageWidth = 672;
			product.imageHeight = 236;

			product.pick1Gacha = true;

			product.pick1needItemId = 10002;	// 다이아몬드
			product.pick1needItemCount = 700;

			product.pick10needItemId = 10002;	// 다이아몬드
			product.pick10needItemCount = 7000;

			product.endSaleDate = date.Ticks;

			respone.gachaSeasons.Add(product);
		}
	}
}
