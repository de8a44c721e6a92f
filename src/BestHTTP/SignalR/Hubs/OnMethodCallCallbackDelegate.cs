/*
 * Callback for a hub that receives a MethodCallMessage.
 */
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
	public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);
}
