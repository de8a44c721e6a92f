/*
 * Flush levels for zlib writes, from none through partial, sync and full to finish.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
