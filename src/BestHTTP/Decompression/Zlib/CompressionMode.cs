/*
 * Selects whether a zlib stream compresses or decompresses.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionMode
	{
		Compress,
		Decompress
	}
}
