using System;
using System.Collections.Generic;
using System.Linq;
using CALVENEX.Networking;
using UnityEngine;

namespace CALVENEX.Friends
{
	/// <summary>
	/// Keeps the friend list, the invitations to become friends, the last search result and the
	/// unread personal messages per friend in static lists, fed by ClientManager's friend replies.
	/// Requests go to the server through the methods below; the lists change locally at once and
	/// are replaced by the server's next friends reply.
	/// </summary>
	public class FriendsManager : MonoBehaviour
	{
		public static List<Friend> friends = new List<Friend>();
		public static List<Friend> invitations = new List<Friend>();
		public static List<Friend> searchResult = new List<Friend>();

		/// <summary>
		/// Friend id to the count of unread messages from that friend.
		/// </summary>
		private static Dictionary<int, int> unread = new Dictionary<int, int>();

		/// <summary>
		/// Players this user has asked to be friends, until they show up as friends.
		/// </summary>
		private static List<int> sentInvites = new List<int>();

		public static Action onFriendsChanged;
		public static Action onInvitationsChanged;
		public static Action onUnreadChanged;
		public static Action onSearchChanged;

		public static bool IsFriend(int id)
		{
			return friends.Any(x => x.id == id);
		}

		/// <summary>
		/// True while a friendship is pending either way: the player invited this user, or this
		/// user asked the player.
		/// </summary>
		public static bool IsInvite(int id)
		{
			return invitations.Any(x => x.id == id) || sentInvites.Contains(id);
		}

		public static int GetUnreadCount()
		{
			return unread.Values.Sum();
		}

		public static int GetUnreadCount(int friendId)
		{
			int count;
			return unread.TryGetValue(friendId, out count) ? count : 0;
		}

		public static void RefreshFriends()
		{
			ClientManager.GetFriends();
		}

		public static void AddFriend(int id)
		{
			Logger.Log("FriendsManager: AddFriend " + id);
			ClientManager.AddFriend(id);

			if (!sentInvites.Contains(id))
				sentInvites.Add(id);
			if (onFriendsChanged != null) onFriendsChanged();
		}

		/// <summary>
		/// Answers an invitation; accepting moves the player from invitations to friends.
		/// </summary>
		public static void AgreeFriend(int id, bool accept)
		{
			Logger.Log("FriendsManager: AgreeFriend " + id + ": " + accept);
			ClientManager.AgreeFriend(id, accept);

			Friend invite = invitations.Find(x => x.id == id);
			invitations.RemoveAll(x => x.id == id);
			if (accept && invite != null && !IsFriend(id))
				friends.Add(invite);

			if (onInvitationsChanged != null) onInvitationsChanged();
			if (onFriendsChanged != null) onFriendsChanged();
		}

		public static void RemoveFriend(int id)
		{
			Logger.Log("FriendsManager: RemoveFriend " + id);
			ClientManager.RemoveFriend(id);

			friends.RemoveAll(x => x.id == id);
			sentInvites.Remove(id);
			if (onFriendsChanged != null) onFriendsChanged();
			if (unread.Remove(id) && onUnreadChanged != null) onUnreadChanged();
		}

		public static void SearchFriends(string username)
		{
			ClientManager.SearchFriends(username);
		}

		public static void InviteToTable(int id)
		{
			Logger.Log("FriendsManager: InviteToTable " + id);
			ClientManager.InviteFriendToTable(id);
		}

		/// <summary>
		/// Asks for the personal chat with a friend; its messages count as read from now on.
		/// </summary>
		public static void ReadChat(int friendId)
		{
			ClientManager.GetFriendChat(friendId);
			if (unread.Remove(friendId) && onUnreadChanged != null) onUnreadChanged();
		}

		void OnEnable()
		{
			ClientManager.onFriends += OnFriends;
			ClientManager.onSearchFriends += OnSearchFriends;
			ClientManager.onFriendUnread += OnFriendUnread;
			CoreManager.onAccount += OnAccount;
		}

		void OnDisable()
		{
			ClientManager.onFriends -= OnFriends;
			ClientManager.onSearchFriends -= OnSearchFriends;
			ClientManager.onFriendUnread -= OnFriendUnread;
			CoreManager.onAccount -= OnAccount;
		}

		/// <summary>
		/// Signing in asks for the lists; signing out forgets them.
		/// </summary>
		void OnAccount()
		{
			if (CoreManager.inAccount)
			{
				RefreshFriends();
			}
			else
			{
				friends.Clear();
				invitations.Clear();
				searchResult.Clear();
				sentInvites.Clear();
				unread.Clear();

				if (onFriendsChanged != null) onFriendsChanged();
				if (onInvitationsChanged != null) onInvitationsChanged();
				if (onSearchChanged != null) onSearchChanged();
				if (onUnreadChanged != null) onUnreadChanged();
			}
		}

		static void OnFriends(string friendsJson, string invitationsJson)
		{
			List<Friend> list;
			if (AziJsonParser.ParseFriends(friendsJson, out list))
			{
				friends = list;
				sentInvites.RemoveAll(IsFriend);
				Logger.Log("FriendsManager: received " + friends.Count + " friends.");
				if (onFriendsChanged != null) onFriendsChanged();
			}

			if (AziJsonParser.ParseFriends(invitationsJson, out list))
			{
				invitations = list;
				Logger.Log("FriendsManager: received " + invitations.Count + " invitations.");
				if (onInvitationsChanged != null) onInvitationsChanged();
			}
		}

		static void OnSearchFriends(string username, string result)
		{
			List<Friend> list;
			AziJsonParser.ParseFriends(result, out list);
			searchResult = list;
			Logger.Log("FriendsManager: search '" + username + "' found " + searchResult.Count + ".");
			if (onSearchChanged != null) onSearchChanged();
		}

		static void OnFriendUnread(string json)
		{
			Dictionary<int, int> parsed;
			if (AziJsonParser.ParseUnread(json, out parsed))
			{
				unread = parsed;
				if (onUnreadChanged != null) onUnreadChanged();
			}
		}
	}
}
