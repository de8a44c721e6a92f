namespace CALVENEX.Networking.Protocol.Chat {
	/// <summary>
	/// The "mode" of a chat message: which channel it belongs to.
	/// </summary>
	public enum ChatMode {
		common,
		table,
		admin,
		personal
	}
}
