/*
 * Maps one JSON record that pairs a player grade with a gold cost and a material grade and count.
 */
using Valvador.LitJson;
using BRIDEREN;
public class RarityUpProperty
{
	[JsonProperty("grd")]
	public PlayerGrade grade;
	[JsonProperty("cgd")]
	public int costGold;
	[JsonProperty("mgd")]
	public PlayerGrade materialGrade;
	[JsonProperty("mct")]
	public int materialCount;
}
