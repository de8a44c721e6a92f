/*
 * Callback that reports an EventSource state change with its old and new States.
 */
namespace BestHTTP.ServerSentEvents
{
	public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);
}
