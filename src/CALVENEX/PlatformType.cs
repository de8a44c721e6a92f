/*
 * Device class: mobile or pc.
 */
namespace CALVENEX
{
	public enum PlatformType
	{
		mobile,
		pc
	}
}
