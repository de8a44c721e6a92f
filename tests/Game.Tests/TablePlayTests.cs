/*
 * Drives the game client through its own UI against the in-process GameServer.Server, and checks
 * both the client's statics (Scene, CoreManager, AziPlayer) and the server's Table, Seat and
 * Profile objects. Each test signs in through TestGame.Start and reaches a table in one of two
 * ways: through CreateTable, or by seeding server.Tables with AddTable and then calling OpenRoom
 * and Tap. It then acts through Scene.ui and waits with TestGame.Run until later frames show the
 * outcome. Server collections are read and changed under server.Sync. Tests that sit down call
 * Done in finally, so the next Start does not begin at a table.
 */
using System.Collections.Generic;
using System.Linq;
using CALVENEX;
using CALVENEX.Visual;
using Example;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Play at a table: create, join from the list, play a hand, leave; and the refusals on the way.</summary>
	public class TablePlayTests
	{
		static GameServer.Server server { get { return TestGame.server; } }

		/// <summary>
		/// Reads a field of Scene.ui by name through Scene.Get, so tests can reach widgets such as
		/// the tables list or the pot without the UI handing them out.
		/// </summary>
		static T Ui<T>(string field) { return Scene.Get<T>(Scene.ui, field); }

		/// <summary>
		/// Both must hold: the play screen alone is not enough until the local AziPlayer exists.
		/// </summary>
		static bool Seated() { return Scene.state == ScreenState.play && AziPlayer.localPlayer != null; }

		internal static void OpenRoom(params string[] tables)
		{
			// Always room 1, the room AddTable and CreateTable use. The wait ends once every named
			// table appears in Scene.Describe as "[name bet", so a following Tap finds its button.
			// With no names the condition holds at once.
			Scene.ui.OnRoomClick(CoreManager.rooms.Find(r => r.id == 1));
			TestGame.Run(() => tables.All(t => Scene.Describe().Contains("[" + t + " bet")));
		}

		/// <summary>A table in room 1 that someone else opened, still empty.</summary>
		static GameServer.Table AddTable(int id, string name, string password = "", int maxPlayers = 3)
		{
			// An empty password makes a public table. Any other password makes it private, the
			// same rule CreateTable follows with its toggle.
			var t = new GameServer.Table { Id = id, RoomId = 1, Name = name, Bet = 100, MaxPlayers = maxPlayers, Private = password != "", Password = password };
			lock (server.Sync) server.Tables.Add(t);
			return t;
		}

		/// <summary>Taps the table's button in the list, as the player would.</summary>
		internal static void Tap(string name)
		{
			// Single fails the test if no button, or more than one, carries this name, so table
			// names in room 1 must be unique while a test runs.
			Scene.Get<List<TableButton>>(Ui<TablesVisualizer>("tablesVisualizer"), "spawned")
				.Single(b => Scene.Get<Text>(b, "tableNameText").text == name).OnClick();
		}

		/// <summary>Signs in, creates a three-seat table in room 1 through the create screen and waits to be seated.</summary>
		static GameServer.Table CreateTable(string userId, string name, long bet = 100, string password = "")
		{
			TestGame.Start(userId);
			OpenRoom();
			Scene.ui.OpenCreateTableScreen();
			var creator = Ui<TableCreateController>("tableCreator");
			creator.tableName = name;
			creator.betSlider.value = bet;
			var counts = Scene.Get<PlayersCountSelectionWidget>(creator, "playersCount");
			// The first player-count toggle is chosen;
			// CreatingATableSeatsTheCreatorOnThePlayScreen expects it to give MaxPlayers 3.
			Scene.Get<PlayersCountSelectionWidget.PlayersCountToggle[]>(counts, "toggles")[0].toggle.isOn = true;
			Scene.Get<Toggle>(creator, "privateTable").isOn = password != "";
			Scene.Get<InputField>(creator, "passwordField").text = password;
			Scene.ui.CreateTable();
			TestGame.Run(Seated);
			// The server table is found by name, so the name must not already be in use.
			lock (server.Sync) return server.Tables.Single(t => t.Name == name);
		}

		/// <summary>Leaves the table, so that the next start finds none (a new process would not be at one).</summary>
		static void Done()
		{
			// Does nothing when no table is open, so it is safe to call in every finally.
			if (CoreManager.inTable) {
				Scene.ui.Leave();
			}
		}

		[Fact]
		public void CreatingATableSeatsTheCreatorOnThePlayScreen()
		{
			GameServer.Table t = CreateTable("tp-create", "Nook", 200, "secret");
			try {
				Assert.Equal(new[] { "tp-create" }, t.Players.Select(p => p.GameServiceId));
				// Checks that each value set on the create screen reached the server table: room
				// 1, bet 200, three seats, private, password "secret".
				Assert.Equal((1, 200L, 3, true, "secret"), (t.RoomId, t.Bet, t.MaxPlayers, t.Private, t.Password));
				Assert.Equal(t.Id, CoreManager.table.id);
				Assert.Equal("Nook", Ui<TextMesh>("tableLabelName").text);
				// The creator takes seat index 0.
				Assert.Equal(0, AziPlayer.localPlayer.posIndex);
				Assert.True(Ui<GameObject>("joinButtons").activeSelf);
			} finally {
				Done();
			}
		}

		[Fact]
		public void TheTablesListEntersAPublicTableAtOnceAndAPrivateOneByItsPassword()
		{
			TestGame.Start("tp-joiner");
			try {
				GameServer.Table open = AddTable(9101, "Open");
				// A player there has already joined the hand; the seats' snapshot says so.
				var joined = new GameServer.Profile { Id = 9911, Username = "Joined" };
				// Joined is true in the seat, so the client must mark this player with initJoin
				// once it arrives, as checked below.
				lock (server.Sync) { open.Players.Add(joined); open.Seats[joined] = new GameServer.TablePlayer { P = joined, Pos = 1, Bot = true, Joined = true }; }
				GameServer.Table locked = AddTable(9102, "Locked", "secret");
				OpenRoom("Open", "Locked");
				Tap("Open");
				TestGame.Run(Seated);
				Assert.Equal(9101, CoreManager.table.id);
				TestGame.Run(() => AziPlayer.allPlayers.Exists(p => p.id == joined.Id));
				Assert.True(AziPlayer.allPlayers.Find(p => p.id == joined.Id).initJoin);

				Scene.ui.Leave();
				TestGame.Run(() => Scene.state == ScreenState.rooms);
				OpenRoom("Locked");
				Tap("Locked");
				// A private table opens the password screen at once instead of joining, so no wait
				// is needed before the check.
				Assert.Equal(ScreenState.passwordEnter, Scene.state);
				Ui<InputField>("tablePasswordField").text = "secret";
				Scene.ui.OnTablePasswordEnterClick();
				TestGame.Run(Seated);
				Assert.Equal(9102, CoreManager.table.id);
				Assert.Contains(server.FindProfile("tp-joiner"), locked.Players);
			} finally {
				Done();
				lock (server.Sync) server.Tables.RemoveAll(t => t.Id == 9101);
			}
		}

		[Fact]
		public void JoiningWithAWrongPasswordOrAtAFullTableShowsTheServersReason()
		{
			TestGame.Start("tp-refused");
			GameServer.Profile me = server.FindProfile("tp-refused");
			GameServer.Table guarded = AddTable(9201, "Guarded", "secret");
			GameServer.Table crowded = AddTable(9202, "Crowded", "", 2);
			try {
				OpenRoom("Guarded", "Crowded");
				Tap("Guarded");
				Ui<InputField>("tablePasswordField").text = "guess";
				Scene.ui.OnTablePasswordEnterClick();
				TestGame.Run(() => Scene.state == ScreenState.error);
				// The error text is what Describe shows with its "[screen error] " prefix removed,
				// compared with localized string 26.
				Assert.Equal(LanguageManager.GetString(26), Scene.Describe().Replace("[screen error] ", ""));
				Assert.DoesNotContain(me, guarded.Players);

				Scene.ui.Back();
				OpenRoom("Crowded");
				// Two others sit down after the list was shown.
				lock (server.Sync) crowded.Players.AddRange(new[] { new GameServer.Profile { Id = 9901 }, new GameServer.Profile { Id = 9902 } });
				Tap("Crowded");
				TestGame.Run(() => Scene.state == ScreenState.error);
				Assert.Equal(LanguageManager.GetString(61), Scene.Describe().Replace("[screen error] ", ""));
				// The count stays at two: the local player was not added.
				Assert.Equal(2, crowded.Players.Count);
				Assert.False(CoreManager.inTable);
			} finally {
				Done();
				lock (server.Sync) server.Tables.RemoveAll(t => t == guarded || t == crowded);
			}
		}

		static List<Card> Shown(string visualizer) { return Scene.Get<List<Card>>(Ui<HandVisualizer>(visualizer), "cards"); }

		static List<CardVisualizer> Items(string visualizer) { return Scene.Get<List<CardVisualizer>>(Ui<HandVisualizer>(visualizer), "items"); }

		/// <summary>
		/// Converts the server's integer card codes with Card.IntToCard so they compare with the
		/// client's Card lists.
		/// </summary>
		static List<Card> Cards(IEnumerable<int> codes) { return codes.Select(Card.IntToCard).ToList(); }

		[Fact]
		public void PlayingAHandTradesPlaysTheCardsAndPaysThePotToTheWinner()
		{
			GameServer.Table t = CreateTable("tp-hand", "Hand");
			GameServer.Profile me = server.FindProfile("tp-hand");
			GameServer.TablePlayer seat = t.Seats[me];
			AziPlayer local = AziPlayer.localPlayer;
			System.Action<Card, int> onPlayed = null;
			System.Action<int, string> onWin = null;
			try {
				long chips = me.Chips;
				var joins = new List<bool>();
				local.onInitJoinChanged += () => joins.Add(local.initJoin);
				// The dealer sits before us, so we open the trade, in the dark.
				lock (server.Sync) t.Dealer = new GameServer.TablePlayer { Pos = 1 };
				Scene.ui.Join();
				Scene.ui.CancelJoin();
				// Join and CancelJoin each fire onInitJoinChanged once, so two entries mean both
				// have reached the client.
				TestGame.Run(() => joins.Count == 2 && Ui<GameObject>("joinButtons").activeSelf);
				// After the cancel the seat is not joined and no chips were taken.
				Assert.Equal((false, chips, 200L), (seat.Joined, me.Chips, Ui<BetVisualizer>("potVisualizer").valueBet));

				Scene.ui.Join();
				// Joining in the dark gives three face-down cards, checked by shirt below.
				TestGame.Run(() => local.dark && local.currentPlayer && Items("handVisualizer").Count == 3);
				Assert.True(Ui<GameObject>("darkButtons").activeSelf && !Ui<GameObject>("tradeButtons").activeSelf);
				Assert.All(Items("handVisualizer"), c => Assert.True(c.shirt));
				Assert.Equal(Card.IntToCard(t.Trump), Ui<CardVisualizer>("trumpVisualizer").card);
				Assert.Equal(t.Pot, Ui<BetVisualizer>("potVisualizer").valueBet);

				Scene.ui.PassTurn();
				TestGame.Run(() => !local.dark && Ui<GameObject>("tradeButtons").activeSelf);
				// After passing the dark turn, the hand shows the server's cards for this seat in
				// the same order.
				Assert.Equal(Cards(seat.Hand), Shown("handVisualizer"));
				IntSlider slider = Ui<IntSlider>("betSlider");
				slider.intValue = slider.min + 3 * slider.step;
				List<Card> active = null;
				// Subscribed before Raise so the first set of playable cards offered in play is
				// caught.
				local.onActiveCardsChanged += c => active = c;
				Scene.ui.Raise();
				TestGame.Run(() => Ui<GameState>("gameState") == GameState.play);
				Assert.Equal((400L, 400L, 400L), (seat.Bet, t.MinBet, Ui<long>("minBet")));
				Dictionary<GameServer.Profile, long> before;
				// Chips are taken before play so the payout can be checked against the pot.
				lock (server.Sync) before = t.Players.ToDictionary(p => p, p => p.Chips);

				var played = new List<Card>();
				// Counts only cards played from this seat's index that also appear on the table
				// deck.
				onPlayed = (card, index) => { if (index == seat.Pos && Shown("tableDeckVisualizer").Contains(card)) played.Add(card); };
				int winner = 0;
				(string name, long pot, int bribes, int local, int slider) won = default;
				onWin = (id, name) => {
					winner = id;
					// The pot, bribes and slider are read inside the handler, at the moment of the
					// win event.
					won = (name, Ui<BetVisualizer>("potVisualizer").valueBet, AziPlayer.allPlayers.Sum(p => p.bribes), local.bribes, Ui<UIBribeSlider>("bribeSlider").value);
				};
				PlayEventManager.onCardSelectedByPlayer += onPlayed;
				PlayEventManager.onPlayWin += onWin;
				// Each time the client offers playable cards, the first one is played and the
				// offer is cleared, so each offer is played once. The loop ends when a winner id
				// arrives, within 15 seconds.
				TestGame.Run(() => {
					if (active != null && active.Count > 0) {
						Scene.ui.OnCardClick(active[0]);
						active = null;
					}
					return winner != 0;
				}, 15);
				Assert.True(TestGame.ServerSaid(won.name + " wins the pot of " + won.pot));
				// Three cards each give three tricks in all.
				Assert.Equal(3, won.bribes);
				Assert.Equal(won.local, won.slider);
				Assert.Equal(3, played.Count);
				GameServer.Profile paid = before.Keys.Single(p => p.Id == winner);
				// The winner, matched by profile id, gained exactly the pot the client showed.
				Assert.Equal(before[paid] + won.pot, paid.Chips);
				// The client's chip count catches up with the server's after the payout.
				TestGame.Run(() => CoreManager.profile.chips == me.Chips);
			} finally {
				// These handlers close over test locals, not engine objects, so the handler
				// clean-up in TestGame.Restart would keep them; they are removed here.
				PlayEventManager.onCardSelectedByPlayer -= onPlayed;
				PlayEventManager.onPlayWin -= onWin;
				Done();
			}
		}
			[Fact]
		public void LeavingMidHandReturnsToTheRoomsWithTheTableCleared()
		{
			GameServer.Table t = CreateTable("tp-leave", "Exit");
			GameServer.Profile me = server.FindProfile("tp-leave");
			try {
				Scene.ui.Join();
				TestGame.Run(() => Items("handVisualizer").Count == 3 && AziPlayer.allPlayers.Count == 3);
				Scene.ui.Leave();
				// The client switches screens and clears its players at once, so these checks need
				// no wait. The server side is awaited below.
				Assert.Equal(ScreenState.rooms, Scene.state);
				Assert.False(CoreManager.inTable);
				Assert.Empty(AziPlayer.allPlayers);
				Assert.Null(AziPlayer.localPlayer);
				TestGame.Run(() => me.Table == null);
				// The server drops the table once this player has left.
				Assert.DoesNotContain(t, server.Tables);
			} finally {
				Done();
			}
		}

		[Fact]
		public void AHighlightedCardEnabledAgainBobsWithOneTween()
		{
			TestGame.Start("tp-card");
			var card = new GameObject("Card").AddComponent<UICardVisualizer>();
			card.isOn = true;
			card.isActive = true;
			// Waits up to two seconds for the highlighted card to rise above zero.
			Assert.True(Scene.RunUntil(() => card.transform.localPosition.y > 0, 2));
			card.gameObject.SetActive(false);
			card.gameObject.SetActive(true);
			float y = card.transform.localPosition.y;
			Scene.RunUntil(null, 0.3f);
			// The position read right after re-enabling must be unchanged 0.3 seconds later.
			Assert.Equal(y, card.transform.localPosition.y);
		}

		[Fact]
		public void ACardClickedOutOfTurnIsNotPlayed()
		{
			GameServer.Table t = CreateTable("tp-turn", "Turns");
			GameServer.Profile me = server.FindProfile("tp-turn");
			GameServer.TablePlayer seat = t.Seats[me];
			AziPlayer local = AziPlayer.localPlayer;
			// Saved so the shared server's timing is restored for later tests.
			double botDelay = server.BotDelay;
			try {
				lock (server.Sync) t.Dealer = new GameServer.TablePlayer { Pos = 1 };
				List<Card> active = null;
				local.onActiveCardsChanged += c => active = c;
				Scene.ui.Join();
				TestGame.Run(() => local.dark && local.currentPlayer);
				// Our turn, but in the trade: we bet in the dark instead.
				Scene.ui.OnCardClick(local.GetHand()[0]);
				IntSlider slider = Ui<IntSlider>("betSlider");
				slider.intValue = slider.min + slider.step;
				Scene.ui.Turn();
				TestGame.Run(() => active != null && active.Count > 0);
				// One step above the slider minimum gives a dark bet of 200 on the server.
				Assert.Equal(200L, seat.Bet);

				// We lead the trick; the next player takes his time.
				lock (server.Sync) server.BotDelay = 5;
				Card led = active[0];
				Scene.ui.OnCardClick(led);
				TestGame.Run(() => Shown("tableDeckVisualizer").Count == 1 && !local.currentPlayer);
				Scene.ui.OnCardClick(local.GetHand()[0]);
				Scene.RunUntil(null, 1);
				Assert.Equal(new[] { led }, Shown("tableDeckVisualizer"));
				Assert.Equal(2, seat.Hand.Count);
				// No refusal was logged for this user's command 807, so the out-of-turn click was
				// never sent at all.
				Assert.False(TestGame.ServerSaid("user " + me.Id + " command 807 refused"));
			} finally {
				server.BotDelay = botDelay;
				Done();
			}
		}
	}
}
