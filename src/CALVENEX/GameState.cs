/*
 * Game phases numbered from 1, so a zero value matches no member.
 */
namespace CALVENEX
{
	public enum GameState
	{
		lobby = 1,
		trade,
		play,
		join
	}
}
