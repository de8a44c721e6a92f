/*
 * Notification kinds, from standard and daily to premium.
 */
namespace CALVENEX.Visual
{
	public enum NotifyType
	{
		std,
		daily,
		reconnect,
		inviteToTable,
		Common,
		Premium
	}
}
