/*
 * Socket.IO error kinds, from unknown transport to custom.
 */
namespace BestHTTP.SocketIO
{
	public enum SocketIOErrors
	{
		UnknownTransport,
		UnknownSid,
		BadHandshakeMethod,
		BadRequest,
		Internal,
		User,
		Custom
	}
}
