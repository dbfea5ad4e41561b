/*
 * JSON-mapped top-screen data for exhibition play: the user list, a league group, chance counts
 * and a league id.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
public class ExhibitionTop
{
    [JsonProperty("uss")]
    public List<ExhibitionUser> users;
    [JsonProperty("grp")]
    public OfficialLeagueGroup group;
    /// <summary>
    /// Only the two chance counts come from the payload; nothing here relates or bounds them.
    /// </summary>
    [JsonProperty("alc")]
    public int allChances;
    [JsonProperty("ctc")]
    public int currentChances;
    [JsonProperty("lgi")]
    public long leagueId;
}
}
