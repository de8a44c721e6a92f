/*
 * Target platforms: Android, iOS, or Windows.
 */
namespace CALVENEX
{
	public enum Platform
	{
		Android,
		iOS,
		Windows
	}
}
