/*
 * Table button colors: grey or blue.
 */
using CALVENEX.Visual;

namespace CALVENEX
{
	public enum TableButtonColor
	{
		grey,
		blue
	}
}
