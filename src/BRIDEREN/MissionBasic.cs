/*
 * Extends Item with a mission id, text, a description and the completeValue target that
 * MissionState measures progress against.
 */
namespace BRIDEREN
{
	public class MissionBasic : Item
	{
		[Valvador.LitJson.JsonProperty("mid")]
		public int missionId;

		[Valvador.LitJson.JsonProperty("ctt")]
		public string content;

		[Valvador.LitJson.JsonProperty("dsc")]
		public string description;

		[Valvador.LitJson.JsonProperty("cpv")]
		public int completeValue;
	}
}
