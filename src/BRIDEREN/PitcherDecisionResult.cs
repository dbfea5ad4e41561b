using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
    /// <summary>
    /// Pitcher decisions for a game, each holding player IDs. Single-winner decisions are nullable
    /// IDs, and decisions several pitchers can earn are lists.
    /// </summary>
    public class PitcherDecisionResult
    {
        [JsonProperty("w")] public long? w;         // 승
        [JsonProperty("l")] public long? l;         // 패
        [JsonProperty("sv")] public long? sv;       // 세이브
        [JsonProperty("bs")] public List<long> bs;  // 블론 세이브
        [JsonProperty("hld")] public List<long> hld;// 홀드
        [JsonProperty("sho")] public long? sho;     // 완봉
        [JsonProperty("cg")] public List<long> cg;  // 완투
        [JsonProperty("qs")] public List<long> qs;  // 퀄리티 스타트
        [JsonProperty("qsp")] public List<long> qsp;// 퀄리티 스타트 플러스
    }
}
