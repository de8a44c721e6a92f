/*
 * Socket.IO transports: HTTP polling or WebSocket.
 */
namespace BestHTTP.SocketIO.Transports
{
	public enum TransportTypes
	{
		Polling,
		WebSocket
	}
}
