/*
 * Callback raised on an EventSource retry; it returns a bool decision.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate bool OnRetryDelegate(EventSource eventSource);
}
