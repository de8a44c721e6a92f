/*
 * Callback that takes a ConnectionBase once it has been recycled.
 */
namespace BestHTTP
{
	internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
