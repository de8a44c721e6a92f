namespace CALVENEX.Networking {
	/// <summary>
	/// Mode of a log sent to the admins (ClientManager.SendLogs).
	/// </summary>
	public enum UserLogMode {
		NEW = 1
	}
}
