/*
 * Describes a game table as a serializable record whose raw int fields are mapped to typed views:
 * the private flag, the card suit and the player-count choice.
 */
using UnityEngine;
using System;

namespace CALVENEX
{
	[Serializable]
	public class Table
	{
		public int id;
		public int maxPlayers;
		public int currentPlayers;

		public int suit;		
		public long bet;
		public int roomId;
		public int userId;
		/// <summary>
		/// Stored as an int flag: 1 means private, and isPrivate reads any other value as public.
		/// </summary>
		public int priv;
		public int commission;
		public string tableName = string.Empty;
		public string password = string.Empty;

		public Table()
		{
			
		}

		public Table(int suit, long bet, int maxPlayers, int privateTable, string password, string tableName)
		{
			this.suit = suit;
			this.bet = bet;
			this.maxPlayers = maxPlayers;
			this.password = password;
			this.priv = privateTable;
			this.tableName = tableName;
		}

		/// <summary>
		/// Leaves priv at 0 and password empty, so the table reads as public.
		/// </summary>
		public Table(int suit, long bet, int maxPlayers, string tableName)
		{
			this.suit = suit;
			this.bet = bet;
			this.maxPlayers = maxPlayers;
			this.tableName = tableName;
		}

		public Table(int id)
		{
			this.id = id;
		}

		public bool isPrivate {
			get {
				return priv == 1;
			}
			set {
				priv = value ? 1 : 0;
			}
		}

		public override string ToString()
		{
			return string.Format("[id={0}, bet={1}, userID={2}, maxPlayers={3}, name={4}, pass={5}, privateTable={6}, suit={7}, currentPlayers={8}, roomID:{9}, commission:{10}]", id, bet, userId, maxPlayers, tableName, password, priv, suit, currentPlayers, roomId, commission);
		}

		public CardSuit cardSuit
		{
			get
			{
				return Card.GetCardSuit(suit);
			}
		}

		public CALVENEX.Visual.CardSuitSelection cardSuitSelection
		{
			get
			{
				// Suit codes 1 to 4 map to hearts, diamonds, clubs and spades; any other code,
				// including 0 from a default-built table, falls back to hearts.
				switch (suit)
				{
				case 1:
					return Visual.CardSuitSelection.hearts;
				case 2:
					return Visual.CardSuitSelection.diamonds;
				case 3:
					return Visual.CardSuitSelection.clubs;
				case 4:
					return Visual.CardSuitSelection.spades;
				default:
					return Visual.CardSuitSelection.hearts;
				}	
			}
		}

		public PlayersCountSelection count
		{
			get
			{
				// Only 8, 5 and 3 have their own choice, so maxPlayers of 4 or 0 yields all.
				switch (maxPlayers)
				{
				case 8:
					return PlayersCountSelection.eight;
				case 5:
					return PlayersCountSelection.five;
				case 3:
					return PlayersCountSelection.three;
				default:
					return PlayersCountSelection.all;
				}
			}
		}
	}
}
