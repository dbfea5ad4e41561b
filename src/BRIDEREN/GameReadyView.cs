/*
 * Drives the pre-match screen of a star-challenge game. Show stores the overview, start
 * parameters, stage number and selected summary, then fills both team panels, the team-power
 * comparison, the event badges and the fast-result toggle. The start button checks the user's ball
 * count against the ball cost and runs PostGameStart. That asks the server to start the game and
 * either loads LoadingScene in playing mode or, with the fast-result item on, chains into
 * Post_SC_GameEnd to go straight to the result view. Changing the starting pitcher refetches the
 * overview and reruns SetInfo, and the shared startParam carries server responses into LoadLevel.
 */
using System.Collections;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	/// <summary>
	/// Show assigns the fields below and the click handlers read them, so Show must run before any
	/// button on this view acts.
	/// </summary>
	public class GameReadyView : UIView
	{
		public GameReadyView()
		{
		}

		/// <summary>
		/// Assigned in the inspector; SetInfo hands it both teams' preferred team values to drive
		/// the VS presentation.
		/// </summary>
		[SerializeField]
		private TeamVS_GameReady teamVS_GameReady;

		private GameStartDataParam startParam;
		private GameOverview overview;
		/// <summary>
		/// Read only by OnClick_BackBtn, which hands it back to StarChallengeView when leaving.
		/// </summary>
		private int stageNum;
		/// <summary>
		/// Its winCount decides whether fast result may be used, and its round is passed to the
		/// opponent lineup popup.
		/// </summary>
		private StarChallengeGameSummary selectSummary;
		/// <summary>
		/// Flipped by the fast-result button and sent with every game-start request. Show does not
		/// reset it, so a value kept from an earlier showing is displayed again when winCount is
		/// nonzero.
		/// </summary>
		private bool useCompleteGame;
		/// <summary>
		/// Kept so OnDisableLayer can call AddEnd on the scenario popup that the Tutorial coroutine
		/// opened.
		/// </summary>
		private Tutorial_ScenarioPopup tutorial;

		public void Show(GameOverview overview, GameStartDataParam startParam, int stageNum, StarChallengeGameSummary selectSummary)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey);
			this.overview = overview;
			this.startParam = startParam;
			this.stageNum = stageNum;
			this.selectSummary = selectSummary;
			// Cleared here so that hiding this showing never ends a scenario popup opened during
			// an earlier one.
			this.tutorial = null;
			this.ShowLayer();
			this.Init_EventInfo();
			this.SetInfo();  

			// The tutorial is only run at the STAR_CHALLENGE step; PostGameStart advances that
			// step before it posts the start request.
			if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE)
			{
				StartCoroutine(Tutorial());
			}
		}

		/// <summary>
		/// Handlers are added once here; the pitcher change is started as a coroutine by name
		/// because it has to wait for its popup to close.
		/// </summary>
		protected override void OnFirstShow()
		{
			EventDelegate.Add(Find<UIButton>("TPCompareBtn").onClick, OnClick_TPCompareBtn);
			EventDelegate.Add(Find<UIButton>("TeamInfoBtn").onClick, OnClick_TeamInfoBtn);
			EventDelegate.Add(Find<UIButton>("BackBtn").onClick, OnClick_BackBtn);
			EventDelegate.Add(Find<UIButton>("GameStartBtn").onClick, OnClick_GameStartBtn);
			EventDelegate.Add(Find<UIButton>("My/StartPitcher/ChangeBtn").onClick, delegate
			{
				StartCoroutine("OnClick_StartPitcherChangeBtn");
			});
			EventDelegate.Add(Find<UIButton>("My/StartPitcher/BigCardBtn").onClick, OnClick_MyPlayerBigCardBtn);
			EventDelegate.Add(Find<UIButton>("Other/StartPitcher/BigCardBtn").onClick, OnClick_OtherPlayerBigCardBtn);
			EventDelegate.Add(Find<UIButton>("TPDetailInfo/CloseBtn").onClick, OnClick_TPDetailCloseBtn);
			EventDelegate.Add(Find<UIButton>("FastResultBtn").onClick, OnClick_FastResultBtn);

			// Badge presses go to NPBUIManager's shared handler, while each badge is drawn by
			// OnRender_EventBadge.
			Find<DataGridPanel>("EventBadge/Data").AddChildEventListener(new DataEvents()
			{
				OnPress = NPBUIManager.Instance.OnPress_EventBadge,
			});
			Find<DataGridPanel>("EventBadge/Data").RenderItem = OnRender_EventBadge;

			// 개발자 모드(Dev_Buttons)
			EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result").onClick, OnClick_GameStartBtn_Result);
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result_Win").onClick, OnClick_GameStartBtn_Result_Win);
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result_Lose").onClick, OnClick_GameStartBtn_Result_Lose);
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result_Draw").onClick, OnClick_GameStartBtn_Result_Draw);
			// The developer buttons are visible only when IsShowTestBtn(true) returns true, though
			// their handlers are registered in every case.
			Find("Dev_Buttons").SetActive(NPBUIManager.Instance.IsShowTestBtn(true));
		}

		protected override void OnDisableLayer()
		{
			// Stays null unless the Tutorial coroutine got past waiting for an earlier scenario
			// popup and opened its own.
			if (this.tutorial != null)
			{
				this.tutorial.AddEnd();
			}
		}

		private void Update()
		{
			// This is re-evaluated every frame. The logos and the vs marker are hidden while some
			// popup is active.
			Find("My/TeamLogo").SetActive(!UIManager.Instance.IsExistAcivePopup());
			Find("Other/TeamLogo").SetActive(!UIManager.Instance.IsExistAcivePopup());
			Find("Frame/vs").SetActive(!UIManager.Instance.IsExistAcivePopup());
		}

		private void Init_EventInfo()
		{
			// Converts the overview's mode events into badge entries. When bingoPoint is present,
			// a synthetic BINGO event is appended, so two mode events plus bingo gives three
			// badges.
			System.Collections.Generic.List<ModeBrigeEventInfo> list = ModeBrigeEventInfoUtils.ConvertData(overview.modeEvents,LeagueType.StarChallenge);

			if (overview.bingoPoint != null)
			{
				ModeEvent modeEvent = new ModeEvent();
				modeEvent.type = ModeEventType.BINGO;

				list.Add(ModeBrigeEventInfoUtils.ConvertData(modeEvent,LeagueType.StarChallenge));
			}

			Find<DataHolder>("EventBadge/Data").Data = list;
		}

		private void SetInfo()
		{
			// The My and Other panels are filled the same way from the two sides of the overview;
			// this runs again after a pitcher change replaces the overview.
			GameObject myInfo = Find("My");
			myInfo.Find<UILabel>("HomeAway/Label").text = ((overview.MyTeamHomeAway == HomeAway.HOME) ? Localization.Get("ingame_ready_home") : Localization.Get("ingame_ready_away"));
			SpriteStyles.LargeTeamLogo(myInfo.Find<UISprite>("TeamLogo/Sprite"), overview.MyTeam.preferedTeam.Value);
			// Team power uses the STAR_CHALLENGE lineup and "N0" formatting, which groups digits
			// with no decimals, such as 12345 becoming 12,345.
			myInfo.Find<UILabel>("TP").text = overview.MyTeam.GetTeamPower(LineupType.STAR_CHALLENGE).ToString("N0");
			myInfo.Find<UILabel>("TeamName").text = overview.MyTeam.name;

			// Started on UIManager's instance rather than this view, so the card-loading wait runs
			// on that component instead of this one.
			UIManager.Instance.StartCoroutine(SetStartPitcher(myInfo.Find("StartPitcher"), overview.MyStartPitcher));

			GameObject otherInfo = Find("Other");
			otherInfo.Find<UILabel>("HomeAway/Label").text = ((overview.OtherTeamHomeAway == HomeAway.HOME) ? Localization.Get("ingame_ready_home") : Localization.Get("ingame_ready_away"));
			SpriteStyles.LargeTeamLogo(otherInfo.Find<UISprite>("TeamLogo/Sprite"), overview.OtherTeam.preferedTeam.Value);
			otherInfo.Find<UILabel>("TP").text = overview.OtherTeam.GetTeamPower(LineupType.STAR_CHALLENGE).ToString("N0");
			otherInfo.Find<UILabel>("TeamName").text = overview.OtherTeam.name;

			UIManager.Instance.StartCoroutine(SetStartPitcher(otherInfo.Find("StartPitcher"), overview.OtherStartPitcher));

			teamVS_GameReady.Show(overview.MyTeam.preferedTeam.Value, overview.OtherTeam.preferedTeam.Value);
			SetTPDetailInfo();
			this.SetState_FastResultBtn();

			// The ball cost shown here is the same value OnClick_GameStartBtn checks against the
			// user's balls.
			Find<UILabel>("GameStartBtn/BallCost/Label").text = overview.ballCost.ToString();
		}

		/// <summary>
		/// Fills the card text at once and keeps the texture hidden behind the Loading object. It
		/// waits half a second, then polls IsDownloading every frame before revealing it. With no
		/// TextureLoader on the Player object, the card is revealed right after the half second.
		/// </summary>
		private IEnumerator SetStartPitcher(GameObject go, Player player)
		{
			Debug.Log ("origin id :: " + player.playerOriginId);

			go.Find("Loading").SetActive(true);
			go.Find<UITexture>("Player").enabled = false;
			TextureStyles.MiddlePlayerCard(go.Find<UITexture>("Player"), player);
			go.Find<UILabel>("PP").text = player.GetPP().ToString("N0");
			go.Find<UILabel>("Level").text = string.Format("Lv.{0}", player.level);
			go.Find<UILabel>("Name").text = player.DisplayName;
			SpriteStyles.PlayerGradeMark(go.Find<UISprite>("Rairity"), player.PlayerOrigin);

			yield return new WaitForSeconds (0.5f);

			var loader = go.Find<TextureLoader>("Player");

			if (loader != null)
			{
				while (loader.IsDownloading)
				{
					yield return null;
				}
			}

			go.Find("Loading").SetActive(false);
			go.Find<UITexture>("Player").enabled = true;
		}

		/// <summary>
		/// Each row's two gauges show each side's share of that row's combined value, for example
		/// 6000 against 4000 gives 0.6 and 0.4. The num variable is reused as the total for every
		/// row.
		/// </summary>
		private void SetTPDetailInfo()
		{
			GameObject info = Find("TPDetailInfo/Info");
			int num = 0;
			num = overview.MyTeam.GetTeamPower(LineupType.STAR_CHALLENGE) + overview.OtherTeam.GetTeamPower(LineupType.STAR_CHALLENGE);
			info.Find<UILabel>("TP_Total/My").text = overview.MyTeam.GetTeamPower(LineupType.STAR_CHALLENGE).ToString("N0");
			info.Find<UILabel>("TP_Total/Other").text = overview.OtherTeam.GetTeamPower(LineupType.STAR_CHALLENGE).ToString("N0");
			info.Find<UIProgressBar>("TP_Total/Gauge/My").value = (float)overview.MyTeam.GetTeamPower(LineupType.STAR_CHALLENGE) / (float)num;
			info.Find<UIProgressBar>("TP_Total/Gauge/Other").value = (float)overview.OtherTeam.GetTeamPower(LineupType.STAR_CHALLENGE) / (float)num;
			num = overview.MyBatterPower + overview.OtherBatterPower;
			info.Find<UILabel>("TP_Batter/My").text = overview.MyBatterPower.ToString("N0");
			info.Find<UILabel>("TP_Batter/Other").text = overview.OtherBatterPower.ToString("N0");
			info.Find<UIProgressBar>("TP_Batter/Gauge/My").value = (float)overview.MyBatterPower / (float)num;
			info.Find<UIProgressBar>("TP_Batter/Gauge/Other").value = (float)overview.OtherBatterPower / (float)num;
			num = overview.MyPitcherPower + overview.OtherPitcherPower;
			info.Find<UILabel>("TP_Pitcher/My").text = overview.MyPitcherPower.ToString("N0");
			info.Find<UILabel>("TP_Pitcher/Other").text = overview.OtherPitcherPower.ToString("N0");
			info.Find<UIProgressBar>("TP_Pitcher/Gauge/My").value = (float)overview.MyPitcherPower / (float)num;
			info.Find<UIProgressBar>("TP_Pitcher/Gauge/Other").value = (float)overview.OtherPitcherPower / (float)num;
			num = overview.MyAddedPower + overview.OtherAddedPower;
			info.Find<UILabel>("TP_Added/My").text = overview.MyAddedPower.ToString("N0");
			info.Find<UILabel>("TP_Added/Other").text = overview.OtherAddedPower.ToString("N0");
			info.Find<UIProgressBar>("TP_Added/Gauge/My").value = (float)overview.MyAddedPower / (float)num;
			info.Find<UIProgressBar>("TP_Added/Gauge/Other").value = (float)overview.OtherAddedPower / (float)num;
		}

		/// <summary>
		/// The item count is shown either way. A winCount of zero disables the button, hides the
		/// toggle and forces useCompleteGame to false, so the start request asks for a normal game.
		/// Otherwise the toggle is set to match the current useCompleteGame.
		/// </summary>
		private void SetState_FastResultBtn()
		{
			Find<UILabel>("FastResultBtn/ItemNum").text = overview.gameCompleteItemCount.ToString();

			if (this.selectSummary.winCount == 0)
			{
				Find<UIButton>("FastResultBtn").isEnabled = false;
				Find("FastResultBtn/ItemToggleBtn").SetActive(false);
				Find("FastResultBtn/Disable").SetActive(true);
				Find<UILabel>("FastResultBtn/FastResultNotiLabel").text = Localization.Get("GameReady_FastResultNotUse");
				this.useCompleteGame = false;
			}
			else
			{
				Find<UIButton>("FastResultBtn").isEnabled = true;
				Find("FastResultBtn/ItemToggleBtn").SetActive(true);
				Find("FastResultBtn/Disable").SetActive(false);
				Find<UIToggle>("FastResultBtn/ItemToggleBtn").Set(this.useCompleteGame, false);
				Find<UILabel>("FastResultBtn/FastResultNotiLabel").text = Localization.Get("GameReady_FastResultExplain");
			}
		}

		/// <summary>
		/// Loading is raised for the whole sequence and lowered in finally, including after the
		/// early yield break on a failed request.
		/// </summary>
		private IEnumerator PostGameStart()
		{
			try
			{
				this.Loading = true;

				if (CommonData.user.tutorialStep == TutorialStep.STAR_CHALLENGE)
				{
					// The tutorial step is advanced before the start request, so that call
					// finishes before the game is posted.
					yield return StartCoroutine(NPBUIManager.Instance.PostNextTutorialStep());
				}

				GameStartParam param = new GameStartParam();
				param.useCompleteGame = this.useCompleteGame;
				// The request is polled once per frame until it reaches a final state; the using
				// block disposes it even when the coroutine exits early.
				using (HttpRequest req = HttpApi.PostGameStart(this.startParam.gameId,param))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					if (this.startParam == null)
					{
						this.startParam = new GameStartDataParam();
					}
					// The server's SimpleIngame response is stored on startParam, which LoadLevel
					// passes on to the next scene.
					this.startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);

					if (this.useCompleteGame == false)
					{
						this.startParam.playType = GamePlayingType.Playing;
						this.startParam.viewName = "GameEntryView";

						
						// The ball particle plays, and the one-second wait gives it time to show
						// before the scene changes.
						this.Find<GoodsCostParticle>("GameStartBtn/BallCost/BallImg").PlayBallParticleEffect(this.overview.ballCost);

						yield return new WaitForSeconds(1f);
						
						UIManager.Instance.LoadLevel("LoadingScene", this.startParam);
					}
					else
					{
						// The nested end call runs to completion here. It raises and lowers
						// Loading itself, and this method's finally lowers it again afterwards.
						yield return StartCoroutine(this.Post_SC_GameEnd());
					}
				}
			}
			finally
			{
				this.Loading = false;
			}
		}

		/// <summary>
		/// Ends the game on the server right after it starts. The request is stored in resultReq,
		/// and the view name is set to GameResultView, so the loading scene opens the result view
		/// instead of play.
		/// </summary>
		private IEnumerator Post_SC_GameEnd()
		{
			try
			{
				this.Loading = true;
				using (HttpRequest req = HttpApi.Post_SC_GameEnd(this.startParam.gameId))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}
					this.startParam.resultReq = req;
					this.startParam.playType = GamePlayingType.Result;
					this.startParam.viewName = "GameResultView";

					this.Find<GoodsCostParticle>("GameStartBtn/BallCost/BallImg").PlayBallParticleEffect(this.overview.ballCost);

					yield return new WaitForSeconds(1f);
					
					UIManager.Instance.LoadLevel("LoadingScene", this.startParam);
				}
			}
			finally
			{
				this.Loading = false;
			}
		}

        /// <summary>
        /// Developer path: posts the start with no tutorial step or particle, then starts
        /// Post_SC_GameEnd without waiting. This method's finally therefore clears Loading while
        /// the end request is still running under its own Loading.
        /// </summary>
        private IEnumerator PostGameStart_Ingame()
        {
            try
            {
                this.Loading = true;

                GameStartParam param = new GameStartParam();
                param.useCompleteGame = this.useCompleteGame;

                using (HttpRequest req = HttpApi.PostGameStart(this.startParam.gameId, param))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    if (this.startParam == null)
                    {
                        this.startParam = new GameStartDataParam();
                    }
                    this.startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);
                    StartCoroutine(this.Post_SC_GameEnd());
                }
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Same as PostGameStart_Ingame, but the start request carries a chosen GameDecision, such
        /// as WIN from the Win developer button.
        /// </summary>
        private IEnumerator PostGameStart_Decision(GameDecision decision)
        {
            try
            {
                this.Loading = true;

                GameStartParam param = new GameStartParam();
                param.useCompleteGame = this.useCompleteGame;

                using (HttpRequest req = HttpApi.PostGameStartDecision(this.startParam.gameId, param,decision))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    if (this.startParam == null)
                    {
                        this.startParam = new GameStartDataParam();
                    }
                    this.startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);
                    StartCoroutine(this.Post_SC_GameEnd());
                }
            }
            finally
            {
                this.Loading = false;
            }
        }

        /// <summary>
        /// Replaces the overview with a fresh one and reruns SetInfo, which refreshes the panels,
        /// gauges and fast-result state. The event badges are not rebuilt here.
        /// </summary>
        private IEnumerator GetStarChallengeGameOverView(long gameId)
		{
			try
			{
				this.Loading = true;

				using (HttpRequest req = HttpApi.GetStarChallengeGameOverView(gameId))
				{
					while (!req.State.IsFinal())
					{
						yield return null;
					}

					if (!req.ResultState.IsOK())
					{
						yield break;
					}

					this.overview = HttpApiUtils.GetResponse<GameOverview>(req);
					this.SetInfo();
				}
			}
			finally
			{
				this.Loading = false;
			}
		}

		private void OnRender_EventBadge(GameObject go, object value)
		{
			// Each grid item is a ModeBrigeEventInfo built in Init_EventInfo, and only its badge
			// sprite name is applied.
			ModeBrigeEventInfo info = (ModeBrigeEventInfo)value;
			go.Find<UISprite>(string.Empty).spriteName = info.badgeSprite;
		}

		private void OnClick_TPCompareBtn()
		{
			Find("TPDetailInfo").SetActive(true);
		}

		private void OnClick_TeamInfoBtn()
		{
			// Opens the opponent's lineup using their userId, the AI flag from the overview and
			// the round from the selected summary.
			UIManager.Instance.Popup<LineupInfoPopup>().Open(overview.OtherTeam.userId, overview.OtherTeamAI, LineupType.STAR_CHALLENGE, this.selectSummary.round);
		}

		private void OnClick_BackBtn()
		{
			// Returns to StarChallengeView at the same league level and stage; the escape key goes
			// the same way.
			UIManager.Instance.View<StarChallengeView>().Show(this.startParam.leagueLevel, this.stageNum);
		}

		private void OnClick_GameStartBtn()
		{
			// The game starts only when the user has at least the cost, so with 5 balls and a cost
			// of 5 the request is posted; with fewer, the shortage popup shows instead.
			if (CommonData.user.ball < overview.ballCost)
			{
				NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
			}
			else
			{
				StartCoroutine(this.PostGameStart());
			}
		}

		private System.Collections.IEnumerator OnClick_StartPitcherChangeBtn()
		{
			PopupState popup = UIManager.Instance.Popup<SC_ChangeStartingPitcherPopup>().Open();

			while (!popup.State.IsClosed())
			{
				yield return null;
			}

			// The popup's ResultParam is cast to bool; true means the pitcher changed, so the
			// overview is fetched again to show the new card and power values.
			bool bChange = (bool)popup.ResultParam;

			if (bChange)
			{
				StartCoroutine(this.GetStarChallengeGameOverView(this.startParam.gameId));
			}
		}

		private void OnClick_MyPlayerBigCardBtn()
		{
			UIManager.Instance.Popup<PlayerBigCardPopup>().Open(overview.MyStartPitcher);
		}

		private void OnClick_OtherPlayerBigCardBtn()
		{
			UIManager.Instance.Popup<PlayerBigCardPopup>().OpenReadOnly(overview.OtherStartPitcher);
		}

		private void OnClick_TPDetailCloseBtn()
		{
			Find("TPDetailInfo").SetActive(false);
		}

		private void OnClick_FastResultBtn()
		{
			// Toggling needs at least one fast-result item. With none, a message popup offers the
			// shop, and only OK navigates there.
			if (overview.gameCompleteItemCount > 0)
			{
				this.useCompleteGame = !this.useCompleteGame;
				this.SetState_FastResultBtn();
			}
			else
			{
				var messagePopup = NPBUIManager.Instance.MessagePopup.Open("GameReady_FastResultTicket_GotoShop", PopupResults.OK | PopupResults.Cancel);
				messagePopup.OnOK = (PopupState m) => { NPBUIManager.Instance.GoToShop(); };
			}
		}

		// 개발자 모드
		private void OnClick_GameStartBtn_Result()
		{
			// Uses the same ball check as the real start button before taking the developer
			// start-and-end path.
			if (CommonData.user.ball < overview.ballCost)
			{
				NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
			}
			else
			{
                StartCoroutine(this.PostGameStart_Ingame());
            }
		}

        // 개발자 모드 WIN
        private void OnClick_GameStartBtn_Result_Win()
        {
            if (CommonData.user.ball < overview.ballCost)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
            else
            {
                StartCoroutine(this.PostGameStart_Decision(GameDecision.WIN));
            }
        }

        // 개발자 모드 LOSE
        private void OnClick_GameStartBtn_Result_Lose()
        {
            if (CommonData.user.ball < overview.ballCost)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
            else
            {
                StartCoroutine(this.PostGameStart_Decision(GameDecision.LOSS));
            }
        }

        // 개발자 모드 DRAW
        private void OnClick_GameStartBtn_Result_Draw()
        {
            if (CommonData.user.ball < overview.ballCost)
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
            else
            {
                StartCoroutine(this.PostGameStart_Decision(GameDecision.TIE));
            }
        }

        internal override void OnEscapePressed()
		{
			this.OnClick_BackBtn();
		}

		private IEnumerator Tutorial()
		{
			// Waits until no scenario popup is active before opening a new one, so two tutorials
			// never overlap.
			while (Tutorial_ScenarioPopup.IsActive)
			{
				yield return null;
			}

			tutorial = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
			tutorial.Open();
		
			Tutorial_MentData ment;
			ment = new Tutorial_MentData
			{
				type = TutorialMentType.Type_B, ment = "tutorial_scenario_StarChallenge_text05"
			};
			// Each of the three lines plays a one-shot talk animation and then loops the idle
			// animation until the next line.
			ment.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			ment.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(ment);
			ment = new Tutorial_MentData
			{
				type = TutorialMentType.Type_B, ment = "tutorial_scenario_StarChallenge_text06"
			};
			ment.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			ment.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(ment);
			ment = new Tutorial_MentData
			{
				type = TutorialMentType.Type_B, ment = "tutorial_scenario_StarChallenge_text07"
			};
			ment.naviDatas.Add(new Tutorial_SpineData {ani_name = "NormalTalk", loop = false});
			ment.naviDatas.Add(new Tutorial_SpineData {ani_name = "Idle", loop = true});
			tutorial.AddMent(ment);

			// 경기 시작 버튼
			tutorial.AddTouch(Find<BoxCollider>("GameStartBtn"));
		}
	}
}
