/*
 * Serializable table snapshot: trump, pot, state, table deck ints, an active-turn flag, and the
 * bet.
 */
using System;

namespace CALVENEX
{
	[Serializable]
	public struct TableInfo
	{
		public int trump;

		public long pot;

		public int state;

		public int[] tableDeck;

		public bool activeTurn;

		public long bet;
	}
}
