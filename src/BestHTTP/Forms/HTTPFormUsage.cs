/*
 * Chooses how form fields are encoded: automatic, url-encoded, multipart, raw JSON, or Unity.
 */
namespace BestHTTP.Forms
{
	public enum HTTPFormUsage
	{
		Automatic,
		UrlEncoded,
		Multipart,
		RawJSon,
		Unity
	}
}
