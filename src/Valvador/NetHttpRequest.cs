using System;

namespace Valvador
{
	/// <summary>
	/// The request of desktop players and the editor: it runs over .NET's own HttpClient, the
	/// transport that HttpRequest carries.
	/// </summary>
	public class NetHttpRequest : HttpRequest
	{
		public NetHttpRequest() { }

		public NetHttpRequest(string method, string url) : base(method, url) { }

		public NetHttpRequest(string method, Uri uri) : base(method, uri) { }
	}
}
