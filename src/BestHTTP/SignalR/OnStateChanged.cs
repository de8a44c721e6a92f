/*
 * Callback that reports a SignalR Connection moving between ConnectionStates.
 */
using BestHTTP.SignalR;

namespace BestHTTP.SignalR
{
	public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
}
