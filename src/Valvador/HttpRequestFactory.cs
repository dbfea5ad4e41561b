using System;
using System.Collections.Generic;

namespace Valvador
{
	/// <summary>
	/// Opens requests of the platform's class with the default timeout and the headers stored for
	/// their host (session, cookie), then lets OnOpenRequest adjust them before they are sent.
	/// </summary>
	public static class HttpRequestFactory
	{
		public delegate void OpenRequestHandler(HttpRequest request);

		public static event OpenRequestHandler OnOpenRequest;

		/// <summary>Milliseconds given to every request opened here.</summary>
		public static int Timeout = 10000;

		private static readonly Dictionary<string, Dictionary<string, string>> hostHeaders =
			new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Stores a header for every later request to host; a null or empty value removes it.
		/// </summary>
		public static void SetHeader(string host, string name, string value)
		{
			lock (hostHeaders)
			{
				Dictionary<string, string> headers;
				if (!hostHeaders.TryGetValue(host ?? string.Empty, out headers))
				{
					headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					hostHeaders[host ?? string.Empty] = headers;
				}
				if (string.IsNullOrEmpty(value))
				{
					headers.Remove(name);
				}
				else
				{
					headers[name] = value;
				}
			}
		}

		/// <summary>
		/// Copies the headers stored for host onto the request; replace also overwrites headers
		/// the request already carries.
		/// </summary>
		public static void InitHeaders(HttpRequest request, string host, bool replace = false)
		{
			lock (hostHeaders)
			{
				Dictionary<string, string> headers;
				if (hostHeaders.TryGetValue(host ?? string.Empty, out headers))
				{
					foreach (var kv in headers)
					{
						request.SetRequestHeader(kv.Key, kv.Value, replace);
					}
				}
			}
		}

		public static HttpRequest Open(string method, string url)
		{
			return Open(method, new Uri(url));
		}

		public static HttpRequest Open(string method, Uri uri)
		{
#if UNITY_ANDROID
			return Open<AndroidHttpRequest>(method, uri, null);
#elif UNITY_IOS
			return Open<UnityHttpRequest>(method, uri, null);
#else
			return Open<NetHttpRequest>(method, uri, null);
#endif
		}

		/// <summary>
		/// headerHost names whose stored headers apply; null means the URL's own host.
		/// </summary>
		public static T Open<T>(string method, string url, string headerHost = null) where T : HttpRequest, new()
		{
			return Open<T>(method, new Uri(url), headerHost);
		}

		private static T Open<T>(string method, Uri uri, string headerHost) where T : HttpRequest, new()
		{
			var request = new T();
			request.Initialize(method, uri);
			request.Timeout = Timeout;
			InitHeaders(request, headerHost ?? uri.Host);
			if (OnOpenRequest != null)
			{
				OnOpenRequest(request);
			}
			return request;
		}
	}
}
