/*
 * Builds the hall-of-fame screen: a row of team-origin logos across the top and a scrolling list
 * of player origins below. Each player card is covered unless its id is in the registration ids
 * fetched from the server for the selected season. Show fetches the ids for the current season and
 * passes them to Show_Info, which clears the saved filter, sort and pending registration before
 * showing the layer. Picking a team, filter or sort rebuilds the list through SetPlayerOriginList,
 * and a filter that leaves out the selected season fetches that season's ids again first.
 * Registering a player runs two popups in turn: one to pick a player, then a confirmation that
 * opens once the rewards have been fetched.
 */
using System.Collections.Generic;
using System.Linq;
using Valvador;
using UnityEngine;

namespace BRIDEREN {

    /// <summary>
    /// 명예의 전당
    /// </summary>
    public partial class HallOfFameView : UIView {

        /// <summary>
        /// Player origin ids already registered for selectedSeason. OnRender_Players checks this
        /// list to decide the cover, and a confirmed registration appends to it locally without
        /// fetching again.
        /// </summary>
        private List<long> registrationIds = new List<long>();
        private Season selectedSeason = Season.Y2019_S1;
        /// <summary>
        /// The filter and sort options stay null until their popup is first opened, and Show_Info
        /// sets them back to null, so each Show_Info starts with no saved option.
        /// </summary>
        private PlayerFilter_Album filter_Album;
        private PlayerSortOption sortOption;
        private TeamOrigin selectedTeamOrigin;

        /// <summary>
        /// Holds the pending registration between the player-picker popup and the confirmation
        /// popup. Both fields are cleared once the registration is confirmed.
        /// </summary>
        private Player registerPlayer;
        private List<Item> registerRewards;

        #region UI

        public static void Show() {
            UIManager.Instance.WaitForResponse<List<long>>(HttpApi.GetHallOfFameList(CommonData.currentSeason), (res) => {
                // The view is filled only after the response arrives, and always with the current
                // season, whatever season was viewed last time.
                UIManager.Instance.View<HallOfFameView>().Show_Info(res, CommonData.currentSeason);
            });
        }

        public void Show_Info(List<long> registrationIds, Season selectedSeason) {
            this.registrationIds = registrationIds;
            this.selectedSeason = selectedSeason;
            filter_Album = null;
            sortOption = null;
            registerPlayer = null;
            registerRewards = null;

            ShowLayer();
        }

        protected override void OnFirstShow() {
            EventDelegate.Add(this.Find<UIButton>("Title/Filter").onClick, OnClick_Filter);
            EventDelegate.Add(this.Find<UIButton>("Title/Sort").onClick, OnClick_Sort);
            EventDelegate.Add(this.Find<UIButton>("Button/BackBtn").onClick, OnClick_BackBtn);
            EventDelegate.Add(this.Find<UIButton>("Button/PlayerRegiBtn").onClick, OnClick_PlayerRegiBtn);
            EventDelegate.Add(this.Find<UIButton>("HelpBtn").onClick, OnClick_HelpBtn);

            // The team logo grid renders every logo in full and selects a team on click.
            // OnRedraw_TeamLogoBtn later updates only the highlight.
            Find<DataGridPanel>("TopInfo/Data").RenderItem = OnRender_TeamLogoBtn;
            Find<DataGridPanel>("TopInfo/Data").AddChildEventListener(new DataEvents() {
                OnClick = OnClick_TeamOrigin
            });
            
            Find<DataScrollPanel>("PlayerList/Scroll/Data").RenderItem = OnRender_Players;
            Find<DataScrollPanel>("PlayerList/Scroll/Data").AddChildEventListener(new DataEvents() {
                OnLongPress = OnLongPress_Player
            });
        }

        /// <summary>
        /// Collects every TeamOrigin value, orders them by GetSortOrder and selects the first. Each
        /// showing therefore resets the team selection to the first logo before the list is built.
        /// </summary>
        protected override void OnShow() {
            List<TeamOrigin> listTeamOrigin = new List<TeamOrigin>();

            foreach (TeamOrigin teamOrigin in System.Enum.GetValues(typeof(TeamOrigin))) {
                listTeamOrigin.Add(teamOrigin);
            }

            listTeamOrigin.Sort((x, y) => x.GetSortOrder().CompareTo(y.GetSortOrder()));

            selectedTeamOrigin = listTeamOrigin[0];

            Find<DataHolder>("TopInfo/Data").Data = listTeamOrigin;

            SetPlayerOriginList();
        }

        private System.Collections.IEnumerator Show_RegistrationPopup() {
            // Waits for the reward request to finish, so the confirmation popup opens only after
            // registerRewards has been set.
            yield return StartCoroutine(GetHallOfFameRewardInfo());

            var popup = UIManager.Instance.Popup<HF_RegistrationPopup>().Open(registerPlayer, registerRewards);

            popup.OnOK = (p) => {
                UIManager.Instance.Popup<ToastMessagePopup>().Open("HallofFame_Register_PlayerPop_Toast01");
                // On OK the id is added locally and the selected team switches to the registered
                // player's team, so the newly uncovered card is in the rebuilt list. Redraw then
                // moves the logo highlight.
                registrationIds.Add(registerPlayer.playerOriginId);
                selectedTeamOrigin = registerPlayer.PlayerOrigin.teamOrigin;

                Find<DataGridPanel>("TopInfo/Data").Redraw(OnRedraw_TeamLogoBtn);
                SetPlayerOriginList();

                registerPlayer = null;
                registerRewards = null;
            };
        }

        #endregion

        #region HTTP

