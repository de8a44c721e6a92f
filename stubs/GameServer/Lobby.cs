// Game server stand-in: rooms and the tables that players create and join (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class Room {
		public int Id;
		public string NameEng, NameRus, Created = "2020-01-01 00:00:00";
		public long MinBet, MaxBet;
	}

	/// <summary>A table and its seated players (in seat order). Table play (TablePlay.cs) adds to it.</summary>
	public partial class Table {
		public int Id, RoomId, CreatorId, Suit, MaxPlayers, Commission;
		public long Bet;
		public string Name, Password = "";
		public bool Private;
		public readonly List<Profile> Players = new List<Profile>();
		/// <summary>Players invited by someone at the table; they may join a private table without its password.</summary>
		public readonly HashSet<int> Invited = new HashSet<int>();
	}

	public partial class Server {
		public readonly List<Room> Rooms = new List<Room> {
			new Room { Id = 1, NameEng = "Beginners", NameRus = "Новички", MinBet = 100, MaxBet = 1000 },
			new Room { Id = 2, NameEng = "Amateurs", NameRus = "Любители", MinBet = 1000, MaxBet = 10000 },
			new Room { Id = 3, NameEng = "Masters", NameRus = "Мастера", MinBet = 10000, MaxBet = 100000 },
			new Room { Id = 4, NameEng = "High rollers", NameRus = "Хайроллеры", MinBet = 100000, MaxBet = 1000000 }
		};
		public readonly List<Table> Tables = new List<Table>();
		int nextTableId = 1;
		public int TableCommission = 5;

		public Table FindTable(int id) {
			lock (Sync) return Tables.FirstOrDefault(t => t.Id == id);
		}

		void RegisterLobby() {
			On(Ids.RequestRooms, (s, p) => s.Send(P(Ids.ResponseRooms, "online", OnlineCount(), "rooms", Json(Rooms.Select(r => new {
				id = r.Id, name_eng = r.NameEng, name_rus = r.NameRus, date_create = r.Created, min_bet = r.MinBet, max_bet = r.MaxBet })))));
			On(Ids.RequestTables, GetTables);
			On(Ids.RequestCreateMatch, CreateMatch);
			On(Ids.RequestJoinMatch, JoinMatch);
			On(Ids.RequestRemoveFromMatch, (s, p) => { if (s.Profile.Table != null) Unseat(s.Profile, "leave"); });
			On(Ids.CmdLeave, (s, p) => { if (s.Profile.Table != null) Unseat(s.Profile, "leave"); });
			On(Ids.RequestInviteFriendToTable, InviteToTable);
		}

		void GetTables(Session s, JObject p) {
			int roomId = (int)Num(p, "room_id");
			if (roomId != s.RoomId) { s.RoomId = roomId; SendRoomChat(s); }
			s.Send(P(Ids.ResponseTables, "room_id", roomId, "tables", Json(Tables.Where(t => t.RoomId == roomId).Select(t => new {
				id = t.Id, maxPlayers = t.MaxPlayers, currentPlayers = t.Players.Count, suit = t.Suit, bet = t.Bet,
				bind_room_tables = t.RoomId, bind_tables_users_creator = t.CreatorId, tableName = t.Name,
				privateTable = t.Private, commission = t.Commission }))));
		}

		void CreateMatch(Session s, JObject p) {
			var pr = s.Profile;
			long bet = Num(p, "bet");
			int max = (int)Num(p, "max_players");
			bool priv = Bool(p, "private");
			string password = Str(p, "password") ?? "";
			Room room = Rooms.FirstOrDefault(r => r.Id == s.RoomId && bet >= r.MinBet && bet <= r.MaxBet)
				?? Rooms.FirstOrDefault(r => bet >= r.MinBet && bet <= r.MaxBet);
			string error = room == null ? "incorrect bet" : max < 2 || max > 8 ? "incorrect players count"
				: pr.Chips < bet ? "not enough chips" : priv && password.Length == 0 ? "empty password" : null;
			if (error != null) {
				s.Send(P(Ids.ResponseCreateMatch, "answer", false, "message", error, "table_id", 0, "table_name", ""));
				return;
			}
			string name = (Str(p, "name") ?? "").Trim();
			var t = new Table { Id = nextTableId++, RoomId = room.Id, CreatorId = pr.Id, Suit = (int)Num(p, "suit"), MaxPlayers = max,
				Commission = TableCommission, Bet = bet, Name = name.Length > 0 ? name : pr.Username, Password = password, Private = priv };
			Tables.Add(t);
			Say("user " + pr.Id + " created table " + t.Id + " \"" + t.Name + "\" in room " + room.Id);
			s.Send(P(Ids.ResponseCreateMatch, "answer", true, "message", "success", "table_id", t.Id, "table_name", t.Name));
			Seat(t, pr);
		}

		void JoinMatch(Session s, JObject p) {
			var pr = s.Profile;
			Table t = Tables.FirstOrDefault(x => x.Id == (int)Num(p, "table_id"));
			string error = t == null ? "table closed" : t.Players.Contains(pr) ? null
				: t.Private && (Str(p, "password") ?? "") != t.Password && !t.Invited.Contains(pr.Id) ? "incorrect password"
				: t.Players.Count >= t.MaxPlayers ? "not free places"
				: pr.Chips < t.Bet ? "not enough chips" : null;
			s.Send(P(Ids.ResponseJoinMatch, "answer", error == null, "message", error ?? "success", "table_id", t == null ? 0 : t.Id, "table_name", t == null ? "" : t.Name));
			if (error == null && !t.Players.Contains(pr)) Seat(t, pr);
		}

		void Seat(Table t, Profile p) {
			if (p.Table != null) Unseat(p, "changed table");
			t.Players.Add(p);
			p.Table = t;
			if (p.Session != null) p.Session.RoomId = t.RoomId;
			Say("user " + p.Id + " sits at table " + t.Id + " (" + t.Players.Count + "/" + t.MaxPlayers + ")");
			OnSeated(t, p);
			SendTableChat(p);
		}

		/// <summary>Takes the player from the table; an empty table is closed.</summary>
		public void Unseat(Profile p, string reason) {
			lock (Sync) {
				Table t = p.Table;
				if (t == null) return;
				t.Players.Remove(p);
				p.Table = null;
				Say("user " + p.Id + " left table " + t.Id + ": " + reason);
				OnUnseated(t, p, reason);
				if (t.Players.Count == 0) { Tables.Remove(t); Say("table " + t.Id + " closed"); }
			}
		}

		partial void OnSeated(Table t, Profile p);
		partial void OnUnseated(Table t, Profile p, string reason);

		void InviteToTable(Session s, JObject p) { InviteToTable(s.Profile, (int)Num(p, "friend_id")); }

		/// <summary>The player at a table invites a friend who is online to it (tests act for a player this way).</summary>
		public void InviteToTable(Profile pr, int friendId) {
			lock (Sync) {
				Profile friend = ProfileById(friendId);
				if (pr.Table == null || friend == null || !pr.Friends.Contains(friend.Id) || !friend.Online) {
					Say("user " + pr.Id + " cannot invite " + friendId + " (not at a table, not a friend or offline)");
					return;
				}
				pr.Table.Invited.Add(friend.Id);
				SendTo(friend, P(Ids.ResponseInviteToTable, "friend_name", pr.Username, "friend_id", pr.Id, "table_id", pr.Table.Id,
					"table_name", pr.Table.Name, "bet", pr.Table.Bet, "is_private", pr.Table.Private));
			}
		}
	}
}
