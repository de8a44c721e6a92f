/*
 * Socket.IO transport states, which include Paused alongside open and closed.
 */
namespace BestHTTP.SocketIO.Transports
{
	public enum TransportStates
	{
		Connecting,
		Opening,
		Open,
		Closed,
		Paused
	}
}
