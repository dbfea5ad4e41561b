using System.Collections.Generic;
using Valvador;

namespace BRIDEREN {

    public partial class HallOfFameView {

        /// <summary>
        /// Lists the player origins of the selected team and season that pass the album filter,
        /// in the order of the sort option. Anonymous origins are left out, because they can never
        /// be registered (HF_RegistrationPlayerPopup skips them).
        /// </summary>
        private void SetPlayerOriginList() {
            List<PlayerOrigin> list = new List<PlayerOrigin>();

            foreach (PlayerOrigin p in CommonData.playerOrigins.Values) {
                if (p.teamOrigin != selectedTeamOrigin || p.season != selectedSeason || p.IsAnonymous) {
                    continue;
                }
                if (filter_Album != null && !filter_Album.Matches(p)) {
                    continue;
                }
                list.Add(p);
            }

            list.Sort(sortOption ?? new PlayerSortOption());

            Find<DataHolder>("PlayerList/Scroll/Data").Data = list;
        }
    }
}
