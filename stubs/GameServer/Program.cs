// Game server stand-in: console start of the stand-in server (see README).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer {
	public static class Program {
		public static void Main(string[] args) {
			int port;
			if (!int.TryParse(Environment.GetEnvironmentVariable("AZI_SERVER_PORT"), out port)) port = 8090;
			var server = new Server(port);
			server.Start();
			Console.WriteLine("Game server stand-in running on port " + server.Port + ". Ctrl+C or closing stdin stops it.");
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			Task.Run(() => { while (Console.In.ReadLine() != null) { } done.Set(); });
			done.Wait();
			server.Stop();
		}
	}
}
