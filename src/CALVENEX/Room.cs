/*
 * Describes a room with English and Russian names and a bet range; name picks the name for a
 * language and falls back to English for any language but Russian.
 */
using UnityEngine;
using System;

namespace CALVENEX
{
	[Serializable]
	public struct Room
	{
		public int id;
		public string nameEng;
		public string nameRus;	
		public string dateCreated;
		public int minBet;
		public int maxBet;

		public string name(SimpleLocalizator.Language lang)
		{

			switch (lang) {
			case SimpleLocalizator.Language.russian:
				return nameRus;
			case SimpleLocalizator.Language.english:
				return nameEng;
			default:
				return nameEng;	
			}

		}
	}
}
