/*
 * Converts objects to JSON text and decodes a JSON message into a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace BestHTTP.SignalR.JsonEncoders
{
	public interface IJsonEncoder
	{
		string Encode(object obj);

		IDictionary<string, object> DecodeMessage(string json);
	}
}
