/*
 * Callback for a SignalR authentication provider that succeeded.
 */
using BestHTTP.SignalR.Authentication;

namespace BestHTTP.SignalR.Authentication
{
	public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
}
