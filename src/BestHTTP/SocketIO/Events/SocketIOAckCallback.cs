/*
 * Callback for a Socket.IO acknowledgement, given the socket, the packet and its arguments.
 */
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}
