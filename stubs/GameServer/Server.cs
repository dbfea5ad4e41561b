// Stand-in for the game's HTTP server (API, init, maintenance, ticker and CDN hosts in one), on
// 127.0.0.1. Plain: it answers a route from a test's registration, from a JSON file of its data
// folder, or with an empty envelope and a log line. It holds no game rules. Written from the
// client's callers (HttpApi, LoginSceneManager, AssetBundleDownloader).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>A request as the server received it.</summary>
	public class ReceivedRequest
	{
		public string Method;
		public string PathAndAction;
		public Dictionary<string, string> Headers;
		public string Body;
	}

	/// <summary>
	/// Routes are "METHOD /path" plus "?action=x" when the query carries an action; other query
	/// parameters are ignored. A data file for a route is data/METHOD/path[@action].json holding
	/// {"status":200,"headers":{...},"delay":ms,"body":...} (all but body optional), or a list of
	/// them answered in turn, its last one repeating.
	/// </summary>
	public sealed class Server : IDisposable
	{
		private class Reply
		{
			public int Status = 200;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
			public byte[] Body;
			public string ContentType = "application/json";
			public int Delay;
		}

		public const string EmptyEnvelope = "{\"rst\":null,\"snc\":[]}";

		private readonly HttpListener listener = new HttpListener();
		private readonly Dictionary<string, Reply> registered = new Dictionary<string, Reply>();
		private readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		private readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
		private readonly Dictionary<string, int> turns = new Dictionary<string, int>();
		private readonly string dataDir;
		private string assetCheck;

		public int Port { get; private set; }

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		/// <summary>
		/// Starts listening at once. Port 0 takes a free port; a null data folder is the one
		/// shipped beside the program, a null Resources folder is searched upward from it.
		/// </summary>
		public Server(int port = 0, string dataDir = null, string resourcesDir = null)
		{
			this.dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "GameServerData");
			Port = port != 0 ? port : FreePort();
			BuildBundles(resourcesDir ?? FindResources());
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			Task.Run(Listen);
		}

		/// <summary>The requests received so far, oldest first.</summary>
		public List<ReceivedRequest> Requests
		{
			get { lock (requests) return new List<ReceivedRequest>(requests); }
		}

		/// <summary>
		/// Answers method and pathAndAction (e.g. "/api/user?action=login") with status, the JSON
		/// body and headers, after delayMs; it takes precedence over the data folder.
		/// </summary>
		public void Register(string method, string pathAndAction, int status, string body,
			IDictionary<string, string> headers = null, int delayMs = 0)
		{
			var reply = new Reply { Status = status, Body = Encoding.UTF8.GetBytes(body ?? string.Empty), Delay = delayMs };
			if (headers != null)
			{
				foreach (var kv in headers) reply.Headers[kv.Key] = kv.Value;
			}
			lock (registered) registered[method.ToUpperInvariant() + " " + pathAndAction] = reply;
		}

		public void Dispose()
		{
			listener.Close();
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private static string FindResources()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "Resources");
				if (Directory.Exists(Path.Combine(candidate, "TextAsset")))
				{
					return candidate;
				}
			}
			return null;
		}

		private async Task Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		private async Task Answer(HttpListenerContext context)
		{
			var request = context.Request;
			string action = request.QueryString["action"];
			string route = request.Url.AbsolutePath + (action == null ? string.Empty : "?action=" + action);
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = await reader.ReadToEndAsync();
			}
			var received = new ReceivedRequest
			{
				Method = request.HttpMethod,
				PathAndAction = route,
				Headers = request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers[k], StringComparer.OrdinalIgnoreCase),
				Body = body,
			};
			lock (requests) requests.Add(received);

			Reply reply = Find(request.HttpMethod + " " + route, request.Url.AbsolutePath);
			if (reply == null)
			{
				Console.WriteLine("[GameServer] no route for {0} {1}: empty envelope", request.HttpMethod, route);
				reply = new Reply { Body = Encoding.UTF8.GetBytes(EmptyEnvelope) };
			}
			else
			{
				Console.WriteLine("[GameServer] {0} {1}: {2}", request.HttpMethod, route, reply.Status);
			}
			try
			{
				if (reply.Delay > 0)
				{
					await Task.Delay(reply.Delay);
				}
				var response = context.Response;
				response.StatusCode = reply.Status;
				response.ContentType = reply.ContentType;
				foreach (var kv in reply.Headers) response.Headers[kv.Key] = kv.Value;
				response.ContentLength64 = reply.Body.Length;
				await response.OutputStream.WriteAsync(reply.Body, 0, reply.Body.Length);
				response.Close();
			}
			catch (Exception)
			{
				// the client went away (aborted or timed out)
			}
		}

		private Reply Find(string key, string path)
		{
			lock (registered)
			{
				Reply reply;
				if (registered.TryGetValue(key, out reply)) return reply;
			}
			if (key == "GET /init")
			{
				return Json(JsonSerializer.Serialize(new Dictionary<string, object>
				{
					["phase"] = "DEV", ["apiUrl"] = BaseUrl + "/api", ["tickerUrl"] = BaseUrl, ["cdnUrl"] = BaseUrl + "/cdn",
					["httpPort"] = 0, ["marketUrl"] = BaseUrl + "/market", ["maintenanceUrl"] = BaseUrl + "/maintenance",
				}));
			}
			if (key == "POST /api/asset?action=check")
			{
				return Json(assetCheck);
			}
			if (key.StartsWith("GET /cdn/"))
			{
				byte[] bundle;
				if (bundles.TryGetValue(Path.GetFileName(path), out bundle))
				{
					return new Reply { Body = bundle, ContentType = "application/octet-stream" };
				}
			}
			return FromDataFile(key);
		}

		private static Reply Json(string json)
		{
			return new Reply { Body = Encoding.UTF8.GetBytes(json) };
		}

		private Reply FromDataFile(string key)
		{
			int space = key.IndexOf(' ');
			string file = Path.Combine(dataDir, key.Substring(0, space), key.Substring(space + 1).TrimStart('/').Replace("?action=", "@") + ".json");
			if (!File.Exists(file))
			{
				return null;
			}
			using (var document = JsonDocument.Parse(File.ReadAllText(file)))
			{
				var root = document.RootElement;
				if (root.ValueKind == JsonValueKind.Array)
				{
					int turn;
					lock (turns)
					{
						turns.TryGetValue(file, out turn);
						turns[file] = turn + 1;
					}
					root = root[Math.Min(turn, root.GetArrayLength() - 1)];
				}
				var reply = new Reply();
				JsonElement element;
				if (root.TryGetProperty("status", out element)) reply.Status = element.GetInt32();
				if (root.TryGetProperty("delay", out element)) reply.Delay = element.GetInt32();
				if (root.TryGetProperty("headers", out element))
				{
					foreach (var header in element.EnumerateObject()) reply.Headers[header.Name] = header.Value.GetString();
				}
				reply.Body = Encoding.UTF8.GetBytes(root.TryGetProperty("body", out element) ? element.GetRawText() : string.Empty);
				return reply;
			}
		}

		/// <summary>
		/// Builds the bundles of the login path as zip archives of named text assets, "textasset"
		/// from Resources/TextAsset/GameData and "playerorigin" from Resources/PlayerOrigin, and
		/// the asset check reply that lists them.
		/// </summary>
		private void BuildBundles(string resourcesDir)
		{
			var sources = new Dictionary<string, string>
			{
				["textasset"] = resourcesDir == null ? null : Path.Combine(resourcesDir, "TextAsset", "GameData"),
				["playerorigin"] = resourcesDir == null ? null : Path.Combine(resourcesDir, "PlayerOrigin"),
			};
			var assets = new List<Dictionary<string, object>>();
			foreach (var source in sources)
			{
				var zip = new MemoryStream();
				using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				{
					if (source.Value != null && Directory.Exists(source.Value))
					{
						foreach (string file in Directory.GetFiles(source.Value).OrderBy(f => f, StringComparer.Ordinal))
						{
							using (var entry = archive.CreateEntry(Path.GetFileName(file)).Open())
							{
								var bytes = File.ReadAllBytes(file);
								entry.Write(bytes, 0, bytes.Length);
							}
						}
					}
				}
				byte[] bundle = zip.ToArray();
				string md5 = Convert.ToHexString(MD5.HashData(bundle)).ToLowerInvariant();
				string fileName = source.Key + "-" + md5 + ".unity3d";
				bundles[fileName] = bundle;
				assets.Add(new Dictionary<string, object>
				{
					["ver"] = "1", ["bdn"] = source.Key, ["hsc"] = md5, ["url"] = BaseUrl + "/cdn/" + fileName, ["fsz"] = bundle.LongLength,
				});
			}
			string list = JsonSerializer.Serialize(assets);
			string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(list))).ToLowerInvariant();
			assetCheck = "{\"rst\":{\"assets\":" + list + ",\"assetHash\":\"" + hash + "\"},\"snc\":[]}";
		}
	}
}
