/*
 * Shows one of three chat histories (common, table, admin) in a single text view, rebuilding each
 * history string from the shared message lists in ChatManager whenever that manager raises its
 * update events. Enabling the component resets the view, subscribes to the events for the tabs
 * that are switched on, and immediately rebuilds from the current lists. The visible tab is held
 * in state. A new-messages badge is raised when a higher message id arrives while the panel is
 * closed or another tab is shown. Outgoing text is tagged with the current tab's mode and passed
 * to ChatManager.Send unless the chat block applies.
 */
using NLExtensions;
using UnityEngine;
using UnityEngine.UI;
using SimpleLocalizator;

namespace CALVENEX.Chat
{
	public class ChatController : MonoBehaviour {

		public enum ChatState
		{
			common,
			table,
			admin
		}

		[SerializeField]


		CanvasGroup canvas;

		[SerializeField]
		Text historyText;

		[SerializeField]
		InputField messageField;

		[SerializeField]
		GameObject newMessagesImage;

		[SerializeField]
		bool alwaysOpened;

		[SerializeField]
		Toggle commonToggle, tableToggle, adminToggle;

		/// <summary>
		/// Per-instance switches for which tabs exist; a disabled tab gets no subscription, its
		/// toggle is hidden and its OnSwitch handler ignores it.
		/// </summary>
		[SerializeField]
		bool common = true, table = true, admin = true;

		private string commonHistory = string.Empty;
		private string tableHistory = string.Empty;
		private string adminHistory = string.Empty;

		/// <summary>
		/// Kept in PlayerPrefs, so the highest seen admin id survives restarts, while the common
		/// and table ids below live only in memory and start at zero.
		/// </summary>
		private int lastAdminId {
			get {
				return PlayerPrefs.GetInt("last_admin_id", 0);
			} set {
				PlayerPrefs.SetInt("last_admin_id", value);
			}
		}

		private int lastTableId = 0;
		private int lastCommonId = 0;

		[SerializeField]
		bool _opened = false;
		/// <summary>
		/// With alwaysOpened set, any assignment leaves the panel open; every assignment, opening
		/// or closing, clears the badge.
		/// </summary>
		public bool opened {
			get {
				return _opened;
			} set {
				if(!alwaysOpened) _opened = value;
				else _opened = true;

				canvas.Switch(opened);

				if(hasNew) {
					hasNew = false;
				}
			}
		}

		private bool _hasNew = false;

		private bool hasNew {
			get {
				return _hasNew;
			} set {
				_hasNew = value;
				if(newMessagesImage != null) newMessagesImage.SetActive(value);
			}
		}

		[SerializeField]
		ChatState _state = ChatState.common;

		private ChatState state {
			get {
				return _state;
			} set {
				// Reassigning the current tab does nothing, so the badge is only cleared on an
				// actual switch.
				if(value != _state) {
					_state = value;
					UpdateHistory();

					hasNew = false;
				}
			}
		}

		private void UpdateHistory() {
			switch(state) {
                case ChatState.common: {
					historyText.text = commonHistory;
					break;
				} case ChatState.table: {
					historyText.text = tableHistory;
					break;
				} case ChatState.admin: {
					historyText.text = adminHistory;
					break;
				}
			}
		}

        void OnEnable () {
            // Closing first and wiping the histories makes each enable start from an empty view
            // before the handlers below rebuild it from the manager's lists.
            opened = false;

            historyText.text = string.Empty;
			hasNew = false;

			commonHistory = string.Empty;
			tableHistory = string.Empty;
			adminHistory = string.Empty;

			if(common && ChatManager.enableGlobalChat) {
            	ChatManager.onCommonChat += OnCommon;
            	OnCommon();
			}
			
			if(table) {
            	ChatManager.onTableChat += OnTable;
				CoreManager.onTableChanged += OnTableChanged;
            	OnTable();
			}

			if(admin) {
				ChatManager.onAdminChat += OnAdmin;
				OnAdmin();
			}

			InputManager.OnReturnButton += OnReturnButton;

			CoreManager.onAccount += OnAccount;

			UpdateToggles();

			// Picks the first available tab in the order table, common, admin.
			if(table) tableToggle.isOn = true;
			else if(common && ChatManager.enableGlobalChat) commonToggle.isOn = true;
			else if(admin) adminToggle.isOn = true;
        }

        void OnDisable() {
			if(common) {
            	ChatManager.onCommonChat -= OnCommon;
			}

			if(table) {
            	ChatManager.onTableChat -= OnTable;
				CoreManager.onTableChanged -= OnTableChanged;
			}

			if(admin) {
				ChatManager.onAdminChat -= OnAdmin;
			}
            
			InputManager.OnReturnButton -= OnReturnButton;

			CoreManager.onAccount -= OnAccount;
		}

		void OnAccount() {
			if(!CoreManager.inAccount) {
				lastCommonId = 0;
				lastTableId = 0;
				lastAdminId = 0;
			}
		}

