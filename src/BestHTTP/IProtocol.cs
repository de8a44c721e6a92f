/*
 * Protocol handlers expose whether they are closed and process their pending events.
 */
namespace BestHTTP
{
		public interface IProtocol
		{
				bool IsClosed { get; }

				void HandleEvents();
		}
}
