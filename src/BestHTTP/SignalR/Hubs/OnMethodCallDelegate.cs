/*
 * Callback for a hub method call given by name, with variable arguments.
 */
namespace BestHTTP.SignalR.Hubs
{
	public delegate void OnMethodCallDelegate(Hub hub, string method, params object[] args);
}
