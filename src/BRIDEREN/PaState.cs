using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {
    /// <summary>
    /// Base-out and score state before a plate appearance; batters, scores and interruptions are
    /// indexed by HomeAway.
    /// </summary>
    public class PaState {
        [JsonProperty("i")]
        public int inning;              // 이닝

        [JsonProperty("t")]
        public HomeAway offense;        // 공격 팀

        [JsonProperty("n")]
        public int inningPaNum;         // 이닝 내 타석 번호

        [JsonProperty("o")]
        public int outs;                // 아웃 카운트

        [JsonProperty("r")]
        public int[] runners;           // 주자

        [JsonProperty("b")]
        public int[] batters;           // 타자

        [JsonProperty("s")]
        public int[] scores;            // 득점

        [JsonProperty("we")]
        public double winExpectancy;    // 승리 기대 확률

        [JsonProperty("li")]
        public double leverageIndex;    // Leverage Index

        [JsonProperty("its")]
        public PaInterruption[] interruptions;  // 전술

        [JsonProperty("bbu")]
        public List<IngameBuff> batterBuff;     // 타자 버프

        [JsonProperty("bca")]
        public bool batterCharacteristicActive; // 타자 특색 발동 여부

        [JsonProperty("pbu")]
        public List<IngameBuff> pitcherBuff;    // 투수 버프

        [JsonProperty("pca")]
        public bool pitcherCharacteristicActive;// 투수 특색 발동 여부

        /// <summary>
        /// Defaults to 100 so the pitcher shows full health when the key is absent.
        /// </summary>
        [JsonProperty("php")]
        public double pitcherHealthPct = 100;   // 투수 체력 퍼센트

        [JsonProperty("mis")]
        public Mission mission;                 // 미션

        /// <summary>
        /// B0 means the batter, taken from the offense's slot in batters; other runners sit one
        /// slot earlier in runners, so B1 maps to index 0. A value of 0 means the base is empty.
        /// </summary>
        public int GetRunner(Runner runner) => runner == Runner.BR ? batters[(int)offense] : runners[(int)runner - 1];
        public bool IsRunnerExists(Runner runner) => GetRunner(runner) != 0;
        public PaInterruption GetInterruption(HomeAway homeAway) =>
            interruptions == null ? null : interruptions[(int)homeAway];
    }
}
