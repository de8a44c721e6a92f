/*
 * Clickable items expose a click action and an int layer.
 */
namespace CALVENEX.Visual
{
	public interface Clickable
	{
		void Click();

		int layer { get; }
	}
}
