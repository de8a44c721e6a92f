/*
 * SignalR transports: WebSocket, server-sent events, or long polling.
 */
namespace BestHTTP.SignalR
{
	public enum TransportTypes
	{
		WebSocket,
		ServerSentEvents,
		LongPoll
	}
}
