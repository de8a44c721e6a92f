/*
 * What a wait is for: a turn or a join.
 */
namespace CALVENEX
{
	internal enum WaitKind
	{
		turn,
		join
	}
}
