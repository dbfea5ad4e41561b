/*
 * Hosts the official league screen and switches among its lobby, schedule, tactics, training and
 * overview pages using 0.2-second fade transitions. Show hides every page, fetches the league
 * summary, and then fades in either the lobby or, after an exhibition game, the schedule.
 * ShowNPlayExhibitionGame goes straight to the schedule without a fetch. Page changes go through
 * UpdatePage, which fades out the child named after selectedPage before ShowPage activates the
 * next page, updates the tab highlight and calls SetTopUI to show or hide the top bar, tabs and
 * buffs. selectedPage is the shared state read by tab clicks, back navigation and SetTopUI.
 */
using UnityEngine;
using System;
using System.Collections;
using Valvador;

namespace BRIDEREN {
  public class OfficialLeagueView : UIView {
    [SerializeField]
    OfficialLeagueView_Lobby lobbyView = null;
    [SerializeField]
    OfficialLeagueView_Schedule scheduleView = null;
    [SerializeField]
    OfficialLeagueView_Tactics tacticsView = null;
    [SerializeField]
    OfficialLeagueView_Training trainingView = null;
    [SerializeField]
    OfficialLeagueView_Overview overViewView = null;
    /// <summary>
    /// Last summary received from the server; ShowNPlayExhibitionGame leaves it unchanged.
    /// </summary>
    OfficialLeagueSummary summary;

    /// <summary>
    /// Also used as a child object name in UpdatePage, so each page object must be named exactly
    /// like its enum value.
    /// </summary>
    OfficialLeaguePage selectedPage = OfficialLeaguePage.LOBBY;
    public void Show() {
      HideAll();
      InitViewActive();
      // The flag is passed before it is cleared below, so the coroutine still receives true.
      // Passing false for isSetTopUI makes the coroutine call SetTopUI after the response.
      UIManager.Instance.StartCoroutine(PostOfficialLeagueSummary(CommonData.gameData.isExhibitionGame, false));

      if(CommonData.gameData.isExhibitionGame) {
        CommonData.gameData.isExhibitionGame = false;
      }

      ShowLayer();
    }

    public void ShowNPlayExhibitionGame() {
      HideAll();
      InitViewActive();

      selectedPage = OfficialLeaguePage.SCHEDULE;
      SetTopUI();
      ShowLayer();
      
      // The callback runs right after the page is activated, not after the 0.2-second wait.
      UIManager.Instance.StartCoroutine(PlayShowFadeIn(scheduleView.gameObject, () => {
        scheduleView.ShowNPlayExhibitionGame();
      }));
    }

    protected override void OnFirstShow() {
      EventDelegate.Add(Find<UIButton>("Top/Title/InfoBtn").onClick, OnClick_InfoBtn);

      EventDelegate.Add(gameObject.Find<UIButton>("Top/Tab/SCHEDULE").onClick, () => { OnClickTabBtn(gameObject.Find("Top/Tab/SCHEDULE")); });
      EventDelegate.Add(gameObject.Find<UIButton>("Top/Tab/TACTICS").onClick, () => { OnClickTabBtn(gameObject.Find("Top/Tab/TACTICS")); });
      EventDelegate.Add(gameObject.Find<UIButton>("Top/Tab/TRAINING").onClick, () => { OnClickTabBtn(gameObject.Find("Top/Tab/TRAINING")); });
    }

    protected override void OnShow() {
      SoundManager.Instance.PlayBgm(BgmKey, false);
    }

    /// <summary>
    /// isSetTopUI is inverted: SetTopUI is called here only when it is false, as it is from Show.
    /// ShowPage passes the default true and calls SetTopUI itself.
    /// </summary>
    IEnumerator PostOfficialLeagueSummary(bool isExhibitionGame, bool isSetTopUI = true) {
      try {
        Loading = true;
        yield return null;

        // On a request error the handler sends the user home, and the non-OK check below ends the
        // coroutine with no page shown.
        using(var req = HttpApi.PostOF_BridgePageInfo()) {
          HttpApiUtils.SetCustomErrorHandler(req, r => {
            NPBUIManager.Instance.GoToHome();
          }, false);

          while(!req.State.IsFinal()) {
            yield return null;
          }
          if(!req.ResultState.IsOK()) {
            yield break;
          }

          summary = HttpApiUtils.GetResponse<OfficialLeagueSummary>(req);

          // Picks the schedule after an exhibition game and the lobby otherwise. selectedPage is
          // set here, before SetTopUI reads it.
          if(isExhibitionGame) {
            selectedPage = OfficialLeaguePage.SCHEDULE;
            StartCoroutine(PlayShowFadeIn(scheduleView.gameObject, () => {
              scheduleView.ShowNPlayExhibitionGame();
            }));
          } else {
            selectedPage = OfficialLeaguePage.LOBBY;
            StartCoroutine(PlayShowFadeIn(lobbyView.gameObject, () => {
              lobbyView.Show(summary);
            }));
          }

          if(!isSetTopUI) {
            SetTopUI();
          }
        }
      } finally {
        Loading = false;
      }
    }

