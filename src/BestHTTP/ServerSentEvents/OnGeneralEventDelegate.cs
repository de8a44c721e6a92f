/*
 * Callback that takes only the EventSource, for events that carry no data.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnGeneralEventDelegate(EventSource eventSource);
}
