using Valvador.LitJson;

namespace BRIDEREN
{
    public class OfficialLeagueTacticsOverview
    {
        /// <summary>
        /// Each property below dereferences awayTeam, and the team-based ones also dereference the
        /// chosen Team.
        /// </summary>
        [JsonProperty("htm")] public Team homeTeam;
        [JsonProperty("atm")] public Team awayTeam;
        [JsonProperty("hsk")] public int homeSteak;
        [JsonProperty("ask")] public int awaySteak;
        [JsonProperty("hrk")] public int homeRanking;
        [JsonProperty("ark")] public int awayRanking;
        [JsonProperty("hwc")] public int homeWinCount;
        [JsonProperty("awc")] public int awayWinCount;
        [JsonProperty("hlc")] public int homeLoseCount;
        [JsonProperty("alc")] public int awayLoseCount;
        [JsonProperty("hdc")] public int homeDrawCount;
        [JsonProperty("adc")] public int awayDrawCount;
        [JsonProperty("htb")] public double homeTeamBa;
        [JsonProperty("atb")] public double awayTeamBa;
        [JsonProperty("hte")] public double homeTeamEra;
        [JsonProperty("ate")] public double awayTeamEra;
        /// <summary>
        /// For the Against* averages and ERAs, a negative value is shown as "-" by the
        /// MyTeamAgainst* and OtherTeamAgainst* properties.
        /// </summary>
        [JsonProperty("hai")] public bool homeAi;
        [JsonProperty("hawn")] public int homeAgainstWin;
        [JsonProperty("hadr")] public int homeAgainstDraw;
        [JsonProperty("hals")] public int homeAgainstLose;
        [JsonProperty("haba")] public double homeAgainstBa;
        [JsonProperty("haer")] public double homeAgainstEra;
        [JsonProperty("aai")] public bool awayAi;
        [JsonProperty("aawn")] public int awayAgainstWin;
        [JsonProperty("aadr")] public int awayAgainstDraw;
        [JsonProperty("aals")] public int awayAgainstLose;
        [JsonProperty("aaba")] public double awayAgainstBa;
        [JsonProperty("aaer")] public double awayAgainstEra;

        public HomeAway MyTeamHomeAway
        {
            get { return CommonData.user.id == awayTeam.userId ? HomeAway.AWAY : HomeAway.HOME; }
        }

        public TeamOrigin MyTeamOrigin
        {
            get { return CommonData.user.id == awayTeam.userId ? awayTeam.preferedTeam.Value : homeTeam.preferedTeam.Value; }
        }

        /// <summary>
        /// Formats GetTeamPower for the official league lineup with N0, which groups thousands by
        /// the current culture; for example, 12345 gives 12,345 under an English culture.
        /// </summary>
        public string MyTeamTP
        {
            get { return CommonData.user.id == awayTeam.userId ? awayTeam.GetTeamPower(LineupType.OFFICIAL_LEAGUE).ToString("N0") : homeTeam.GetTeamPower(LineupType.OFFICIAL_LEAGUE).ToString("N0"); }
        }

        public string MyTeamName
        {
            get { return CommonData.user.id == awayTeam.userId ? awayTeam.name : homeTeam.name; }
        }

        public int MyTeamSteak
        {
            get { return CommonData.user.id == awayTeam.userId ? awaySteak : homeSteak; }
        }

        public string MyTeamRank
        {
            get { return CommonData.user.id == awayTeam.userId ? awayRanking.ToString() : homeRanking.ToString(); }
        }

        /// <summary>
        /// The localized template receives wins, losses and draws in that order, so its
        /// placeholders must follow that order.
        /// </summary>
        public string MyTeamResult
        {
            get { return CommonData.user.id == awayTeam.userId ? string.Format(Localization.Get("League_gameInfo_common_text02"), awayWinCount, awayLoseCount, awayDrawCount) : string.Format(Localization.Get("League_gameInfo_common_text02"), homeWinCount, homeLoseCount, homeDrawCount); }
        }

        /// <summary>
        /// F3 rounds to three decimals (0.2857 gives 0.286); the ERA properties use F2 (3.456 gives
        /// 3.46).
        /// </summary>
        public string MyTeamBA
        {
            get { return CommonData.user.id == awayTeam.userId ? awayTeamBa.ToString("F3") : homeTeamBa.ToString("F3"); }
        }

