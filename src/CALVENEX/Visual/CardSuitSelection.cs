/*
 * Suit filter that includes all; its order differs from CardSuit, so casting hearts at 1 to
 * CardSuit yields spades.
 */
namespace CALVENEX.Visual
{
	public enum CardSuitSelection
	{
		all,
		hearts,
		clubs,
		diamonds,
		spades
	}
}
