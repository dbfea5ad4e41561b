using System;
using Valvador.LitJson;

namespace BRIDEREN
{
    /// <summary>
    /// Rotation entry for a single pitcher, as sent by the server.
    /// </summary>
    [Serializable]
    public class StartPitcherRotation
    {
        [JsonProperty("ctm")] public int cooltime;  // 해당 선수의 선발 로테이션 쿨타임.
        [JsonProperty("pid")] public long playerId;   // 선발 로테이션에 정보가 있는 선수의 ID.
        [JsonProperty("lod")] public LineupOrder lineupOrder;  //  지명되어있는, 당일 선발투수.
        [JsonProperty("ngp")] public bool nextGamePitcher;  // 다음경기 선발진입 예정 목록       
    }
}
