/*
 * States of the friends section: friends, search, invitations, or messages.
 */
namespace CALVENEX.Friends
{
	public enum FriendState
	{
		friends,
		search,
		invitations,
		messages
	}
}
