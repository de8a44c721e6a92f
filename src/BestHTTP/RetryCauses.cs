/*
 * Reasons a request may be retried: none, reconnect, or authentication.
 */
namespace BestHTTP
{
	internal enum RetryCauses
	{
		None,
		Reconnect,
		Authenticate,
		ProxyAuthenticate
	}
}
