/*
 * Drives the client through sign-in, the bonus screen, the gift shop and a seated table. It then
 * checks both what the UI shows and what the server's profile records for achievements, bonus
 * chips and gifts. Each test starts its own session with TestGame.Start and reads private UI
 * fields through Scene.Get. It waits on TestGame.Run for replies before asserting. Handlers added
 * to static events are removed in finally blocks, and some server-side values are changed or read
 * under the server's Sync lock.
 */
using System.Collections.Generic;
using System.Linq;
using CALVENEX;
using CALVENEX.Achievements;
using CALVENEX.Networking;
using CALVENEX.Visual;
using NLExtensions;
using Example;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Achievements, bonuses and gifts, through the start against the server stand-in.</summary>
	public class RewardsTests
	{
		/// <summary>
		/// The profile screen's controller, reached through the UI's private profileController
		/// field; it is looked up again on every access rather than cached.
		/// </summary>
		static MainScreenProfileController Profile { get { return Scene.Get<MainScreenProfileController>(Scene.ui, "profileController"); } }

		/// <summary>
		/// Looks up a profile in the server's own records, so assertions can compare the client's
		/// view with what the server stored.
		/// </summary>
		static GameServer.Profile OnServer(string id) { return TestGame.server.FindProfile(id); }

		[Fact]
		public void FirstSignInRaisesItsAchievementNoticeAndTheProfileShowsIt()
		{
			TestGame.Start("ach-anna", ScreenState.notification);
			// The notice text is built from three localized strings plus the achievement name, and
			// the {0} placeholder of string 207 is filled with the reward amount 1000.
			Assert.Equal(LanguageManager.GetString(203) + " " + LanguageManager.GetString(204) + "first sign-in. "
				+ LanguageManager.GetString(207).Replace("{0}", "1000"), Scene.Get<Text>(Scene.ui, "notificationText").text);
			Scene.ui.OkNotify();
			// Dismissing the notice moves straight to the rooms list.
			Assert.Equal(ScreenState.rooms, Scene.state);
			// The site and partner-app bonuses are not taken yet: the bonus button shows.
			Assert.True(Scene.Get<GameObject[]>(Scene.ui, "bonusButtons")[0].activeSelf);

			Scene.ui.OpenProfileScreen();
			var icons = Scene.Get<AchievmentsVisualizer>(Profile, "achievVisualizer");
			// Open is inside the condition, so it is called again on each check until exactly one
			// achievement icon has been spawned.
			TestGame.Run(() => { icons.Open(); return Scene.Get<List<GameObject>>(icons, "spawned").Count == 1; });
			// The client holds only the first sign-in achievement, and once the profile screen has
			// shown it the server has no unread achievements left.
			Assert.Equal(new[] { GameServer.Server.AchieveFirstSignIn }, AchievmentsManager.userAchieves.Select(a => a.id));
			Assert.Empty(OnServer("ach-anna").UnreadAchieves);
		}

		[Fact]
		public void ABonusAddsItsChipsOnceAndLeavesTheBonusScreen()
		{
			TestGame.Start("bonus-ben");
			Scene.ui.OpenBonusScreen();
			Assert.Equal(ScreenState.bonus, Scene.state);
			// The bonus screen's spawned tiles; the same list is read again below, because taking
			// a bonus removes its tile from it.
			var ready = Scene.Get<List<SiteItem>>(Scene.Get<BonusVisualizer>(Scene.ui, "bonusVisualizer"), "spawned");
			Assert.Equal(new[] { 101, 201 }, ready.Select(i => i.achieve.id));
			SiteItem site = ready[0];
			// The first tile is achievement 101, and its text fills the {0} placeholder with the
			// 1000 chips it pays.
			Assert.Equal(LanguageManager.GetString(212).Replace("{0}", "1000"), Scene.Get<Text>(site, "text").text);

			long before = CoreManager.profile.chips;
			site.OnClick();
			// Waits for both effects: chips go from before to before + 1000, and the two tiles
			// shrink to one.
			TestGame.Run(() => CoreManager.profile.chips == before + 1000 && ready.Count == 1);
			Assert.Equal(before + 1000, OnServer("bonus-ben").Chips);
			Assert.Contains(101, OnServer("bonus-ben").Achieves);
			TestGame.Run(() => Scene.state == ScreenState.notification);
			Scene.ui.OkNotify();
			// After the notice, the first player panel shows the new chip count, formatted by
			// LongToStr.
			Assert.Equal(CoreManager.profile.chips.LongToStr(), Scene.Get<PlayerUIInfo[]>(Scene.ui, "playerInfos")[0].chipsText.text);

			// Taken twice: the server refuses, the chips stay.
			AchievmentsManager.AddBonus(101);
			TestGame.Run(() => TestGame.ServerSaid("bonus 101 refused"));
			Assert.Equal(before + 1000, OnServer("bonus-ben").Chips);
		}

		[Fact]
		public void AGiftBoughtInTheShopTakesItsPriceAndShowsOnThePlayerUntilRemoved()
		{
			TestGame.Start("gift-gina");
			Scene.ui.OpenProfileScreen();
			var shop = Scene.Get<GiftsVisualizer>(Profile, "giftsVisualizer");
			var tiles = Scene.Get<List<GiftShopItem>>(shop, "spawned");
			TestGame.Run(() => { shop.Open(); return tiles.Count == 4; });
			// The shop tiles arrive in the server's order: four gifts, with Rose first.
			Assert.Equal(new[] { "Rose", "Cup of tea", "Cake", "Crown" }, tiles.Select(t => t.gift.name));

			long before = CoreManager.profile.chips;
			// Pressing the first tile buys the Rose, whose price of 500 shows as before - 500 on
			// both the client and the server.
			tiles[0].Press();
			var mine = Scene.Get<UserGiftsVisualizer>(Profile, "userGiftsVisualizer");
			var held = Scene.Get<List<UserGiftItem>>(mine, "spawned");
			// Open is run again on each check, so the held-gifts list is rebuilt until the bought
			// gift and the lowered chips have both arrived.
			TestGame.Run(() => { mine.Open(); return held.Count == 1 && CoreManager.profile.chips == before - 500; });
			Assert.Equal("Rose", held[0].gift.name);
			Assert.Equal(before - 500, OnServer("gift-gina").Chips);
			Assert.Equal("Rose", AchievmentsManager.userGifts[0].name);

			// Closing the held gift removes it everywhere: from the UI list, from
			// AchievmentsManager.userGifts and from the server's Gifts.
			held[0].Close();
			TestGame.Run(() => held.Count == 0 && AchievmentsManager.userGifts.Count == 0);
			Assert.Empty(OnServer("gift-gina").Gifts);
		}

		[Fact]
		public void AGiftDearerThanTheChipsIsRefusedAndItsTileDisabled()
		{
			TestGame.Start("gift-poor");
			Scene.ui.OpenProfileScreen();
			var shop = Scene.Get<GiftsVisualizer>(Profile, "giftsVisualizer");
			var tiles = Scene.Get<List<GiftShopItem>>(shop, "spawned");
			TestGame.Run(() => { shop.Open(); return tiles.Count == 4; });
			// Only the server's count drops to 100, while the client's profile keeps its older
			// total, so the buy request reaches the server and the refusal comes back from it.
			lock (TestGame.server.Sync) OnServer("gift-poor").Chips = 100;

			var answers = new List<bool>();
			// Records each buy answer's success flag; the static handler is removed in finally so
			// it collects no answers in later tests.
			System.Action<int, bool> seen = (id, ok) => answers.Add(ok);
			ClientManager.onBuyGift += seen;
			try {
				tiles[0].Press();
				TestGame.Run(() => answers.Count == 1);
			} finally {
				ClientManager.onBuyGift -= seen;
			}
			Assert.False(answers[0]);
			Assert.Equal(100, OnServer("gift-poor").Chips);
			Assert.Empty(OnServer("gift-poor").Gifts);

			// After the refresh the client holds 100 chips, and the Rose tile's button is disabled
			// because its price of 500 exceeds that.
			CoreManager.UpdateProfile();
			TestGame.Run(() => CoreManager.profile.chips == 100);
			Assert.False(Scene.Get<Button>(tiles[0], "button").interactable);
		}

		[Fact]
		public void GiftsForPlayersAtTheTableArePaidByTheBuyerAndHeldByThem()
		{
			TestGame.Start("gift-host");
			CoreManager.CreateTable(new Table(0, 100, 3, "Gifts"), null);
			TestGame.Run(() => AziPlayer.localPlayer != null);
			AziPlayer.localPlayer.CmdJoin();
			// Waits until three players sit at the new table, which leaves two others besides the
			// local player.
			TestGame.Run(() => AziPlayer.allPlayers.Count == 3);
			var others = AziPlayer.allPlayers.Where(p => p != AziPlayer.localPlayer).Select(p => p.id).ToList();
			GameServer.Profile host = OnServer("gift-host");
			long chips;
			lock (TestGame.server.Sync) chips = host.Chips;

			var shown = new List<int>();
			// A single gift records its one receiver and a gift for all records every receiver, so
			// shown gathers one id per gift delivered.
			System.Action<int, int, int> one = (from, to, gift) => shown.Add(to);
			System.Action<int, int[], int> all = (from, to, gift) => shown.AddRange(to);
			PlayEventManager.onGift += one;
			PlayEventManager.onGiftAll += all;
			try {
				AziPlayer.localPlayer.CmdBuyGift(others[0], 2);
				TestGame.Run(() => shown.Count == 1);
				AziPlayer.localPlayer.CmdBuyGiftAll(1);
				// One single gift plus a gift to each of the two others gives three entries.
				TestGame.Run(() => shown.Count == 3);
			} finally {
				PlayEventManager.onGift -= one;
				PlayEventManager.onGiftAll -= all;
			}
			Assert.Equal(2, shown.Count(x => x == others[0]));
			Assert.Equal(1, shown.Count(x => x == others[1]));
			lock (TestGame.server.Sync) {
				// The host pays for everything: gift 2 for one player costs 1000 and gift 1 for
				// all costs 500 per receiver, so the total drops by 1000 + 2 × 500 = 2000.
				Assert.Equal(chips - 1000 - 2 * 500, host.Chips);
				var held = host.Table.Players.Where(p => p != host).ToList();
				// Gifts are kept in the order received: the first other player holds gift 2 then
				// gift 1, and the second holds only gift 1.
				Assert.Equal(new[] { 2, 1 }, held.Single(p => p.Id == others[0]).Gifts.Select(g => g.GiftId));
				Assert.Equal(new[] { 1 }, held.Single(p => p.Id == others[1]).Gifts.Select(g => g.GiftId));
			}
			// Buying gifts[0] through AchievmentsManager while seated adds it to the local
			// player's own gift list.
			AchievmentsManager.BuyGift(AchievmentsManager.gifts[0]);
			TestGame.Run(() => AziPlayer.localPlayer.gifts.Count == 1);
			// Leaving returns to the rooms list with inTable cleared.
			Scene.ui.Leave();
			TestGame.Run(() => !CoreManager.inTable && Scene.state == ScreenState.rooms);
		}
	}
}
