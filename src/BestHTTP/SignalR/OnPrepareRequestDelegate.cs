/*
 * Callback that receives each HTTPRequest of a given RequestTypes kind for a Connection.
 */
namespace BestHTTP.SignalR
{
	public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);
}
