/*
 * Serializable seat layout: player, bet, hand and bribe positions, the hand's rotation, and the
 * message side.
 */
using System;
using UnityEngine;

namespace CALVENEX.Visual
{
	[Serializable]
	public struct PlayerDummy
	{
		public Vector2 playerPos;

		public Vector2 betPos;

		public Vector2 handPos;

		public float handRot;

		public Vector2 bribeOnePos;

		public Vector2 bribeTwoPos;

		public HorizontalSide messageSide;
	}
}
