using BRIDEREN.Ingame;

namespace BRIDEREN {
    /// <summary>
    /// Score display state from the user's point of view, holding the previous and current values
    /// for animation.
    /// </summary>
    public class IngameScoreData {
        public HomeAway homeAway_My;
        public int score_My;
        public Team team_My;

        public int score_Other;
        public Team team_Other;

        public int addScore_My;
        public int addScore_Other;

        public int currentScore_My;
        public int currentScore_Other;

        public int prevScore_My;
        public int prevScore_Other;

        int playScore;

        public void InitScoreData(IngameState ingameState, GameStartDataParam startParam) {
            homeAway_My = startParam.MyHomeAway;
            // This takes a snapshot at init; later changes arrive only through UpdateScoreData.
            score_My = homeAway_My == HomeAway.AWAY ? ingameState.AwayScore : ingameState.HomeScore;
            score_Other = homeAway_My == HomeAway.AWAY ? ingameState.HomeScore : ingameState.AwayScore;
            team_My = startParam.MyTeam;
            team_Other = startParam.OtherTeam;

            currentScore_My = score_My;
            currentScore_Other = score_Other;
        }

        /// <summary>
        /// Call once per event; the prev values capture the state before the event is applied.
        /// </summary>
        public void UpdateScoreData(IngameState ingameState, IngameEvents evt) {
            int eventScore = 0;

            prevScore_My = currentScore_My;
            prevScore_Other = currentScore_Other;

            // Events other than Score1 through Score4 add nothing; a pitch that can start a play
            // begins a new run count.
            switch (evt) {
                case IngameEvents.Inplay:
                case IngameEvents.BaseOnBalls:
                case IngameEvents.HitByPitch:
                    playScore = 0;
                    break;
                case IngameEvents.Score1:
                    eventScore = 1;
                    break;
                case IngameEvents.Score2:
                    eventScore = 2;
                    break;
                case IngameEvents.Score3:
                    eventScore = 3;
                    break;
                case IngameEvents.Score4:
                    eventScore = 4;
                    break;
            }

            // Score1 to Score4 count the runs of the play so far (IngameSimulator fires Score1, then
            // Score2 as a second runner crosses), so the offense side adds only the rise since the
            // play's last Score event; a count that does not rise starts a new play. The
            // defending side's delta is reset to 0.
            int delta = eventScore > playScore ? eventScore - playScore : eventScore;
            if (eventScore > 0)
                playScore = eventScore;
            addScore_My = ingameState.Offense == homeAway_My ? delta : 0;
            addScore_Other = ingameState.Offense != homeAway_My ? delta : 0;

            currentScore_My += addScore_My;
            currentScore_Other += addScore_Other;
        }
    }
}
