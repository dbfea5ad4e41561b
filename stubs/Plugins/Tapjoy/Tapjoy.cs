// Stand-in for the Tapjoy SDK (namespace TapjoyUnity): the calls are recorded, nothing connects and
// no handler is ever raised. Written from the project's callers.
using System.Collections.Generic;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();

		/// <summary>Never raised: the stand-in doesn't connect.</summary>
		public static event OnConnectSuccessHandler OnConnectSuccess;

		/// <summary>Each call made, e.g. "SetUserID abc"; kept for inspection only.</summary>
		public static readonly List<string> Calls = new List<string>();

		public static bool IsConnected { get { return false; } }

		public static void Connect(string sdkKey)
		{
			Calls.Add("Connect " + sdkKey);
		}

		public static void SetUserID(string userId)
		{
			Calls.Add("SetUserID " + userId);
		}

		public static void SetPushNotificationDisabled(bool disabled)
		{
			Calls.Add("SetPushNotificationDisabled " + disabled);
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			Calls.Add(string.Format("TrackPurchase {0} {1} {2} {3}", productId, currencyCode, productPrice, campaignId));
		}
	}
}
