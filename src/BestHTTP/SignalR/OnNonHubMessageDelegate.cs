/*
 * Callback for data that arrives on a Connection outside any hub.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnNonHubMessageDelegate(Connection connection, object data);
}
