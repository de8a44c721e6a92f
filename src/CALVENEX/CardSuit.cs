/*
 * Card suits numbered 1 to 4, so a zero value names no suit.
 */
namespace CALVENEX
{
	public enum CardSuit
	{
		spades = 1,
		hearts,
		diamonds,
		clubs
	}
}
