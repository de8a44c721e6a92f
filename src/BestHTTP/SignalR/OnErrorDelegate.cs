/*
 * Callback that reports an error string for a SignalR Connection.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnErrorDelegate(Connection connection, string error);
}