		void OnTableChanged() {
			lastTableId = 0;
		}

		/// <summary>
		/// Rebuilds the whole history on each call rather than appending, and tracks the highest
		/// message id in the list.
		/// </summary>
		void OnCommon() {
			commonHistory = string.Empty;

			int lastMessage = 0;
			for(int i = 0; i < ChatManager.common.Count; i++) {
				commonHistory += "\n" + ChatManager.common[i].userFromName + ": " + ChatManager.common[i].text;
				if(ChatManager.common[i].id > lastMessage) lastMessage = ChatManager.common[i].id;
			}

			if(state == ChatState.common) {
				historyText.text = commonHistory;
			}

			// The badge is skipped while lastCommonId is still zero, so the first load after
			// enable or logout is silent; e.g. a first call seeing ids up to 57 stores 57 with no
			// badge, and a later call reaching 58 while the panel is closed raises it.
			if(lastMessage > lastCommonId) {
				if(!opened || state != ChatState.common) {
					if(lastCommonId > 0) hasNew = true;
				}

				lastCommonId = lastMessage;
			}
		}

		void OnTable() {
			tableHistory = string.Empty;

			int lastMessage = 0;
			for(int i = 0; i < ChatManager.table.Count; i++) {
				// Table messages carry a template id as their text; the localized template text is
				// looked up, and messages whose lookup is empty are left out of the history but
				// still count toward lastMessage.
				string text = ChatManager.GetTextFromTemplate(ChatManager.table[i].text.StringToInt());
				if(text != null && text.Length > 0) tableHistory += "\n" + ChatManager.table[i].userFromName + ": " + text;
				if(ChatManager.table[i].id > lastMessage) lastMessage = ChatManager.table[i].id;
			}

			if(state == ChatState.table) {
				historyText.text = tableHistory;
			}

			if(lastMessage > lastTableId) {
				if(!opened || state != ChatState.table) {
					if(lastTableId > 0) hasNew = true;
				}

				lastTableId = lastMessage;
			}
		}

		void OnAdmin() {
			adminHistory = string.Empty;

			int lastMessage = 0;
			for(int i = 0; i < ChatManager.admin.Count; i++) {
				adminHistory += "\n" + ChatManager.admin[i].userFromName + ": " + ChatManager.admin[i].text;
				if(ChatManager.admin[i].id > lastMessage) lastMessage = ChatManager.admin[i].id;
			}

			if(state == ChatState.admin) {
				historyText.text = adminHistory;
			}
			
			if(lastMessage > lastAdminId) {
				if(!opened || state != ChatState.admin) {
					if(lastAdminId > 0) hasNew = true;
				}

				lastAdminId = lastMessage;
			}
		}

		private void UpdateToggles() {
			commonToggle.gameObject.SetActive(common && ChatManager.enableGlobalChat);
			tableToggle.gameObject.SetActive(table);
			adminToggle.gameObject.SetActive(admin);
		}

		void OnReturnButton() {
			Send();
		}

		public void OnEndEdit() {
			if(TechManager.platformType == PlatformType.pc) {
				Send();
			}
		}

		public void OnSwitchCommon(bool isOn) {
			if(isOn && common) {
            	state = ChatState.common;
			}
		}

		public void OnSwitchTable(bool isOn) {
			if(isOn && table) {
            	state = ChatState.table;
			}
		}

		public void OnSwitchAdmin(bool isOn) {
			if(isOn && admin) {
            	state = ChatState.admin;
			}
		}

		public void Send(string text) {
			if(text.Length > 0) {
				ChatMessage message = new ChatMessage(text);
				
				switch(state) {
					case ChatState.common: {
						message.mode = (int)Networking.Protocol.Chat.ChatMode.common;
						break;
					} case ChatState.table: {
						message.mode = (int)Networking.Protocol.Chat.ChatMode.table;
						// Only table messages get a recipient, the current table's id.
						message.recipient = CoreManager.table.id;
						break;
					} case ChatState.admin: {
						message.mode = (int)Networking.Protocol.Chat.ChatMode.admin;
						break;
					}
				}

				// Admin messages are sent even while the chat block is active; when blocked in the
				// common or table tab, a local line made of localized string 220 and the remaining
				// block time is appended to that history instead of sending.
				if(!ChatManager.IsBlocked() || state == ChatState.admin) {
					ChatManager.Send(message);
				} else {
					string msg = LanguageManager.GetString(220) + ChatManager.GetBlockTime();
					switch(state) {
						case ChatState.common: {
							commonHistory += "\n" + msg;
							historyText.text = commonHistory;

							break;
						} case ChatState.table: {
							tableHistory += "\n" + msg;
							historyText.text = tableHistory;
							
							break;
						}
					}
				}
			}
		}

		public void Send() {
			// Sends only while the panel is open, then empties the input field.
			if(opened && messageField.text.Length > 0) {
				Send(messageField.text);

				messageField.text = string.Empty;
			}
		}

		public void Switch() {
			opened = !opened;
		}
		
	}
}
