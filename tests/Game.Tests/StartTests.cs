/*
 * Covers start-up and sign-in: the auth screen, language, the profile panel, refused sign-ins,
 * rooms and tables, and top players. It also covers platform and email handling, scene loading and
 * reconnection. Tests change shared static state such as PlayerPrefs, Application.platform, server
 * settings, server tables and event handlers. They put that state back in finally blocks or by
 * removing what they added.
 */
using System.Collections.Generic;
using CALVENEX;
using CALVENEX.Networking;
using CALVENEX.Visual;
using Example;
using NLExtensions;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		/// <summary>
		/// Reads the text of a named private Text field of the UI.
		/// </summary>
		static string Shown(string field) { return Scene.Get<Text>(Scene.ui, field).text; }

		[Fact]
		public void StartShowsTheAuthScreenWithVersionAndSavedLanguage()
		{
			PlayerPrefs.SetString("language", "russian");
			var states = new List<ScreenState>();
			// Records every screen change; the first one seen must be the auth screen, which also
			// shows the client version.
			System.Action<ScreenState> seen = s => states.Add(s);
			UIManager.onStateChanged += seen;
			try {
				TestGame.Start("lang-user", ScreenState.rooms);
				Assert.Equal(ScreenState.auth, states[0]);
				Assert.Equal(ServiceParameters.version, Shown("versionText"));
				Assert.Equal(Language.russian, LanguageManager.currentLanguage);
			} finally {
				UIManager.onStateChanged -= seen;
				// Resets the saved language to english for the tests that follow.
				PlayerPrefs.SetString("language", "english");
			}
		}

		[Fact]
		public void SignInShowsTheProfileAndPlayersOnline()
		{
			TestGame.Start("alice");
			GameServer.Profile server = TestGame.server.FindProfile("alice");
			PlayerUIInfo info = Scene.Get<PlayerUIInfo[]>(Scene.ui, "playerInfos")[0];
			Assert.Equal(server.Username, info.playerNameText.text);
			Assert.Equal(server.Chips, CoreManager.profile.chips);
			Assert.Equal(CoreManager.profile.chips.LongToStr(), info.chipsText.text);
			Assert.Equal(server.Level.ToString(), info.playerLevelText.text);
			Assert.Contains(CoreManager.onlineCount.ToString(), Shown("playersOnlineText"));
		}

		[Fact]
		public void RefusedSignInStaysOnAuthWithItsNotice()
		{
			TestGame.Start("banned-bob", ScreenState.notification);
			Assert.StartsWith(LanguageManager.GetString(107), Shown("notificationText"));
			Assert.Contains(TestGame.server.BanReason, Shown("notificationText"));
			// The notice holds a date of two digits, slash, two digits, slash, four digits,
			// between a non-space character and a space.
			Assert.Matches(@"\S \d\d/\d\d/\d{4} ", Shown("notificationText"));

			// Raising the server's minimum version above the client's makes sign-in fail with
			// notice 190, and finally puts the value back.
			TestGame.server.MinVersion = "9.9";
			try {
				TestGame.Start("old-version", ScreenState.notification);
				Assert.Equal(LanguageManager.GetString(190), Shown("notificationText"));
			} finally {
				TestGame.server.MinVersion = "0.1";
			}
			Scene.ui.OkNotify();
			// Dismissing a refused sign-in returns to auth rather than to rooms.
			Assert.Equal(ScreenState.auth, Scene.state);
		}

		[Fact]
		public void RoomsOpenTheirTablesOnlyWhenTheChipsCoverTheBet()
		{
			TestGame.Start("erin");
			var tables = TestGame.server.Tables;
			lock (TestGame.server.Sync) tables.Add(new GameServer.Table { Id = 9001, RoomId = 1, Name = "First", Bet = 200, MaxPlayers = 4 });

			// A room whose minimum bet exceeds the player's chips is refused with a notice instead
			// of opening its tables.
			Scene.ui.OnRoomClick(CoreManager.rooms.Find(r => r.minBet > CoreManager.profile.chips));
			TestGame.Run(() => Scene.state == ScreenState.notification);
			Scene.ui.OkNotify();

			Scene.ui.OnRoomClick(CoreManager.rooms.Find(r => r.id == 1));
			Assert.Equal(ScreenState.tables, Scene.state);
			TestGame.Run(() => Scene.Describe().Contains("[First bet"));
			TablesVisualizer list = Scene.Get<TablesVisualizer>(Scene.ui, "tablesVisualizer");
			// Disabling and enabling the list again must leave exactly one handler on the card
			// widget's onSelectionChanged, so re-enabling does not subscribe twice.
			list.enabled = false;
			list.enabled = true;
			Assert.Single(Scene.Get<System.Action>(Scene.Get<CardSelectionWidget>(list, "cardWidget"), "onSelectionChanged").GetInvocationList());
			lock (TestGame.server.Sync) tables.Add(new GameServer.Table { Id = 9002, RoomId = 1, Name = "Second", Bet = 300, MaxPlayers = 4 });
			// A table added on the server afterwards appears in the list without reopening the
			// room.
			TestGame.Run(() => Scene.Describe().Contains("[Second bet"), 12);
			// Removes the tables added here, all of which have ids above 9000.
			lock (TestGame.server.Sync) tables.RemoveAll(t => t.Id > 9000);
		}

		[Fact]
		public void TopPlayersListTheServersLeaders()
		{
			TestGame.Start("frank");
			GameServer.Profile frank = TestGame.server.FindProfile("frank");
			// 50,000,000,000 chips exceed the int range, so the leader list and the profile must
			// carry the value as a long.
			lock (TestGame.server.Sync) frank.Chips = 50000000000;
			// A handler that fails loses its own packet; the packets after it are still handled.
			System.Action<string> failing = json => throw new System.InvalidOperationException("a failing handler");
			// Added before the second Start so it is present when the leaders reply arrives; it
			// throws on every leaders packet, yet the list and the later profile update still
			// arrive.
			ClientManager.onLeaders += failing;
			try {
				TestGame.Start("frank");
				Scene.ui.OpenTopPlayersScreen();
				TestGame.Run(() => Scene.Describe().Contains("[1. " + frank.Username + " "));
				Assert.Equal(ScreenState.topPlayers, Scene.state);
				lock (TestGame.server.Sync) frank.Chips = 50000000001;
				CoreManager.UpdateProfile();
				TestGame.Run(() => CoreManager.profile.chips == 50000000001);
			} finally {
				ClientManager.onLeaders -= failing;
			}
		}

		[Fact]
		public void ASignInOnIosFinishesOnce()
		{
			int auths = 0;
			System.Action counted = () => auths++;
			SocialManager.onAuth += counted;
			// On iOS the sign-in must raise onAuth exactly once, and the platform is set back to
			// Android afterwards.
			Application.platform = RuntimePlatform.IPhonePlayer;
			try {
				TestGame.Start("ios-ivy");
			} finally {
				Application.platform = RuntimePlatform.Android;
				SocialManager.onAuth -= counted;
			}
			Assert.Equal(1, auths);
		}

		[Fact]
		public void ASignInSendsTheAccountsEmailAndANewAccountWithoutOneDropsIt()
		{
			// The account email is set only for the first sign-in; the second new account gets
			// none, and neither the server nor PlayerPrefs keeps the earlier email for it.
			GooglePlayGames.PlayGamesPlatform.defaultEmail = "ann@example.org";
			try {
				TestGame.Start("mail-ann");
			} finally {
				GooglePlayGames.PlayGamesPlatform.defaultEmail = string.Empty;
			}
			Assert.Equal("ann@example.org", TestGame.server.FindProfile("mail-ann").Email);
			TestGame.Start("mail-ben");
			Assert.Equal("", TestGame.server.FindProfile("mail-ben").Email);
			Assert.Equal("", PlayerPrefs.GetString("email"));
		}

		[Fact]
		public void ASceneLoadStartedWhenAnotherFinishesRunsItsOwnCallback()
		{
			TestGame.Start("loader");
			bool chained = false;
			// The inner load starts from the outer load's callback, as the first load finishes,
			// and its own callback must still run.
			SceneLoader.LoadScene("Main", () => SceneLoader.LoadScene("Main", () => chained = true));
			TestGame.Run(() => chained);
		}

		[Fact]
		public void LosingTheServerShowsItAndReconnects()
		{
			TestGame.Start("carol");
			// Dropping the sockets shows notice 149; the client then reconnects on its own, signs
			// in again and returns to rooms.
			TestGame.server.DropAllSockets();
			TestGame.Run(() => Scene.state == ScreenState.notification && Shown("notificationText") == LanguageManager.GetString(149));
			TestGame.Run(() => TestGame.ServerSaid("(carol) signed in again (reconnect)") && Scene.state == ScreenState.rooms, 15);
			Assert.True(ClientManager.connected);

			// Escape on the rooms screen goes to the exit screen.
			Input.PressKey(KeyCode.Escape);
			TestGame.Run(() => Scene.state == ScreenState.exit);
		}
	}
}
