/*
 * Exercises the shop screen end to end: the chip packs on offer, paid, unpaid, cancelled and lost
 * purchases, the aziks-to-chips exchange and rewarded ads. Purchases pass through UnityPurchasing,
 * whose static answersPaid and unpaidReason settings choose the outcome for a test. Those settings
 * are reset in finally blocks. Outcomes are checked on three sides. These are the screen state and
 * texts, the server's profile and its logged messages via TestGame.ServerSaid, and the purchase
 * backup kept in PlayerPrefs.
 */
using System.Linq;
using CALVENEX;
using CALVENEX.Networking;
using CALVENEX.Payments;
using CALVENEX.Visual;
using Example;
using NLExtensions;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		/// <summary>
		/// The shop's content controller sits two levels down: the UI's shopController field holds
		/// a MainScreenShopController, and that object's own shopController field holds this one.
		/// </summary>
		static ShopController Content { get { return Scene.Get<ShopController>(Scene.Get<MainScreenShopController>(Scene.ui, "shopController"), "shopController"); } }

		/// <summary>
		/// Group and ShopAnimator read private tab fields of that controller by name.
		/// </summary>
		static CanvasGroup Group(string name) { return Scene.Get<CanvasGroup>(Content, name); }

		static Animator ShopAnimator(string name) { return Scene.Get<Animator>(Content, name); }

		/// <summary>
		/// The chip-pack items owned by the payment visualizer; the tests pick one by its pack id.
		/// </summary>
		static BuyItem[] Packs() { return Scene.Get<BuyItem[]>(Scene.Get<PaymentVisualizer>(Scene.ui, "paymentVisualizer"), "items"); }

		[Fact]
		public void ShopListsTheServersPacks()
		{
			TestGame.Start("shop-ann");
			Scene.ui.OpenShopScreen();
			Assert.Equal(ScreenState.shop, Scene.state);
			// Opening the shop selects the chips tab, so its group is interactive and its animator
			// plays, while the exchange tab's are not.
			Assert.True(Group("chipsGroup").interactable && !Group("exchangeGroup").interactable);
			Assert.True(ShopAnimator("chipsAnimator").GetBool("play") && !ShopAnimator("exchangeAnimator").GetBool("play"));
			TestGame.Run(() => CoreManager.goods.Count > 0);
			foreach (GameServer.Good good in TestGame.server.Goods) {
				BuyItem pack = Packs().Single(p => p.id == good.Id);
				Assert.True(pack.gameObject.activeSelf);
				Assert.Equal(good.Chips, pack.chipsCount);
				Assert.Equal(good.Aziks, pack.aziksCount);
				// The price text is the server's price followed by a space and EUR.
				Assert.Equal(good.Price + " EUR", Scene.Get<Text>(pack, "priceText").text);
			}
		}

		[Fact]
		public void AnUnpaidPurchaseShowsThePaymentErrorAndTellsTheServer()
		{
			TestGame.Start("shop-ben");
			Scene.ui.OpenShopScreen();
			TestGame.Run(() => CoreManager.goods.Count > 0);
			long chips = TestGame.server.FindProfile("shop-ben").Chips;
			// With answersPaid left false, the purchase fails at once, and the error screen is
			// already set before any wait.
			Packs().Single(p => p.id == 2).OnClick();
			Assert.Equal(ScreenState.error, Scene.state);
			Assert.Equal(LanguageManager.GetString(71), Scene.Get<MultiLanguageTextUI>(Scene.ui, "errorText").GetComponent<Text>().text);
			int id = TestGame.server.FindProfile("shop-ben").Id;
			// The failure carries the default unpaid reason, PaymentDeclined, in upper case; the
			// buying message is checked directly after it, without a further wait.
			TestGame.Run(() => TestGame.ServerSaid("user " + id + " purchase of good 2 failed: PAYMENTDECLINED"));
			Assert.True(TestGame.ServerSaid("user " + id + " is buying good 2"));
			Assert.Equal(chips, TestGame.server.FindProfile("shop-ben").Chips);
		}

		[Fact]
		public void APaidPurchaseIsCreditedByTheServerAndShown()
		{
			TestGame.Start("shop-cat");
			Scene.ui.OpenShopScreen();
			TestGame.Run(() => CoreManager.goods.Count > 0);
			GameServer.Profile server = TestGame.server.FindProfile("shop-cat");
			long chips = server.Chips, aziks = server.Aziks;
			GameServer.Good good = TestGame.server.Goods.Single(g => g.Id == 3);
			// Paid answers are enabled for this click only and reset in finally, since the other
			// tests rely on purchases coming back unpaid.
			UnityPurchasing.answersPaid = true;
			try {
				Packs().Single(p => p.id == 3).OnClick();
			} finally {
				UnityPurchasing.answersPaid = false;
			}
			TestGame.Run(() => Scene.state == ScreenState.notification);
			Assert.Equal(LanguageManager.GetString(70), Scene.Get<Text>(Scene.ui, "notificationText").text);
			Assert.Equal(chips + good.Chips, server.Chips);
			Assert.Equal(aziks + good.Aziks, server.Aziks);
			TestGame.Run(() => CoreManager.profile.chips == server.Chips && CoreManager.profile.aziks == server.Aziks);
			// Once the server has credited the purchase, the backup is cleared to an empty items
			// list.
			Assert.Equal("{\"items\":[]}", PlayerPrefs.GetString(server.Id + "_purchase_backup"));
		}

		[Fact]
		public void APurchaseTheServerNeverAnsweredIsResentAfterTheNextSignIn()
		{
			TestGame.Start("shop-dan");
			GameServer.Profile server = TestGame.server.FindProfile("shop-dan");
			long chips = server.Chips;
			// A backup holding an unconfirmed purchase of good 1 is written after the first
			// sign-in.
			PaymentsBackup backup = new PaymentsBackup();
			backup.items.Add(new BackupItem(1, "lost-transaction", "token"));
			PlayerPrefs.SetString(server.Id + "_purchase_backup", JsonUtility.ToJson(backup));

			// Signing in again resends the backed-up purchase, so chips grow by good 1's chips and
			// the backup empties.
			TestGame.Start("shop-dan");
			TestGame.Run(() => CoreManager.profile.chips == chips + TestGame.server.Goods.Single(g => g.Id == 1).Chips);
			Assert.Equal("{\"items\":[]}", PlayerPrefs.GetString(server.Id + "_purchase_backup"));
		}

		static string Notice() { return Scene.Get<Text>(Scene.ui, "notificationText").text; }

		static PlayerUIInfo Panel() { return Scene.Get<PlayerUIInfo[]>(Scene.ui, "playerInfos")[0]; }

		[Fact]
		public void ACancelledPurchaseGivesTheShopBack()
		{
			TestGame.Start("shop-ida");
			Scene.ui.OpenShopScreen();
			TestGame.Run(() => CoreManager.goods.Count > 0);
			// A cancel reason is set for this click only, and finally restores PaymentDeclined,
			// the reason the unpaid-purchase test expects.
			UnityPurchasing.unpaidReason = PurchaseFailureReason.UserCancelled;
			try {
				Packs().Single(p => p.id == 1).OnClick();
			} finally {
				UnityPurchasing.unpaidReason = PurchaseFailureReason.PaymentDeclined;
			}
			// A cancel shows no error: the shop stays current, fully visible and interactive,
			// while the server still logs the failure.
			Assert.Equal(ScreenState.shop, Scene.state);
			Assert.True(Scene.screens[ScreenState.shop].interactable);
			Assert.Equal(1f, Scene.screens[ScreenState.shop].alpha);
			int id = TestGame.server.FindProfile("shop-ida").Id;
			TestGame.Run(() => TestGame.ServerSaid("user " + id + " purchase of good 1 failed: USERCANCELLED"));
		}

		[Fact]
		public void ExchangeTurnsAziksIntoChipsAtTheServersRate()
		{
			TestGame.Start("swap-eve");
			GameServer.Profile server = TestGame.server.FindProfile("swap-eve");
			long chips = server.Chips, aziks = server.Aziks;
			// AddAziki opens the shop on the exchange tab instead of the chips tab.
			Scene.ui.AddAziki();
			Assert.True(Group("exchangeGroup").interactable && !Group("chipsGroup").interactable);
			ExchangeVisualizer exchange = Scene.Get<ExchangeVisualizer>(Scene.ui, "exchangeVisualizer");
			// Setting 3 aziks shows 3 × ExchangeRate chips, formatted by LongToStr; the server
			// then adds that amount and takes the 3 aziks.
			exchange.aziks = 3;
			Assert.Equal((3 * TestGame.server.ExchangeRate).LongToStr(), Scene.Get<Text>(exchange, "chipsText").text);
			exchange.Exchange();
			TestGame.Run(() => Scene.state == ScreenState.notification);
			Assert.Equal(LanguageManager.GetString(98), Notice());
			Assert.Equal(aziks - 3, server.Aziks);
			Assert.Equal(chips + 3 * TestGame.server.ExchangeRate, server.Chips);
			TestGame.Run(() => Panel().chipsText.text == server.Chips.LongToStr() && Panel().azikiText.text == server.Aziks.ToString());
		}

		[Fact]
		public void ExchangeOfMoreAziksThanTheProfileHoldsIsRefused()
		{
			TestGame.Start("swap-fay");
			GameServer.Profile server = TestGame.server.FindProfile("swap-fay");
			Scene.ui.AddAziki();
			ExchangeVisualizer exchange = Scene.Get<ExchangeVisualizer>(Scene.ui, "exchangeVisualizer");
			// The setter clamps the request to the aziks the client profile holds, so asking for
			// 10 more leaves exactly that count.
			exchange.aziks = CoreManager.profile.aziks + 10;
			Assert.Equal(CoreManager.profile.aziks, exchange.aziks);
			// The server is then cut to 1 azik while the client keeps its count, so the server
			// decides the refusal, shown as notice 99, and neither balance changes.
			lock (TestGame.server.Sync) server.Aziks = 1;
			long chips = server.Chips;
			exchange.Exchange();
			TestGame.Run(() => Scene.state == ScreenState.notification);
			Assert.Equal(LanguageManager.GetString(99), Notice());
			Assert.Equal(1, server.Aziks);
			Assert.Equal(chips, server.Chips);
		}

		[Fact]
		public void AFinishedRewardVideoGetsTheServersRewardUnderItsAdConfig()
		{
			TestGame.Start("ad-gus");
			// Sign-in copies the server's ad settings into AdParameters: the reward period, the
			// maximum rewards per window and the window length.
			Assert.Equal(TestGame.server.AdRewardPeriod, AdParameters.rewardPeriod);
			Assert.Equal(TestGame.server.AdMaxRewards, AdParameters.maxRewardCountInTime);
			Assert.Equal(TestGame.server.AdRewardWindow, AdParameters.maxRewardTime);
			GameServer.Profile server = TestGame.server.FindProfile("ad-gus");
			long chips = server.Chips;
			// ad_count in PlayerPrefs counts watched videos; one finished video raises it by 1 and
			// adds AdRewardChips on the server.
			int views = PlayerPrefs.GetInt("ad_count");
			TestGame.Run(() => AdManager.isRewardReady);
			Scene.ui.WatchRewardVideo();
			TestGame.Run(() => Scene.state == ScreenState.notification);
			Assert.Equal(views + 1, PlayerPrefs.GetInt("ad_count"));
			Assert.Equal(LanguageManager.GetString(141), Notice());
			Assert.Equal(chips + TestGame.server.AdRewardChips, server.Chips);
			TestGame.Run(() => Panel().chipsText.text == server.Chips.LongToStr());
		}

		[Fact]
		public void AFailedAdIsReportedToTheServer()
		{
			TestGame.Start("ad-hal");
			// The debug flag is set through Scene.Set for this one call and cleared in finally;
			// with it on, the failed load reaches the server, which logs it tagged [REWARD].
			Scene.Set(DebugParameters.instance, "_writeFailedAds", true);
			try {
				Object.FindObjectOfType<AdManager>().onRewardedVideoFailedToLoad();
			} finally {
				Scene.Set(DebugParameters.instance, "_writeFailedAds", false);
			}
			int id = TestGame.server.FindProfile("ad-hal").Id;
			TestGame.Run(() => TestGame.ServerSaid("user " + id + " ad failed: [REWARD]:"));
		}
	}
}
