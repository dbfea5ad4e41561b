/*
 * Loads build-phase configuration from a JSON text resource into one static Instance, can overlay
 * values from a ServerSetting, and derives host and host:port strings for the API and ticker URLs.
 * The static constructor runs Load once, so Instance exists before any static member is read.
 * Apply stores a server setting and reruns Init. Init recomputes every derived static field and
 * pushes the API pair to DataHttp.
 */
using Valvador;
using UnityEngine;
using Valvador.LitJson;
using System;

[JsonAutoDetect(Static = false, Property = false)]
public class BuildPhaseSetting
{
	public const string ResoucePath = "Setting/setting";

	static BuildPhaseSetting()
	{
		Load(false);
	}

	public string appVersion = Application.version;
	public string apiUrl;
	public string tickerUrl;
	public string cdnUrl;
	public string initUrl = "https://init.example/api/init?version={0}-{1}";
	public string maintenanceCheckUrl;
	public string assetPath = "/assets";
	public string displayText = string.Empty;

	public LogType filterLogType = LogType.Warning;


	public int httpPort;
	public string phase = "PROD";

	public bool reportException;
	public bool useLocalResource;
	public bool devLogin;

	public bool disableLetterBox;

	public string marketUrl;
	public string marketUrl_Google;
	public string marketUrl_Appstore;

	public string InitUrl
	{
		get
		{
			// A null or empty template is returned unchanged, because string.Format throws on a
			// null format string.
			if ( string.IsNullOrEmpty(initUrl) ) {
				return initUrl;
			}
			// Fills {0} with appVersion and {1} with the fixed tag "AOS", so appVersion "1.2.0"
			// yields a version query of "1.2.0-AOS".
			return string.Format(initUrl, appVersion, "AOS");
		}
	}

	public static bool IsEXPO
	{
		// Reads the phase of the applied server setting, not the local one, so this is false until
		// Apply has been called.
		get { return "EXPO".Equals(serverSetting == null ? string.Empty : serverSetting.phase); }
	}

	public static BuildPhaseSetting Instance;
	public static string ApiHttpHostAndPort;
	public static string ApiHttpsHostAndPort;
	public static string TickerHttpHostAndPort;
	public static string TickerHttpsHostAndPort;
	public static string ApiHost;

	public static void UpdatePlayerSettingFromBuildSetting()
	{
	}

	public static void Load(bool includeAssetBundle)
	{
		var asset = Resources.Load<TextAsset>(ResoucePath);
		if ( asset != null ) {
			Instance = JsonMapper.ToObject<BuildPhaseSetting>(asset.text);

			// In the DEV and STAGE phases, marketUrl is replaced by the Google store link from the
			// same resource.
			if ( Instance.phase == "DEV" || Instance.phase == "STAGE" ) {
				Instance.marketUrl = Instance.marketUrl_Google;
			}
		} else {
			Instance = new BuildPhaseSetting();
		}
		// Init runs for the default instance too, so the derived static fields are always reset
		// after a load.
		Instance.Init();
	}

	private static ServerSetting serverSetting;
	public void Apply(ServerSetting serverSetting)
	{
		BuildPhaseSetting.serverSetting = serverSetting;
		Instance.Init();
	}

	void Init()
	{
		// Server values replace the resource values field by field, including null or zero ones.
		if ( serverSetting != null ) {
			apiUrl = serverSetting.apiUrl;
			tickerUrl = serverSetting.tickerUrl;
			cdnUrl = serverSetting.cdnUrl;
			httpPort = serverSetting.httpPort;
			marketUrl = serverSetting.marketUrl;
			maintenanceCheckUrl = serverSetting.maintenanceUrl;
		}

		// Cleared first, so an empty URL or a scheme other than http or https leaves no value from
		// an earlier Init.
		ApiHost = null;
		ApiHttpHostAndPort = null;
		ApiHttpsHostAndPort = null;

		if ( !string.IsNullOrEmpty(apiUrl) ) {
			// new Uri throws on a relative or malformed string, and the exception propagates out
			// of Load or Apply.
			Uri u = new Uri(apiUrl);
			ApiHost = u.Host;
			if ( u.Scheme == "http" ) {
				ApiHttpHostAndPort = string.Format("{0}:{1}", u.Host, u.Port);
			} else if ( u.Scheme == "https" ) {
				ApiHttpsHostAndPort = string.Format("{0}:{1}", u.Host, u.Port);
				// For https, a positive httpPort adds a plain-HTTP entry on the same host; for
				// example, https on host h, port 443, with httpPort 8080 gives "h:443" and
				// "h:8080".
				if ( httpPort > 0 ) {
					ApiHttpHostAndPort = string.Format("{0}:{1}", u.Host, httpPort);
				}
			}
		}

		TickerHttpHostAndPort = null;
		TickerHttpsHostAndPort = null;
		if ( !string.IsNullOrEmpty(tickerUrl) ) {
			Uri u = new Uri(tickerUrl);
			if ( u.Scheme == "http" ) {
				TickerHttpHostAndPort = string.Format("{0}:{1}", u.Host, u.Port);
			} else if ( u.Scheme == "https" ) {
				TickerHttpsHostAndPort = string.Format("{0}:{1}", u.Host, u.Port);
				if ( httpPort > 0 ) {
					TickerHttpHostAndPort = string.Format("{0}:{1}", u.Host, httpPort);
				}
			}
		}

		// Only the API pair is handed to DataHttp; the ticker values stay on this class.
		DataHttp.ApiHttpHostAndPort = ApiHttpHostAndPort;
		DataHttp.ApiHttpsHostAndPort = ApiHttpsHostAndPort;
	}
}
