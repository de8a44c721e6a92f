/*
 * Kinds of friend entry: friend, search result, or invite.
 */
namespace CALVENEX.Friends
{
	public enum FriendType
	{
		friend,
		search,
		invite
	}
}
