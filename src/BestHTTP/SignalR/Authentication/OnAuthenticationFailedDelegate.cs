/*
 * Callback for a SignalR authentication provider that failed, with a reason string.
 */
using BestHTTP.SignalR.Authentication;

namespace BestHTTP.SignalR.Authentication
{
	public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);
}
