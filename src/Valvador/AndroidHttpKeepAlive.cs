/*
 * Turns HTTP keep-alive off for Java networking on devices whose SDK_INT is below 8, by setting
 * the "http.keepAlive" system property. The static constructor decides this once, and Enabled
 * reports the result. The setter only calls into Java when the value actually changes, so on SDK 8
 * or later, where the value stays true, nothing is written.
 */
using UnityEngine;

namespace Valvador
{
	public static class AndroidHttpKeepAlive
	{
		private static bool enabled = true;

		static AndroidHttpKeepAlive()
		{
			try
			{
				Enabled = AndroidOsBuild.SDK_INT >= 8;
			}
			catch (System.Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		public static bool Enabled
		{
			get { return enabled; }
			private set
			{
				if (value != enabled)
				{
					enabled = value;
					try
					{
						using (var system = new AndroidJavaClass("java.lang.System"))
						{
							system.CallStatic("setProperty", "http.keepAlive", value.ToString().ToLower());
						}
					}
					catch (System.Exception ex)
					{
						Debug.LogException(ex);
					}
				}
			}
		}
	}
}
