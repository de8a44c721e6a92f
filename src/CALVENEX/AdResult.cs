/*
 * Outcomes an ad reports, from a failed load to a reward.
 */
namespace CALVENEX
{
	public enum AdResult
	{
		FailedToLoad,
		Loaded,
		Closed,
		LeavedApp,
		Rewarded
	}
}
