/*
 * Shows the pre-game screen for one national battle match: both teams' prefectures, power, names
 * and regional ranks from a NationalBattleOverview, a paid power-buff checkbox, a rematch search,
 * and the game start. Show must supply the overview before any handler runs, since the renders and
 * click checks all read the overview field. The checkbox object's active state records whether the
 * buff is bought, and it feeds both the power label and the start requests. Starting goes through
 * a rank-warning check, then a start request and a scene load; developer buttons start with a
 * fixed result, and a test button starts and ends a game back to back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Valvador;
namespace BRIDEREN
{
    /// <summary>
    /// A layer inside the national battle view; its buttons are wired once in OnFirstShow, and its
    /// data is replaced on each Show.
    /// </summary>
    public class NationalBattleView_GameReady : Valvador.UILayer
    {
        [SerializeField]
        private NationalBattleView nationalBattleView;

        /// <summary>
        /// Replaced on each Show and after a successful rematch search; the render methods and the
        /// cost checks in the click handlers read it.
        /// </summary>
        private NationalBattleOverview overview;

        public override UILayerTypes LayerType
        {
            get
            {
                return UILayerTypes.Default;
            }
        }

        /// <summary>
        /// Init runs before rendering so the power label starts without the buff, and the event
        /// badges are filled only after the layer is shown.
        /// </summary>
        public void Show(NationalBattleOverview overview)
        {
            Init();
            this.overview = overview;
            RenderGameReadyView();
            ShowLayer();
            Init_EventInfo();
        }

        /// <summary>
        /// Click handlers are added only on the first show, so repeated Show calls do not register
        /// them twice.
        /// </summary>
        protected override void OnFirstShow()
        {
            EventDelegate.Add(Find<UIButton>("OpponentTeamInfoBtn").onClick, OnClickOpponentTeamInfo);
            EventDelegate.Add(Find<UIButton>("ResearchBtn").onClick, OnClickResearchingBtn);
            EventDelegate.Add(Find<UIButton>("GameStartBtn").onClick, OnClickGameStartBtn);
            EventDelegate.Add(Find<UIButton>("Item/CheckBox").onClick, OnClickCheckBox);
            // Debug.Button
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result_Win").onClick, OnClick_GameStartBtn_Result_Win);
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result_Lose").onClick, OnClick_GameStartBtn_Result_Lose);
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/GameStartBtn_Result_Draw").onClick, OnClick_GameStartBtn_Result_Draw);

            Find<DataGridPanel>("EventBadge/Data").AddChildEventListener(new DataEvents()
            {
                OnPress = NPBUIManager.Instance.OnPress_EventBadge,
            });
            Find<DataGridPanel>("EventBadge/Data").RenderItem = OnRender_EventBadge;

            // The developer buttons get their handlers above in every build; this line only
            // decides whether their container is active.
            this.Find("Dev_Buttons").SetActive(NPBUIManager.Instance.IsShowTestBtn(true));
            EventDelegate.Add(Find<UIButton>("Dev_Buttons/TestBtn").onClick, OnClickTestBtn);
        }


        private void OnClickTestBtn()
        {
            StartCoroutine(PostTestGameEnd());
        }

        /// <summary>
        /// Sends the start request with the buff flag, then the game-end request, then reloads the
        /// NationalBattle scene; if either request fails, the coroutine stops with loading cleared
        /// and the scene unchanged.
        /// </summary>
        private IEnumerator PostTestGameEnd()
        {
            Loading = true;
            yield return null;

            using (HttpRequest req = HttpApi.PostNationalBattleGameStart(Find("Item/CheckBox/Check").activeInHierarchy))
            {
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                GameStartDataParam startParam = new GameStartDataParam();
                startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);
                startParam.playType = GamePlayingType.Playing;
                startParam.viewName = "GameEntryView";
                startParam.type = LeagueType.NationalBattle;

                using (HttpRequest gameEndReq = HttpApi.Post_NB_GameEnd())
                {
                    while (gameEndReq.State.IsFinal() == false)
                    {
                        yield return null;
                    }
                    if (gameEndReq.ResultState.IsOK() == false)
                    {
                        Loading = false;
                        yield break;
                    }


                    UIManager.Instance.LoadLevel("NationalBattle", null);
                }
            }

            Loading = false;
        }

        /// <summary>
        /// Clears the buff checkbox so that each Show starts with the buff not bought.
        /// </summary>
        private void Init()
        {
            Find("Item/CheckBox/Check").SetActive(false);
        }

        /// <summary>
        /// Builds the badge list from the overview's mode events and appends a BINGO entry when
        /// bingoPoint is present; the list goes to EventBadge/Data, whose render callback is
        /// OnRender_EventBadge.
        /// </summary>
        private void Init_EventInfo()
        {
            List<ModeBrigeEventInfo> infoList = ModeBrigeEventInfoUtils.ConvertData(overview.modeEvents, LeagueType.NationalBattle);
            if (overview.bingoPoint != null)
            {
                var modeEvent = new ModeEvent();
                modeEvent.type = ModeEventType.BINGO;
                infoList.Add(ModeBrigeEventInfoUtils.ConvertData(modeEvent, LeagueType.NationalBattle));
            }
            Find<DataHolder>("EventBadge/Data").Data = infoList;
        }

        /// <summary>
        /// Called on Show and again after a rematch search; it does not reset the checkbox, so a
        /// bought buff is still counted in the re-rendered power label.
        /// </summary>
        private void RenderGameReadyView()
        {
            RenderLeague();
            RenderPlayersInfo();
            RenderOption();
        }

        /// <summary>
        /// The level's integer value decides the East/West icon: levels 6 through 10 inclusive show
        /// it, picked by the player's prefecture, and any other level hides it. The step texture
        /// and number come from the level's texture name and department.
        /// </summary>
        private void RenderLeague()
        {
            int level = (int)overview.myLevel;
            Find<UITexture>("Title/RegionStep/Step").mainTexture
             = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", overview.myLevel.GetTextureName());
            Find<UITexture>("Title/RegionStep/Step/Num").mainTexture
               = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common", "txtNB_regionNum_" + overview.myLevel.GetDepartment());
            if (level >= 6 && level <= 10)
            {
                Find<UITexture>("Title/RegionStep/Step/EastWest").mainTexture
               = SingletonMonoBehaviour<ResourceLoader>.Instance.LoadFrom<Texture>("common",
                    overview.myPrefecture.GetEastNWest().Equals(EastNWest.EAST) == true ? "iconNB_Title_Step3_East" : "iconNB_Title_Step3_West");
                Find("Title/RegionStep/Step/EastWest").SetActive(true);
            }
            else
            {
                Find("Title/RegionStep/Step/EastWest").SetActive(false);
            }
        }

        private void RenderPlayersInfo()
        {
            Find<UILabel>("My/Prefecture").text = overview.myPrefecture.ToLocalizedString();
            Find<UILabel>("Opponent/Prefecture").text = overview.opponentPrefecture.ToLocalizedString();

            SpriteStyles.LargeTeamLogo(Find<UISprite>("My/TeamLogo/Sprite"), CommonData.team.preferedTeam.Value, true);
            SpriteStyles.LargeTeamLogo(Find<UISprite>("Opponent/TeamLogo/Sprite"), overview.opponentTeamOrigin, true);

            // The buff power is added only while the check is active; for example, power 12000
            // with buff 500 shows 12,500. "N0" formats with group separators and no decimals.
            Find<UILabel>("My/TP").text = (CommonData.team.GetTeamPower(LineupType.NATIONAL_BATTLE)
                + ((Find("Item/CheckBox/Check").activeSelf == true) ? overview.gameBuffTeamPower : 0)).ToString("N0");
            Find<UILabel>("Opponent/TP").text = (overview.opponentTeamPower).ToString("N0");

            Find<UILabel>("My/TeamName").text = CommonData.team.name;
            Find<UILabel>("Opponent/TeamName").text = overview.opponentTeamName;

            // A rank of 0 shows the not-entered text in place of the regional ranking.
            if (overview.myRegionRank == 0)
            {
                Find<UILabel>("My/Rank").text = Localization.Get("common_rankMatch_notEntry");
            }
            else
            {
                Find<UILabel>("My/Rank").Text(Localization.Get("NB_Ready_RegionRanking"),
                    overview.myPrefecture.ToLocalizedString(),
                    overview.myRegionRank);
            }

            // An AI opponent always shows the not-entered text, whatever its rank.
            if (overview.opponentTeamAi == true || overview.opponentRegionRank == 0)
            {
                Find<UILabel>("Opponent/Rank").text = Localization.Get("common_rankMatch_notEntry");
            }
            else
            {
                Find<UILabel>("Opponent/Rank").Text(Localization.Get("NB_Ready_RegionRanking"),
                    overview.opponentPrefecture.ToLocalizedString(),
                    overview.opponentRegionRank);
            }

            // Turned back on here because ResearchEnemyState hides the opponent logo while a
            // rematch search is shown.
            Find("Opponent/TeamLogo/Sprite").SetActive(true);
        }

        private void RenderOption()
        {
            // Fills the buff description with the power bonus and point factor, then the diamond
            // and ball cost labels.
            Find<UILabel>("Item/Info").Text(Localization.Get("NB_Ready_text01"), overview.gameBuffTeamPower.ToString("N0"), overview.pointBuffFactor);
            Find<UILabel>("Item/DiaNum").text = overview.gameBuffCost.ToString();
            Find<UILabel>("GameStartBtn/BallCost").text = overview.ballCost.ToString();
        }

        /// <summary>
        /// The buff toggles only while diamonds reach the buff cost, and that guard applies to
        /// unchecking as well as checking; with fewer diamonds, a shortage popup opens and the box
        /// stays as it is. The label is computed from the state before the toggle: an unchecked box
        /// goes to base plus buff, and a checked one goes back to base.
        /// </summary>
        private void OnClickCheckBox()
        {
            if (CommonData.user.diamond >= overview.gameBuffCost)
            {
                bool isChecked = Find("Item/CheckBox/Check").activeSelf;

                Find<UILabel>("My/TP").text = (isChecked == true) ? CommonData.team.GetTeamPower(LineupType.NATIONAL_BATTLE).ToString("N0")
                    : (CommonData.team.GetTeamPower(LineupType.NATIONAL_BATTLE) + overview.gameBuffTeamPower).ToString("N0");
                Find("Item/CheckBox/Check").SetActive(!isChecked);
            }
            else
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Dia);
            }
        }

        /// <summary>
        /// Opens the opponent's lineup, passing the AI flag so the popup can tell an AI team from a
        /// player.
        /// </summary>
        private void OnClickOpponentTeamInfo()
        {
            UIManager.Instance.Popup<LineupInfoPopup>().Open(overview.opponentTeamId, overview.opponentTeamAi, LineupType.NATIONAL_BATTLE);
        }

        /// <summary>
        /// A rematch needs a remaining count above 0 and gold strictly above its cost. With a cost
        /// of 1000, gold of 1000 gets the shortage popup and 1001 gets the confirm popup.
        /// Confirming starts the new search, and with no rematches left a deny message opens
        /// instead.
        /// </summary>
        private void OnClickResearchingBtn()
        {
            if (overview.remainRematchCount > 0)
            {
                if (CommonData.user.gold > overview.rematchGoldCost)
                {

                    PopupState popup = UIManager.Instance.Popup<NB_VsPlayerChangePopup>().Open(overview);
                    popup.OnOK = (p) => { StartCoroutine(PostNationalBattleResearching()); };
                }
                else
                {
                    NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Gold);
                }
            }
            else
            {
                UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("NB_vsPlayerChange_Pop_Desc"), false, false, Localization.Get("NB_vsPlayerChange_Pop_denyTitle"));
            }
        }

        /// <summary>
        /// Gold must exceed its cost, but balls need only reach theirs: a count equal to the cost
        /// passes. The coroutine is started through the string overload, by method name.
        /// </summary>
        private void OnClickGameStartBtn()
        {
            if (CommonData.user.ball >= overview.ballCost)
            {
                StartCoroutine("GetRankProcessWarning");
            }
            else
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
        }

        /// <summary>
        /// The developer starts apply the same ball check and ask the server for a fixed win, loss
        /// or tie.
        /// </summary>
        private void OnClick_GameStartBtn_Result_Win()
        {
            if (CommonData.user.ball >= overview.ballCost)
            {
                StartCoroutine(PostNationalBattleGameStart_Decision(GameDecision.WIN));
            }
            else
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
        }
        private void OnClick_GameStartBtn_Result_Lose()
        {
            if (CommonData.user.ball >= overview.ballCost)
            {
                StartCoroutine(PostNationalBattleGameStart_Decision(GameDecision.LOSS));
            }
            else
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
        }
        private void OnClick_GameStartBtn_Result_Draw()
        {
            if (CommonData.user.ball >= overview.ballCost)
            {
                StartCoroutine(PostNationalBattleGameStart_Decision(GameDecision.TIE));
            }
            else
            {
                NPBUIManager.Instance.ShowFewerGoodsPopup(ShortageGoodsType.Ball);
            }
        }


        /// <summary>
        /// Blanks the opponent fields and hides the logo as a placeholder while a rematch search is
        /// shown.
        /// </summary>
        private void ResearchEnemyState()
        {
            Find<UILabel>("Opponent/Prefecture").text = "-";
            Find<UILabel>("Opponent/TP").text = "0";
            Find<UILabel>("Opponent/TeamName").text = "-";
            Find("Opponent/TeamLogo/Sprite").SetActive(false);
        }

        // ========================================
        // UI/UX Duration 구분선
        // ========================================
        private IEnumerator PostNationalBattleResearching()
        {
            // Requests a new opponent and, on success, replaces the overview. Either way
            // RefreshGameReadyView runs, so after a failed search the old opponent is rendered
            // again once the popup closes.
            Loading = true;
            yield return null;

            using (HttpRequest req = HttpApi.PostNationalBattleGameMatch())
            {
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    StartCoroutine("RefreshGameReadyView");
                    yield break;
                }
                overview = HttpApiUtils.GetResponse<NationalBattleOverview>(req);
            }

            Loading = false;

            StartCoroutine("RefreshGameReadyView");
        }

        /// <summary>
        /// Blanks the opponent, opens the research popup and polls once per frame until it is
        /// closed, then renders again from the current overview; the event badges are not rebuilt.
        /// </summary>
        private IEnumerator RefreshGameReadyView()
        {
            ResearchEnemyState();
            PopupState popup = UIManager.Instance.Popup<NB_ResearchPopup>().Open();

            // UI Refresh
            while (popup.State.IsClosed() == false)
            {
                yield return null;
            }
            RenderGameReadyView();
        }


        // ========================================
        // UI/UX Duration 구분선
        // ========================================

        private IEnumerator PostNationalBattleGameStart()
        {
            // Sends the start request with the buff flag, taken from whether the check is active
            // in the hierarchy. It then builds the parameters for a playable game opening
            // GameEntryView, starts the ball-cost effect, waits one second, and loads LoadingScene
            // with those parameters.
            Loading = true;
            yield return null;
            using (HttpRequest req = HttpApi.PostNationalBattleGameStart(Find("Item/CheckBox/Check").activeInHierarchy))
            {
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                GameStartDataParam startParam = new GameStartDataParam();
                startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);
                startParam.playType = GamePlayingType.Playing;
                startParam.viewName = "GameEntryView";
                startParam.type = LeagueType.NationalBattle;

                Find<GoodsCostParticle>("GameStartBtn/BallCost/BallImg").PlayBallParticleEffect(overview.ballCost);
                yield return new WaitForSeconds(1.0f);
                UIManager.Instance.LoadLevel("LoadingScene", startParam);
            }
            Loading = false;
        }

        /// <summary>
        /// Asks the server whether a rank-process warning applies, read from the "warning" entry of
        /// the response. With a warning, the start waits until the player confirms the notice
        /// popup; without one, it runs after this coroutine clears its loading flag.
        /// </summary>
        private IEnumerator GetRankProcessWarning()
        {
            bool isImmediatelyStart = false;

            Loading = true;

            using (HttpRequest reqCheck = HttpApi.GetRankProcessWarning())
            {

                while (reqCheck.State.IsFinal() == false)
                {
                    yield return null;
                }

                if (reqCheck.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }
                Dictionary<string, object> checkResponse = HttpApiUtils.GetResponse<Dictionary<string, object>>(reqCheck);
                bool isWarning = Convert.ToBoolean(checkResponse["warning"]);
                if (isWarning == true)
                {
                    PopupState popup = UIManager.Instance.Popup<MessagePopup>().Open(Localization.Get("NB_TimeLimitNotice"));
                    popup.OnOK = (p) => { StartCoroutine("PostNationalBattleGameStart"); };
                }
                else
                {
                    isImmediatelyStart = true;
                }
            }

            Loading = false;

            // Started only after Loading is cleared: the start coroutine sets Loading in its first
            // step, before its first yield, so starting it earlier would have that flag undone
            // here.
            if (isImmediatelyStart == true)
            {
                StartCoroutine("PostNationalBattleGameStart");
            }
        }

        /// <summary>
        /// Same request flow with a chosen decision; the result goes to LoadingScene as a result
        /// playthrough opening GamePlayView, without the ball effect or the delay.
        /// </summary>
        private IEnumerator PostNationalBattleGameStart_Decision(GameDecision decision)
        {
            Loading = true;
            yield return null;
            using (HttpRequest req = HttpApi.PostNationalBattleGameStartDecision(Find("Item/CheckBox/Check").activeInHierarchy, decision))
            {
                while (req.State.IsFinal() == false)
                {
                    yield return null;
                }
                if (req.ResultState.IsOK() == false)
                {
                    Loading = false;
                    yield break;
                }

                GameStartDataParam startParam = new GameStartDataParam();
                startParam.simpleIngame = HttpApiUtils.GetResponse<SimpleIngame>(req);
                startParam.playType = GamePlayingType.Result;
                startParam.viewName = "GamePlayView";
                startParam.type = LeagueType.NationalBattle;
                UIManager.Instance.LoadLevel("LoadingScene", startParam);
            }
            Loading = false;
        }

        /// <summary>
        /// Deactivates the GameObject directly instead of going through a layer-hiding call.
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        //Badge Render
        private void OnRender_EventBadge(GameObject go, object value)
        {
            // Each grid item carries one ModeBrigeEventInfo, and its badgeSprite becomes the
            // badge's sprite name.
            ModeBrigeEventInfo unit = (ModeBrigeEventInfo)value;
            UIUtils.Find<UISprite>(go, "").spriteName = unit.badgeSprite;
        }
    }
}
