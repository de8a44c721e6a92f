/*
 * Callback that delivers a Message received by an EventSource.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnMessageDelegate(EventSource eventSource, Message message);
}
