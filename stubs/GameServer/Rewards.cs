// Game server stand-in: achievements, bonuses and gifts (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public class Achievement {
		public int Id;
		/// <summary>"achieve" (given by the server), "site", "app" or "bonus" (claimed by the client).</summary>
		public string Type = "achieve";
		public long Chips, Aziks;
		/// <summary>Links are paths on this server (e.g. "/partner"), sent as full URLs; the icon (link) is /images/achieve<id>.png.</summary>
		public string DescriptionEng, DescriptionRus, AndroidId = "", AppStoreLink = "", GooglePlayLink = "", AppImageLink = "";
	}

	public class GiftItem {
		public int Id, CategoryId, Hours, PriceAziks;
		public long Price;
		public string Name;
	}

	/// <summary>A gift a player holds until it runs out.</summary>
	public class UserGift {
		public int Id, GiftId, FromId;
		public string Name, FromName;
		public long Until;
	}

	public partial class Server {
		public const int AchieveFirstSignIn = 1, AchieveEmail = 2, AchieveAvatar = 3;
		public readonly List<Achievement> Achievements = new List<Achievement>();
		public readonly List<GiftItem> GiftCatalog = new List<GiftItem> {
			new GiftItem { Id = 1, CategoryId = 1, Name = "Rose", Price = 500, Hours = 24 },
			new GiftItem { Id = 2, CategoryId = 1, Name = "Cup of tea", Price = 1000, Hours = 24 },
			new GiftItem { Id = 3, CategoryId = 2, Name = "Cake", Price = 5000, Hours = 48 },
			new GiftItem { Id = 4, CategoryId = 2, Name = "Crown", PriceAziks = 5, Hours = 72 }
		};
		int nextUserGiftId = 1;

		void RegisterRewards() {
			Achievements.AddRange(new[] {
				new Achievement { Id = AchieveFirstSignIn, Chips = 1000, DescriptionEng = "first sign-in", DescriptionRus = "первый вход" },
				new Achievement { Id = AchieveEmail, Chips = 2000, DescriptionEng = "e-mail given", DescriptionRus = "указан e-mail" },
				new Achievement { Id = AchieveAvatar, Chips = 500, DescriptionEng = "avatar chosen", DescriptionRus = "выбран аватар" },
				new Achievement { Id = 101, Type = "site", Chips = 1000, DescriptionEng = "visit our site", DescriptionRus = "посетите наш сайт" },
				new Achievement { Id = 201, Type = "app", Aziks = 20, AndroidId = "com.example.partner", GooglePlayLink = "/partner",
					AppStoreLink = "/partner", AppImageLink = "/avatars/2.png", DescriptionEng = "Partner game", DescriptionRus = "Игра партнёра" },
				new Achievement { Id = 301, Type = "bonus", Aziks = 5, DescriptionEng = "welcome bonus", DescriptionRus = "приветственный бонус" }
			});
			On(Ids.RequestAchieves, (s, p) => SendAchieves(s.Profile, true));
			On(Ids.RequestAddBonus, AddBonus);
			On(Ids.RequestAllGifts, (s, p) => s.Send(P(Ids.ResponseAllGifts, "gifts", Json(GiftCatalog.GroupBy(g => g.CategoryId).Select(c => new {
				id = c.Key, gifts = c.Select(g => new { id = g.Id, cat_id = g.CategoryId, name = g.Name, price = g.Price, time = g.Hours, price_azik = g.PriceAziks, link = GiftImage(g.Id) }) })))));
			On(Ids.RequestUserGifts, (s, p) => SendUserGifts(s.Profile));
			On(Ids.RequestBuyGift, BuyGift);
			On(Ids.RequestBuyGiftAll, BuyGiftAll);
			On(Ids.RemoveGift, RemoveGift);
		}

		/// <summary>Links are kept as paths on this server's HTTP.</summary>
		string Url(string path) { return string.IsNullOrEmpty(path) ? "" : "http://127.0.0.1:" + Port + path; }

		string GiftImage(int giftId) { return Url("/images/gift" + giftId + ".png"); }

		/// <summary>Gives the achievement and its reward once; false when already held or unknown.</summary>
		bool Unlock(Profile p, int id) {
			Achievement a = Achievements.FirstOrDefault(x => x.Id == id);
			if (a == null || p.Achieves.Contains(id)) return false;
			p.Achieves.Add(id);
			p.UnreadAchieves.Add(id);
			p.Chips += a.Chips;
			p.Aziks += a.Aziks;
			Say("user " + p.Id + " got achievement " + id);
			return true;
		}

		/// <summary>The unread ids go out once, then count as read.</summary>
		void SendAchieves(Profile p, bool all) {
			var packet = P(all ? Ids.ResponseAchieves : Ids.ResponseAddBonus, "user_achieves", Json(p.Achieves), "unread", Json(p.UnreadAchieves));
			if (all) packet["all_achieves"] = Json(Achievements.Select(a => new { id = a.Id, type = a.Type, chips = a.Chips, aziks = a.Aziks,
				link = Url("/images/achieve" + a.Id + ".png"), description_eng = a.DescriptionEng, description_rus = a.DescriptionRus, android_id = a.AndroidId,
				app_store_link = Url(a.AppStoreLink), google_play_link = Url(a.GooglePlayLink), app_image_link = Url(a.AppImageLink) }));
			SendTo(p, packet);
			p.UnreadAchieves.Clear();
		}

		void AddBonus(Session s, JObject p) {
			int id = (int)Num(p, "bonus_id");
			Achievement a = Achievements.FirstOrDefault(x => x.Id == id);
			bool ok = a != null && a.Type != "achieve" && Unlock(s.Profile, id);
			if (!ok) Say("user " + s.Profile.Id + " bonus " + id + " refused (unknown, not claimable or already claimed)");
			SendAchieves(s.Profile, false);
			if (ok) PushStatus(s.Profile);
		}

		void SendUserGifts(Profile p) {
			p.Gifts.RemoveAll(g => g.Until <= Now);
			SendTo(p, P(Ids.ResponseUserGifts, "user_id", p.Id, "gifts", Json(p.Gifts.Select(g => new { id = g.Id, gift_id = g.GiftId, name = g.Name,
				difference = (g.Until - Now) / 3600.0, user_from_id = g.FromId, from_name = g.FromName, link = GiftImage(g.GiftId) }))));
		}

		/// <summary>Charges count times the gift's price; null when paid, else the refusal.</summary>
		string Pay(Profile p, GiftItem g, int count) {
			if (g == null) return "unknown gift";
			if (count < 1) return "nobody to give to";
			if (p.Chips < g.Price * count) return "not enough chips";
			if (p.Aziks < (long)g.PriceAziks * count) return "not enough aziks";
			p.Chips -= g.Price * count;
			p.Aziks -= (long)g.PriceAziks * count;
			return null;
		}

		void Give(Profile from, Profile to, GiftItem g) {
			to.Gifts.Add(new UserGift { Id = nextUserGiftId++, GiftId = g.Id, Name = g.Name, FromId = from.Id, FromName = from.Username, Until = Now + g.Hours * 3600L });
			if (to != from) SendUserGifts(to);
		}

		void BuyGift(Session s, JObject p) {
			var pr = s.Profile;
			int giftId = (int)Num(p, "gift_id");
			int toId = (int)Num(p, "to_user_id");
			Profile to = toId == 0 ? pr : ProfileById(toId) ?? (pr.Table == null ? null : pr.Table.Players.FirstOrDefault(x => x.Id == toId));
			GiftItem g = GiftCatalog.FirstOrDefault(x => x.Id == giftId);
			string error = to == null ? "unknown player" : Pay(pr, g, 1);
			if (error == null) Give(pr, to, g);
			s.Send(P(Ids.ResponseBuyGift, "gift_id", giftId, "answer", error == null, "message", error ?? "success"));
			if (error != null) return;
			if (pr.Table != null && pr.Table == to.Table)
				foreach (var x in pr.Table.Players) SendTo(x, P(Ids.RpcGift, "from_user_id", pr.Id, "to_id", to.Id, "gift_id", giftId));
			PushStatus(pr);
		}

		void BuyGiftAll(Session s, JObject p) {
			var pr = s.Profile;
			int giftId = (int)Num(p, "gift_id");
			GiftItem g = GiftCatalog.FirstOrDefault(x => x.Id == giftId);
			var others = pr.Table == null ? new List<Profile>() : pr.Table.Players.Where(x => x != pr).ToList();
			string error = pr.Table == null ? "not at a table" : Pay(pr, g, others.Count);
			if (error == null) foreach (var x in others) Give(pr, x, g);
			s.Send(P(Ids.ResponseBuyGiftAll, "gift_id", giftId, "answer", error == null, "message", error ?? "success"));
			if (error != null) return;
			int[] ids = others.Select(x => x.Id).ToArray();
			foreach (var x in pr.Table.Players) SendTo(x, P(Ids.RpcGiftAll, "from_user_id", pr.Id, "ids", ids, "gift_id", giftId));
			PushStatus(pr);
		}

		void RemoveGift(Session s, JObject p) {
			int id = (int)Num(p, "gift_id");
			bool ok = s.Profile.Gifts.RemoveAll(g => g.Id == id) > 0;
			s.Send(P(Ids.ResponseRemoveGift, "gift_id", id, "answer", ok));
		}
	}
}
