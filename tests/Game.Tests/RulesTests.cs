/*
 * Checks conversion rules without starting the game: network array encoding, card codes, server
 * error texts and JSON replies of null.
 */
using System.Collections.Generic;
using CALVENEX;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
	public class RulesTests
	{
		[Fact]
		public void IntArrayRoundTripsThroughGeneratedNetworkCode()
		{
			var writer = new NetworkWriter();
			// int.MinValue checks that the extreme negative value survives the round trip.
			Unity.GeneratedNetworkCode._WriteArrayInt32_None(writer, new[] { 5, -7, 300, int.MinValue });
			// A null array is written after the real one, and reading it back yields an empty
			// array rather than null.
			Unity.GeneratedNetworkCode._WriteArrayInt32_None(writer, null);
			var reader = new NetworkReader(writer.ToArray());
			Assert.Equal(new[] { 5, -7, 300, int.MinValue }, Unity.GeneratedNetworkCode._ReadArrayInt32_None(reader));
			Assert.Empty(Unity.GeneratedNetworkCode._ReadArrayInt32_None(reader));
		}

		[Fact]
		public void CardCodesMapBothWaysAndBadCodesGiveSixOfSpades()
		{
			var seen = new HashSet<Card>();
			// Codes 1 to 36 each map to a distinct card and back to the same code.
			for (int code = 1; code <= 36; code++) {
				Card card = Card.IntToCard(code);
				Assert.Equal(code, Card.CardToInt(card));
				Assert.True(seen.Add(card));
			}
			Assert.Equal(16, Card.CardToInt(new Card(CardSuit.diamonds, CardValue.queen)));
			// Code 0 lies outside that range and falls back to the six of spades.
			Assert.Equal(new Card(CardSuit.spades, CardValue.six), Card.IntToCard(0));
			Assert.Equal(new[] { 1, 36 }, Card.IntArrayFromCards(Card.CardsFromIntArray(new[] { 1, 36 })));
		}

		[Fact]
		public void ErrorTextsParseToTheirErrors()
		{
			Assert.True(AuthError.ParseAuthError("User is banned") == AuthError.banned);
			Assert.True(AuthError.ParseAuthError("incorrect version") == AuthError.minorVersion);
			Assert.True(EnterTableError.ParseEnterTableError("incorrect password") == EnterTableError.passwordError);
			Assert.True(EnterTableError.ParseEnterTableError("not free places") == EnterTableError.TableFull);
			Assert.True(EnterTableError.ParseEnterTableError("not enough chips") == EnterTableError.notEnoughChips);
			Assert.True(RegError.ParseRegError("OK") == RegError.Success);
			Assert.False(RegError.ParseRegError("invalid token") == RegError.Success);
		}

		[Fact]
		public void ANullReplyParsesToEmptyResults()
		{
			// A literal null reply returns false but still sets the out values to empty
			// collections, so callers can iterate them without a null check.
			Assert.False(AziJsonParser.ParseUnread("null", out Dictionary<int, int> unread));
			Assert.Empty(unread);
			Assert.False(AziJsonParser.ParseIntArray("null", out int[] ids));
			Assert.Empty(ids);
		}
	}
}
