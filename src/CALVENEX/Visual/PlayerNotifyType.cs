/*
 * Player notification kinds: chat or invite.
 */
namespace CALVENEX.Visual
{
	public enum PlayerNotifyType
	{
		chat,
		invite
	}
}
