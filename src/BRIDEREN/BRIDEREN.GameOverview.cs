/*
 * Holds pre-game data for both teams, stored as home and away in JSON, and presents it from the
 * local user's side. Every My and Other property branches on IsMyTeamAway, which compares the
 * logged-in user's id with the away team's userId. When the ids differ, including when the user is
 * on neither team, the home side is treated as the user's own. The getters read awayTeam and
 * CommonData.user on every access, so both must be set before any of these properties is used.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    public class GameOverview {
        [JsonProperty("htm")]
        public Team homeTeam;
        [JsonProperty("hsp")]
        public Player homeTeamPitcher;
        [JsonProperty("hbp")]
        public int homeBatterPower;
        [JsonProperty("hpp")]
        public int homePitcherPower;
        [JsonProperty("hap")]
        public int homeAddedPower;
        [JsonProperty("atm")]
        public Team awayTeam;
        [JsonProperty("asp")]
        public Player awayTeamPitcher;
        [JsonProperty("abp")]
        public int awayBatterPower;
        [JsonProperty("app")]
        public int awayPitcherPower;
        [JsonProperty("aap")]
        public int awayAddedPower;
        [JsonProperty("bcs")]
        public int ballCost;
        [JsonProperty("gcc")]
        public int gameCompleteItemCount;
        [JsonProperty("bpt")]
        public int? bingoPoint;
        [JsonProperty("mev")]
        public List<ModeEvent> modeEvents;

        /// <summary>
        /// This is re-evaluated on each access and never cached, so a change to CommonData.user
        /// switches every paired property at once.
        /// </summary>
        private bool IsMyTeamAway {
            get { return CommonData.user.id == awayTeam.userId; }
        }

        public Team MyTeam {
            get { return IsMyTeamAway ? awayTeam : homeTeam; }
        }

        public HomeAway MyTeamHomeAway {
            get { return IsMyTeamAway ? HomeAway.AWAY : HomeAway.HOME; }
        }

        public Player MyStartPitcher {
            get { return IsMyTeamAway ? awayTeamPitcher : homeTeamPitcher; }
        }

        public int MyBatterPower {
            get { return IsMyTeamAway ? awayBatterPower : homeBatterPower; }
        }

        public int MyPitcherPower {
            get { return IsMyTeamAway ? awayPitcherPower : homePitcherPower; }
        }

        public int MyAddedPower {
            get { return IsMyTeamAway ? awayAddedPower : homeAddedPower; }
        }

        public Team OtherTeam {
            get { return IsMyTeamAway ? homeTeam : awayTeam; }
        }

        public HomeAway OtherTeamHomeAway {
            get { return IsMyTeamAway ? HomeAway.HOME : HomeAway.AWAY; }
        }

        public Player OtherStartPitcher {
            get { return IsMyTeamAway ? homeTeamPitcher : awayTeamPitcher; }
        }

        public int OtherBatterPower {
            get { return IsMyTeamAway ? homeBatterPower : awayBatterPower; }
        }

        public int OtherPitcherPower {
            get { return IsMyTeamAway ? homePitcherPower : awayPitcherPower; }
        }

        public int OtherAddedPower {
            get { return IsMyTeamAway ? homeAddedPower : awayAddedPower; }
        }

        /// <summary>
        /// True when the opposing team's aiPower is above zero; zero or a negative value counts as
        /// a human opponent.
        /// </summary>
        public bool OtherTeamAI {
            get { return IsMyTeamAway ? homeTeam.aiPower > 0 : awayTeam.aiPower > 0; }
        }
    }
}
