/*
 * Keeps the client's chat state in static lists shared across the game: common, table, admin and
 * personal messages plus the reply templates. The first enabled instance registers the packet
 * handlers and the account and table events, and later instances destroy themselves. Incoming
 * message packets are parsed, ordered by date and deduplicated by id into the matching list. One
 * update event per changed category is then raised for views to rebuild. It also builds the
 * outgoing chat packet and answers whether the profile is chat-blocked and for how long.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVENEX.Networking.Protocol.Account;
using CALVENEX.Networking;
using CALVENEX.Networking.Protocol.Chat;
using NLExtensions;
using UnityEngine;
using DG.Tweening;

namespace CALVENEX.Chat
{
	public class ChatManager : MonoBehaviour {

		/// <summary>
		/// Cap applied by CheckSize to the common, table and admin lists; personal threads are not
		/// capped.
		/// </summary>
		private const int maxCount = 100;
		
		private static ChatManager instance = null;

        public static System.Action onCommonChat = null;
        public static System.Action onTableChat = null;
        public static System.Action onPersonalChat = null;
        public static System.Action onAdminChat = null;

		public static System.Action onChatTemplates = null;

		/// <summary>
		/// Raised for fresh table and common messages with the sender id and text; table text is
		/// already resolved from its template.
		/// </summary>
		public static System.Action<int, string> onTableMessage = null;
		public static System.Action<int, string> onCommonMessage = null;

        void OnEnable () {
			if(instance == null) {
				instance = this;

				ClientManager.RegisterHandler(PacketKind.chatMessages, OnReceiveChat);
				ClientManager.RegisterHandler(PacketKind.chatUnban, OnUnbanPacket);
				ClientManager.onChatTemplates += OnChatTemplates;
				CoreManager.onTableChanged += OnTableChanged;
				CoreManager.onAccount += OnAccount;
			} else if(instance != this) {
				Destroy(this);
			}
		}

        void OnDisable () {
			if(instance == this) {
				ClientManager.UnregisterHandler(PacketKind.chatMessages);
				ClientManager.UnregisterHandler(PacketKind.chatUnban);
				ClientManager.onChatTemplates -= OnChatTemplates;
				CoreManager.onTableChanged -= OnTableChanged;
				CoreManager.onAccount -= OnAccount;
				instance = null;
			}
		}

		/// <summary>
		/// Only when the account is left, inAccount being false, are all lists emptied.
		/// </summary>
		void OnAccount() {
			if(!CoreManager.inAccount) {
				common.Clear();
				table.Clear();
				admin.Clear();
				personal.Clear();
				lastTableId = 0;
			}
		}

		void OnTableChanged() {
			table.Clear();
			lastTableId = 0;
		}

        static bool _enableGlobalChat = false;
		public static bool enableGlobalChat {
			get {	
				return _enableGlobalChat;
			} set {
				_enableGlobalChat = value;
			}
		}

		public static List<ChatTemplate> templates = new List<ChatTemplate>();
		private static int lastTableId = 0;

		public static List<ChatMessage> common = new List<ChatMessage>();
		public static List<ChatMessage> table = new List<ChatMessage>();
		public static Dictionary<int, List<ChatMessage>> personal = new Dictionary<int, List<ChatMessage>>();
		public static List<ChatMessage> admin = new List<ChatMessage>();

		private static void OnChatTemplates(string json) {
			List<ChatTemplate> templs;
			// On a failed parse the old templates stay and no listener is notified.
			if(AziJsonParser.ParseChatTemplates(json, out templs)) {
				templates = templs;

				if(onChatTemplates != null) onChatTemplates();
			}
		}

		private static void OnUnbanPacket(Packet packet) {
			long date = packet.GetLong("chat_unban_time");
			CoreManager.profile.chatUnbanTime = date;
		}

		private static void OnReceiveChat(Packet packet) {
			string json = packet.GetString("messages");
			Logger.Log("ChatManager: messages: " + json);

			bool updated_common = false;
			bool updated_table = false;
			bool updated_admin = false;
			bool updated_personal = false;

			List<int> updated_personal_from = new List<int>();

			// Drops at most one oldest entry from each capped list per packet, before the new
			// messages are added.
			CheckSize();
			long unix = CoreManager.GetUnixTime();

			List<ChatMessage> msg;
			if(AziJsonParser.ParseChat(json, out msg) &&  msg != null && msg.Count > 0) {
				// Sorting by date first means messages are appended and announced in send order
				// within a packet.
				msg = msg.OrderBy(x => x.date).ToList();

				for(int i = 0; i < msg.Count; i++) {
					switch(msg[i].mode) {
						case (int)Networking.Protocol.Chat.ChatMode.common: {
							// A message whose id is already present is skipped, except negative
							// ids, which are always appended.
							if(!common.Any(x => x.id == msg[i].id) || msg[i].id < 0) {
								common.Add(msg[i]);
								updated_common = true;

								// As at the table, only messages under 10 seconds old are announced.
								if(unix - msg[i].dateCreate < 10 && onCommonMessage != null) {
									onCommonMessage(msg[i].sender, msg[i].text);
								}
							}

							break;
						} case (int)Networking.Protocol.Chat.ChatMode.table: {
							if(!table.Any(x => x.id == msg[i].id) || msg[i].id < 0) {
								table.Add(msg[i]);
								updated_table = true;

								if(unix - msg[i].dateCreate < 10 && onTableMessage != null) {
									onTableMessage(msg[i].sender, GetTextFromTemplate(msg[i].text.StringToInt()));
								}
							}

							break;
						} case (int)Networking.Protocol.Chat.ChatMode.admin: {
							if(!admin.Any(x => x.id == msg[i].id)) {
								admin.Add(msg[i]);
								updated_admin = true;
							}

							break;
						} case (int)Networking.Protocol.Chat.ChatMode.personal: {
							// Personal threads are keyed by the other party: the recipient when
							// this profile sent the message, otherwise the sender.
							int from = msg[i].sender == CoreManager.profile.id ? msg[i].recipient : msg[i].sender;

							if(!personal.ContainsKey(from)) personal.Add(from, new List<ChatMessage>());
						
							if(!personal[from].Any(x => x.id == msg[i].id)) {
								personal[from].Add(msg[i]);
								updated_personal = true;

								if(!updated_personal_from.Contains(from)) updated_personal_from.Add(from);
							}

							break;
						}
					}
				}
			}

			// Each view event fires once per packet, only for categories that gained a message.
			if(updated_common && onCommonChat != null) {
				onCommonChat();
			}

			if(updated_table && onTableChat != null) {
				onTableChat();
			}

			if(updated_admin && onAdminChat != null) {
				onAdminChat();
			}

			if(updated_personal) {
				for(int i = 0; i < updated_personal_from.Count; i++) {
					// Each changed personal thread is re-sorted by descending id, newest first.
					personal[updated_personal_from[i]].Sort((x,y) => -1 * x.id.CompareTo(y.id));
				}

				if(onPersonalChat != null) {
					onPersonalChat();
				}
			}
		}

		private static void CheckSize() {
			if(common.Count >= maxCount) {
				common.RemoveAt(0);
			}

			if(table.Count >= maxCount) {
				table.RemoveAt(0);
			}

			if(admin.Count >= maxCount) {
				admin.RemoveAt(0);
			}
		}

		/// <summary>
		/// Linear search; returns the Russian text when that language is current, English
		/// otherwise, and an empty string for an unknown id.
		/// </summary>
		public static string GetTextFromTemplate(int id) {
			for(int i = 0; i < templates.Count; i++) {
				if(templates[i].id == id) {
					if(SimpleLocalizator.LanguageManager.currentLanguage == SimpleLocalizator.Language.russian) {
						return templates[i].rus;
					} 
					return templates[i].eng;
				}
			}

			return string.Empty;
		}

		public static void Send(ChatMessage msg) {
			var packet = new Packet(PacketKind.chatMessage);
			packet.Set("user_id", CoreManager.profile.id);
			packet.Set("text", msg.text);
			packet.Set("recipient", msg.recipient);
			packet.Set("mode", msg.mode);

			ClientManager.Send(packet);
		}

		public static bool IsBlocked() {
			return CoreManager.profile.chatUnbanTime > CoreManager.GetUnixTime();
		}

		/// <summary>
		/// Reports only the largest whole unit left: e.g. 2 days 5 hours gives "2 " plus localized
		/// string 223, 3 hours 40 minutes gives "3 " plus string 221, and under a minute returns an
		/// empty string.
		/// </summary>
		public static string GetBlockTime() {
			var date = CoreManager.UnixToDateTime(CoreManager.profile.chatUnbanTime);
			TimeSpan t = date.Subtract(System.DateTime.Now);

			if(t.Days > 0) return t.Days.ToString() + " " + SimpleLocalizator.LanguageManager.GetString(223);
			if(t.Hours > 0) return t.Hours.ToString() + " " + SimpleLocalizator.LanguageManager.GetString(221);
			if(t.Minutes > 0) return t.Minutes.ToString() + " " + SimpleLocalizator.LanguageManager.GetString(222);

			return string.Empty;
		}

	}

	/// <summary>
	/// One chat message; sender and recipient are compared with the profile id, and mode holds a
	/// ChatMode value cast to int.
	/// </summary>
	public sealed class ChatMessage {

		public int id = 0;
		public int sender = 0;
		public int recipient = 0;
		public long date = 0;
		public bool readed = false;
		public int mode = 0;
		/// <summary>
		/// Compared against CoreManager.GetUnixTime; a difference under 10 makes the message
		/// announced on arrival.
		/// </summary>
		public long dateCreate = 0;

		public string text = string.Empty;
		public string userFromName = string.Empty;

		public ChatMessage() {
			
		}

		public ChatMessage(string txt) {
			this.text = txt;
		}
	}

}
