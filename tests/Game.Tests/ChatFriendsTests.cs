/*
 * Runs the game client against the in-process GameServer to check chat and friends: the common
 * room chat, table templates, chat bans with the admin channel, friend search, invites and
 * removal, table invites, and unread private messages. Each test seeds server state under
 * TestGame.server.Sync, starts one or more players with TestGame.Start, drives the UI through
 * Scene.ui, and waits on TestGame.Run. The last player started is the one the UI acts for: bob
 * sends alice's invitation, and starting alice again lets her accept it. Because the server and
 * some static flags are shared, tests use their own table ids (9201 to 9205) and player names,
 * reset ChatManager.enableGlobalChat in finally blocks, and unseat their players at the end.
 */
using System.Collections.Generic;
using System.Linq;
using CALVENEX;
using CALVENEX.Chat;
using CALVENEX.Friends;
using CALVENEX.Visual;
using Example;
using NLPool;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ChatFriendsTests
	{
		/// <summary>
		/// Reads the friendsController field of Scene.ui on every access, so it always returns the
		/// controller currently in the scene.
		/// </summary>
		static FriendsUIController Friends { get { return Scene.Get<FriendsUIController>(Scene.ui, "friendsController"); } }

		static FriendButton Row(int id, FriendType type)
		{
			// Gives null when no spawned row matches both the friend id and the row type, which
			// lets the tests wait for a row to appear or check that it has gone. The same player
			// can have a search row and a friend row at different times.
			return Scene.Get<List<FriendButton>>(Friends, "spawned").FirstOrDefault(b => b.friend.id == id && b.type == type);
		}

		/// <summary>
		/// The chat argument names the field of Scene.ui that holds the ChatController: "chat" in
		/// the lobby, "chatController" at a table.
		/// </summary>
		static string History(string chat) { return Scene.Get<Text>(Scene.Get<ChatController>(Scene.ui, chat), "historyText").text; }

		/// <summary>
		/// Sets the field's text directly, so the controller sees it only when its Send or Search
		/// is called.
		/// </summary>
		static void Type(object owner, string field, string text) { Scene.Get<InputField>(owner, field).text = text; }

		/// <summary>
		/// This is the server-side profile. It changes only when the server acts, so assertions on
		/// it prove that a request reached the server.
		/// </summary>
		static GameServer.Profile Profile(string id) { return TestGame.server.FindProfile(id); }

		/// <summary>
		/// The AudioSource is read from the named field of the SoundManager found in the scene. The
		/// tests only check isPlaying.
		/// </summary>
		static AudioSource Sound(string field) { return Scene.Get<AudioSource>(Object.FindObjectOfType<SoundManager>(), field); }

		static void MakeFriends(GameServer.Profile a, GameServer.Profile b)
		{
			// Only the server lists change here. The client sees the friendship after
			// FriendsManager.RefreshFriends or when the friends screen is reopened.
			lock (TestGame.server.Sync) { a.Friends.Add(b.Id); b.Friends.Add(a.Id); }
		}

		/// <summary>A table on the server with this (offline) player seated at it.</summary>
		static GameServer.Table TableOf(GameServer.Profile p, int id)
		{
			// The caller passes a table id that no other test uses. The player is added to Players
			// and gets Table set, but gets no Seats entry; the test at 550 adds that entry itself.
			var t = new GameServer.Table { Id = id, RoomId = 1, Name = "Table " + id, Bet = 200, MaxPlayers = 4 };
			lock (TestGame.server.Sync) { TestGame.server.Tables.Add(t); t.Players.Add(p); p.Table = t; }
			return t;
		}

		[Fact]
		public void CommonChatGoesToTheRoomWithTheSendersName()
		{
			// This is a static switch, so the finally block turns it off again for the other
			// tests.
			ChatManager.enableGlobalChat = true;
			try {
				// The message has Place 1, matching room 1, and is dated now. It is seeded before
				// the player starts, so it is already waiting when the room opens.
				lock (TestGame.server.Sync) TestGame.server.ChatLog.Add(new GameServer.ChatMessage { Id = 9301, Sender = 9301, SenderName = "Someone", Mode = GameServer.Server.ChatCommon, Place = 1, Text = "hello", Date = GameServer.Server.Now });
				TestGame.Start("chat-ann");
				// Another player's fresh message in the room sounds.
				Scene.ui.OnRoomClick(CoreManager.rooms.Find(r => r.id == 1));
				TestGame.Run(() => Sound("onChatMessageReceivedSound").isPlaying);
				ChatController chat = Scene.Get<ChatController>(Scene.ui, "chat");
				chat.Switch();
				// An empty message is sent first. The count at the end (one message from this
				// player) shows that it never reached the server.
				Type(chat, "messageField", "");
				chat.Send();
				Type(chat, "messageField", "hi all");
				chat.Send();
				// The leading newline means the history already held a line, the seeded "hello",
				// before this one.
				TestGame.Run(() => History("chat").EndsWith("\n" + CoreManager.profile.userName + ": hi all"));
				GameServer.ChatMessage m;
				lock (TestGame.server.Sync) m = TestGame.server.ChatLog.Last(x => x.Sender == CoreManager.profile.id);
				Assert.Equal(("hi all", GameServer.Server.ChatCommon), (m.Text, m.Mode));
				Assert.Equal(1, TestGame.server.ChatLog.Count(x => x.Sender == CoreManager.profile.id));
			} finally {
				ChatManager.enableGlobalChat = false;
			}
		}

		[Fact]
		public void TemplatesFromTheServerSendToTheTable()
		{
			// Only the host is seated, and only on the server side. The client acts as chat-tom,
			// the last player started, and enters the table as a second player.
			TestGame.Start("chat-host");
			TestGame.Start("chat-tom");
			GameServer.Table t = TableOf(Profile("chat-host"), 9201);
			CoreManager.EnterToTable(new Table(t.Id), null);
			TestGame.Run(() => CoreManager.inTable && Scene.state == ScreenState.play);

			ChatList list = Scene.Get<ChatList>(Scene.ui, "playChatList");
			List<PoolObject> buttons = Scene.Get<List<PoolObject>>(list, "spawned");
			// The template buttons come from the server in this order.
			Assert.Equal(new[] { "Hello!", "Good luck!", "Nice move!", "Hurry up, please.", "Thanks!", "Bye!" }, buttons.Select(b => b.GetComponent<Text>().text));
			Scene.ui.SwitchChat();
			// Clicking the second template (index 1) shows its text, "Good luck!", in the history,
			// but the server log records the text "2". So a template travels as its 1-based
			// number.
			buttons[1].GetComponent<ChatTemplateButton>().OnClick();
			TestGame.Run(() => History("chatController").EndsWith("\n" + CoreManager.profile.userName + ": Good luck!"));
			lock (TestGame.server.Sync) Assert.Contains(TestGame.server.ChatLog, m => m.Mode == GameServer.Server.ChatTable && m.Place == t.Id && m.Text == "2");
			// This cleanup is not in a finally block, so a failed assertion leaves the host seated
			// at 9201.
			TestGame.server.Unseat(Profile("chat-host"), "test over");
		}

		[Fact]
		public void AnotherPlayersTableMessageSoundsAndShowsOnTheirSeatUntilItIsHidden()
		{
			TestGame.Start("chat-kim");
			GameServer.Profile kim = Profile("chat-kim");
			TestGame.Start("chat-lee");
			GameServer.Table t = TableOf(kim, 9203);
			// TableOf gives no seat. This entry at position 1 lets the client show kim at the
			// table.
			lock (TestGame.server.Sync) t.Seats[kim] = new GameServer.TablePlayer { P = kim, Pos = 1 };
			// Like a template send, the table message carries the number "1" as its text. It is
			// addressed to the table through both Place and Recipient.
			lock (TestGame.server.Sync) TestGame.server.ChatLog.Add(new GameServer.ChatMessage { Id = 9203, Sender = kim.Id, SenderName = kim.Username, Mode = GameServer.Server.ChatTable, Place = t.Id, Recipient = t.Id, Text = "1", Date = GameServer.Server.Now });
			// The sound manager switched off and on again still plays.
			GameObject sounds = Object.FindObjectOfType<SoundManager>().gameObject;
			sounds.SetActive(false);
			sounds.SetActive(true);
			CoreManager.EnterToTable(new Table(t.Id), null);
			// All three conditions must hold together: the chat sound, the ambient music, and
			// kim's player object present on the client.
			TestGame.Run(() => CoreManager.inTable && Sound("onChatMessageReceivedSound").isPlaying && Sound("playAmbientMusic").isPlaying
				&& AziPlayer.allPlayers.Exists(p => p.id == kim.Id));
			// The speech bubble belongs to kim's seat visualizer, found under kim's AziPlayer.
			PlayerVisualizer seat = AziPlayer.allPlayers.Find(p => p.id == kim.Id).GetComponentInChildren<PlayerVisualizer>();
			GameObject bubble = Scene.Get<GameObject>(seat, "messageBubbleObject");
			Assert.True(bubble.activeSelf);
			// Turning the seat off and on again must hide a bubble that is still showing.
			seat.gameObject.SetActive(false);
			seat.gameObject.SetActive(true);
			Assert.False(bubble.activeSelf);
			TestGame.server.Unseat(kim, "test over");
		}

		[Fact]
		public void ChatBanShowsTheTimeLeftButAdminStillHears()
		{
			ChatManager.enableGlobalChat = true;
			try {
				TestGame.Start("chat-ban");
				ChatController chat = Scene.Get<ChatController>(Scene.ui, "chat");
				chat.Switch();
				// A ban of 2 × 3600 + 60 = 7260 seconds is shown as "2" between localized strings
				// 220 and 221 at 580. The extra minute does not appear.
				TestGame.server.BanChat("chat-ban", 2 * 3600 + 60);
				TestGame.Run(() => ChatManager.IsBlocked());
				Type(chat, "messageField", "let me talk");
				chat.Send();
				// The attempt while banned adds this notice to the history in place of the
				// message. The final assertion at 593 shows that it never reached the server.
				Assert.EndsWith("\n" + LanguageManager.GetString(220) + "2 " + LanguageManager.GetString(221), History("chat"));

				// While banned, the admin channel still sends, and its message appears in the
				// history.
				chat.OnSwitchAdmin(true);
				Type(chat, "messageField", "why am I banned?");
				chat.Send();
				TestGame.Run(() => History("chat").EndsWith(": why am I banned?"));

				// A ban length of 0 lifts the ban. The client sees this through
				// ChatManager.IsBlocked.
				TestGame.server.BanChat("chat-ban", 0);
				TestGame.Run(() => !ChatManager.IsBlocked());
				chat.OnSwitchCommon(true);
				Type(chat, "messageField", "let me talk");
				chat.Send();
				TestGame.Run(() => History("chat").EndsWith(": let me talk"));
				// Exactly two messages from this player, in this order. Both the empty send and
				// the banned common send are missing from the log.
				lock (TestGame.server.Sync) Assert.Equal(new[] { (GameServer.Server.ChatAdmin, "why am I banned?"), (GameServer.Server.ChatCommon, "let me talk") },
					TestGame.server.ChatLog.Where(m => m.Sender == CoreManager.profile.id).Select(m => (m.Mode, m.Text)));
			} finally {
				ChatManager.enableGlobalChat = false;
			}
		}

		[Fact]
		public void SearchInviteAndAgreeMakeFriendsOnBothSides()
		{
			TestGame.Start("fr-alice");
			GameServer.Profile alice = Profile("fr-alice");
			// Bob is started last, so the search and the invite at 611 are sent from bob.
			TestGame.Start("fr-bob");
			GameServer.Profile bob = Profile("fr-bob");
			Scene.ui.OpenFriendsScreen();
			Type(Friends, "searchField", alice.Username);
			Friends.Search();
			TestGame.Run(() => Row(alice.Id, FriendType.search) != null);
			// Add on a search row sends an invitation. The row then leaves the list.
			Row(alice.Id, FriendType.search).Add();
			TestGame.Run(() => alice.Invitations.Contains(bob.Id));
			Assert.Null(Row(alice.Id, FriendType.search));

			// Starting alice again switches the client to her. Her new-invite badge at index 0
			// must then show 1.
			TestGame.Start("fr-alice");
			TestGame.Run(() => Scene.Get<Text[]>(Scene.ui, "newInviteTexts")[0].text == "1");
			Assert.True(Scene.Get<GameObject[]>(Scene.ui, "newInviteCircles")[0].activeSelf);
			Scene.ui.OpenFriendsScreen();
			TestGame.Run(() => Row(bob.Id, FriendType.invite) != null);
			// Add on an invite row accepts it. Both server friend lists must gain the other
			// player, and alice's invitations must empty.
			Row(bob.Id, FriendType.invite).Add();
			TestGame.Run(() => Row(bob.Id, FriendType.friend) != null && bob.Friends.Contains(alice.Id) && alice.Friends.Contains(bob.Id));
			Assert.False(Scene.Get<GameObject[]>(Scene.ui, "newInviteCircles")[0].activeSelf);
			Assert.Empty(alice.Invitations);
		}

		[Fact]
		public void DeclineAndRemoveChangeBothListsAndAnUnknownNameFindsNoOne()
		{
			TestGame.Start("fr-dan");
			GameServer.Profile dan = Profile("fr-dan");
			TestGame.Start("fr-eve");
			GameServer.Profile eve = Profile("fr-eve");
			// Eve is the acting player, and the invitation from dan is placed directly in her
			// server list.
			lock (TestGame.server.Sync) eve.Invitations.Add(dan.Id);
			Scene.ui.OpenFriendsScreen();
			TestGame.Run(() => Row(dan.Id, FriendType.invite) != null);
			// Remove on an invite row declines it. The row and the invitation disappear, and no
			// friendship is made.
			Row(dan.Id, FriendType.invite).Remove();
			TestGame.Run(() => Scene.Get<List<FriendButton>>(Friends, "spawned").Count == 0 && eve.Invitations.Count == 0);
			Assert.Empty(eve.Friends);

			MakeFriends(eve, dan);
			// This is needed because MakeFriends changed only the server.
			FriendsManager.RefreshFriends();
			TestGame.Run(() => Row(dan.Id, FriendType.friend) != null);
			// Remove on a friend row ends the friendship on both sides.
			Row(dan.Id, FriendType.friend).Remove();
			TestGame.Run(() => Scene.Get<List<FriendButton>>(Friends, "spawned").Count == 0 && dan.Friends.Count == 0);
			Assert.Empty(eve.Friends);

			Type(Friends, "searchField", dan.Username);
			Friends.Search();
			TestGame.Run(() => Row(dan.Id, FriendType.search) != null);
			// A name that matches no one must clear the rows left by the previous search and leave
			// searchResult empty.
			Type(Friends, "searchField", "nobody-by-this-name");
			Friends.Search();
			TestGame.Run(() => Scene.Get<List<FriendButton>>(Friends, "spawned").Count == 0);
			Assert.Empty(FriendsManager.searchResult);
		}

		[Fact]
		public void EachFriendsTableInviteEntersItsOwnTable()
		{
			TestGame.Start("inv-host");
			GameServer.Profile host = Profile("inv-host");
			TestGame.Start("inv-other");
			GameServer.Profile other = Profile("inv-other");
			TestGame.Start("inv-guest");
			GameServer.Profile guest = Profile("inv-guest");
			// Guest, started last, is the acting player and is a friend of both host and other.
			// Their two tables, 9202 and 9204, are different.
			MakeFriends(host, guest);
			MakeFriends(other, guest);
			FriendsManager.RefreshFriends();
			TestGame.Run(() => FriendsManager.IsFriend(host.Id) && FriendsManager.IsFriend(other.Id));
			GameServer.Table t = TableOf(host, 9202);
			GameServer.Table next = TableOf(other, 9204);
			// A private table with a password and no players. The finally block removes it again.
			var locked = new GameServer.Table { Id = 9205, RoomId = 1, Name = "Locked", Bet = 100, MaxPlayers = 4, Private = true, Password = "secret" };
			lock (TestGame.server.Sync) TestGame.server.Tables.Add(locked);
			try {
				// The second invite waits behind the first.
				TestGame.server.InviteToTable(host, guest.Id);
				TestGame.server.InviteToTable(other, guest.Id);
				TestGame.Run(() => Scene.state == ScreenState.notification);
				// The notification names the host, so the first invite is the one shown, while the
				// second waits.
				Assert.Contains(host.Username, Scene.Describe());
				Assert.True(Scene.Get<GameObject[]>(Scene.ui, "inviteTableButtons").All(b => b.activeSelf));
				// Accepting the shown invite must put the guest at the host's table 9202, not at
				// 9204.
				Scene.ui.AnswerTableInvite(true);
				TestGame.Run(() => CoreManager.inTable && CoreManager.table.id == t.Id);
				Assert.Same(t, guest.Table);

				// Later a private table picked from the list takes its password.
				Scene.ui.Leave();
				// These helpers come from TablePlayTests and open the lobby list and tap the table
				// named "Locked".
				TablePlayTests.OpenRoom("Locked");
				TablePlayTests.Tap("Locked");
				Scene.Get<InputField>(Scene.ui, "tablePasswordField").text = "secret";
				// The password is typed into the field before the enter click. The server then
				// seats the guest at the private table.
				Scene.ui.OnTablePasswordEnterClick();
				TestGame.Run(() => CoreManager.inTable && CoreManager.table.id == locked.Id);
				Assert.Same(locked, guest.Table);
				Scene.ui.Leave();
			} finally {
				// Both hosts are unseated in the finally block so that later tests find no one at
				// 9202 or 9204.
				TestGame.server.Unseat(host, "test over");
				TestGame.server.Unseat(other, "test over");
				lock (TestGame.server.Sync) TestGame.server.Tables.Remove(locked);
			}
		}

		[Fact]
		public void AFriendsMessageCountsAsUnreadUntilRead()
		{
			TestGame.Start("pm-bob");
			GameServer.Profile bob = Profile("pm-bob");
			TestGame.Start("pm-alice");
			GameServer.Profile alice = Profile("pm-alice");
			// Alice, started last, sends the message. Bob is started again at 715 to read it.
			MakeFriends(alice, bob);
			Scene.ui.OpenFriendsScreen();
			TestGame.Run(() => Row(bob.Id, FriendType.friend) != null);
			Row(bob.Id, FriendType.friend).Message();
			Type(Friends, "messageField", "hello bob");
			Friends.Send();
			// The personal chat shows each line as "<sender name>: <text>".
			TestGame.Run(() => Scene.Get<Text>(Friends, "chatText").text == alice.Username + ": hello bob");

			TestGame.Start("pm-bob");
			// Right after the start, no personal messages are held on the client.
			Assert.Empty(ChatManager.personal);
			ChatManager chatManager = Object.FindObjectOfType<ChatManager>();
			// ChatManager is turned off and on before the wait for the unread badge, so the count
			// must still arrive after it is re-enabled.
			chatManager.enabled = false;
			chatManager.enabled = true;
			TestGame.Run(() => Scene.Get<Text[]>(Scene.ui, "newMessageTexts")[0].text == "1");
			Scene.ui.OpenFriendsScreen();
			// The friend row shows its own unread count, separate from the menu badge.
			TestGame.Run(() => Row(alice.Id, FriendType.friend) != null && Scene.Get<Text>(Row(alice.Id, FriendType.friend), "msgUnreadText").text == "1");
			Row(alice.Id, FriendType.friend).Message();
			TestGame.Run(() => Scene.Get<Text>(Friends, "chatText").text == alice.Username + ": hello bob");
			// Opening the conversation clears both the menu badge and the row's unread marker.
			Assert.False(Scene.Get<GameObject[]>(Scene.ui, "newMessageCircles")[0].activeSelf);
			Assert.False(Scene.Get<GameObject>(Row(alice.Id, FriendType.friend), "msgUnreadObject").activeSelf);
			// The read state is checked on the server, so opening the chat must report every
			// message to bob as read.
			TestGame.Run(() => TestGame.server.ChatLog.Where(m => m.Recipient == bob.Id).All(m => m.Read));
		}
	}
}
