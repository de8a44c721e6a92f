/*
 * Callback for a Socket.IO event, given the socket, the packet and its arguments.
 */
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
