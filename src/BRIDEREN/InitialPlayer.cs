/*
 * Describes one starting player: origin id, team origin, main position, grade, season and name,
 * each mapped to a short JSON key.
 */
using Valvador.LitJson;

namespace BRIDEREN
{
    public class InitialPlayer
    {

		[JsonProperty("poi")]
		public long playerOriginId;

		[JsonProperty("ogn")]
		public TeamOrigin teamOrigin;

		[JsonProperty("pos")]
		public Position mainPosition;

		[JsonProperty("pgd")]
		public PlayerGrade grade;

		[JsonProperty("ssn")]
		public Season seasonName;

		[JsonProperty("nme")]
		public string playerName;

	}
}
