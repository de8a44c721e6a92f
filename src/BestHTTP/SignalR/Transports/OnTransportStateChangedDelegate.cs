/*
 * Callback that reports the old and new TransportStates of a SignalR transport.
 */
using BestHTTP.SignalR.Transports;

namespace BestHTTP.SignalR.Transports
{
	public delegate void OnTransportStateChangedDelegate(TransportBase transport, TransportStates oldState, TransportStates newState);
}
