namespace CALVENEX.Networking {
	/// <summary>
	/// A socket event that Client queues on the socket's thread and ClientManager reads on the main
	/// thread. Client.cs and ClientManager.cs name the same ids differently; both names are kept.
	/// </summary>
	public class NetworkEvent {
		public const int connected = 1;
		public const int failed = 2;
		public const int disconnected = 3;

		public const int ON_CONNECT_TO_SOCKET = connected;
		public const int ON_CONNECT_TO_SOCKET_FAIL = failed;
		public const int ON_DISCONNECT = disconnected;

		public int id;
		public string error;

		public NetworkEvent(int id, string error = "") {
			this.id = id;
			this.error = error;
		}
	}
}
