/*
 * Displays one user row in friend lists, search results or invites, with FriendType choosing which
 * action buttons appear. Assigning friend or type redraws the row through Refresh. Button clicks
 * are forwarded as callbacks carrying this row. While enabled, it listens for table and player
 * changes to decide whether the invite-to-table button applies.
 */
using System;
using CALVENEX.AssetSystem;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Friends
{
	public class FriendButton : MonoBehaviour {

		[SerializeField]
		private Image avatar;

		[SerializeField]
		private Sprite defaultSprite;

		[SerializeField]
		private Text usernameText;

		[SerializeField]
		private Text levelText;
		[SerializeField]
		private GameObject removeButton;

		[SerializeField]
		private GameObject sendButton;

		[SerializeField]
		private GameObject addButton;

		[SerializeField]
		private GameObject inviteOkButton;
		[SerializeField]
		private GameObject inviteNoButton;


		[SerializeField]
		private GameObject inviteToTableButton;

		[SerializeField]
		private Image onlineImage;

		[SerializeField]
		private Color onlineColor, offlineColor;

		[SerializeField]
		private GameObject msgUnreadObject;

		[SerializeField]
		private Text msgUnreadText;

		Friend _friend;
		FriendType _type = FriendType.friend;

		public Action<FriendButton> onRemove;
		public Action<FriendButton> onMessage;
		public Action<FriendButton> onAdd;
		public Action<FriendButton> onInviteToTable;

		/// <summary>
		/// Refresh reads friend, so friend must be set before type is assigned.
		/// </summary>
		public FriendType type {
			get {
				return _type;
			} set {
				_type = value;
				Refresh();
			}
		}


		public Friend friend {
			get {
				return _friend;
			} set {
				_friend = value;
				Refresh();
			}	
		}

		public void Remove() {
			if(onRemove != null) onRemove(this);
		}

		public void Message() {
			if(onMessage != null) onMessage(this);
		}

		/// <summary>
		/// Call after assigning friend or type, because Refresh hides the badge and clears its
		/// text; the badge shows only for friend rows with a positive count.
		/// </summary>
		public void SetUnread(int count) {
			msgUnreadText.text = count.ToString();
			msgUnreadObject.SetActive(type == FriendType.friend && count > 0);
		}

		public void InviteToTable() {
			if(onInviteToTable != null) onInviteToTable(this);
		}

		public void Add() {
			if(onAdd != null) onAdd(this);

		}

		/// <summary>
		/// Unsubscribed in OnDisable, so only enabled rows refresh the invite button on table and
		/// player changes.
		/// </summary>
		void OnEnable() {
			CoreManager.onTable += RefreshInviteTable;
			AziPlayerManager.onAddPlayer += OnAddPlayer;
			AziPlayerManager.onDeletePlayer += OnDeletePlayer;
		}

		void OnDisable() {
			CoreManager.onTable -= RefreshInviteTable;
			AziPlayerManager.onAddPlayer -= OnAddPlayer;
			AziPlayerManager.onDeletePlayer -= OnDeletePlayer;
		}

		void OnDeletePlayer (int id)
		{
			RefreshInviteTable();	
		}

		void OnAddPlayer (AziPlayer player)
		{
			RefreshInviteTable();
		}

		void RefreshInviteTable() {
			// Offered only for an online friend who is not already a player at the table the user
			// is in.
			inviteToTableButton.SetActive(type == FriendType.friend && CoreManager.inTable && !AziPlayerManager.ContainsPlayer(friend.id) && friend.online);
		}

		void Refresh() {
			// With an empty avatar the default sprite is shown, so a reused row drops an earlier
			// image.
			if(friend.avatar != null && friend.avatar.Length > 0) {
				var sprt = AssetManager.GetSpriteLink(friend.avatar);
				avatar.sprite = sprt != null ? sprt : defaultSprite;
			} else {
				avatar.sprite = defaultSprite;
			}
			usernameText.text = friend.username;
			levelText.text = friend.level.ToString();

			// Friends get remove and message buttons, search results an add button, and invites
			// the inviteOk and inviteNo buttons.
			removeButton.SetActive(type == FriendType.friend);
			sendButton.SetActive(type == FriendType.friend);
			addButton.SetActive(type == FriendType.search);
			inviteNoButton.SetActive(type == FriendType.invite);
            inviteOkButton.SetActive(type == FriendType.invite);

			RefreshInviteTable();

			onlineImage.gameObject.SetActive(type == FriendType.friend);
			if(type == FriendType.friend) onlineImage.color = friend.online ? onlineColor : offlineColor;

			msgUnreadObject.SetActive(false);
			msgUnreadText.text = string.Empty;
		}
	}
}
