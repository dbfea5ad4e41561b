using System.Collections.Generic;

namespace BRIDEREN
{
    public partial class PlayerAlbumPopup
    {
        /// <summary>
        /// Lists the player origins of the selected team and season that pass the album filter,
        /// in the order of the sort option; the ones not acquired are drawn with a cover.
        /// </summary>
        private void SetPlayerOriginList()
        {
            var list = new List<PlayerOrigin>();

            foreach (var playerOrigin in CommonData.playerOrigins.Values)
            {
                if (playerOrigin.teamOrigin != this.selectedTeamOrigin || playerOrigin.season != this.selectedSeason)
                    continue;
                if (this.filter_Album != null && !this.filter_Album.Matches(playerOrigin))
                    continue;
                list.Add(playerOrigin);
            }

            list.Sort(this.sortOption ?? new PlayerSortOption());

            this.Find<Valvador.DataHolder>("Info/PlayerList/Scroll/Data").Data = list;
        }
    }
}
