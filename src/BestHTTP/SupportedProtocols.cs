namespace BestHTTP
{
	public enum SupportedProtocols
	{
		/// <summary>
		/// Unknown is 0, the value before a protocol is set.
		/// </summary>
		Unknown,
		HTTP,
		WebSocket,
		ServerSentEvents
	}
}