    // 一旦すべてのページを非表示
    void HideAll() {
      // The lobby and schedule pages have their own Hide; the other three are only deactivated.
      lobbyView.Hide();
      scheduleView.Hide();
      tacticsView.gameObject.SetActive(false);
      trainingView.gameObject.SetActive(false);
      overViewView.gameObject.SetActive(false);
    }

    /// <summary>
    /// 各ページへ遷移
    /// </summary>
    void ShowPage(OfficialLeaguePage nextPage, OfficialLeagueGameData gameData = null) {
      selectedPage = nextPage;

      switch(selectedPage) {
        case OfficialLeaguePage.LOBBY:
          // Returning to the lobby fetches the summary again instead of reusing the cached one.
          StartCoroutine(PostOfficialLeagueSummary(false));
          break;

        case OfficialLeaguePage.SCHEDULE:
          // タブの状態を切り替える
          SetTabState(selectedPage);
          StartCoroutine(PlayShowFadeIn(scheduleView.gameObject, () => { scheduleView.Show(); }));
          break;

        case OfficialLeaguePage.TACTICS:
          // タブの状態を切り替える
          SetTabState(selectedPage);
          StartCoroutine(PlayShowFadeIn(tacticsView.gameObject, () => { tacticsView.Show(); }));
          break;

        case OfficialLeaguePage.TRAINING:
          // タブの状態を切り替える
          SetTabState(selectedPage);
          StartCoroutine(PlayShowFadeIn(trainingView.gameObject, () => { trainingView.Show(); }));
          break;

        // The overview receives the game data passed through UpdatePage and, unlike the tab pages,
        // leaves the tab highlight unchanged.
        case OfficialLeaguePage.OVERVIEW:
          StartCoroutine(PlayShowFadeIn(overViewView.gameObject, () => { overViewView.Show(gameData); }));
          break;

        default:
          break;
      }
      // For LOBBY this runs while the fetch is still pending, so the top UI changes before the
      // lobby page fades in.
      SetTopUI();
    }

    void OnSelectedTap_Main(int selectedIndex) {
      // Index 0 maps to schedule, 1 to tactics, and any other index to training.
      if(selectedIndex == 0) {
        StartCoroutine(UpdatePage(OfficialLeaguePage.SCHEDULE));
      } else if(selectedIndex == 1) {
        StartCoroutine(UpdatePage(OfficialLeaguePage.TACTICS));
      } else {
        StartCoroutine(UpdatePage(OfficialLeaguePage.TRAINING));
      }
    }

    /// <summary>
		/// 次の画面に遷移
		/// </summary>
		/// <param name="nextPage"></param>
		public void UpdateNextPage(OfficialLeaguePage nextPage, OfficialLeagueGameData gameData) {
      StartCoroutine(UpdatePage(nextPage, gameData));
    }
    public void UpdateNextPage(OfficialLeaguePage nextPage) {
      StartCoroutine(UpdatePage(nextPage));
    }

    IEnumerator UpdatePage(OfficialLeaguePage nextPage, OfficialLeagueGameData gameData = null) {
      // Waits for the current page to fade out before switching. For example, from TACTICS the
      // child named TACTICS is hidden before ShowPage runs.
      yield return StartCoroutine(PlayHideFadeOut(Find(selectedPage.ToString())));
      ShowPage(nextPage, gameData);
    }

    IEnumerator PlayHideFadeOut(GameObject hideObj) {
      // EffectCol stays on for the 0.2 seconds of the fade and is switched off after the object is
      // deactivated.
      Find("EffectCol").SetActive(true);
      hideObj.GetComponent<FadeInUIWidget>().FadeOut(1.0f, 0.0f, 0.2f, 0f);
      yield return new WaitForSeconds(0.2f);
      hideObj.SetActive(false);
      Find("EffectCol").SetActive(false);
    }

    IEnumerator PlayShowFadeIn(GameObject showObj, Action showCallback = null) {
      Find("EffectCol").SetActive(true);
      showObj.SetActive(true);
      showObj.GetComponent<FadeInUIWidget>().FadeIn(0.0f, 1.0f, 0.2f, 0.2f);
      if(showCallback != null) { showCallback(); }
      yield return new WaitForSeconds(0.2f);
      Find("EffectCol").SetActive(false);
    }

    #region ViewのUI Active切り替え関連
    void InitViewActive() {
      Find("Top/Tab").SetActive(false);
      Find("Top/Buff").SetActive(false);
    }