        public string MyTeamERA
        {
            get { return CommonData.user.id == awayTeam.userId ? awayTeamEra.ToString("F2") : homeTeamEra.ToString("F2"); }
        }

        public string MyTeamAgainstResult
        {
            get { return CommonData.user.id == awayTeam.userId ? string.Format(Localization.Get("League_gameInfo_common_text02"), awayAgainstWin, awayAgainstLose, awayAgainstDraw) : string.Format(Localization.Get("League_gameInfo_common_text02"), homeAgainstWin, homeAgainstLose, homeAgainstDraw); }
        }

        public string MyTeamAgainstBA
        {
            // The chosen side's value is tested before formatting, so a negative figure prints "-"
            // instead of a number.
            get { return CommonData.user.id == awayTeam.userId ? (awayAgainstBa >= 0 ? awayAgainstBa.ToString("F3") : "-") : (homeAgainstBa >= 0 ? homeAgainstBa.ToString("F3") : "-"); }
        }

        public string MyTeamAgainstERA
        {
            get { return CommonData.user.id == awayTeam.userId ? (awayAgainstEra >= 0 ? awayAgainstEra.ToString("F2") : "-") : (homeAgainstEra >= 0 ? homeAgainstEra.ToString("F2") : "-"); }
        }

        /// <summary>
        /// Derived from MyTeamHomeAway through HomeAwayUtils.Other rather than by its own user id
        /// check.
        /// </summary>
        public HomeAway OtherTeamHomeAway
        {
            get { return HomeAwayUtils.Other(MyTeamHomeAway); }
        }

        /// <summary>
        /// Mirrors MyTeamOrigin with the sides swapped; the remaining Other* properties mirror
        /// their My* counterparts the same way.
        /// </summary>
        public TeamOrigin OtherTeamOrigin
        {
            get { return CommonData.user.id == awayTeam.userId ? homeTeam.preferedTeam.Value : awayTeam.preferedTeam.Value; }
        }

        public string OtherTeamTP
        {
            get { return CommonData.user.id == awayTeam.userId ? homeTeam.GetTeamPower(LineupType.OFFICIAL_LEAGUE).ToString("N0") : awayTeam.GetTeamPower(LineupType.OFFICIAL_LEAGUE).ToString("N0"); }
        }

        public string OtherTeamName
        {
            get { return CommonData.user.id == awayTeam.userId ? homeTeam.name : awayTeam.name; }
        }

        public int OtherTeamSteak
        {
            get { return CommonData.user.id == awayTeam.userId ? homeSteak : awaySteak; }
        }

        public string OtherTeamRank
        {
            get { return CommonData.user.id == awayTeam.userId ? homeRanking.ToString() : awayRanking.ToString(); }
        }

        public string OtherTeamResult
        {
            get { return CommonData.user.id == awayTeam.userId ? string.Format(Localization.Get("League_gameInfo_common_text02"), homeWinCount, homeLoseCount, homeDrawCount) : string.Format(Localization.Get("League_gameInfo_common_text02"), awayWinCount, awayLoseCount, awayDrawCount); }
        }

        public string OtherTeamBA
        {
            get { return CommonData.user.id == awayTeam.userId ? homeTeamBa.ToString("F3") : awayTeamBa.ToString("F3"); }
        }

        public string OtherTeamERA
        {
            get { return CommonData.user.id == awayTeam.userId ? homeTeamEra.ToString("F2") : awayTeamEra.ToString("F2"); }
        }

        public string OtherTeamAgainstResult
        {
            get { return CommonData.user.id == awayTeam.userId ? string.Format(Localization.Get("League_gameInfo_common_text02"), homeAgainstWin, homeAgainstLose, homeAgainstDraw) : string.Format(Localization.Get("League_gameInfo_common_text02"), awayAgainstWin, awayAgainstLose, awayAgainstDraw); }
        }

        public string OtherTeamAgainstBA
        {
            get { return CommonData.user.id == awayTeam.userId ? (homeAgainstBa >= 0 ? homeAgainstBa.ToString("F3") : "-") : (awayAgainstBa >= 0 ? awayAgainstBa.ToString("F3") : "-"); }
        }

        public string OtherTeamAgainstERA
        {
            get { return CommonData.user.id == awayTeam.userId ? (homeAgainstEra >= 0 ? homeAgainstEra.ToString("F2") : "-") : (awayAgainstEra >= 0 ? awayAgainstEra.ToString("F2") : "-"); }
        }
    }
}
