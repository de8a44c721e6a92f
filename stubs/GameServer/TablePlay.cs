// Game server stand-in: play at a table (seats, the server's own players, a plain trick round; see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer {
	/// <summary>One seat at a table and its part in the current hand.</summary>
	public class TablePlayer {
		public Profile P;
		public int Pos;
		/// <summary>One of the server's own players (they have no game service id).</summary>
		public bool Bot;
		public bool Joined, InGame, Dark, Acted;
		public long Bet;
		public int Bribes;
		public readonly List<int> Hand = new List<int>();
	}

	public partial class Table {
		/// <summary>Stages as the client numbers them (its GameState).</summary>
		public const int Lobby = 1, Trade = 2, Play = 3, Join = 4;
		public int State = Join, Trump, TricksPlayed;
		public long Pot, MinBet;
		/// <summary>Cards on the table in the current trick, in the order played (TrickBy holds who played each).</summary>
		public readonly List<int> Deck = new List<int>();
		public readonly List<TablePlayer> TrickBy = new List<TablePlayer>();
		public readonly Dictionary<Profile, TablePlayer> Seats = new Dictionary<Profile, TablePlayer>();
		public TablePlayer Current, Dealer, First;
		internal Timer Timer;
		internal int Gen;
		internal bool Starting;
	}

	public partial class Server {
		public const int RpcDealCards = 501, RpcSelectCard = 502, RpcRefreshTableInfo = 503, RpcRefreshTableDeck = 504, RpcRefreshTrump = 505;
		public const int RpcRefreshPot = 506, RpcRefreshMinBet = 507, RpcRefreshState = 508, RpcRefreshWinner = 509, RpcRefreshBriber = 510;
		public const int RpcRefreshActiveTurn = 511, RpcAddPlayer = 514, RpcDeletePlayer = 515, RpcRefreshUserInfo = 701, RpcRefreshPlayerInfo = 702;
		public const int RpcRefreshGames = 704, RpcRefreshWinGames = 705, RpcRefreshPlayerAction = 707, RpcRefreshCurrentPlayer = 708;
		public const int RpcRefreshInGame = 709, RpcRefreshDealer = 710, RpcRefreshInitJoin = 711, RpcRefreshFirstPlayer = 712, RpcRefreshDark = 713;
		public const int RpcRefreshHand = 714, RpcRefreshBet = 716, RpcRefreshBribes = 717, RpcRefreshActiveCards = 718;
		public const int CmdFold = 802, CmdTurn = 803, CmdPassTurn = 804, CmdRaise = 805, CmdCall = 806, CmdSelectCard = 807, CmdJoin = 808, CmdCancelJoin = 809;
		/// <summary>Client PlayerAction numbers.</summary>
		public const int ActionCall = 1, ActionRaise = 2, ActionFold = 3, ActionJoin = 4;

		/// <summary>Seconds: from the first join to the deal; a server player's move; the pause after a trick; after the winner is shown.</summary>
		public double JoinDelay = 1, BotDelay = 0.5, TrickDelay = 0.8, NewGameDelay = 1.5;
		/// <summary>Seconds a person has for a move before the server moves for them (call, or the first card allowed).</summary>
		public double TurnSeconds = 20;
		public int HandSize = 3;
		int nextBotId = 1000000;

		partial void RegisterPlay() {
			Cmd(CmdJoin, (t, me, p) => Join(t, me));
			Cmd(CmdCancelJoin, (t, me, p) => CancelJoin(t, me));
			Cmd(CmdRaise, (t, me, p) => TradeTurn(t, me) && Bet(t, me, Math.Max(Num(p, "bet"), t.MinBet)));
			Cmd(CmdTurn, (t, me, p) => TradeTurn(t, me) && Bet(t, me, Math.Max(Num(p, "bet"), t.MinBet)));
			Cmd(CmdCall, (t, me, p) => TradeTurn(t, me) && Bet(t, me, t.MinBet));
			Cmd(CmdPassTurn, (t, me, p) => TradeTurn(t, me) && (me.Dark ? Undark(t, me) : Bet(t, me, t.MinBet)));
			Cmd(CmdFold, (t, me, p) => TradeTurn(t, me) && Fold(t, me));
			Cmd(CmdSelectCard, SelectCard);
		}

		/// <summary>A table command: acted on, and when accepted relayed as it came to the others at the table.</summary>
		void Cmd(int id, Func<Table, TablePlayer, JObject, bool> act) {
			On(id, (s, p) => {
				Table t = s.Profile.Table;
				TablePlayer me;
				if (t == null || !t.Seats.TryGetValue(s.Profile, out me)) { Say("user " + s.Profile.Id + " sent " + id + " but sits at no table"); return; }
				if (!act(t, me, p)) { Say("user " + s.Profile.Id + " command " + id + " refused (stage " + t.State + ")"); return; }
				foreach (var x in t.Players) if (x != s.Profile) SendTo(x, p);
			});
		}

		// ------------------------------ seats ------------------------------
		partial void OnSeated(Table t, Profile p) {
			int pos = 0;
			while (t.Seats.Values.Any(x => x.Pos == pos)) pos++;
			var s = new TablePlayer { P = p, Pos = pos, Bot = p.GameServiceId == null };
			t.Seats[p] = s;
			if (t.MinBet == 0) t.MinBet = t.Bet;
			foreach (var x in t.Players) if (x != p) { SendTo(x, P(RpcAddPlayer, "user_id", p.Id, "pos_index", pos)); SendTo(x, UserInfo(s)); SendTo(x, PlayerInfo(t, s, x)); }
			SendTable(t, p);
		}

		/// <summary>The whole table for one player: their own seat first (the client places the others from it), the others, then the table.</summary>
		void SendTable(Table t, Profile to) {
			if (to.Session == null) return;
			foreach (var s in t.Seats.Values.OrderBy(x => x.P == to ? -1 : x.Pos)) {
				SendTo(to, P(RpcAddPlayer, "user_id", s.P.Id, "pos_index", s.Pos));
				SendTo(to, UserInfo(s));
				SendTo(to, PlayerInfo(t, s, to));
			}
			SendTo(to, P(RpcRefreshTableInfo, "state", t.State, "trump", t.Trump, "table_deck", t.Deck.ToArray(), "pot", t.Pot, "bet", t.MinBet,
				"active_turn", t.Current != null, "max_turn_time", TurnSeconds, "max_join_time", JoinDelay, "reconnect_time", 20,
				"play_play_delay", TrickDelay, "play_play_ratio", 0.6, "play_new_game_delay", NewGameDelay));
		}

		partial void OnUnseated(Table t, Profile p, string reason) {
			TablePlayer s;
			if (!t.Seats.TryGetValue(p, out s)) return;
			t.Seats.Remove(p);
			ToAll(t, P(RpcDeletePlayer, "user_id", p.Id, "reason", reason));
			if (!t.Seats.Values.Any(x => !x.Bot)) {
				Cancel(t);
				foreach (var b in t.Seats.Keys.ToList()) { t.Players.Remove(b); b.Table = null; }
				t.Seats.Clear();
				return;
			}
			if (s.InGame && (t.State == Table.Trade || t.State == Table.Play)) {
				s.InGame = false;
				if (t.Current == s || InGame(t).Count <= 1) Step(t);
			} else if (t.State == Table.Join && s.Joined && !t.Seats.Values.Any(x => x.Joined && !x.Bot)) {
				t.Starting = false;
				Cancel(t);
			}
		}

		partial void OnSignedIn(Profile p, bool reconnect) {
			if (p.Table == null) return;
			if (reconnect) SendTable(p.Table, p);
			else Unseat(p, "signed in again");
		}

		Profile NewBot() {
			int n = nextBotId++;
			return new Profile { Id = n, Username = "Bot " + (n - 999999), Avatar = AvatarLink(1 + n % AvatarCount), Chips = 1000000000L, Experience = 1500 };
		}

		// ------------------------------ join ------------------------------
		bool Join(Table t, TablePlayer me) {
			if (t.State != Table.Join || me.Joined || me.P.Chips < t.Bet) return false;
			SetJoined(t, me, true);
			if (!t.Starting) {
				while (t.Players.Count < t.MaxPlayers) Seat(t, NewBot());
				foreach (var b in t.Seats.Values.Where(x => x.Bot && !x.Joined).ToList()) SetJoined(t, b, true);
				t.Starting = true;
				Schedule(t, JoinDelay, () => StartHand(t));
			}
			return true;
		}

		bool CancelJoin(Table t, TablePlayer me) {
			if (t.State != Table.Join || !me.Joined) return false;
			SetJoined(t, me, false);
			if (!t.Seats.Values.Any(x => x.Joined && !x.Bot)) { t.Starting = false; Cancel(t); }
			return true;
		}

		/// <summary>Joining puts the table's bet into the pot; cancelling takes it back.</summary>
		void SetJoined(Table t, TablePlayer s, bool joined) {
			s.Joined = joined;
			Pay(t, s, joined ? t.Bet : -t.Bet);
			ToAll(t, P(RpcRefreshInitJoin, "user_id", s.P.Id, "init_join", joined));
			if (joined) ToAll(t, P(RpcRefreshPlayerAction, "user_id", s.P.Id, "action", ActionJoin));
		}

		void Pay(Table t, TablePlayer s, long amount) {
			s.P.Chips -= amount;
			t.Pot += amount;
			if (!s.Bot) PushStatus(s.P);
			ToAll(t, P(RpcRefreshPot, "pot", t.Pot));
		}

		// ------------------------------ the hand ------------------------------
		void StartHand(Table t) {
			t.Starting = false;
			var players = t.Seats.Values.Where(x => x.Joined).OrderBy(x => x.Pos).ToList();
			if (players.Count < 2 || players.All(x => x.Bot)) return;
			t.State = Table.Trade;
			t.MinBet = t.Bet;
			t.Dealer = NextAfter(t, t.Dealer, x => x.Joined);
			t.First = NextAfter(t, t.Dealer, x => x.Joined);
			var deck = Enumerable.Range(1, 36).OrderBy(x => random.Next()).ToList();
			int k = 0;
			foreach (var s in players) {
				s.InGame = true;
				s.Hand.Clear();
				s.Hand.AddRange(deck.GetRange(k, HandSize));
				k += HandSize;
			}
			t.Trump = deck[k];
			t.First.Dark = !t.First.Bot;
			ToAll(t, P(RpcRefreshState, "state", t.State));
			ToAll(t, P(RpcRefreshTrump, "card", t.Trump));
			ToAll(t, P(RpcRefreshMinBet, "bet", t.MinBet));
			foreach (var s in t.Seats.Values) {
				ToAll(t, P(RpcRefreshDealer, "user_id", s.P.Id, "dealer", s == t.Dealer));
				ToAll(t, P(RpcRefreshInGame, "user_id", s.P.Id, "in_game", s.InGame));
			}
			ToAll(t, P(RpcRefreshDark, "user_id", t.First.P.Id, "dark", t.First.Dark));
			ToAll(t, P(RpcRefreshFirstPlayer, "user_id", t.First.P.Id, "first_player", true));
			ToAll(t, P(RpcDealCards, "count", HandSize, "indexes", players.Select(x => x.Pos).ToArray()));
			foreach (var s in players) SendHand(t, s);
			t.Current = null;
			GiveTurn(t, t.First);
		}

		/// <summary>Decides who moves next, or ends the trade, the trick or the hand.</summary>
		void Step(Table t) {
			var inGame = InGame(t);
			if (inGame.Count <= 1) { EndHand(t, inGame.FirstOrDefault()); return; }
			if (t.State == Table.Trade) {
				var next = NextAfter(t, t.Current, x => x.InGame && (!x.Acted || x.Bet < t.MinBet));
				if (next != null) { GiveTurn(t, next); return; }
				t.State = Table.Play;
				ToAll(t, P(RpcRefreshState, "state", t.State));
				foreach (var s in inGame.Where(x => x.Dark)) { s.Dark = false; ToAll(t, P(RpcRefreshDark, "user_id", s.P.Id, "dark", false)); }
				GiveTurn(t, t.First.InGame ? t.First : NextAfter(t, t.First, x => x.InGame));
			} else if (t.State == Table.Play) {
				if (inGame.All(x => t.TrickBy.Contains(x))) EndTrick(t);
				else GiveTurn(t, NextAfter(t, t.Current, x => x.InGame && !t.TrickBy.Contains(x)));
			}
		}

		void GiveTurn(Table t, TablePlayer s) {
			if (t.Current != null && t.Current != s) ToAll(t, P(RpcRefreshCurrentPlayer, "user_id", t.Current.P.Id, "current_player", false));
			t.Current = s;
			ToAll(t, P(RpcRefreshCurrentPlayer, "user_id", s.P.Id, "current_player", true));
			ToAll(t, P(RpcRefreshActiveTurn, "active_turn", true));
			if (t.State == Table.Play) SendTo(s.P, P(RpcRefreshActiveCards, "user_id", s.P.Id, "cards", Legal(t, s).ToArray()));
			Schedule(t, s.Bot ? BotDelay : TurnSeconds, () => {
				if (t.Current != s) return;
				if (t.State == Table.Play) PlayCard(t, s, Legal(t, s)[0]);
				else if (s.Bot || s.P.Chips >= t.MinBet - s.Bet) Bet(t, s, t.MinBet);
				else Fold(t, s);
			});
		}

		bool TradeTurn(Table t, TablePlayer me) { return t.State == Table.Trade && t.Current == me; }

		/// <summary>Raises the player's bet to amount (a call when it is the minimum); the difference goes into the pot.</summary>
		bool Bet(Table t, TablePlayer me, long amount) {
			if (!me.Bot && amount - me.Bet > me.P.Chips) return false;
			bool raise = amount > t.MinBet;
			if (amount > me.Bet) Pay(t, me, amount - me.Bet);
			me.Bet = Math.Max(me.Bet, amount);
			me.Acted = true;
			if (raise) { t.MinBet = amount; ToAll(t, P(RpcRefreshMinBet, "bet", t.MinBet)); }
			ToAll(t, P(RpcRefreshBet, "user_id", me.P.Id, "bet", me.Bet));
			ToAll(t, P(RpcRefreshPlayerAction, "user_id", me.P.Id, "action", raise ? ActionRaise : ActionCall));
			Step(t);
			return true;
		}

		/// <summary>The dark player looks at the cards and goes on with the same turn.</summary>
		bool Undark(Table t, TablePlayer me) {
			me.Dark = false;
			ToAll(t, P(RpcRefreshDark, "user_id", me.P.Id, "dark", false));
			GiveTurn(t, me);
			return true;
		}

		bool Fold(Table t, TablePlayer me) {
			me.InGame = false;
			me.Acted = true;
			me.Hand.Clear();
			ToAll(t, P(RpcRefreshInGame, "user_id", me.P.Id, "in_game", false));
			ToAll(t, P(RpcRefreshPlayerAction, "user_id", me.P.Id, "action", ActionFold));
			SendHand(t, me);
			Step(t);
			return true;
		}

		bool SelectCard(Table t, TablePlayer me, JObject p) {
			int card = (int)Num(p, "card");
			if (t.State != Table.Play || t.Current != me || !Legal(t, me).Contains(card)) {
				if (t.State == Table.Play && t.Current == me) SendTo(me.P, P(RpcRefreshActiveCards, "user_id", me.P.Id, "cards", Legal(t, me).ToArray()));
				return false;
			}
			PlayCard(t, me, card);
			return true;
		}

		void PlayCard(Table t, TablePlayer s, int card) {
			s.Hand.Remove(card);
			t.Deck.Add(card);
			t.TrickBy.Add(s);
			ToAll(t, P(RpcSelectCard, "user_id", s.P.Id, "card", card, "index", s.Pos));
			SendHand(t, s);
			Step(t);
		}

		/// <summary>The highest trump takes the trick, else the highest card of the suit led.</summary>
		void EndTrick(Table t) {
			int lead = Suit(t.Deck[0]), trump = Suit(t.Trump), best = -1;
			TablePlayer w = null;
			for (int i = 0; i < t.Deck.Count; i++) {
				int c = t.Deck[i], score = Suit(c) == trump ? 100 + Rank(c) : Suit(c) == lead ? Rank(c) : -1;
				if (t.TrickBy[i].InGame && score > best) { best = score; w = t.TrickBy[i]; }
			}
			w.Bribes++;
			t.TricksPlayed++;
			if (t.Current != null) ToAll(t, P(RpcRefreshCurrentPlayer, "user_id", t.Current.P.Id, "current_player", false));
			t.Current = null;
			ToAll(t, P(RpcRefreshActiveTurn, "active_turn", false));
			ToAll(t, P(RpcRefreshBribes, "user_id", w.P.Id, "bribes", w.Bribes));
			ToAll(t, P(RpcRefreshBriber, "user_id", w.P.Id, "player_name", w.P.Username));
			Schedule(t, TrickDelay, () => {
				t.Deck.Clear();
				t.TrickBy.Clear();
				ToAll(t, DeckPacket(new int[0]));
				if (t.TricksPlayed >= HandSize || InGame(t).Count <= 1) EndHand(t, null);
				else GiveTurn(t, w.InGame ? w : NextAfter(t, w, x => x.InGame));
			});
		}

		/// <summary>The player with most tricks (the first from the first player on a tie) takes the pot.</summary>
		void EndHand(Table t, TablePlayer winner) {
			var inGame = InGame(t);
			int n = Math.Max(t.MaxPlayers, 8);
			if (winner == null) winner = inGame.OrderByDescending(x => x.Bribes).ThenBy(x => (x.Pos - t.First.Pos + n) % n).FirstOrDefault();
			if (t.Current != null) ToAll(t, P(RpcRefreshCurrentPlayer, "user_id", t.Current.P.Id, "current_player", false));
			t.Current = null;
			t.State = Table.Lobby;
			ToAll(t, P(RpcRefreshActiveTurn, "active_turn", false));
			ToAll(t, P(RpcRefreshState, "state", t.State));
			if (winner != null) {
				Say("table " + t.Id + ": " + winner.P.Username + " wins the pot of " + t.Pot);
				winner.P.Chips += t.Pot;
				winner.P.WinnerCount++;
				ToAll(t, P(RpcRefreshWinner, "user_id", winner.P.Id, "player_name", winner.P.Username));
			}
			t.Pot = 0;
			ToAll(t, P(RpcRefreshPot, "pot", t.Pot));
			foreach (var s in t.Seats.Values.Where(x => x.Joined)) {
				s.P.GamesCount++;
				ToAll(t, P(RpcRefreshGames, "user_id", s.P.Id, "games", s.P.GamesCount));
				ToAll(t, P(RpcRefreshWinGames, "user_id", s.P.Id, "win_games", s.P.WinnerCount));
				if (!s.Bot) PushStatus(s.P);
			}
			Schedule(t, NewGameDelay, () => NewRound(t));
		}

		/// <summary>Clears the hand and waits for the next join.</summary>
		void NewRound(Table t) {
			t.State = Table.Join;
			t.MinBet = t.Bet;
			t.TricksPlayed = 0;
			t.Deck.Clear();
			t.TrickBy.Clear();
			foreach (var s in t.Seats.Values) {
				s.Joined = s.InGame = s.Dark = s.Acted = false;
				s.Bet = 0;
				s.Bribes = 0;
				s.Hand.Clear();
			}
			ToAll(t, DeckPacket(new int[0]));
			ToAll(t, P(RpcRefreshMinBet, "bet", t.MinBet));
			ToAll(t, P(RpcRefreshState, "state", t.State));
			foreach (var s in t.Seats.Values) foreach (var x in t.Players) SendTo(x, PlayerInfo(t, s, x));
		}

		// ------------------------------ helpers ------------------------------
		static int Suit(int card) { return (card - 1) / 9; }
		static int Rank(int card) { return (card - 1) % 9; }

		static List<TablePlayer> InGame(Table t) { return t.Seats.Values.Where(x => x.InGame).OrderBy(x => x.Pos).ToList(); }

		/// <summary>The first seat after from (by seat index, round the table; from itself last) that matches; from null starts at the lowest seat.</summary>
		static TablePlayer NextAfter(Table t, TablePlayer from, Func<TablePlayer, bool> match) {
			var order = t.Seats.Values.OrderBy(x => x.Pos).ToList();
			int start = from == null ? 0 : order.FindIndex(x => x.Pos > from.Pos);
			if (start < 0) start = 0;
			for (int i = 0; i < order.Count; i++) {
				var s = order[(start + i) % order.Count];
				if (match(s)) return s;
			}
			return null;
		}

		/// <summary>The cards the player may play: those of the suit led when there are any, else all.</summary>
		static List<int> Legal(Table t, TablePlayer s) {
			if (t.Deck.Count == 0) return s.Hand.ToList();
			var follow = s.Hand.Where(c => Suit(c) == Suit(t.Deck[0])).ToList();
			return follow.Count > 0 ? follow : s.Hand.ToList();
		}

		static JObject DeckPacket(int[] cards) { return P(RpcRefreshTableDeck, "cards", cards); }

		/// <summary>Others see only how many cards a player holds.</summary>
		static int[] Cards(TablePlayer s, Profile to) { return to == s.P ? s.Hand.ToArray() : new int[s.Hand.Count]; }

		void SendHand(Table t, TablePlayer s) {
			foreach (var x in t.Players) SendTo(x, P(RpcRefreshHand, "user_id", s.P.Id, "hand", Cards(s, x)));
		}

		void ToAll(Table t, JObject packet) { foreach (var x in t.Players) SendTo(x, packet); }

		JObject UserInfo(TablePlayer s) {
			return P(RpcRefreshUserInfo, "user_id", s.P.Id, "pos_index", s.Pos, "username", s.P.Username, "level", s.P.Level, "games", s.P.GamesCount,
				"win_games", s.P.WinnerCount, "icon_link", s.P.Avatar, "achievments", s.P.Achieves.ToArray());
		}

		JObject PlayerInfo(Table t, TablePlayer s, Profile to) {
			return P(RpcRefreshPlayerInfo, "user_id", s.P.Id, "pos_index", s.Pos, "bet", s.Bet, "cards", Cards(s, to), "current_player", t.Current == s,
				"in_game", s.InGame, "bribes", s.Bribes, "dealer", t.Dealer == s, "dark", s.Dark, "first_player", t.First == s && t.State == Table.Trade, "init_join", s.Joined);
		}

		/// <summary>Runs the action later under the lock; a newer Schedule or Cancel drops it.</summary>
		void Schedule(Table t, double seconds, Action action) {
			Cancel(t);
			int gen = t.Gen;
			t.Timer = new Timer(_ => {
				lock (Sync) {
					if (t.Gen != gen || !Tables.Contains(t)) return;
					try { action(); } catch (Exception ex) { Say("table " + t.Id + " play failed: " + ex); }
				}
			}, null, (int)(seconds * 1000), Timeout.Infinite);
		}

		void Cancel(Table t) {
			t.Gen++;
			if (t.Timer != null) t.Timer.Dispose();
			t.Timer = null;
		}
	}
}
