/*
 * Lifecycle states of a server-sent events connection, with Initial as the zero default.
 */
namespace BestHTTP.ServerSentEvents
{
	public enum States
	{
		Initial,
		Connecting,
		Open,
		Retrying,
		Closing,
		Closed
	}
}
