// Game server stand-in: chat (room, table, admin, personal) and friends (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class ChatMessage {
		public int Id, Sender, Recipient, Mode, Place;
		public string Text, SenderName;
		public long Date;
		public bool Read;
	}

	public partial class Server {
		/// <summary>Chat modes as the client numbers them (its ChatMode: common, table, admin, personal).</summary>
		public const int ChatCommon = 0, ChatTable = 1, ChatAdmin = 2, ChatPersonal = 3;
		public readonly List<ChatMessage> ChatLog = new List<ChatMessage>();
		int nextChatId = 1;

		static readonly object[] chatTemplates = {
			new { id = 1, eng = "Hello!", rus = "Привет!" },
			new { id = 2, eng = "Good luck!", rus = "Удачи!" },
			new { id = 3, eng = "Nice move!", rus = "Хороший ход!" },
			new { id = 4, eng = "Hurry up, please.", rus = "Поторопитесь, пожалуйста." },
			new { id = 5, eng = "Thanks!", rus = "Спасибо!" },
			new { id = 6, eng = "Bye!", rus = "Пока!" }
		};

		void RegisterSocial() {
			On(Ids.SendChat, Chat);
			On(Ids.RequestChatTemplates, (s, p) => s.Send(P(Ids.ResponseChatTemplates, "chat_templates", Json(chatTemplates))));
			On(Ids.RequestFriends, (s, p) => SendFriends(s.Profile));
			On(Ids.RequestSearchFriend, SearchFriends);
			On(Ids.RequestAddFriend, AddFriend);
			On(Ids.RequestAgreeFriend, AgreeFriend);
			On(Ids.RequestRemoveFriend, RemoveFriend);
			On(Ids.RequestFriendChat, FriendChat);
		}

		/// <summary>Bans the user from chat for the given seconds and tells the client.</summary>
		public void BanChat(string gameServiceId, long seconds) {
			lock (Sync) {
				Profile p = FindProfile(gameServiceId);
				if (p == null) return;
				p.ChatUnbanTime = Now + seconds;
				SendTo(p, P(Ids.ChatBan, "chat_unban_time", p.ChatUnbanTime));
			}
		}

		JObject ChatPacket(IEnumerable<ChatMessage> messages) {
			return P(Ids.ReceiveChat, "messages", Json(messages.Select(m => new { id = m.Id, text = m.Text, date_create_unix = m.Date,
				mode = m.Mode, recipient = m.Recipient, sender = m.Sender, readed = m.Read, sender_name = m.SenderName })));
		}

		void Chat(Session s, JObject p) {
			var pr = s.Profile;
			int mode = (int)Num(p, "mode");
			string text = Str(p, "text") ?? "";
			if (text.Length == 0) return;
			if (mode != ChatAdmin && pr.ChatUnbanTime > Now) { s.Send(P(Ids.ChatBan, "chat_unban_time", pr.ChatUnbanTime)); return; }
			var m = new ChatMessage { Id = nextChatId++, Sender = pr.Id, SenderName = pr.Username, Mode = mode, Text = text, Date = Now };
			IEnumerable<Profile> to;
			Profile friend = null;
			if (mode == ChatCommon) {
				m.Place = s.RoomId;
				to = Profiles.Values.Where(x => x.Online && x.Session.RoomId == s.RoomId);
			} else if (mode == ChatTable && pr.Table != null) {
				m.Place = m.Recipient = pr.Table.Id;
				to = pr.Table.Players;
			} else if (mode == ChatAdmin) {
				to = new[] { pr };
			} else if (mode == ChatPersonal && (friend = ProfileById((int)Num(p, "recipient"))) != null && pr.Friends.Contains(friend.Id)) {
				m.Recipient = friend.Id;
				to = new[] { pr, friend };
			} else {
				Say("user " + pr.Id + " chat refused (mode " + mode + ", recipient " + Num(p, "recipient") + ")");
				return;
			}
			ChatLog.Add(m);
			var packet = ChatPacket(new[] { m });
			foreach (var x in to.ToList()) SendTo(x, packet);
			if (friend != null) SendUnread(friend);
		}

		void SendRoomChat(Session s) {
			var last = ChatLog.Where(m => m.Mode == ChatCommon && m.Place == s.RoomId).TakeLast(20).ToList();
			if (last.Count > 0) s.Send(ChatPacket(last));
		}

		void SendTableChat(Profile p) {
			var last = ChatLog.Where(m => m.Mode == ChatTable && m.Place == p.Table.Id).TakeLast(20).ToList();
			if (last.Count > 0) SendTo(p, ChatPacket(last));
		}

		/// <summary>Unread personal messages per sender id.</summary>
		void SendUnread(Profile p) {
			var unread = ChatLog.Where(m => m.Mode == ChatPersonal && m.Recipient == p.Id && !m.Read)
				.GroupBy(m => m.Sender).ToDictionary(g => g.Key, g => g.Count());
			SendTo(p, P(Ids.ResponseFriendUnread, "messages", Json(unread)));
		}

		void FriendChat(Session s, JObject p) {
			int me = s.Profile.Id, other = (int)Num(p, "friend_id");
			var list = ChatLog.Where(m => m.Mode == ChatPersonal && (m.Sender == me && m.Recipient == other || m.Sender == other && m.Recipient == me)).ToList();
			s.Send(ChatPacket(list));
			foreach (var m in list) if (m.Recipient == me) m.Read = true;
			SendUnread(s.Profile);
		}

		object FriendList(IEnumerable<int> ids) {
			return ids.Select(ProfileById).Where(x => x != null)
				.Select(x => new { id = x.Id, username = x.Username, avatar = x.Avatar, level = x.Level, online = x.Online }).ToList();
		}

		void SendFriends(Profile p) {
			SendTo(p, P(Ids.ResponseFriends, "friends", Json(FriendList(p.Friends)), "invitations", Json(FriendList(p.Invitations))));
		}

		void SearchFriends(Session s, JObject p) {
			string name = (Str(p, "username") ?? "").Trim();
			var found = name.Length == 0 ? new List<int>() : Profiles.Values
				.Where(x => x != s.Profile && x.Username.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).Take(20).Select(x => x.Id).ToList();
			s.Send(P(Ids.ResponseSearchFriend, "username", name, "result", Json(FriendList(found))));
		}

		void AddFriend(Session s, JObject p) {
			var pr = s.Profile;
			Profile target = ProfileById((int)Num(p, "target_id"));
			if (target == null || target == pr || pr.Friends.Contains(target.Id)) return;
			if (pr.Invitations.Remove(target.Id)) { pr.Friends.Add(target.Id); target.Friends.Add(pr.Id); }
			else target.Invitations.Add(pr.Id);
			SendFriends(pr);
			SendFriends(target);
		}

		void AgreeFriend(Session s, JObject p) {
			var pr = s.Profile;
			Profile friend = ProfileById((int)Num(p, "friend_id"));
			if (friend == null || !pr.Invitations.Remove(friend.Id)) return;
			if (Bool(p, "result")) { pr.Friends.Add(friend.Id); friend.Friends.Add(pr.Id); }
			SendFriends(pr);
			SendFriends(friend);
		}

		void RemoveFriend(Session s, JObject p) {
			var pr = s.Profile;
			Profile friend = ProfileById((int)Num(p, "friend_id"));
			if (friend == null) return;
			pr.Friends.Remove(friend.Id); friend.Friends.Remove(pr.Id);
			pr.Invitations.Remove(friend.Id); friend.Invitations.Remove(pr.Id);
			SendFriends(pr);
			SendFriends(friend);
		}
	}
}
