/*
 * Achievement categories: achieve, site, app, or bonus.
 */
namespace CALVENEX.Achievements
{
	public enum AchieveType
	{
		achieve,
		site,
		app,
		bonus
	}
}
