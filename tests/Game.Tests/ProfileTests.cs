/*
 * Runs the game client against the in-process GameServer to check profile features: renaming and
 * its client-side checks, avatars, e-mail, the profile panels in the lobby and at a table, saved
 * settings, admin notices, the log file and the share text. Server values are changed under
 * TestGame.server.Sync and then pulled into the client with CoreManager.UpdateProfile before the
 * client state is asserted. Notifications block the screen until OkNotify, so SeeNotice both waits
 * for a notice and dismisses it. Tests that change shared state, such as the language, saved prefs
 * or tables, restore it in finally blocks.
 */
using System;
using System.IO;
using CALVENEX;
using CALVENEX.AssetSystem;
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
	public class ProfileTests
	{
		/// <summary>
		/// Reads the text of the Text held in the named field of Scene.ui.
		/// </summary>
		static string Shown(string field) { return Scene.Get<Text>(Scene.ui, field).text; }
		static InputField NameField { get { return Scene.Get<InputField>(Scene.ui, "newLoginField"); } }
		/// <summary>
		/// The tests read index 0 after a rename and index 2 on the profile screen.
		/// </summary>
		static PlayerUIInfo Info(int i) { return Scene.Get<PlayerUIInfo[]>(Scene.ui, "playerInfos")[i]; }

		static void SeeNotice(string text)
		{
			// The text must match exactly, and the notice is dismissed so that the next screen can
			// open.
			TestGame.Run(() => Scene.state == ScreenState.notification && Shown("notificationText") == text);
			Scene.ui.OkNotify();
		}

		/// Gives the player aziks on the server and lets the client pick up its new status.
		static void GiveAziks(string id, long aziks)
		{
			// The client does not see the new amount until UpdateProfile, so the wait ends only
			// once CoreManager.profile shows it.
			lock (TestGame.server.Sync) TestGame.server.FindProfile(id).Aziks = aziks;
			CoreManager.UpdateProfile();
			TestGame.Run(() => CoreManager.profile.aziks == aziks);
		}

		[Fact]
		public void RenameNeedsAziksThenTheServerRenamesOrRefuses()
		{
			TestGame.Start("renamer");
			// No aziks have been given yet, so the rename screen is refused with localized string
			// 138.
			Scene.ui.OpenChangeNameScreen();
			Assert.Equal(ScreenState.errorRoom, Scene.state);
			Assert.Equal(LanguageManager.GetString(138), Shown("otherRoomText"));
			Scene.ui.Back();

			GiveAziks("renamer", 20);
			Scene.ui.OpenChangeNameScreen();
			Assert.Equal(ScreenState.changeName, Scene.state);
			NameField.text = "Renamed1";
			Scene.ui.ChangeName();
			// Localized string 133 is the success notice. Afterwards both the client panel and the
			// server username show the new name.
			SeeNotice(LanguageManager.GetString(133));
			TestGame.Run(() => Info(0).playerNameText.text == "Renamed1");
			Assert.Equal("Renamed1", TestGame.server.FindProfile("renamer").Username);

			Scene.ui.OpenChangeNameScreen();
			// This name has 21 letters. The server refuses it with string 134 plus its reason, and
			// the client keeps "Renamed1".
			NameField.text = "ANameFarTooLongToKeep";
			Scene.ui.ChangeName();
			SeeNotice(LanguageManager.GetString(134) + " name must be 3 to 16 letters");
			Assert.Equal("Renamed1", CoreManager.profile.userName);
		}

		[Fact]
		public void ChangeNameChecksPadMaskResetOrCancelWithoutSending()
		{
			TestGame.Start("checker");
			GiveAziks("checker", 20);
			string name = CoreManager.profile.userName;
			Scene.ui.OpenChangeNameScreen();
			Assert.Equal(name, NameField.text);

			// Each of these inputs is changed on the client and never sent. "ab" is padded with
			// "*" to four letters, the middle of "bigshitguy" is masked to "big****guy", and the
			// next two inputs put the current name back.
			NameField.text = "ab";
			Scene.ui.ChangeName();
			Assert.Equal("ab**", NameField.text);
			NameField.text = "bigshitguy";
			Scene.ui.ChangeName();
			Assert.Equal("big****guy", NameField.text);
			NameField.text = "SuperАдмин";
			Scene.ui.ChangeName();
			Assert.Equal(name, NameField.text);
			NameField.text = "the admin";
			Scene.ui.ChangeName();
			Assert.Equal(name, NameField.text);
			Assert.Equal(ScreenState.changeName, Scene.state);

			// With the field back at the current name, ChangeName returns to the rooms screen.
			// After 1.5 seconds the server name is still unchanged.
			Scene.ui.ChangeName();
			Assert.Equal(ScreenState.rooms, Scene.state);
			Scene.RunUntil(null, 1.5f);
			Assert.Equal(name, TestGame.server.FindProfile("checker").Username);
		}

		[Fact]
		public void AvatarsListSetsTheProfileImageServedOverHttp()
		{
			TestGame.Start("painter");
			Scene.ui.OpenProfileScreen();
			AvatarsVisualizer avatars = Scene.Get<AvatarsVisualizer>(Scene.Get<MainScreenProfileController>(Scene.ui, "profileController"), "avatarsVisualizer");
			// The avatar list must load the server's full AvatarCount of links before one is
			// selected.
			TestGame.Run(() => Scene.Get<System.Collections.Generic.List<string>>(avatars, "links").Count == GameServer.Server.AvatarCount);

			avatars.Select(2);
			// Selecting index 2 gives the file 3.png, so avatar files are numbered from 1.
			string link = "http://127.0.0.1:" + TestGame.server.Port + "/avatars/3.png";
			TestGame.Run(() => TestGame.server.FindProfile("painter").Avatar == link && CoreManager.profile.avatar == link);
			// The panel's sprite must be the same object AssetManager caches for that link.
			TestGame.Run(() => Info(2).playerAvatar.sprite != null && Info(2).playerAvatar.sprite == AssetManager.GetSpriteLink(link));
			TestGame.Run(() => Scene.state == ScreenState.notification && Shown("notificationText").Contains("avatar chosen"));
			Scene.ui.OkNotify();

			string bad = "http://127.0.0.1:" + TestGame.server.Port + "/nothing/here.png";
			AssetSprite asset = AssetManager.GetAssetSpriteLink(bad);
			// A link the server does not serve finishes loading within 5 seconds with a null
			// sprite. Text that is not a link gives null at once.
			Assert.True(Scene.RunUntil(() => !Scene.Get<bool>(asset, "loadingHTTP"), 5));
			Assert.Null(asset.sprite);
			Assert.Null(AssetManager.GetSpriteLink("not a link"));
		}

		[Fact]
		public void EmailWithAtIsSentAndConfirmedOtherwiseNot()
		{
			TestGame.Start("mailer");
			InputField field = Scene.Get<InputField>(Scene.ui, "emailInputField");
			Scene.ui.OpenEmailScreen();
			Assert.Equal(ScreenState.email, Scene.state);
			field.text = "no-at-sign";
			Scene.ui.SetEmail();
			// An address without "@" is not sent: the screen moves to bonus and the field is
			// cleared.
			Assert.Equal(ScreenState.bonus, Scene.state);
			Assert.Equal("", field.text);

			Scene.ui.OpenEmailScreen();
			field.text = "me@example.org";
			Scene.ui.SetEmail();
			// String 262 is the first notice. The server then stores the address and sends a
			// second notice.
			SeeNotice(LanguageManager.GetString(262));
			TestGame.Run(() => TestGame.server.FindProfile("mailer").Email == "me@example.org");
			TestGame.Run(() => Scene.state == ScreenState.notification && Shown("notificationText").Contains("e-mail given"));
			Scene.ui.OkNotify();
		}

		[Fact]
		public void ProfileScreenShowsNameChipsLevelGamesAndWins()
		{
			TestGame.Start("shown");
			lock (TestGame.server.Sync) {
				GameServer.Profile p = TestGame.server.FindProfile("shown");
				p.GamesCount = 7;
				p.WinnerCount = 3;
			}
			// The counts are set on the server. UpdateProfile and the wait bring them to the
			// client before the screen opens.
			CoreManager.UpdateProfile();
			TestGame.Run(() => CoreManager.profile.gamesCount == 7);
			Scene.ui.OpenProfileScreen();
			Assert.Equal(ScreenState.profile, Scene.state);
			GameServer.Profile server = TestGame.server.FindProfile("shown");
			PlayerUIInfo info = Info(2);
			Assert.Equal(server.Username, info.playerNameText.text);
			Assert.Equal(server.Chips.LongToStr(), info.chipsText.text);
			Assert.Equal(server.Level.ToString(), info.playerLevelText.text);
			// The games counter shows wins first: 3 wins of 7 games gives "3 / 7".
			Assert.Equal("3 / 7", Scene.Get<Text>(info.gamesCounter, "text").text);
			Scene.ui.Back();
			Assert.Equal(ScreenState.rooms, Scene.state);
		}

		[Fact]
		public void ProfileOfAPlayerAtTheTableShowsTheirNameLevelGamesAndWins()
		{
			TestGame.Start("guest");
			// A two-seat table with a fixed id. The finally block removes it, and the player
			// leaves the table there.
			lock (TestGame.server.Sync) TestGame.server.Tables.Add(new GameServer.Table { Id = 9101, RoomId = 1, Name = "Seen", Bet = 100, MaxPlayers = 2 });
			Scene.ui.OnRoomClick(CoreManager.rooms.Find(r => r.id == 1));
			TestGame.Run(() => Scene.Describe().Contains("[Seen bet"));
			Scene.Get<System.Collections.Generic.List<TableButton>>(Scene.Get<TablesVisualizer>(Scene.ui, "tablesVisualizer"), "spawned")
				.Find(b => Scene.Get<Text>(b, "tableNameText").text == "Seen").OnClick();
			TestGame.Run(() => Scene.state == ScreenState.play && AziPlayer.localPlayer != null);
			try {
				Scene.ui.Join();
				// After Join, the table is filled with a player whose name starts with "Bot". That
				// player's panel is checked next.
				TestGame.Run(() => AziPlayer.allPlayers.Exists(p => p != AziPlayer.localPlayer && p.username.StartsWith("Bot")));
				AziPlayer bot = AziPlayer.allPlayers.Find(p => p != AziPlayer.localPlayer);
				PlayScreenProfileController panel = Scene.Get<PlayScreenProfileController>(Scene.ui, "playProfileController");

				// For another player the chips text is disabled. For the local player at 912, the
				// name shows string 177 and the chips are shown.
				UIManager.OpenProfile(bot, false, true, false);
				Assert.Equal(ScreenState.profile, Scene.state);
				Assert.Equal(bot.username, Scene.Get<Text>(panel, "playerName").text);
				Assert.Equal(bot.level.ToString(), Scene.Get<Text>(panel, "level").text);
				Assert.Equal(bot.games + " / " + bot.winGames, Scene.Get<Text>(panel, "winText").text);
				Assert.False(Scene.Get<Text>(panel, "chipsText").enabled);
				Scene.ui.Back();
				Assert.Equal(ScreenState.play, Scene.state);

				UIManager.OpenProfile(AziPlayer.localPlayer, true, true, true);
				Assert.Equal(LanguageManager.GetString(177), Scene.Get<Text>(panel, "playerName").text);
				Assert.True(Scene.Get<Text>(panel, "chipsText").enabled);
				Assert.Equal(CoreManager.profile.chips.LongToStr(), Scene.Get<Text>(panel, "chipsText").text);
				Scene.ui.Back();
			} finally {
				Scene.ui.Leave();
				lock (TestGame.server.Sync) TestGame.server.Tables.RemoveAll(t => t.Id == 9101);
			}
		}

		[Fact]
		public void SettingsKeepTheirValuesAcrossARestart()
		{
			TestGame.Start("tuner");
			try {
				Scene.ui.SwitchMusic(false);
				Scene.ui.SwitchAudio(false);
				Scene.ui.SwitchVibro(true);
				Scene.Get<Toggle>(Scene.ui, "rusToggle").isOn = true;
				Scene.ui.OnRusToggleChanged();
				Assert.Equal(Language.russian, LanguageManager.currentLanguage);

				LanguageManager.currentLanguage = Language.english; // a new process reads it afresh
				// Reload makes PlayerPrefs read what was saved, as a new process would. The values
				// asserted after the restart therefore come from storage.
				PlayerPrefs.Reload();
				TestGame.Start("tuner");
				Assert.False(Scene.Get<Toggle[]>(Scene.ui, "musicToggle")[0].isOn);
				Assert.False(Scene.Get<Toggle[]>(Scene.ui, "soundToggle")[0].isOn);
				Assert.True(Scene.Get<Toggle[]>(Scene.ui, "vibroToggle")[0].isOn);
				Assert.False(SoundManager.musicEnabled);
				Assert.False(SoundManager.audioEnabled);
				Assert.Equal(Language.russian, LanguageManager.currentLanguage);
				Assert.True(Scene.Get<Toggle>(Scene.ui, "rusToggle").isOn);

				Scene.ui.SwitchMusic(true);
				Scene.ui.SwitchAudio(true);
				Scene.ui.SwitchVibro(false);
				Scene.Get<Toggle>(Scene.ui, "engToggle").isOn = true;
				Scene.ui.OnEngToggleChanged();
				LanguageManager.currentLanguage = Language.russian;
				PlayerPrefs.Reload();
				TestGame.Start("tuner");
				Assert.True(Scene.Get<Toggle[]>(Scene.ui, "musicToggle")[0].isOn);
				Assert.False(Scene.Get<Toggle[]>(Scene.ui, "vibroToggle")[0].isOn);
				Assert.Equal(Language.english, LanguageManager.currentLanguage);
			} finally {
				// The language and vibration prefs are put back so that later tests start in
				// English with vibration off.
				PlayerPrefs.SetString("language", "english");
				PlayerPrefs.SetInt("vibro", 0);
			}
		}

		[Fact]
		public void AdminMessagesShowInTheLanguageAndQueue()
		{
			TestGame.Start("noticed");
			// Each admin message has an English and a Russian text. The client shows the one for
			// the current language.
			TestGame.server.SendAdminMessage("noticed", "Hello", "Привет");
			TestGame.server.SendAdminMessage("noticed", "Second", "Второе");
			TestGame.Run(() => Scene.state == ScreenState.notification && Shown("notificationText") == "Hello");
			// While the first notice is shown, the second waits in notifyQueue. OkNotify at 971
			// then shows it.
			TestGame.Run(() => Scene.Get<System.Collections.Generic.Queue<Notify>>(Scene.ui, "notifyQueue").Count == 1);
			Scene.ui.OkNotify();
			Assert.Equal("Second", Shown("notificationText"));
			Scene.ui.OkNotify();
			Assert.Equal(ScreenState.rooms, Scene.state);

			// The language is switched in the client before the message arrives, so the Russian
			// text is shown.
			LanguageManager.currentLanguage = Language.russian;
			try {
				TestGame.server.SendAdminMessage("noticed", "Third", "Третье");
				SeeNotice("Третье");
			} finally {
				LanguageManager.currentLanguage = Language.english;
			}
		}

		[Fact]
		public void LoggerWritesItsFileAndSendsItWhenTheServerAsks()
		{
			TestGame.Start("logged");
			// The log directory lies under the folder named by the AZI_DATA_PATH environment
			// variable.
			string dir = Path.Combine(Environment.GetEnvironmentVariable("AZI_DATA_PATH"), "Logs");
			Assert.Contains(Directory.GetFiles(dir), f => File.ReadAllText(f).Contains("UIManager: initialized"));

			// A second Logger destroys itself as a duplicate and leaves the file open.
			string file = (string)typeof(CALVENEX.Logger).GetField("oldFileName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
			new GameObject("Second logger").AddComponent<CALVENEX.Logger>();
			Scene.RunUntil(null, 0.2f);
			CALVENEX.Logger.Log("after the duplicate");
			Assert.Contains("UIManager: initialized", File.ReadAllText(file));
			Assert.Contains("after the duplicate", File.ReadAllText(file));

			// After the server asks for the log, the client's upload lands in the profile's Logs.
			// Its first entry must contain the request line.
			TestGame.server.RequestLogFrom("logged");
			GameServer.Profile p = TestGame.server.FindProfile("logged");
			TestGame.Run(() => { lock (TestGame.server.Sync) return p.Logs.Count > 0; });
			lock (TestGame.server.Sync) Assert.Contains("ClientManager: server request log", p.Logs[0]);
		}

		[Fact]
		public void ShareHandsOnTheAppLink()
		{
			TestGame.Start("sharer");
			Scene.ui.Share(0);
			// The shared text is localized string 192 followed by the app's store link.
			// SharingManager.lastShare records it.
			Assert.Contains(LanguageManager.GetString(192) + " https://play.google.com/store/apps/details?id=", Sharing.SharingManager.lastShare);
		}
	}
}
