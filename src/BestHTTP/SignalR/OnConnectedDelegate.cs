/*
 * Callback raised when a SignalR Connection connects.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnConnectedDelegate(Connection connection);
}
