/*
 * A hub message exposes an unsigned invocation id.
 */
namespace BestHTTP.SignalR.Messages
{
	public interface IHubMessage
	{
		ulong InvocationId { get; }
	}
}