        /// <summary>
        /// Polls the request every frame until it reaches a final state. The finally block clears
        /// Loading on the early yield break as well. On a server error the custom handler returns
        /// the user to home.
        /// </summary>
        private System.Collections.IEnumerator GetHallOfFameList(Season season) {
            try {
                Loading = true;

                using (var req = HttpApi.GetHallOfFameList(season)) {
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => { NPBUIManager.Instance.GoToHome(); }, false);

                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    // Replaces the registration ids for the newly chosen season, then rebuilds the
                    // list so the covers match.
                    this.registrationIds = HttpApiUtils.GetResponse<List<long>>(req);
                    SetPlayerOriginList();
                }
            }
            finally {
                Loading = false;
            }
        }

        private System.Collections.IEnumerator GetHallOfFameRewardInfo() {
            try {
                Loading = true;

                // Asks for rewards by the chosen player's id, while registration itself records
                // playerOriginId.
                using (var req = HttpApi.GetHallOfFameRewardInfo(registerPlayer.id)) {
                    HttpApiUtils.SetCustomErrorHandler(req, (r) => { NPBUIManager.Instance.GoToHome(); }, false);

                    while (!req.State.IsFinal()) {
                        yield return null;
                    }

                    if (!req.ResultState.IsOK()) {
                        yield break;
                    }

                    registerRewards = HttpApiUtils.GetResponse<List<Item>>(req);
                }
            }
            finally {
                Loading = false;
            }
        }

        #endregion

        #region Events

        private void OnRender_TeamLogoBtn(GameObject go, object value) {
            TeamOrigin teamOrigin = (TeamOrigin)value;

            SpriteStyles.SmallTeamLogo(UIUtils.Find<UISprite>(go, "Logo/Sprite"), teamOrigin, true);
            // The selected team's logo is fully opaque and every other logo is drawn at 0.3 alpha.
            UIUtils.Find<UISprite>(go, "Logo/Sprite").alpha = ((selectedTeamOrigin == teamOrigin) ? 1f : 0.3f);
        }

        private void OnRedraw_TeamLogoBtn(GameObject go, object value) {
            TeamOrigin teamOrigin = (TeamOrigin)value;

            UIUtils.Find<UISprite>(go, "Logo/Sprite").alpha = ((selectedTeamOrigin == teamOrigin) ? 1f : 0.3f);
        }

        private void OnRender_Players(GameObject go, object value) {
            PlayerOrigin p = (PlayerOrigin)value;

            UIUtils.Find<DataHolder>(go, "Info/Card").Data = p;
            SpriteStyles.PlayerGradeMark(UIUtils.Find<UISprite>(go, "Info/Grade/Sprite"), p);
            UIUtils.Find<UILabel>(go, "Name").text = p.DisplayName;
            // The cover is shown for unregistered players and hidden for registered ones.
            UIUtils.Find(go, "Info/Cover").SetActive(!registrationIds.Contains(p.playerOriginId));
        }

        private void OnClick_Filter() {
            if (filter_Album == null) {
                // Created lazily with the All filter type the first time the popup is opened.
                filter_Album = new PlayerFilter_Album(PlayerFilterType.All);
            }

            var popup = UIManager.Instance.Popup<PlayerAlbumFilterPopup>().Open(filter_Album);

            popup.OnOK = (p) => {
                filter_Album = popup.ResultParam;

                // When the filter's seasons no longer include the viewed season, the first listed
                // season becomes selected and its ids are fetched, and that fetch rebuilds the
                // list. Otherwise the current ids stay valid and only the list is rebuilt.
                if (filter_Album.seasons.Contains(selectedSeason) == false) {
                    selectedSeason = filter_Album.seasons[0];
                    StartCoroutine(GetHallOfFameList(selectedSeason));
                }
                else {
                    SetPlayerOriginList();
                }
            };
        }

        private void OnClick_Sort() {
            if (sortOption == null) {
                // Created on first use, with Level and CreateTime turned off as sort fields for
                // this list.
                sortOption = new PlayerSortOption();
                sortOption.disableSortField.Add(PlayerSortField.Level);
                sortOption.disableSortField.Add(PlayerSortField.CreateTime);
            }

            var popup = UIManager.Instance.Popup<PlayerSortPopup>().Open(sortOption);

            popup.OnOK = (p) => {
                sortOption = popup.ResultParam;

                SetPlayerOriginList();
            };
        }

        private void OnClick_BackBtn() {
            UIManager.Instance.View<PlayerManagementView>().Show();
        }

        private void OnClick_PlayerRegiBtn() {
            // Clears any earlier pick and passes the current registration ids to the picker popup.
            registerPlayer = null;
            var popup = UIManager.Instance.Popup<HF_RegistrationPlayerPopup>().Open(registrationIds);

            popup.OnOK = (p) => {
                registerPlayer = (Player)p.ResultParam;
                StartCoroutine(Show_RegistrationPopup());
            };
        }

        private void OnClick_HelpBtn() {
            HF_RewardNoticePopup.Open();
        }

        private void OnClick_TeamOrigin(DataEventSource source) {
            var holder = source as DataHolder;
            TeamOrigin teamOrigin = (TeamOrigin)holder.Data;

            // Clicking the team that is already selected does nothing, so the grid and list are
            // not rebuilt.
            if (selectedTeamOrigin != teamOrigin) {
                selectedTeamOrigin = teamOrigin;
                Find<DataGridPanel>("TopInfo/Data").Redraw(OnRedraw_TeamLogoBtn);
                SetPlayerOriginList();
            }
        }

        private void OnLongPress_Player(DataEventSource source) {
            var holder = source as DataHolder;
            var p = (PlayerOrigin)holder.Data;

            UIManager.Instance.Popup<PlayerBigCardPopup>().Open(p);
        }

        #endregion
    }
}
