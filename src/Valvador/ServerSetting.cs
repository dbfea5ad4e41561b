using System;

namespace Valvador
{
	/// <summary>
	/// The reply of the init URL; it overrides the hosts of BuildPhaseSetting. The field names are
	/// the JSON keys, since both LitJson and JsonUtility read it.
	/// </summary>
	[Serializable]
	public class ServerSetting
	{
		public string phase;
		public string apiUrl;
		public string tickerUrl;
		public string cdnUrl;
		public int httpPort;
		public string marketUrl;
		public string maintenanceUrl;
	}
}
