/*
 * Zlib stream wrapper formats whose values run 1950, 1951, 1952 by implicit increment.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum ZlibStreamFlavor
	{
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
}
