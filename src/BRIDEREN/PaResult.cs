/*
 * Describes the outcome of one plate appearance as a JSON record of codes, pitching, batting,
 * fieldings, runnings, substitutions and tactic results. Derived properties read these parts:
 * batter and pitcher IDs fall back to 0 when their part is null, RBI and runs are counted from the
 * runnings list, and the result text is built from the codes and those counts.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    public class PaResult {
        [JsonProperty("c")]
        public PaResultCode code;               // 타석 결과 코드

        [JsonProperty("n")]
        public NonPaResultCode nonPa;           // 타석이 아닌 결과 코드

        [JsonProperty("p")]
        public Pitching pitching;               // 투구

        [JsonProperty("b")]
        public Batting batting;                 // 타격

        [JsonProperty("ft"), JsonEnum(Option = JsonEnumOptions.UseAlias)]
        public FieldingTactics fieldingTactic;  // 수비 전술

        [JsonProperty("f")]
        public List<Fielding> fieldings;        // 수비

        [JsonProperty("r")]
        public List<Running> runnings;          // 주루

        [JsonProperty("s")]
        public Substitution[] substitutions;// 교체

        [JsonProperty("a")]
        public List<AllowedRun> allowedRuns;    // 실점

        [JsonProperty("m")]
        public MissionResult missionResult;     // 미션 결과

        public int er;                          // 자책점 수

        [JsonProperty("wpa")]
        public double winProbabilityAdded;      // WPA

        public long BatterId => batting == null ? 0 : batting.playerId;         // 타자
        public long PitcherId => pitching == null ? 0 : pitching.playerId;      // 투수
        public PaResultText Text => PaResultTextUtils.FromPaResult(this).Value; // 타석 결과 텍스트
        public int RBI => Running.CountRbi(runnings);                           // 타점 수
        public int R => Running.CountR(runnings);                               // 득점 수

        [JsonProperty("trs")]
        public PaTacticResult[] tacticResults;  // 전술 결과

        [JsonProperty("abb")]
        public IngameBuff additionalBatterBuff; // 추가 타자 버프

        [JsonProperty("apb")]
        public IngameBuff additionalPitcherBuff;        // 추가 투수 버프

        public string ResultText => GetResultText();    // 인게임 재생용 결과 텍스트

        /// <summary>
        /// Non plate appearance results only produce text for a stolen base, judged successful when
        /// the fieldings record no putout. Strikeouts read as looking when the batter made no
        /// swing, otherwise as swinging.
        /// </summary>
        public string GetResultText(bool batter = true) {
            if (code == PaResultCode.NONE) {
                if (nonPa == NonPaResultCode.SB)
                    return Localization.Get(Fielding.CountPO(fieldings) == 0 ? "result_normal_steel" : "result_normal_steelFail");
                return string.Empty;
            }
            if (code == PaResultCode.SO)
                return LocalizationAttribute.GetLocalizedString(batting.swing == Swing.NONE ? PaResultText.SO_LOOKING : PaResultText.SO_SWING);
            // Home runs take their text from the RBI count: 1 to 4 pick the solo, two-run,
            // three-run or full-base key, and any other count returns an empty string.
            if (code == PaResultCode.HR) {
                string key = string.Empty;
                switch (RBI) {
                case 1: key = Localization.Get("result_normal_solo");        break;
                case 2: key = Localization.Get("result_normal_tworun");      break;
                case 3: key = Localization.Get("result_normal_threerun");    break;
                case 4: key = Localization.Get("result_normal_fullBase");    break;
                }
                return key;
            }
            
            // Every remaining code uses the localized text attached to the code itself.
            return LocalizationAttribute.GetLocalizedString(code);
        }

        /// <summary>
        /// A non plate appearance result only counts as positive for a stolen base with no putout;
        /// all other results defer to the code's own rule.
        /// </summary>
        public bool IsPositiveToOffense =>
            code == PaResultCode.NONE ? (nonPa == NonPaResultCode.SB && Fielding.CountPO(fieldings) == 0) : code.IsPositiveToOffense();

        /// <summary>
        /// Indexes tacticResults by the HomeAway value, so the array must be ordered by that enum;
        /// null when there are no tactic results.
        /// </summary>
        public PaTacticResult GetTacticResult(HomeAway homeAway) =>
            tacticResults == null ? null : tacticResults[(int)homeAway];
    }
}
