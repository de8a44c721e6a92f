namespace CALVENEX.Networking.Protocol.Account {
	/// <summary>
	/// Packet ids of the account's chat, under the names ChatManager uses.
	/// </summary>
	public static class PacketKind {
		public const int chatMessage = NetworkProtocol.SendChat;
		public const int chatMessages = NetworkProtocol.ReceiveChat;
		public const int chatUnban = NetworkProtocol.ChatBan;
	}
}
