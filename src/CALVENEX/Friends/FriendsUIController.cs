using System.Collections.Generic;
using CALVENEX.Chat;
using CALVENEX.Networking.Protocol.Chat;
using NLPool;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Friends {
	/// <summary>
	/// The friends screen: one pooled FriendButton per friend, per invitation and per player found
	/// by the search, and the personal chat with one friend.
	/// </summary>
	public class FriendsUIController : MonoBehaviour {
		[SerializeField]
		private int prefabId;
		[SerializeField]
		private Transform itemParent;
		[SerializeField]
		private GameObject chatObject;
		[SerializeField]
		private Text chatText;
		[SerializeField]
		private InputField messageField;
		[SerializeField]
		private InputField searchField;

		private int chatFriendId;
		private List<FriendButton> spawned = new List<FriendButton>();

		private void OnEnable() {
			FriendsManager.onFriendsChanged += Refresh;
			FriendsManager.onInvitationsChanged += Refresh;
			FriendsManager.onSearchChanged += Refresh;
			FriendsManager.onUnreadChanged += RefreshUnread;
			ChatManager.onPersonalChat += RefreshChat;
		}

		private void OnDisable() {
			FriendsManager.onFriendsChanged -= Refresh;
			FriendsManager.onInvitationsChanged -= Refresh;
			FriendsManager.onSearchChanged -= Refresh;
			FriendsManager.onUnreadChanged -= RefreshUnread;
			ChatManager.onPersonalChat -= RefreshChat;
		}

		/// <summary>
		/// Shows the lists as they are, closes the chat and asks the server for fresh lists.
		/// </summary>
		public void OnOpen() {
			chatFriendId = 0;
			chatObject.SetActive(false);
			Refresh();
			FriendsManager.RefreshFriends();
		}

		public void OpenChatFriend(int id) {
			chatFriendId = id;
			chatObject.SetActive(true);
			RefreshChat();
			FriendsManager.ReadChat(id);
		}

		/// <summary>
		/// Looks the typed name up among all players; the found ones are listed under the friends.
		/// </summary>
		public void Search() {
			if (searchField.text.Length > 0)
				FriendsManager.SearchFriends(searchField.text);
		}

		/// <summary>
		/// Sends the typed text to the friend whose chat is open.
		/// </summary>
		public void Send() {
			if (chatFriendId != 0 && messageField.text.Length > 0 && !ChatManager.IsBlocked()) {
				ChatMessage msg = new ChatMessage(messageField.text);
				msg.mode = (int)ChatMode.personal;
				msg.recipient = chatFriendId;
				ChatManager.Send(msg);
				messageField.text = string.Empty;
			}
		}

		private void Refresh() {
			for (int i = 0; i < spawned.Count; i++) {
				spawned[i].onRemove = null;
				spawned[i].onMessage = null;
				spawned[i].onAdd = null;
				spawned[i].onInviteToTable = null;
				spawned[i].GetComponent<PoolObject>().Return();
			}
			spawned.Clear();

			foreach (Friend f in FriendsManager.friends)
				Spawn(f, FriendType.friend);
			foreach (Friend f in FriendsManager.invitations)
				Spawn(f, FriendType.invite);
			foreach (Friend f in FriendsManager.searchResult)
				if (!FriendsManager.IsFriend(f.id) && !FriendsManager.IsInvite(f.id))
					Spawn(f, FriendType.search);
			RefreshUnread();
		}

		private void RefreshUnread() {
			for (int i = 0; i < spawned.Count; i++)
				spawned[i].SetUnread(FriendsManager.GetUnreadCount(spawned[i].friend.id));
		}

		private void Spawn(Friend friend, FriendType type) {
			PoolObject obj = PoolManager.Get(prefabId);
			if (obj == null)
				return;
			obj.transform.SetParent(itemParent, false);
			obj.transform.localScale = Vector3.one;
			FriendButton b = obj.GetComponent<FriendButton>();
			b.friend = friend;
			b.type = type;
			b.onRemove = OnRemove;
			b.onMessage = OnMessage;
			b.onAdd = OnAdd;
			b.onInviteToTable = OnInviteToTable;
			spawned.Add(b);
		}

		/// <summary>
		/// The personal thread is kept newest first, so it is written out in reverse.
		/// </summary>
		private void RefreshChat() {
			List<ChatMessage> list;
			if (chatFriendId == 0 || !ChatManager.personal.TryGetValue(chatFriendId, out list)) {
				chatText.text = string.Empty;
				return;
			}
			string text = string.Empty;
			for (int i = list.Count - 1; i >= 0; i--)
				text += (text.Length > 0 ? "\n" : string.Empty) + list[i].userFromName + ": " + list[i].text;
			chatText.text = text;
		}

		/// <summary>
		/// Removes a friend, or declines an invitation.
		/// </summary>
		private void OnRemove(FriendButton b) {
			if (b.type == FriendType.invite)
				FriendsManager.AgreeFriend(b.friend.id, false);
			else
				FriendsManager.RemoveFriend(b.friend.id);
		}

		/// <summary>
		/// Accepts an invitation, or asks a found player to be a friend.
		/// </summary>
		private void OnAdd(FriendButton b) {
			if (b.type == FriendType.invite)
				FriendsManager.AgreeFriend(b.friend.id, true);
			else
				FriendsManager.AddFriend(b.friend.id);
		}

		private void OnMessage(FriendButton b) {
			OpenChatFriend(b.friend.id);
		}

		private void OnInviteToTable(FriendButton b) {
			FriendsManager.InviteToTable(b.friend.id);
		}
	}
}
