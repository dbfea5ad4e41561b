/*
 * Album of player origins with owned ones marked. The static Open fetches the player's acquired
 * origin ids over HTTP and opens the popup with them. The instance Open resets filter and sort to
 * null, so the next button click builds fresh defaults. When shown, the popup lists every team
 * origin by sort order as logo buttons, selects the first and calls SetPlayerOriginList. Changing
 * the team, the filter's OK or the sort's OK calls it again. Long-pressing a card opens its
 * big-card popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvador;

namespace BRIDEREN
{
    public partial class PlayerAlbumPopup : Valvador.NGUIPopup
    {
        private PlayerFilter_Album filter_Album;
        private PlayerSortOption sortOption;
        /// <summary>
        /// Origin ids owned by the player; cards whose id is missing here are drawn with a cover.
        /// </summary>
        private List<long> acquirePlayerOriginIds = new List<long>();
        private TeamOrigin selectedTeamOrigin;
        private Season selectedSeason = Season.Y2019_S1;

        public PlayerAlbumPopup()
        { }

        public static void Open()
        {
            Valvador.UIManager.Instance.WaitForResponse<List<long>>(HttpApi.GetAcuirePlayerOrigins(),
                res =>
                {      
                    Valvador.UIManager.Instance.Popup<PlayerAlbumPopup>().Open(res);
                });
        }

        public Valvador.PopupState Open(List<long> acquirePlayerOriginIds)
        {
            this.acquirePlayerOriginIds = acquirePlayerOriginIds;
            this.filter_Album = null;
            this.sortOption = null;
            // The season comes from CommonData each time the popup opens; the filter's OK replaces
            // it later.
            selectedSeason = CommonData.currentSeason;

            return this.ShowPopup();
        }

        protected override void OnFirstShow()
        {
            EventDelegate.Add(this.Find<UIButton>("Info/Filter").onClick, this.OnClick_Filter);
            EventDelegate.Add(this.Find<UIButton>("Info/Sort").onClick, this.OnClick_Sort);

            this.Find<Valvador.DataGridPanel>("Info/TopInfo/Data").RenderItem = this.OnRender_TeamLogoBtn;
            this.Find<Valvador.DataGridPanel>("Info/TopInfo/Data").AddChildEventListener(new Valvador.DataEvents
            {
                OnClick = this.OnClick_TeamOrigin
            });
            this.Find<Valvador.DataScrollPanel>("Info/PlayerList/Scroll/Data").RenderItem = this.OnRender_Players;
            this.Find<Valvador.DataScrollPanel>("Info/PlayerList/Scroll/Data").AddChildEventListener(new Valvador.DataEvents
            {
                OnLongPress = this.OnLongPress_Player,
            });
        }

        protected override void OnShow()
        {
            var teamOrigins = new List<TeamOrigin>();

            foreach (TeamOrigin teamOrigin in System.Enum.GetValues(typeof(TeamOrigin)))
                teamOrigins.Add(teamOrigin);

            // 순서 정렬
            teamOrigins.Sort((x, y) => x.GetSortOrder().CompareTo(y.GetSortOrder()));

            // 기본값 설정
            this.selectedTeamOrigin = teamOrigins[0];
            
            // 드로우
            this.Find<Valvador.DataHolder>("Info/TopInfo/Data").Data = teamOrigins;

            this.SetPlayerOriginList();
        }

        private void OnRender_TeamLogoBtn(GameObject go, object value)
        {
            var teamOrigin = (TeamOrigin)value;

            go.Find<UISprite>("Logo/Sprite").SmallTeamLogo(teamOrigin);
            // The selected team's logo is fully opaque and the others are drawn at 0.3 alpha.
            go.Find<UISprite>("Logo/Sprite").alpha = (this.selectedTeamOrigin == teamOrigin ? 1 : 0.3f);
        }

        /// <summary>
        /// Updates only the alpha, so a change of team restyles the logos without reloading their
        /// sprites.
        /// </summary>
        private void OnRedraw_TeamLogoBtn(GameObject go, object value)
        {
            var teamOrigin = (TeamOrigin)value;

            go.Find<UISprite>("Logo/Sprite").alpha = (this.selectedTeamOrigin == teamOrigin ? 1 : 0.3f);
        }

        private void OnRender_Players(GameObject go, object value)
        {
            PlayerOrigin player = (PlayerOrigin)value;

            go.Find<Valvador.DataHolder>("Info/Card").Data = player;

            go.Find<UISprite>("Info/Grade/Sprite").PlayerGradeMark(player);
            go.Find<UILabel>("Name").text = player.DisplayName;
            // The Contains check is a linear scan over the owned id list for each rendered card.
            go.Find("Info/Cover").SetActive(!acquirePlayerOriginIds.Contains(player.playerOriginId));
        }

        private void OnClick_Filter()
        {
            if (this.filter_Album == null)
            {
                // 첫오픈은 전체로 셋팅
                this.filter_Album = new PlayerFilter_Album(PlayerFilterType.All);
            }

            var popup = Valvador.UIManager.Instance.Popup<PlayerAlbumFilterPopup>().Open(this.filter_Album);
            popup.OnOK = p =>
            {
                this.filter_Album = popup.ResultParam;
                // The album shows a single season, so only the first season from the chosen filter
                // is used.
                selectedSeason = filter_Album.seasons[0];
                this.SetPlayerOriginList();
            };
        }

        private void OnClick_Sort()
        {
            if (this.sortOption == null)
            {
                // 첫오픈은 기본 정렬로
                this.sortOption = new PlayerSortOption();

                // The default sort turns off Level and CreateTime; these are kept only because
                // sortOption persists until the next Open.
                this.sortOption.disableSortField.Add(PlayerSortField.Level);
                this.sortOption.disableSortField.Add(PlayerSortField.CreateTime);
            }

            var popup = Valvador.UIManager.Instance.Popup<PlayerSortPopup>().Open(this.sortOption);
            popup.OnOK = p =>
            {
                this.sortOption = popup.ResultParam;
                this.SetPlayerOriginList();
            };
        }

        private void OnClick_TeamOrigin(Valvador.DataEventSource source)
        {
            var button = source as Valvador.DataHolder;

            var teamOrigin = (TeamOrigin)button.Data;

            // Clicking the team that is already selected redraws and reloads nothing.
            if (this.selectedTeamOrigin != teamOrigin)
            {
                this.selectedTeamOrigin = teamOrigin;

                this.Find<Valvador.DataGridPanel>("Info/TopInfo/Data").Redraw(this.OnRedraw_TeamLogoBtn);
                this.SetPlayerOriginList();
            }
        }

        private void OnLongPress_Player(Valvador.DataEventSource source)
        {
            var button = source as Valvador.DataHolder;
            var playerOrigin = (PlayerOrigin)button.Data;

            Valvador.UIManager.Instance.Popup<PlayerBigCardPopup>().Open(playerOrigin);
        }
    }
}
