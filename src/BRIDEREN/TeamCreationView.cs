/*
 * Runs a four-step team-creation screen: pick a team emblem, view the starting players, enter a
 * team name, then see the finished team. Show hides popups and starts GetInitPlayerList, which
 * loads the initial players from the server, fills the grids and shows the first step without a
 * fade. The private state field drives navigation: SetState picks the next step, and UpdateState
 * fades out the old step's child object, hides all four roots and refreshes the new one. The
 * selected grid cell in beforeSelectedObj is the single source of the chosen team for every later
 * step, so one must be set before any step is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public class TeamCreationView : UIView
    {
        /// <summary>
        /// Root objects of the four steps; HideAll deactivates all of them and ShowState
        /// reactivates exactly one.
        /// </summary>
        [SerializeField] private GameObject teamSelectObj;
        [SerializeField] private GameObject playerListObj;
        [SerializeField] private GameObject teamNameObj;
        [SerializeField] private GameObject finishSelectObj;

        /// <summary>
        /// Every TeamOrigin value in display order, rebuilt by InitTeamList and bound directly as
        /// the team grid's data.
        /// </summary>
        readonly List<TeamOrigin> initTeamList = new List<TeamOrigin>();

        /// <summary>
        /// Current step; it is changed only by InitState and SetState and read by UpdateState,
        /// OnClickNextBtn and OnEscapePressed.
        /// </summary>
        private TeamCreationState state;
        /// <summary>
        /// Not read or written by any method here.
        /// </summary>
        private TeamOrigin selectedTeamOrigin;

        /// <summary>
        /// Grid cell of the currently chosen team; its DataHolder.Data holds the TeamOrigin that
        /// every Refresh method and the create request read.
        /// </summary>
        private GameObject beforeSelectedObj;
        /// <summary>
        /// Text last read from the name input; emptied whenever the name step is shown.
        /// </summary>
        private string teamName = string.Empty;

        /// <summary>
        /// Handle to the running fade-out, so UpdateState can stop it before starting another.
        /// </summary>
        private Coroutine fadeOutTweenRoutine;

        // logo
        private TeamCreationSelection creationSelection;
        /// <summary>
        /// Told the chosen team by Selection on the team step and by Complete on the finished step.
        /// </summary>
        private TeamCreationComplete creationComplete;

        #region Event Handler
        public void Show()
        {
            // Looping is turned off (false) for the background music started here.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

            UIManager.Instance.AllHidePopup();
            // Hosted by UIManager, so the load is tied to that object's lifetime rather than to
            // this view's.
            UIManager.Instance.StartCoroutine(GetInitPlayerList());
            ShowLayer();
        }
        #endregion

        protected override void OnFirstShow()
        {
            // Both player grids share one renderer, because each item is just a player origin id.
            Find<DataGridPanel>("TEAMSELECT/TeamGrid").RenderItem = OnDrawGridTeam;
            Find<DataGridPanel>("PLAYERLIST/Batter/BatterGrid").RenderItem = OnDrawGridPlayers;
            Find<DataGridPanel>("PLAYERLIST/Pitcher/PitcherGrid").RenderItem = OnDrawGridPlayers;

            Find<DataGridPanel>("TEAMSELECT/TeamGrid").AddChildEventListener(new DataEvents
            {
                OnClick = OnClickTeamLogo
            });

            EventDelegate.Add(Find<UIButton>("TEAMSELECT/NextBtn").onClick, OnClickNextBtn);
            EventDelegate.Add(Find<UIButton>("PLAYERLIST/NextBtn").onClick, OnClickNextBtn);
            EventDelegate.Add(Find<UIButton>("PLAYERLIST/PrevBtn").onClick, OnClickPrevBtn);
            EventDelegate.Add(Find<UIButton>("TEAMNAME/NextBtn").onClick, OnClickNextBtn);
            EventDelegate.Add(Find<UIButton>("TEAMNAME/PrevBtn").onClick, OnClickPrevBtn);
            EventDelegate.Add(Find<UIInput>("TEAMNAME/Input").onChange, OnInputChange);
            EventDelegate.Add(Find<UIInput>("TEAMNAME/Input").onSubmit, OnInputChange);
            EventDelegate.Add(Find<UIButton>("FINISHSELECT/SelectBtn").onClick, OnClickSelect);

            // Input typed into the name field is filtered by UnicodeUtils.ValidateInput before it
            // reaches the value.
            Find<UIInput>("TEAMNAME/Input").onValidate = UnicodeUtils.ValidateInput;

            creationSelection = Find<TeamCreationSelection>("TEAMSELECT/SelectAlphaObjs/TeamCreationSelection");
            creationComplete = Find<TeamCreationComplete>("FINISHSELECT/TeamCreationComplete");

            EventDelegate.Add(Find<UIButton>("FINISHSELECT/TestSkipBtn").onClick, OnClickTestSkipBtn);
            // The debug skip button is shown only when NPBUIManager.IsShowTestBtn(false) allows
            // it.
            Find("FINISHSELECT/TestSkipBtn").SetActive(NPBUIManager.Instance.IsShowTestBtn(false));
        }

        void Update()
        {
            // Both emblem sprites are hidden while some popup is active, and this is
            // re-evaluated every frame.
            Find("FINISHSELECT/Selected_Emblem").SetActive(!UIManager.Instance.IsExistAcivePopup());
            Find("TEAMSELECT/SelectAlphaObjs/Selected_Emblem").SetActive(!UIManager.Instance.IsExistAcivePopup());
        }

        /// <summary>
        /// Resets to the team step and rebuilds the sorted team list; the grids are bound
        /// afterwards by the caller.
        /// </summary>
        void InitTeamCreationView()
        {
            InitState();
            InitTeamList();
        }

        void InitState()
        {
            state = TeamCreationState.TEAMSELECT;
        }

        void InitTeamList()
        {
            initTeamList.Clear();
            // Takes every declared enum value, so adding a TeamOrigin member adds a grid cell.
            foreach (TeamOrigin teamOrigin in System.Enum.GetValues(typeof(TeamOrigin)))
            {
                initTeamList.Add(teamOrigin);
            }

            // List.Sort is not stable, so teams with equal sort orders may appear in any order.
            initTeamList.Sort((x, y) =>
            {
                return x.GetSortOrder().CompareTo(y.GetSortOrder());
            });
        }

        void SetTeamList()
        {
            Find<DataHolder>("TEAMSELECT/TeamGrid").Data = initTeamList;
        }

        /// <summary>
        /// Selects the first team in sorted order and fills the team-step labels for it.
        /// initTeamList must not be empty.
        /// </summary>
        void SetDefaultTeamSelect()
        {
            if(beforeSelectedObj != null)
            {
                beforeSelectedObj.Find("Selected").SetActive(false);
            }

            // Finds the cell by name, which works only because OnDrawGridTeam renames each
            // rendered cell to its enum name.
            beforeSelectedObj = Find("TEAMSELECT/TeamGrid/{0}", initTeamList[0].ToString());

            beforeSelectedObj.Find("Selected").SetActive(true);

            Find<UILabel>("TEAMSELECT/SelectAlphaObjs/TeamNameOrigin").text = initTeamList[0].GetShortName();
            NGUIUtils.Text(Find<UILabel>("TEAMSELECT/SelectAlphaObjs/HomeTown"), Localization.Get("teamCreate_sub_text01"),
                CommonData.gameData.teamOriginInfoDic[initTeamList[0]].homeTown);
            NGUIUtils.Text(Find<UILabel>("TEAMSELECT/SelectAlphaObjs/WinCount"), Localization.Get("teamCreate_sub_text02"),
                CommonData.gameData.teamOriginInfoDic[initTeamList[0]].winCount);
        }

        /// <summary>
        /// Draws one team cell with its logo at half scale and renames the cell so
        /// SetDefaultTeamSelect can find it by path.
        /// </summary>
        void OnDrawGridTeam(GameObject go, object value)
        {
            TeamOrigin origin = (TeamOrigin)value;
            SpriteStyles.LargeTeamLogo(go.Find<UISprite>("Emblem"), (TeamOrigin)value);

            go.Find<Transform>("Emblem").localScale = new Vector3(0.5f, 0.5f, 1.0f);
            go.name = origin.ToString();
        }

        /// <summary>
        /// The batter and pitcher grids are bound to the id lists from the server's
        /// InitPlayerResult.
        /// </summary>
        void SetPlayerList(InitPlayerResult result)
        {
            Find<DataHolder>("PLAYERLIST/Batter/BatterGrid").Data = result.batterPlayerOriginIds;
            Find<DataHolder>("PLAYERLIST/Pitcher/PitcherGrid").Data = result.pitcherPlayerOriginIds;
        }

        /// <summary>
        /// Renders one starting player from its origin id: grade background, photo, grade mark,
        /// position, name and team frame.
        /// </summary>
        void OnDrawGridPlayers(GameObject go, object value)
        {
            var originId = (long)value;
            var origin = CommonData.FindPlayerOrigin(originId);

            Texture photo = null;
            Texture grade = null;

            grade = Resources.Load<Texture>(string.Format("Texture/InitPlayers/GradeBG_{0}", origin.grade.GetCode()));

            var playerImageKey = origin.mcardId;
            photo = Resources.Load<Texture>(string.Format("Texture/InitPlayers/{0}", playerImageKey));

            // With no photo for the card id, a silhouette stands in: for example a batter without
            // Texture/InitPlayers/{mcardId} gets Texture/Card/silhouette_small_batter.
            if (photo == null)
            {
                var silhouette = PositionUtils.IsBatter(origin.mainPosition) ? "silhouette_small_batter" : "silhouette_small_pitcher";
                photo = Resources.Load<Texture>("Texture/Card/" + silhouette);
            }

            go.Find<UITexture>("BG/Card").mainTexture = photo;
            go.Find<UITexture>("BG/Card/BG").mainTexture = grade;

            SpriteStyles.PlayerGradeMark(go.Find<UISprite>("BG/Grade/Sprite"), origin);
            go.Find<UILabel>("BG/Position/Main/Label").text = origin.mainPosition.ToLocalizedString(true);
            go.Find<UILabel>("BG/Name").text = origin.DisplayName;

            go.Find<UISprite>("BG/TeamFrame").LoadSmallCardTeamFrame(origin.teamOrigin);
        }

        /// <summary>
        /// Makes a step fully visible; the TweenAlpha left by PlayHideFadeOut is disabled first so
        /// it can no longer drive the alpha back toward 0.
        /// </summary>
        void ShowState(GameObject showObj)
        {
            if(showObj.GetComponent<TweenAlpha>() != null)
            {
                showObj.GetComponent<TweenAlpha>().enabled = false;
            }

            showObj.GetComponent<UIWidget>().alpha = 1.0f;
            showObj.SetActive(true);
        }

        void HideAll()
        {
            teamSelectObj.SetActive(false);
            playerListObj.SetActive(false);
            teamNameObj.SetActive(false);
            finishSelectObj.SetActive(false);
        }

        /// <summary>
        /// Shows the selected team's large emblem on the team step and plays the select sound;
        /// beforeSelectedObj must already be set.
        /// </summary>
        void RefreshSelectTeamEmblem()
        {
            var dataHolder = beforeSelectedObj.GetComponent<DataHolder>();
            creationSelection.Selection((TeamOrigin)dataHolder.Data);
            SpriteStyles.LargeTeamLogo(Find<UISprite>("TEAMSELECT/SelectAlphaObjs/Selected_Emblem"), (TeamOrigin)dataHolder.Data);

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("TEAMCREATE_SELECT");
        }

        /// <summary>
        /// Shows the chosen emblem at 0.8 scale and clears both the input and teamName, so every
        /// entry to the name step starts empty.
        /// </summary>
        void RefreshTeamName()
        {
            var dataHolder = beforeSelectedObj.GetComponent<DataHolder>();

            SpriteStyles.LargeTeamLogo(Find<UISprite>("TEAMNAME/Selected_Emblem"), (TeamOrigin)dataHolder.Data);

            Find<Transform>("TEAMNAME/Selected_Emblem").localScale = new Vector3(0.8f, 0.8f, 1.0f);

            Find<UIInput>("TEAMNAME/Input").value = string.Empty;
            teamName = string.Empty;
        }

        /// <summary>
        /// Fills the finished step with the chosen team's emblem, short name and the entered team
        /// name, and plays the completion sound.
        /// </summary>
        void RefreshFinishTeamSelect()
        {
            var dataHolder = beforeSelectedObj.GetComponent<DataHolder>();
            creationComplete.Complete((TeamOrigin)dataHolder.Data);
            SpriteStyles.LargeTeamLogo(Find<UISprite>("FINISHSELECT/Selected_Emblem"), (TeamOrigin)dataHolder.Data);

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("TEAMCREATE_COMPLETE");
            Find<UILabel>("FINISHSELECT/AlphaObj/TeamOriginName").text =
                 ((TeamOrigin)dataHolder.Data).GetShortName();
            Find<UILabel>("FINISHSELECT/AlphaObj/TeamName").text = teamName;
        }

        /// <summary>
        /// Opens the scenario popup with three tutorial lines, each playing a one-shot talk
        /// animation and then a looping idle one.
        /// </summary>
        void Tutorial_1_1()
        {
            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();

            var data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_scenario_teamCreate_text01";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(data, false);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_scenario_teamCreate_text02";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(data, false);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.ment = "tutorial_scenario_teamCreate_text03";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(data, false);

            popup.AddEnd();
        }

        /// <summary>
        /// Hides both finish-step buttons so they cannot be pressed again, plays two tutorial
        /// lines, waits until the popup closes, then hands control back to LoginSceneManager.
        /// </summary>
        IEnumerator Tutorial_1_3()
        {
            Find("FINISHSELECT/SelectBtn").SetActive(false);
            Find("FINISHSELECT/TestSkipBtn").SetActive(false);

            var popup = UIManager.Instance.Popup<Tutorial_ScenarioPopup>();
            popup.Open();

            var data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.extraType = TutorialExtraType.Levelup;
            data.ment = "tutorial_scenario_teamCreate_text04";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(data, false);

            data = new Tutorial_MentData();
            data.type = TutorialMentType.Type_A;
            data.extraType = TutorialExtraType.Levelup;
            data.ment = "tutorial_scenario_teamCreate_text05";
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "NormalTalk", loop = false });
            data.naviDatas.Add(new Tutorial_SpineData { ani_name = "Idle", loop = true });
            popup.AddMent(data, false);

            popup.AddEnd();

            // Polls once per frame; TeamCreationEnd runs only after the popup is no longer active.
            while (Tutorial_ScenarioPopup.IsActive)
            {
                yield return null;
            }

            LoginSceneManager.instance.TeamCreationEnd(this);
        }

        #region NETWORK
        /// <summary>
        /// Fetches the initial players, then builds the view. A failed request stops here with
        /// nothing bound; the finally block clears Loading on every exit path.
        /// </summary>
        IEnumerator GetInitPlayerList()
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.GetTeamCreationInitPlayers())
                {
                    // Waits one frame at a time until the request reaches a final state.
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }
                    var result = req.GetResponse<InitPlayerResult>();

                    InitTeamCreationView();

                    SetTeamList();
                    SetDefaultTeamSelect();
                    SetPlayerList(result);

                    // With isSkipBeforeFade false the first argument is not used; state is still
                    // TEAMSELECT from InitState, so the team step is shown without a fade-out.
                    yield return StartCoroutine(UpdateState(TeamCreationState.PLAYERLIST, false));

                    Tutorial_1_1();
                }
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Sends the create-team request; on success it syncs all data and only then advances from
        /// the name step to the finished step.
        /// </summary>
        IEnumerator PostCreateTeam(TeamCreationParam param)
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.PostCreateTeam(param))
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    // SyncAll must complete before SetState so the finished step appears after the
                    // new team's data has been loaded.
                    yield return StartCoroutine(NPBUIManager.SyncAll(this, null));

                    SetState(true);
                }
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Moves the selection highlight to the clicked cell, refreshes the emblem and team labels,
        /// and restarts the label fade-in.
        /// </summary>
        void OnClickTeamLogo(DataEventSource source)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("COMMON_RADIO_BTN");

            if(beforeSelectedObj != null)
            {
                beforeSelectedObj.Find("Selected").SetActive(false);
            }

            // Must be assigned before RefreshSelectTeamEmblem, which reads the team from this
            // object.
            beforeSelectedObj = source.gameObject;

            RefreshSelectTeamEmblem();

            beforeSelectedObj.Find("Selected").SetActive(true);
            var dataHolder = source as DataHolder;
            var origin = (TeamOrigin)dataHolder.Data;

            Find<UILabel>("TEAMSELECT/SelectAlphaObjs/TeamNameOrigin").text = origin.GetShortName();
            NGUIUtils.Text(Find<UILabel>("TEAMSELECT/SelectAlphaObjs/HomeTown"), Localization.Get("teamCreate_sub_text01"),
                CommonData.gameData.teamOriginInfoDic[origin].homeTown);
            NGUIUtils.Text(Find<UILabel>("TEAMSELECT/SelectAlphaObjs/WinCount"), Localization.Get("teamCreate_sub_text02"),
                CommonData.gameData.teamOriginInfoDic[origin].winCount);

            // Coroutines started by name can only be stopped by name; stopping first restarts the
            // fade on each click instead of running two at once.
            StopCoroutine("PlayTeamClickEffect");
            StartCoroutine("PlayTeamClickEffect");
        }

        /// <summary>
        /// On every step except the name step this just advances. On the name step it validates the
        /// name and asks for confirmation instead.
        /// </summary>
        void OnClickNextBtn()
        {
            if(state == TeamCreationState.TEAMNAME)
            {
                // Accepts 2 to 8 characters inclusive: "AB" passes, while "A" or a nine-character
                // name shows the teamCreate_teamName_default message.
                if(string.IsNullOrEmpty(teamName) == false && teamName.Length >= 2 && teamName.Length <= 8)
                {
                    var popup = UIManager.Instance.Popup<TeamCreationConfirmPopup>();
                    var popupState = popup.Open((TeamOrigin)beforeSelectedObj.GetComponent<DataHolder>().Data, teamName);

                    // teamName and the selected team are read when OK is pressed, not when the
                    // popup opens.
                    popupState.OnOK = (p) =>
                    {
                        var param = new TeamCreationParam();
                        param.teamName = teamName;
                        param.preferedTeam = (TeamOrigin)beforeSelectedObj.GetComponent<DataHolder>().Data;
                        // A recommender auth id is attached only when SdkManager reports one.
                        if(SingletonMonoBehaviour<SdkManager>.Instance.HasOpenUrlAuthId)
                        {
                            param.recommenderAuthId = SingletonMonoBehaviour<SdkManager>.Instance.GetOpenUrlAuthId();
                        }

                        StartCoroutine(PostCreateTeam(param));
                        SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Player_Id);
                    };
                }
                else
                {
                    if (string.IsNullOrEmpty(teamName))
                    {
                        UIManager.Instance.Popup<MessagePopup>().Open("teamCreate_teamName_input");
                    }
                    else
                    {
                        UIManager.Instance.Popup<MessagePopup>().Open("teamCreate_teamName_default");
                    }
                }
            }
            else
            {
                SetState(true);
            }
        }

        void OnClickPrevBtn()
        {
            SetState(false);
        }

        /// <summary>
        /// Sends the logo-decision event and starts the closing tutorial from the finished step.
        /// </summary>
        void OnClickSelect()
        {
            SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Select_Logo_Decision);
            StartCoroutine(Tutorial_1_3());
        }

        /// <summary>
        /// Reads the name from the input's label and removes any newline from the input's value.
        /// </summary>
        void OnInputChange()
        {
            teamName = Find<UILabel>("TEAMNAME/Input/Text").text;
            if (teamName.Contains("\n"))
            {
                Find<UIInput>("TEAMNAME/Input").value = teamName.Replace("\n", string.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Picks the neighbouring step: TEAMSELECT→PLAYERLIST→TEAMNAME→FINISHSELECT going forward,
        /// the reverse going back. Going back from TEAMSELECT stays there, and going forward from
        /// FINISHSELECT stays there.
        /// </summary>
        void SetState(bool isNext)
        {
            var beforeState = state;
            if(state == TeamCreationState.TEAMSELECT)
            {
                state = isNext ? TeamCreationState.PLAYERLIST : TeamCreationState.TEAMSELECT;

                if(isNext)
                {
                    // The logo-select event is sent only when leaving the team step forward.
                    SingletonMonoBehaviour<SdkManager>.Instance.SendAdjustEvent(SdkManager.AdjustEventKey_Tutorial_Select_Logo);
                }
            }
            else if(state == TeamCreationState.PLAYERLIST)
            {
                state = isNext ? TeamCreationState.TEAMNAME : TeamCreationState.TEAMSELECT;
            }
            else if(state == TeamCreationState.TEAMNAME)
            {
                state = isNext ? TeamCreationState.FINISHSELECT : TeamCreationState.PLAYERLIST;
            }
            else
            {
                state = isNext ? TeamCreationState.FINISHSELECT : TeamCreationState.TEAMNAME;
            }

            // The previous step is passed so UpdateState can fade out its object.
            StartCoroutine(UpdateState(beforeState));
        }

        /// <summary>
        /// Fades out the previous step's object (found by the state's enum name), hides every step,
        /// then refreshes and shows the step in the current state.
        /// </summary>
        IEnumerator UpdateState(TeamCreationState beforeState, bool isSkipBeforeFade = true)
        {
            // Stops an earlier fade-out still running, so two fade-outs never overlap on quick
            // presses.
            if(fadeOutTweenRoutine != null)
            {
                StopCoroutine(fadeOutTweenRoutine);
            }

            if(isSkipBeforeFade)
            {
                yield return fadeOutTweenRoutine = StartCoroutine(PlayHideFadeOut(Find(beforeState.ToString())));
            }
            else
            {
                // Without a fade, one frame is still skipped before the steps are switched.
                yield return null;
            }

            HideAll();

            switch (state)
            {
                case TeamCreationState.TEAMSELECT:
                    RefreshSelectTeamEmblem();

                    StopCoroutine("PlayTeamListFadeIn");
                    StartCoroutine("PlayTeamListFadeIn");

                    ShowState(teamSelectObj);
                    break;
                case TeamCreationState.PLAYERLIST:
                    ShowState(playerListObj);
                    break;
                case TeamCreationState.TEAMNAME:
                    RefreshTeamName();

                    StopCoroutine("PlayTeamNameFadeIn");
                    StartCoroutine("PlayTeamNameFadeIn");

                    ShowState(teamNameObj);
                    break;
                // Any unlisted state is treated as FINISHSELECT.
                default:
                case TeamCreationState.FINISHSELECT:
                    RefreshFinishTeamSelect();

                    StopCoroutine("PlayFinishSelect");
                    StartCoroutine("PlayFinishSelect");

                    ShowState(finishSelectObj);
                    break;
            }
        }

        /// <summary>
        /// Fades the object from alpha 1 to 0 over 0.3 seconds; EffectCol is active during the fade
        /// and switched off after it.
        /// </summary>
        IEnumerator PlayHideFadeOut(GameObject hideObj)
        {
            Find("EffectCol").SetActive(true);

            // Resets an existing tween so the fade restarts from its beginning.
            if(hideObj.GetComponent<TweenAlpha>() != null)
            {
                hideObj.GetComponent<TweenAlpha>().ResetToBeginning();    
            }

            var ta = TweenAlpha.Begin(hideObj, 0.3f, 0);
            ta.from = 1;
            ta.to = 0;

            yield return new WaitForSeconds(0.3f);

            Find("EffectCol").SetActive(false);
        }

        /// <summary>
        /// Member names double as child object names, because UpdateState looks up the step to fade
        /// out with ToString().
        /// </summary>
        private enum TeamCreationState
        {
            TEAMSELECT,
            PLAYERLIST,
            TEAMNAME,
            FINISHSELECT
        }

        /// <summary>
        /// Back on the team step quits the application; on the player-list and name steps it goes
        /// back one step; on the finished step it does nothing.
        /// </summary>
        internal override void OnEscapePressed()
        {
            switch (state)
            {
                case TeamCreationState.TEAMSELECT:
                    NPBUIManager.Instance.ApplicationQuit();
                    break;
                case TeamCreationState.PLAYERLIST:
                case TeamCreationState.TEAMNAME:
                    OnClickPrevBtn();
                    break;
            }
        }

        #region Scene_Effect
        /// <summary>
        /// Each fade-in below sets alpha to 0, waits one frame, then tweens to 1 over 0.5 seconds.
        /// </summary>
        IEnumerator PlayTeamClickEffect()
        {
            Find<UIWidget>("TEAMSELECT/SelectAlphaObjs").alpha = 0;
            yield return null;

            var ta = TweenAlpha.Begin(Find("TEAMSELECT/SelectAlphaObjs"), 0.5f, 1);
            ta.from = 0;
            ta.to = 1;
        }

        IEnumerator PlayTeamListFadeIn()
        {
            Find<UIWidget>("TEAMSELECT/TeamGrid").alpha = 0;
            yield return null;

            var ta = TweenAlpha.Begin(Find("TEAMSELECT/TeamGrid"), 0.5f, 1);
            ta.from = 0;
            ta.to = 1;
        }

        /// <summary>
        /// The emblem and the input fade in together with two separate tweens.
        /// </summary>
        IEnumerator PlayTeamNameFadeIn()
        {
            Find<UISprite>("TEAMNAME/Selected_Emblem").alpha = 0;
            Find<UIWidget>("TEAMNAME/Input").alpha = 0;
            yield return null;

            var ta = TweenAlpha.Begin(Find("TEAMNAME/Selected_Emblem"), 0.5f, 1);
            ta.from = 0;
            ta.to = 1;

            var ta2 = TweenAlpha.Begin(Find("TEAMNAME/Input"), 0.5f, 1);
            ta2.from = 0;
            ta2.to = 1;
        }

        IEnumerator PlayFinishSelect()
        {
            Find<UIWidget>("FINISHSELECT/AlphaObj").alpha = 0;
            yield return null;

            var ta = TweenAlpha.Begin(Find("FINISHSELECT/AlphaObj"), 0.5f, 1);
            ta.from = 0;
            ta.to = 1;
        }
        #endregion

        #region TestAPI
        /// <summary>
        /// Debug path that advances the tutorial on the server until it is finished.
        /// </summary>
        void OnClickTestSkipBtn()
        {
            StartCoroutine(RoopTestSkipAPI());
        }

        /// <summary>
        /// Sends one step request per pass and repeats until the user's tutorialStep is FINISH; a
        /// failed request ends that pass and the loop sends another.
        /// </summary>
        IEnumerator RoopTestSkipAPI()
        {
            while (CommonData.user.tutorialStep != TutorialStep.FINISH)
            {
                yield return StartCoroutine(TestSkipAPI());
            }
        }

        IEnumerator TestSkipAPI()
        {
            try
            {
                Loading = true;

                using (var req = HttpApi.PostNextTutorialStep())
                {
                    while (!req.State.IsFinal())
                    {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK())
                    {
                        yield break;
                    }

                    // Goes home only on the request that brings the tutorial step to FINISH.
                    if (CommonData.user.tutorialStep == TutorialStep.FINISH)
                    {
                        NPBUIManager.Instance.GoToHome();
                    }
                }
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion
    }
}
