/*
 * Runs the lineup screen, which switches among three child panels (lineup, substitution, batting
 * order) that share one LineupDataHolder. The static ShowLineup posts a lineup request and stores
 * the response, tab and previous state in static fields. It then shows the already loaded view or
 * loads the "Lineup" level, and Show() later consumes that stored data. Show(type, response, ...)
 * initializes the holder and each panel before showing the layer. While enabled, the instance is
 * kept in a static field so other code can query dirty state, player stats or a player's lineup
 * type through the static helpers.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class LineupView : UIView
    {
        /// <summary>
        /// Picks which child panel is active and decides how the escape key behaves.
        /// </summary>
        enum ViewStateType
        {
            Lineup,
            Substitution,
            BattingOrder
        }

        [SerializeField]
        LineupView_Lineup lineupState = null;

        [SerializeField]
        LineupView_Substitution substitutionState = null;

        [SerializeField]
        LineupView_BattingOrder battingOrderState = null;

        /// <summary>
        /// Looks up the holder component on the same GameObject on first access and caches it in
        /// the field.
        /// </summary>
        public LineupDataHolder LineupDataHolder
        {
            get { return lineupDataHolder ?? (lineupDataHolder = gameObject.GetComponent<LineupDataHolder>()); }
        }

        public Lineup Lineup { get { return lineupDataHolder.Lineup; } }
        public LineupType LineupType { get { return lineupDataHolder.LineupType; } }
        public LineupBuilder Builder { get { return lineupDataHolder.Builder; } }

        /// <summary>
        /// Pending data from ShowLineup, read once by Show(); the response is cleared after use so
        /// a later Show() does not reapply it.
        /// </summary>
        static LineupType loadedLineupType = LineupType.STAR_CHALLENGE;
        static LineupRespone loadedLineupRespone;
        /// <summary>
        /// Set while this layer is enabled and cleared when it is disabled; every static query
        /// returns false or null while it is null.
        /// </summary>
        static LineupView activeInstance;

        static LineupView_Lineup.Tab loadedlineupViewTab;
        static LineupPrevState loadedPrevState;

        LineupDataHolder lineupDataHolder;
        LineupBuilder prevBuilder;
        /// <summary>
        /// Set once the user agrees to discard changes, so later discard checks stop prompting;
        /// each Show resets it.
        /// </summary>
        bool discarded;

        LineupRespone respone;
        ViewStateType lineupViewType;
        LineupPrevState prevState;

        public static void ShowLineup(LineupPrevState prevState = LineupPrevState.None)
        {
            ShowLineup(LineupType.STAR_CHALLENGE, prevState);
        }

        public static void ShowLineup(LineupType lineupType, LineupPrevState prevState = LineupPrevState.None, LineupView_Lineup.Tab lineupViewTab = LineupView_Lineup.Tab.Fielder)
        {
            // The callback runs only after the response arrives, so the static fields are filled
            // before Show() reads them, either directly or after the level loads.
            UIManager.Instance.WaitForResponse<LineupRespone>(HttpApi.PostLineup(lineupType), (res) =>
            {
                loadedLineupType = lineupType;
                loadedlineupViewTab = lineupViewTab;
                loadedPrevState = prevState;
                loadedLineupRespone = res;

                if (UIManager.Instance.IsViewLoaded<LineupView>())
                    UIManager.Instance.View<LineupView>().Show();
                else
                    UIManager.Instance.LoadLevel("Lineup");
            });
        }

        public void Show()
        {
            // Uses the pending response when there is one; otherwise fetches the default
            // STAR_CHALLENGE lineup through the coroutine.
            if (loadedLineupRespone != null)
            {
                Show(loadedLineupType, loadedLineupRespone, loadedPrevState, loadedlineupViewTab);
                loadedLineupRespone = null;
            }
            else
            {
                Show(LineupType.STAR_CHALLENGE);
            }
        }

        public void Show(LineupType lineupType)
        {
            // The coroutine is started on UIManager.Instance, so that object owns it rather than
            // this view.
            UIManager.Instance.StartCoroutine(LoadLineup(lineupType));
        }

        public void Show(LineupType lineupType, LineupRespone respone, LineupPrevState prevState = LineupPrevState.None, LineupView_Lineup.Tab lineupViewTab = LineupView_Lineup.Tab.Fielder)
        {
            this.respone = respone;
            this.prevState = prevState;
            discarded = false;

            // The holder is initialized and given the server lineup before a builder is created
            // from it.
            LineupDataHolder.Initialize(CommonData.team, lineupType);
            LineupDataHolder.SetLineup(respone.lineup);

            // A separate LineupBuilder, constructed from the holder's builder, is passed to the
            // lineup panel along with the holder.
            prevBuilder = new LineupBuilder(LineupDataHolder.CreateBuilder());

            // All panels are initialized before ShowLayer and the state switch, so each has its
            // holder when its Show_Info runs.
            lineupState.Initialize(LineupDataHolder, prevBuilder, prevState, lineupViewTab);
            substitutionState.Initialize(LineupDataHolder);
            battingOrderState.Initialize(LineupDataHolder);

            ShowLayer();
            SetLineupViewState(ViewStateType.Lineup);
        }

        protected override void OnEnableLayer()
        {
            activeInstance = this;
        }

        protected override void OnDisableLayer()
        {
            activeInstance = null;
        }

        protected override void OnFirstShow()
        {
            // Wired once: the lineup panel can open the substitution or batting order panel, and
            // both of those return to the lineup panel.
            lineupState.onChangeSubstitutionView = OnChangeSubstitutionView;
            lineupState.onChangeBattingOrderView = OnChangeBattingOrderView;
            substitutionState.onChangeLineupView = OnChangeLineupView;
            battingOrderState.onChangeLineupView = OnChangeLineupView;
        }

        protected override void OnShow()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(BgmKey, false);

            // Maps the lineup type to a background texture; any type not listed falls back to
            // background_017.
            string bgTextureName = string.Empty;
            switch (LineupDataHolder.LineupType)
            {
                case LineupType.STAR_CHALLENGE:
                    {
                        bgTextureName = "background_002";
                        break;
                    }
                case LineupType.NATIONAL_BATTLE:
                    {
                        bgTextureName = "background_018";
                        break;
                    }
                case LineupType.OFFICIAL_LEAGUE:
                    {
                        bgTextureName = "background_016";
                        break;
                    }
                default:
                    {
                        bgTextureName = "background_017";
                        break;
                    }
            }
            Find<TextureAssetLoader>("BG").AssetName = bgTextureName;
            Find<TextureAssetLoader>("BG").Reload();
            // Runs on every show, so the skill change popup appears whenever the current response
            // carries earlier skills.
            CheckChangeOrderSkillInfo();
        }

        void SetLineupViewState(ViewStateType type, LineupPlayer selectedPlayer = null)
        {
            lineupViewType = type;
            // Exactly one panel stays active, because the three comparisons exclude each other.
            lineupState.gameObject.SetActive(type == ViewStateType.Lineup);
            substitutionState.gameObject.SetActive(type == ViewStateType.Substitution);
            battingOrderState.gameObject.SetActive(type == ViewStateType.BattingOrder);

            switch (lineupViewType)
            {
                case ViewStateType.Lineup:
                    {
                        lineupState.Show_Info();
                        break;
                    }
                case ViewStateType.Substitution:
                    {
                        // The substitution panel is activated either way, but its info is
                        // refreshed only when a player was passed in.
                        if (selectedPlayer != null)
                        {
                            substitutionState.Show_Info(selectedPlayer);
                        }
                        break;
                    }
                case ViewStateType.BattingOrder:
                    {
                        battingOrderState.Show_Info();
                        break;
                    }
            }
        }

        void CheckChangeOrderSkillInfo()
        {
            if (respone.beforeLineupSkills != null)
            {
                UIManager.Instance.Popup<LineupChangeInfoPopup>().Open(respone.beforeLineupSkills, respone.beforeTeamPower, lineupDataHolder.Builder, lineupDataHolder.LineupType);
            }
        }

        /// <summary>
        /// Returns true when it opened a confirmation popup, which means the caller must not run
        /// action itself; action then runs only on Yes, after the view is marked discarded. Returns
        /// false when no view is active, nothing changed, or the changes were already discarded,
        /// and the caller proceeds.
        /// </summary>
        public static bool ConfirmDiscard(System.Action action)
        {
            if (activeInstance != null)
            {
                var isDataChanged = activeInstance.LineupDataHolder.IsDirty;
                if (isDataChanged && !activeInstance.discarded)
                {
                    var state = NPBUIManager.Instance.MessagePopup.Open("info_popup_lineup_continue", PopupResults.No | PopupResults.Yes);
                    state.OnYes = (p) =>
                    {
                        activeInstance.discarded = true;
                        action();
                    };
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the active lineup's type only when the player id is found in its builder; a
        /// player outside the lineup yields null.
        /// </summary>
        public static LineupType? GetPlayerLineupType(long playerId)
        {
            if (activeInstance != null)
            {
                if (activeInstance.Builder != null)
                {
                    var lineupPlayer = activeInstance.Builder.GetPlayer(playerId);
                    if (lineupPlayer != null)
                    {
                        return activeInstance.LineupType;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lets other code return the active view to the lineup panel, which re-runs its Show_Info.
        /// </summary>
        public static void OnChangeOrder()
        {
            if (activeInstance != null)
            {
                activeInstance.SetLineupViewState(ViewStateType.Lineup);
            }
        }

        /// <summary>
        /// True only for unsaved changes that the user has not agreed to discard.
        /// </summary>
        public static bool LineupIsDirty()
        {
            if (activeInstance != null)
            {
                return activeInstance.LineupDataHolder.IsDirty && !activeInstance.discarded;
            }
            return false;
        }

        public static Dictionary<long, PlayerStats> GetLineupPlayerStats()
        {
            if (activeInstance != null)
            {
                return activeInstance.respone.playerStats;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no view is active, the response has no stats map, or the id is absent.
        /// </summary>
        public static PlayerStats GetPlayerStats(long playerId)
        {
            if (activeInstance != null)
            {
                PlayerStats playerStats;
                if (activeInstance.respone.playerStats != null &&
                    activeInstance.respone.playerStats.TryGetValue(playerId, out playerStats))
                {
                    return playerStats;
                }
            }

            return null;
        }

        IEnumerator LoadLineup(LineupType lineupType)
        {
            // The finally block clears Loading whether the request succeeds, fails or the
            // coroutine stops early.
            try
            {
                Loading = true;
                yield return null;

                using (var req = HttpApi.PostLineup(lineupType))
                {
                    // On a request error the custom handler sends the user home instead of showing
                    // the lineup.
                    HttpApiUtils.SetCustomErrorHandler(req, r =>
                    {
                        NPBUIManager.Instance.GoToHome();
                    });

                    // Polls once per frame until the request reaches a final state.
                    while (!req.State.IsFinal())
                        yield return null;

                    // A failed result ends the coroutine without showing anything; the using block
                    // still disposes the request.
                    if (!req.ResultState.IsOK())
                        yield break;

                    Show(lineupType, HttpApiUtils.GetResponse<LineupRespone>(req));
                }
            }
            finally {
                Loading = false;
            }
        }

        void OnChangeSubstitutionView(LineupPlayer selectedPlayer)
        {
            SetLineupViewState(ViewStateType.Substitution, selectedPlayer);
        }

        void OnChangeLineupView()
        {
            SetLineupViewState(ViewStateType.Lineup);
        }

        void OnChangeBattingOrderView()
        {
            SetLineupViewState(ViewStateType.BattingOrder);
        }

        internal override void OnEscapePressed()
        {
            switch(lineupViewType)
            {
                case ViewStateType.Lineup:
                    // While a position change is selected, escape re-enters the Lineup state,
                    // which re-runs lineupState.Show_Info, instead of pressing back.
                    if (lineupState.SelectedChangePosition)
                        SetLineupViewState(ViewStateType.Lineup);
                    else
                        lineupState.OnClick_BackBtn();
                    break;
                case ViewStateType.Substitution:
                // Both secondary panels return to the lineup panel on escape.
                case ViewStateType.BattingOrder:
                    SetLineupViewState(ViewStateType.Lineup);
                    break;
            }
        }
    }
}
