/*
 * Player table actions numbered from 1: call, raise, fold, and join.
 */
namespace CALVENEX
{
	public enum PlayerAction
	{
		call = 1,
		raise,
		fold,
		join
	}
}
