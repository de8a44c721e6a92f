using System;

namespace CALVENEX.Networking {
	/// <summary>
	/// Where the game server is and how long to wait for it (seconds). Host and port come from the
	/// environment (AZI_SERVER_HOST, AZI_SERVER_PORT) and default to this machine.
	/// </summary>
	public static class NetworkConfiguration {
		public static string host = Environment.GetEnvironmentVariable("AZI_SERVER_HOST") ?? "127.0.0.1";
		public static int port = int.TryParse(Environment.GetEnvironmentVariable("AZI_SERVER_PORT"), out int p) ? p : 8090;

		public static float connectTimeout = 10;
		public static float authTimeout = 10;
		public static float disconnectTimeout = 15;
		public static float reconnectTime = 30;
		public static float pingPeriod = 5;
	}
}
