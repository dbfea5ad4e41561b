/*
 * JSON-mapped bingo reward with a value and an item list, plus a rewardLine kept out of
 * serialization.
 */
using Valvador;
using Valvador.LitJson;
using BRIDEREN;

using System.Collections.Generic;


public class BingoRewardData
{
    [JsonProperty("vlu")]
    public int value;

    [JsonProperty("rwd")]
    public List<Item> rewards;

    [JsonIgnore]
    public int rewardLine;
}
