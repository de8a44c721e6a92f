// Game server stand-in: profiles, sign-in, balance, shop and settings of the stand-in server (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	/// <summary>A player; every profile that ever signed in is kept.</summary>
	public class Profile {
		public int Id;
		public string GameServiceId, Username, Avatar, Email = "", Device = "", Lang = "";
		public long Chips, Aziks, Experience, GamesCount, WinnerCount, ChatUnbanTime;
		public bool BlockAds;
		public Session Session;
		public Table Table;
		public readonly HashSet<int> Friends = new HashSet<int>();
		/// <summary>Ids of players who asked this one to be friends.</summary>
		public readonly HashSet<int> Invitations = new HashSet<int>();
		public readonly List<int> Achieves = new List<int>();
		public readonly List<int> UnreadAchieves = new List<int>();
		public readonly List<UserGift> Gifts = new List<UserGift>();
		public readonly List<long> AdRewardTimes = new List<long>();
		public readonly List<string> Logs = new List<string>();
		public bool Online { get { return Session != null; } }
		public int Level { get { return 1 + (int)(Experience / ExpPerLevel); } }
		public long LeftExperience { get { return ExpPerLevel - Experience % ExpPerLevel; } }
		public const long ExpPerLevel = 1000;
	}

	/// <summary>A shop pack; the ids match the client's PaymentParameters (siteID).</summary>
	public class Good {
		public int Id, Chips, Aziks, Modifier;
		public float Price;
		public Good(int id, int chips, int aziks, float price, int modifier) { Id = id; Chips = chips; Aziks = aziks; Price = price; Modifier = modifier; }
	}

	public partial class Server {
		/// <summary>Every profile that ever signed in, by game_service_id.</summary>
		public readonly Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();
		readonly Dictionary<int, Profile> byId = new Dictionary<int, Profile>();
		int nextUserId = 1;
		public long StartChips = 5000, StartAziks = 5;
		/// <summary>Chips paid per azik on exchange.</summary>
		public long ExchangeRate = 1000;
		public long AdRewardChips = 1000;
		public int AdMaxRewards = 3, AdRewardWindow = 3600, AdRandomPeriod = 300, AdRewardPeriod = 60;
		public string DayMessage = "Welcome to the test server!";
		public const int AvatarCount = 8;
		readonly HashSet<string> transactions = new HashSet<string>();

		public readonly List<Good> Goods = new List<Good> {
			new Good(1, 50000, 0, 0.99f, 1),
			new Good(2, 350000, 0, 4.99f, 1),
			new Good(3, 1300000, 10, 14.99f, 2),
			new Good(4, 3500000, 25, 29.99f, 3),
			new Good(5, 17150000, 60, 99.99f, 4),
			new Good(6, 51500000, 130, 199.99f, 5)
		};

		public Profile ProfileById(int id) {
			lock (Sync) { Profile p; return byId.TryGetValue(id, out p) ? p : null; }
		}

		string AvatarLink(int n) { return "http://127.0.0.1:" + Port + "/avatars/" + n + ".png"; }

		void RegisterProfiles() {
			On(Ids.RequestAuth, Auth);
			On(Ids.Ping, (s, p) => { });
			On(Ids.RequestStatus, (s, p) => s.Send(WithProfile(P(Ids.ResponseStatus), s.Profile)));
			On(Ids.RequestRename, Rename);
			On(Ids.RequestAvatars, (s, p) => s.Send(P(Ids.ResponseAvatars, "avatars", Json(Enumerable.Range(1, AvatarCount).Select(n => new { id = n, link = AvatarLink(n) })))));
			On(Ids.RequestSetAvatar, SetAvatar);
			On(Ids.RequestSetEmail, SetEmail);
			On(Ids.RequestExchange, Exchange);
			On(Ids.RequestGoods, (s, p) => s.Send(P(Ids.ResponseGoods, "goods", Json(Goods.Select(g => new { id = g.Id, chips = g.Chips, aziks = g.Aziks, price = g.Price, modifier = g.Modifier })))));
			On(Ids.RequestPurchase, Purchase);
			On(Ids.TryBuy, Purchase);
			On(Ids.FailPurchase, (s, p) => Say("user " + s.Profile.Id + " purchase of good " + Num(p, "good_id") + " failed: " + Str(p, "error")));
			On(Ids.RequestAdChips, AdChips);
			On(Ids.AdFail, (s, p) => Say("user " + s.Profile.Id + " ad failed: " + Str(p, "message")));
			On(Ids.RequestLeaders, (s, p) => s.Send(P(Ids.ResponseLeaders, "leaders", Json(Profiles.Values.OrderByDescending(x => x.Chips).ThenBy(x => x.Id).Take(20)
				.Select(x => new { id = x.Id, username = x.Username, chips = x.Chips, avatar = x.Avatar })))));
			On(Ids.RequestLog, StoreLog);
			On(Ids.ToAdmin, StoreLog);
		}

		bool IsBanned(string gameServiceId) {
			return BannedIds.Contains(gameServiceId) || gameServiceId.StartsWith("banned");
		}

		static Version ParseVersion(string v) {
			Version result;
			v = v ?? "";
			return Version.TryParse(v.Contains(".") ? v : v + ".0", out result) ? result : null;
		}

		void Auth(Session s, JObject p) {
			string gsid = Str(p, "game_service_id");
			Version version = ParseVersion(Str(p, "version"));
			string refusal = string.IsNullOrEmpty(gsid) ? "incorrect game service id"
				: version == null || version < ParseVersion(MinVersion) ? "incorrect version"
				: IsBanned(gsid) ? "user is banned" : null;
			if (refusal != null) {
				var answer = P(Ids.ResponseAuth, "answer", false, "message", refusal);
				if (refusal == "user is banned") { answer["ban_reason"] = BanReason; answer["unban_time"] = Now + BanSeconds; }
				Say("#" + s.Number + " auth refused: " + refusal);
				s.Send(answer);
				return;
			}
			Profile pr;
			bool first = !Profiles.TryGetValue(gsid, out pr);
			if (first) {
				pr = new Profile { Id = nextUserId++, GameServiceId = gsid, Chips = StartChips, Aziks = StartAziks, Avatar = AvatarLink(1) };
				pr.Username = "Player" + pr.Id;
				Profiles[gsid] = pr;
				byId[pr.Id] = pr;
			}
			if (pr.Session != null && pr.Session != s) pr.Session.Profile = null;
			if (s.Profile != null && s.Profile != pr) s.Profile.Session = null;
			pr.Session = s;
			s.Profile = pr;
			if (pr.Table != null) s.RoomId = pr.Table.RoomId;
			if (string.IsNullOrEmpty(pr.Email) && !string.IsNullOrEmpty(Str(p, "email"))) pr.Email = Str(p, "email");
			pr.Device = Str(p, "device") ?? pr.Device;
			pr.Lang = Str(p, "lang") ?? pr.Lang;
			if (first) Unlock(pr, AchieveFirstSignIn);
			Say("user " + pr.Id + " (" + gsid + ") signed in" + (Bool(p, "reconnect") ? " again (reconnect)" : ""));
			s.Send(WithProfile(P(Ids.ResponseAuth, "answer", true), pr));
			s.Send(P(Ids.AdConfig, "random_ad_period", AdRandomPeriod, "reward_ad_period", AdRewardPeriod,
				"max_reward_count", AdMaxRewards, "max_reward_time", AdRewardWindow, "enable_ads", !pr.BlockAds));
			SendUnread(pr);
			OnSignedIn(pr, Bool(p, "reconnect"));
		}

		/// <summary>Table play resends the table to a player who signed in again while seated.</summary>
		partial void OnSignedIn(Profile p, bool reconnect);

		JObject WithProfile(JObject o, Profile p) {
			o["user_id"] = p.Id; o["username"] = p.Username; o["chips"] = p.Chips; o["aziks"] = p.Aziks;
			o["level"] = p.Level; o["experience"] = p.Experience; o["left_experience"] = p.LeftExperience;
			o["games_count"] = p.GamesCount; o["winner_count"] = p.WinnerCount; o["avatar"] = p.Avatar;
			o["email"] = p.Email; o["day_message"] = DayMessage; o["block_ads"] = p.BlockAds;
			o["chat_unban_time"] = p.ChatUnbanTime; o["online"] = OnlineCount(); o["server_time"] = Now;
			return o;
		}

		int OnlineCount() { return Profiles.Values.Count(x => x.Online); }

		/// <summary>Tells the player's client its new balance and profile.</summary>
		void PushStatus(Profile p) { SendTo(p, WithProfile(P(Ids.ResponseStatus), p)); }

		void Rename(Session s, JObject p) {
			string name = (Str(p, "name") ?? "").Trim();
			string upper = name.ToUpperInvariant();
			string error = name.Length < 3 || name.Length > 16 ? "name must be 3 to 16 letters"
				: upper.Contains("ADMIN") || upper.Contains("АДМИН") ? "forbidden name"
				: Profiles.Values.Any(x => x != s.Profile && string.Equals(x.Username, name, StringComparison.OrdinalIgnoreCase)) ? "name is taken" : null;
			if (error == null) s.Profile.Username = name;
			s.Send(P(Ids.ResponseRename, "answer", error == null, "message", error ?? "success"));
			if (error == null) PushStatus(s.Profile);
		}

		void SetAvatar(Session s, JObject p) {
			string link = Str(p, "avatar");
			bool ok = Enumerable.Range(1, AvatarCount).Any(n => AvatarLink(n) == link);
			if (ok) s.Profile.Avatar = link;
			bool got = ok && Unlock(s.Profile, AchieveAvatar);
			s.Send(P(Ids.ResponseSetAvatar, "answer", ok, "message", ok ? "success" : "unknown avatar"));
			if (ok) PushStatus(s.Profile);
			if (got) SendAchieves(s.Profile, true);
		}

		void SetEmail(Session s, JObject p) {
			string email = (Str(p, "email") ?? "").Trim();
			bool ok = email.Length > 2 && email.IndexOf('@') > 0 && email.IndexOf('@') < email.Length - 1;
			if (ok) s.Profile.Email = email;
			bool got = ok && Unlock(s.Profile, AchieveEmail);
			s.Send(P(Ids.ResponseSetEmail, "answer", ok, "message", ok ? "success" : "incorrect email"));
			if (ok) PushStatus(s.Profile);
			if (got) SendAchieves(s.Profile, true);
		}

		void Exchange(Session s, JObject p) {
			long aziks = Num(p, "aziks");
			string error = aziks <= 0 ? "incorrect amount" : aziks > s.Profile.Aziks ? "not enough aziks" : null;
			if (error == null) { s.Profile.Aziks -= aziks; s.Profile.Chips += aziks * ExchangeRate; }
			s.Send(P(Ids.ResponseExchange, "answer", error == null, "message", error ?? "success"));
			if (error == null) PushStatus(s.Profile);
		}

		/// <summary>
		/// A request with a store transaction is the paid purchase: the pack is credited once per
		/// transaction. Without one it is only the client announcing the attempt.
		/// </summary>
		void Purchase(Session s, JObject p) {
			int goodId = (int)Num(p, "good_id");
			string transaction = Str(p, "transaction_id");
			if (string.IsNullOrEmpty(transaction)) { Say("user " + s.Profile.Id + " is buying good " + goodId); return; }
			Good good = Goods.FirstOrDefault(g => g.Id == goodId);
			string message = good == null ? "unknown good" : transactions.Contains(transaction) ? "already credited" : "success";
			if (message == "success") {
				transactions.Add(transaction);
				s.Profile.Chips += good.Chips;
				s.Profile.Aziks += good.Aziks;
				s.Profile.BlockAds = true;
			}
			s.Send(P(Ids.ResponsePurchase, "user_id", s.Profile.Id, "transaction_id", transaction, "answer", good != null, "message", message));
			if (message == "success") PushStatus(s.Profile);
		}

		void AdChips(Session s, JObject p) {
			var times = s.Profile.AdRewardTimes;
			times.RemoveAll(t => t <= Now - AdRewardWindow);
			bool ok = times.Count < AdMaxRewards;
			if (ok) { times.Add(Now); s.Profile.Chips += AdRewardChips; }
			s.Send(P(Ids.ResponseAdChips, "answer", ok, "chips", ok ? AdRewardChips : 0));
			if (ok) PushStatus(s.Profile);
		}

		void StoreLog(Session s, JObject p) {
			s.Profile.Logs.Add((Str(p, "text") ?? "") + "\n" + (Str(p, "log") ?? ""));
			Say("user " + s.Profile.Id + " sent a log: " + Str(p, "text"));
		}
	}
}