    void SetTopUI() {
      // For example, LOBBY keeps Top on with Tab and Buff off, SCHEDULE shows all three, and
      // OVERVIEW hides Top entirely.
      Find("Top").SetActive(selectedPage != OfficialLeaguePage.OVERVIEW);
      Find("Top/Tab").SetActive(selectedPage != OfficialLeaguePage.LOBBY && selectedPage != OfficialLeaguePage.OVERVIEW);
      Find("Top/Buff").SetActive(selectedPage != OfficialLeaguePage.LOBBY && selectedPage != OfficialLeaguePage.OVERVIEW);
    }
    #endregion

    public OfficialLeagueSummary GetOfficialLeagueSummary() {
      return summary;
    }

    /// <summary>
    /// リーグタイプを取得
    /// </summary>
    public OfficialLeagueType GetOfficialLeagueType() {
      return summary.leagueType;
    }

    #region リーグUI関連
    /// <summary>
    /// Infoボタン押下処理
    /// </summary>
    void OnClick_InfoBtn() {
      UIManager.Instance.Popup<Tutorial_ModeGuidePopup>().Open(TutorialModeGuideType.League);
    }

    /// <summary>
    /// タブのクリック処理
    /// </summary>
    /// <param name="go"></param>
    void OnClickTabBtn(GameObject go) {
      // The button's GameObject name must match an OfficialLeaguePage name exactly, or Enum.Parse
      // throws.
      var nextPage = (OfficialLeaguePage)Enum.Parse(typeof(OfficialLeaguePage), go.name);

      if(selectedPage == nextPage) {
        return;
      }
      

      // Tabs switch pages only from one of the three tab pages; clicks while on LOBBY or OVERVIEW
      // do nothing.
      switch(selectedPage) {
        case OfficialLeaguePage.SCHEDULE:
        case OfficialLeaguePage.TACTICS:
        case OfficialLeaguePage.TRAINING:
          UpdateNextPage(nextPage);
          break;
      }
    }

    void SetTabState(OfficialLeaguePage page) {
      // Clears all three tabs first, then highlights the one named after page.
      IsEnableTabBtn(Find<UIButton>("Top/Tab/SCHEDULE"), false);
      IsEnableTabBtn(Find<UIButton>("Top/Tab/TACTICS"), false);
      IsEnableTabBtn(Find<UIButton>("Top/Tab/TRAINING"), false);
      IsEnableTabBtn(Find<UIButton>("Top/Tab/{0}", page.ToString()), true);
    }

    /// <summary>
    /// Stringでタブボタンの設定をする
    /// </summary>
    /// <param name="button"></param>
    /// <param name="isEnable"></param>
    void IsEnableTabBtn(UIButton button, bool isEnable) {
      button.normalSprite = (isEnable) ? "tap_btn_act" : "tap_btn_on";
      button.pressedSprite = (isEnable) ? "tap_btn_act" : "tap_btn_on";
      if(isEnable) {
        button.gameObject.Find<UILabel>("Label").applyGradient = false;
        // effectDistance is set only when a tab is highlighted, so an unhighlighted tab keeps the
        // last distance it had.
        button.gameObject.Find<UILabel>("Label").effectDistance = new Vector2(-2.0f, -2.0f);
        button.gameObject.Find<UILabel>("Label").effectStyle = UILabel.Effect.Outline8;
      } else {
        button.gameObject.Find<UILabel>("Label").applyGradient = true;
        button.gameObject.Find<UILabel>("Label").effectStyle = UILabel.Effect.Shadow;
      }
    }

    /// <summary>
    /// バフ情報設定
    /// </summary>
    /// <param name="buffType"></param>
    /// <param name="isEnable"></param>
    /// <param name="count"></param>
    public void SetTopBuff(LeagueOperationType buffType, bool isEnable, int count) {
      // Only ADD_FACILITY and IMPROVE_ROCKER are handled; any other buff type changes nothing.
      if(buffType == LeagueOperationType.ADD_FACILITY) {
        Find<UILabel>("Top/Buff/Grid/TeamFacility/Count").Text("League_manage_text20", count);
        Find("Top/Buff/Grid/TeamFacility").SetActive(isEnable);
      } else if(buffType == LeagueOperationType.IMPROVE_ROCKER) {
        Find<UILabel>("Top/Buff/Grid/ImproveLocker/Count").Text("League_manage_text20", count);
        Find("Top/Buff/Grid/ImproveLocker").SetActive(isEnable);
      }
    }

    public void GotoPrevState() {
      // Back steps: OVERVIEW goes to SCHEDULE, the other non-lobby pages go to LOBBY, and the
      // screen leaves through GoToGameModeBridge only from LOBBY.
      if(selectedPage != OfficialLeaguePage.LOBBY) {
        if(selectedPage == OfficialLeaguePage.OVERVIEW) { UpdateNextPage(OfficialLeaguePage.SCHEDULE); return; }
        UpdateNextPage(OfficialLeaguePage.LOBBY); return;
      }
      NPBUIManager.Instance.GoToGameModeBridge();
    }
    #endregion

    internal override void OnEscapePressed() {
      // The escape key follows the same path as back navigation.
      GotoPrevState();
    }
  }
}
