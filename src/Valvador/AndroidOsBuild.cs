/*
 * Reads Android build information through JNI. Each access creates an AndroidJavaClass and
 * disposes it afterward, so the values are fetched fresh every time.
 */
using UnityEngine;

namespace Valvador {
	public static class AndroidOsBuild {
		public static int SDK_INT {
			get {
				using (var version = new AndroidJavaClass("android.os.Build$VERSION")) {
					return version.GetStatic<int>("SDK_INT");
				}
			}
		}

		public const int FROYO = 8;             // API Level: 8
		public const int JELLY_BEAN_MR2 = 18;   // API Level: 18
		public const int LOLLIPOP = 21;         // API Level: 21

		public static int GetVersionCode(string version) {
			using (var versionCodes = new AndroidJavaClass("android.os.Build$VERSION_CODES")) {
				// Reads a named static field of VERSION_CODES, so the name must match an Android
				// constant exactly.
				return versionCodes.GetStatic<int>(version);
			}
		}
	}
}
