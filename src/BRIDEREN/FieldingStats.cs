namespace BRIDEREN
{
	/// <summary>
	/// Fielding stats; only errors are sent.
	/// </summary>
	public class FieldingStats
	{
		[Valvador.LitJson.JsonProperty("e")]
		public int e;
	}
}
