/*
 * One guide text entry, read from JSON together with its seq.
 */
namespace BRIDEREN
{
	public class ContentGuide
	{
		[Valvador.LitJson.JsonProperty("seq")]
		public int seq;

		[Valvador.LitJson.JsonProperty("txt")]
		public string text;
	}
}
