/*
 * Provides HomeAway extensions that flip the side and return its localized label.
 */
namespace BRIDEREN {
    public static class HomeAwayUtils {
        /// <summary>
        /// Every value other than AWAY maps to AWAY.
        /// </summary>
        public static HomeAway Other(this HomeAway homeAway) {
            return homeAway == HomeAway.AWAY ? HomeAway.HOME : HomeAway.AWAY;
        }

        public static string ToLocalization(this HomeAway homeAway) {
            switch (homeAway) {
                case HomeAway.AWAY:
                    return Localization.Get("ingame_ready_away");
                case HomeAway.HOME:
                    return Localization.Get("ingame_ready_home");
            }
            // Values other than AWAY and HOME get an empty label.
            return string.Empty;
        }
    }
}
