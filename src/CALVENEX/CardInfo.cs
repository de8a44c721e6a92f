/*
 * Serializable card data that pairs a suit and a value with a Sprite.
 */
using System;
using UnityEngine;

namespace CALVENEX
{
	[Serializable]
	public struct CardInfo
	{
		public CardSuit suit;

		public CardValue value;

		public Sprite sprite;
	}
}
