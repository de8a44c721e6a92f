/*
 * Callback that reports an EventSource error as a string.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnErrorDelegate(EventSource eventSource, string error);
}
