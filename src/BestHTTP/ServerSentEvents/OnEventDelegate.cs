/*
 * Callback that delivers an event Message from an EventSource.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnEventDelegate(EventSource eventSource, Message message);
}
