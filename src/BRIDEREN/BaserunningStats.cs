/*
 * Holds one integer, sb, read from the JSON key of the same name.
 */
namespace BRIDEREN
{
	public class BaserunningStats
	{
		[Valvador.LitJson.JsonProperty("sb")]
		public int sb;
	}
}
