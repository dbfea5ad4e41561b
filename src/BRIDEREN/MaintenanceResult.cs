/*
 * Maintenance status read from JSON: a flag, a message, and a start and end DateTime.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public class MaintenanceResult
	{
		[Valvador.LitJson.JsonProperty("sdt")]
		public DateTime startDate;

		[Valvador.LitJson.JsonProperty("edt")]
		public DateTime endDate;

		[Valvador.LitJson.JsonProperty("msg")]
		public string message;

		[Valvador.LitJson.JsonProperty("mtn")]
		public bool isMaintenance;
	}
}
