/*
 * Decodes JSON text into an object list and encodes a list back into JSON.
 */
using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
	public interface IJsonEncoder
	{
		List<object> Decode(string json);

		string Encode(List<object> obj);
	}
}
