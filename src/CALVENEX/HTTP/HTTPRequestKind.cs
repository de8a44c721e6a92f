/*
 * HTTP request kinds: GET, POST, or GET for an image.
 */
namespace CALVENEX.HTTP
{
	public enum HTTPRequestKind
	{
		GET,
		POST,
		GETIMAGE
	}
}
