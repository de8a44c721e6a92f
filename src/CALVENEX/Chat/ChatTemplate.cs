/*
 * A canned chat message with an id and its English and Russian texts.
 */
using System;
using JsonParser;
using UnityEngine;
using NLPool;

namespace CALVENEX.Chat
{
	[Serializable]
	public class ChatTemplate {

		public int id = 0;
		public string eng = string.Empty;
		public string rus = string.Empty;

		public ChatTemplate(int id) {
			this.id = id;
		}

	}
}
