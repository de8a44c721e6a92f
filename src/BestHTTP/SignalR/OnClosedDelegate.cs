/*
 * Callback raised when a SignalR Connection closes.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnClosedDelegate(Connection connection);
}
