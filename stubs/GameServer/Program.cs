/*
 * Runs a Server on the parsed port and folders until Ctrl+C stops it.
 */
using System;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// dotnet run --project stubs/GameServer [-- --port 18080] [--data DIR] [--resources DIR]
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 18080;
			string data = null, resources = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--data": data = args[i + 1]; break;
				case "--resources": resources = args[i + 1]; break;
				}
			}
			using (var server = new Server(port, data, resources))
			{
				Console.WriteLine("[GameServer] listening on {0}; Ctrl+C stops", server.BaseUrl);
				var stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
		}
	}
}
