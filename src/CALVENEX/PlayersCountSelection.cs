/*
 * Player-count filter: three, five, eight, or all.
 */
namespace CALVENEX
{
	public enum PlayersCountSelection
	{
		three,
		five,
		eight,
		all
	}
}
