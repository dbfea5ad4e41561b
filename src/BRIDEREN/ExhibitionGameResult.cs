/*
 * JSON-mapped result of an exhibition game: a reward item and a hero player id.
 */
using System;
using Valvador.LitJson;

namespace BRIDEREN
{
public class ExhibitionGameResult
{
    [JsonProperty("rwd")]
    public Item reward;
    [JsonProperty("hpi")]
    public Int64 heroPlayerId;
}
}
