/*
 * Static front end over a single Client connection. It builds request packets from named keys,
 * sends them, and passes each server response to a public callback. The static constructor
 * registers one handler per response id. Init runs on the first Connect or Reconnect and starts a
 * one-second Delayer cycle that drains client events, checks for silence timeouts and sends pings.
 * Join, create, connect and auth keep one-shot callbacks that are cleared after the first reply or
 * timeout. The reconnecting flag decides whether connect results and auth replies go to the caller
 * or to CoreManager.
 */
using CALVENEX;
using System;
using UnityEngine;

namespace CALVENEX.Networking {
	
	public static class ClientManager {

		/// <summary>
		/// The one Client that every method here uses. It is created when the class loads, so the
		/// static constructor can register handlers on it.
		/// </summary>
		static Client client = new Client();
		
		/// <summary>
		/// One-shot completion callbacks. Each holds only the latest caller's action, so a second
		/// request sent before the reply replaces the first caller's callback.
		/// </summary>
		static Action<bool, string> onConnectToServerFinish;
		static Action<EnterTableError> onJoinTableFinish;
		static Action<CreateTableError, int, string> onCreateTableFinish;
		static Action<Packet> onAuthFinish;

		/// <summary>
		/// Makes Init run only once, so only one update cycle is ever started.
		/// </summary>
		static bool init = false;

		/// <summary>
		/// Timer handles, kept so that a newer attempt or an arriving reply can stop the pending
		/// timer.
		/// </summary>
		static Delayer authTimeout;
		static Delayer connectTimeout;

		/// <summary>
		/// True when the current attempt came from Reconnect. OnConnectToServer and OnAuthResponse
		/// route their results by it.
		/// </summary>
		static bool reconnecting = false;
		/// <summary>
		/// Time.time of the last ping. Starting at 0 means the first ping goes out once pingPeriod
		/// seconds have passed since start.
		/// </summary>
		static float lastPing = 0;

		/// <summary>
		/// Time.time of the latest disconnect. Failed reconnects keep retrying until reconnectTime
		/// seconds after this moment.
		/// </summary>
		static float disconnectTime = 0;

		/// <summary>
		/// When true, OnDisconnect calls Reconnect at once on every disconnect.
		/// </summary>
		static bool _autoReconnect = true;
		public static bool autoReconnect {
			get {
				return _autoReconnect;
			}
			set {
				_autoReconnect = value;
			}
		}

		/// <summary>
		/// Raised on every disconnect found by OnDisconnect, before any auto-reconnect starts.
		/// </summary>
		public static Action onDisconnect;

		/// <summary>
		/// Public response callbacks. Each handler below calls its callback only if one is set, so
		/// a response with no subscriber is only logged, or dropped.
		/// </summary>
		public static Action<string, string> onAdminMessage;
		public static Action<string, int> onRooms;
		public static Action<int, string> onTables;
		public static Action<string> onLeaders;
		public static Action<bool, long> onRewardChips;
		public static Action<string, string, string> onAchieves;
		public static Action<string, string> onBonus;
		public static Action<int, string,bool, string> onPurchaseResponse;
		[NonSerialized] public static Action<string> onChatTemplates;
		[NonSerialized] public static Action<string> onGoods;
		[NonSerialized] public static Action<string> onAvatars;
		[NonSerialized] public static Action<string> onGifts;
		[NonSerialized] public static Action<string> onUserGifts;
		[NonSerialized] public static Action<int, bool> onBuyGift;
		[NonSerialized] public static Action<int, bool> onRemoveGift;
		[NonSerialized] public static Action<bool, string> onRename;
		[NonSerialized] public static Action<bool> onExchange;
		[NonSerialized] public static Action<Packet> onStatus;
		[NonSerialized] public static Action<bool> onSetAvatar;
		[NonSerialized] public static Action onRequestLog;
        [NonSerialized] public static Action<string, string> onFriends;
        [NonSerialized] public static Action<string, string> onSearchFriends;
        [NonSerialized] public static Action<string, int, Table> onInviteToTable;
        [NonSerialized] public static Action<string> onFriendUnread;
		[NonSerialized] public static Action<Packet> onAdConfig;

		/// <summary>
		/// Runs on first use of the class. OnResponseBuyGift handles both ResponseBuyGift and
		/// ResponseBuyGiftAll, so subscribers cannot tell the two apart.
		/// </summary>
		static ClientManager() {
			TechManager.onAppQuit += OnAppQuit;
			
			client.RegisterHandler(NetworkProtocol.ResponseAuth, OnAuthResponse);
			client.RegisterHandler(NetworkProtocol.ResponseRename, OnResponseRename);
			client.RegisterHandler(NetworkProtocol.ResponseStatus, OnResponseStatus);
			client.RegisterHandler(NetworkProtocol.ResponseRooms, OnResponseRooms);
			client.RegisterHandler(NetworkProtocol.ResponseLeaders, OnResponseLeaders);
			client.RegisterHandler(NetworkProtocol.ResponseGoods, OnResponseGoods);
			client.RegisterHandler(NetworkProtocol.ResponseAdChips, OnAdChips);
			client.RegisterHandler(NetworkProtocol.ResponseAvatars, OnResponseAvatars);
			client.RegisterHandler(NetworkProtocol.ResponseSetAvatar, OnResponseSetAvatar);
			client.RegisterHandler(NetworkProtocol.ResponseExchange, OnResponseExchange);
			client.RegisterHandler(NetworkProtocol.ResponsePurchase, OnResponsePurchase);
			client.RegisterHandler(NetworkProtocol.AdminMsg, OnAdminMessage);
			client.RegisterHandler(NetworkProtocol.ResponseAchieves, OnAchieves);
			client.RegisterHandler(NetworkProtocol.ResponseAddBonus, OnBonus);
			client.RegisterHandler(NetworkProtocol.ResponseTables, OnResponseTables);
			client.RegisterHandler(NetworkProtocol.ResponseCreateMatch, OnResponseCreateMatch);
			client.RegisterHandler(NetworkProtocol.Disconnect, OnDisconnectPacket);
			client.RegisterHandler(NetworkProtocol.ResponseJoinMatch, OnResponseJoinMatch);
			client.RegisterHandler(NetworkProtocol.RequestLog, OnRequestLog);
			client.RegisterHandler(NetworkProtocol.ResponseChatTemplates, OnResponseChatTemplates);
			client.RegisterHandler(NetworkProtocol.ResponseFriends, OnFriends);
			client.RegisterHandler(NetworkProtocol.ResponseSearchFriend, OnSearchFriends);
			client.RegisterHandler(NetworkProtocol.ResponseInviteToTable, OnInviteToTable);
			client.RegisterHandler(NetworkProtocol.ResponseFriendUnread, OnFriendUnread);
			client.RegisterHandler(NetworkProtocol.AdConfig, OnAdConfig);
			client.RegisterHandler(NetworkProtocol.ResponseAllGifts, OnGifts);
			client.RegisterHandler(NetworkProtocol.ResponseUserGifts, OnUserGifts);
			client.RegisterHandler(NetworkProtocol.ResponseBuyGift, OnResponseBuyGift);
			client.RegisterHandler(NetworkProtocol.ResponseBuyGiftAll, OnResponseBuyGift);
			client.RegisterHandler(NetworkProtocol.ResponseRemoveGift, OnResponseRemoveGift);
		}

		/// <summary>
		/// Sends without checking connected, unlike the guarded requests below. The result comes
		/// back through OnResponseJoinMatch.
		/// </summary>
		public static void JoinTable(int tableId, string password, Action<EnterTableError> onFinish) {
			onJoinTableFinish = onFinish;

			Packet packet = new Packet(NetworkProtocol.RequestJoinMatch);
			packet.Set("user_id", CoreManager.profile.id);
			packet.Set("table_id", tableId);
			packet.Set("password", password);
			client.SendMsg(packet);
		}

		/// <summary>
		/// Also sends without checking connected. Only the listed Table fields are sent, and the
		/// reply reaches onFinish through OnResponseCreateMatch.
		/// </summary>
		public static void CreateTable(Table table, Action<CreateTableError, int, string> onFinish) {
			onCreateTableFinish = onFinish;

			Packet packet = new Packet(NetworkProtocol.RequestCreateMatch);
			packet.Set("user_id", CoreManager.profile.id);
			packet.Set("suit", table.suit);
			packet.Set("bet", table.bet);
			packet.Set("max_players", table.maxPlayers);
			packet.Set("name", table.tableName);
			packet.Set("password", table.password);
			packet.Set("private", table.isPrivate);
			client.SendMsg(packet);
		}

		/// <summary>
		/// When not connected the packet is dropped without notice; nothing is queued.
		/// </summary>
		public static void Send(Packet packet) {
			if (connected) {
				client.SendMsg(packet);
			}
		}

		public static void RequestStatus(int userId) {
			if (connected) {
				Packet packet = new Packet(NetworkProtocol.RequestStatus, "user_id", userId);
				client.SendMsg(packet);
			}
		}

		public static void GetChatTemplates() {
			if (connected) {
				Logger.Log("ClientManager: sending GetChatTemplates.");
				client.SendMsg(new Packet(NetworkProtocol.RequestChatTemplates));
			} else {
				Logger.Log("ClientManager: cannot send GetChatTemplates because client not connected.");
			}
		}

		public static void GetGoods() {
			if(connected) {
				client.SendMsg(new Packet(NetworkProtocol.RequestGoods));
			}
		}

		public static void GetFriendChat(int friendId) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestFriendChat);
				packet.Set("user_id", CoreManager.profile.id);
				packet.Set("friend_id", friendId);
				client.SendMsg(packet);
			}
		}

		public static void GetRooms() {
			if (connected) {
				client.SendMsg(new Packet(NetworkProtocol.RequestRooms));
			} else {
				Logger.Log("ClientManager: cannot send GetRooms because client not connected.");
			}
		}

		public static void GetAvatars() {
			if(connected) {
				client.SendMsg(new Packet(NetworkProtocol.RequestAvatars));
			}
		}

		public static void GetLeaders() {
			if(connected) {
				client.SendMsg(new Packet(NetworkProtocol.RequestLeaders));
			}
		}

		public static void GetTables(int roomId) {
			if (connected) {
				Packet packet = new Packet(NetworkProtocol.RequestTables);
				packet.Set("room_id", roomId);
				client.SendMsg(packet);
			}
		}

        public static void GetFriends() {
            if(connected) {
                Packet packet = new Packet(NetworkProtocol.RequestFriends);
                packet.Set("user_id", CoreManager.profile.id);

                client.SendMsg(packet);
            }
        }

        public static void AddFriend(int targetId) {
            if(connected) {
                Packet packet = new Packet(NetworkProtocol.RequestAddFriend);
                packet.Set("user_id", CoreManager.profile.id);
                packet.Set("target_id", targetId);

                client.SendMsg(packet);
            }
        }

        public static void RemoveFriend(int friendId) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestRemoveFriend);
				packet.Set("user_id", CoreManager.profile.id);
				packet.Set("friend_id", friendId);

				client.SendMsg(packet);
			}
		}

		public static void AgreeFriend(int friendId, bool result) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestAgreeFriend);
				packet.Set("user_id", CoreManager.profile.id);
				packet.Set("friend_id", friendId);
				packet.Set("result", result);
				
				client.SendMsg(packet);
			}
		}
		
		public static void InviteFriendToTable(int friendId) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestInviteFriendToTable);
				packet.Set("user_id", CoreManager.profile.id);
				packet.Set("friend_id", friendId);
				
				client.SendMsg(packet);
			}
		}
		
		public static void SearchFriends(string username) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestSearchFriend);
				packet.Set("user_id", CoreManager.profile.id);
                packet.Set("username", username);

                client.SendMsg(packet);
			}
		}

        /// <summary>
        /// Sends the RequestPurchase id. The id named TryBuy is sent by Purchase below.
        /// </summary>
        public static void TryBuy(int userId, int goodId, string platform) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestPurchase);
				packet.Set("user_id", userId);
				packet.Set("good_id", goodId);
				packet.Set("platform", platform);
				
				client.SendMsg(packet);
			}
        }

        public static void SendLogs(string text, string log) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.ToAdmin);
				packet.Set("user_id", CoreManager.profile.id);
				packet.Set("text", text);
				packet.Set("log", log);
				packet.Set("mode", (int)UserLogMode.NEW);
				packet.Set("recipient", 0);
				
				client.SendMsg(packet);
			}
		}
		
		public static void FailPurchase(int userId, int goodId, string platform, string error) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.FailPurchase);
				packet.Set("user_id", userId);
				packet.Set("good_id", goodId);
				packet.Set("platform", platform);
				packet.Set("error", error);
				
				client.SendMsg(packet);
			}
		}

        /// <summary>
        /// Carries the store transaction id and token. The server's answer arrives through
        /// OnResponsePurchase.
        /// </summary>
        public static void Purchase(int userId, int goodId, string platform, string transactionId, string purchaseToken) {
            if (connected) {
                Packet packet = new Packet(NetworkProtocol.TryBuy);
                packet.Set("user_id", userId);
                packet.Set("good_id", goodId);
                packet.Set("platform", platform);
                packet.Set("transaction_id", transactionId);
                packet.Set("purchase_token", purchaseToken);

                client.SendMsg(packet);
            }
        }

		public static void SetEmail(string email) {
			if (connected) {
				Packet packet = new Packet(NetworkProtocol.RequestSetEmail);
				packet.Set("user_id", CoreManager.profile.id);
				packet.Set("email", email);

				client.SendMsg(packet);
			}
		}

		public static void AdFail(int userID, string error) {
			if (connected) {
				Packet packet = new Packet(NetworkProtocol.AdFail);
				packet.Set("user_id", userID);
				packet.Set("message", error);
				packet.Set("device", SystemInfo.deviceModel);

				client.SendMsg(packet);
			}
		}
		
		#region public methods
		
		/// <summary>
		/// Reads the client's state live; every guarded request checks it.
		/// </summary>
		public static bool connected {
			get {
				return client.isConnected;
			}
		}

		/// <summary>
		/// The Delayer cycle has a period of 1, so events, disconnect checks and pings are handled
		/// at most about once a second.
		/// </summary>
		static void Init() {
			if (!init) {
				init = true;
				Delayer.Cycle(1, Update);
				client.Init();
				Logger.Log("ClientManager: initialized.");
			}
		}

		/// <summary>
		/// Clears reconnecting so the result goes to onFinish and not to the reconnect path. The
		/// timer fires at 1.2 times connectTimeout; with a value of 10 it fires at 12s.
		/// OnConnectToServerTimeout then checks the time since the client started connecting.
		/// </summary>
		public static void Connect(Action<bool, string> onFinish) {
			Init();
			reconnecting = false;
			
			onConnectToServerFinish = onFinish;
			
			// Any timer from an earlier attempt is stopped first, so only one connect timeout is
			// pending.
			if (connectTimeout != null) {
				connectTimeout.Stop();
			}
			
			connectTimeout = Delayer.Delay(NetworkConfiguration.connectTimeout * 1.2f, OnConnectToServerTimeout);
			client.Connect(NetworkConfiguration.host, NetworkConfiguration.port);
			Logger.Log("ClientManager: connecting to server [ip:" + NetworkConfiguration.host + " port:" + NetworkConfiguration.port + "]");
		}
		
		/// <summary>
		/// Same steps as Connect, but sets reconnecting and leaves onConnectToServerFinish as it
		/// is, so a success here sends the reconnect auth and does not call the caller.
		/// </summary>
		public static void Reconnect() {
			Init();
			reconnecting = true;
			
			if (connectTimeout != null) {
				connectTimeout.Stop();
			}
			
			connectTimeout = Delayer.Delay(NetworkConfiguration.connectTimeout * 1.2f, OnConnectToServerTimeout);
			client.Connect(NetworkConfiguration.host, NetworkConfiguration.port);
			Logger.Log("ClientManager: reconnecting to server [ip:" + NetworkConfiguration.host + " port:" + NetworkConfiguration.port + "]");
		}

		/// <summary>
		/// Only tells the client to disconnect. Unlike CheckDisconnect and OnDisconnectPacket, it
		/// does not call OnDisconnect itself.
		/// </summary>
		public static void Disconnect(string reason) {
			Logger.Log("ClientManager: disconnecting from server.");
			if (client != null) {
				client.Disconnect(reason);
			}
		}
		
		public static void SimulateDisconnect() {
			client.SimulateDisconnect();
		}
		
		/// <summary>
		/// The result reaches onFinish once, from either OnAuthResponse or AuthTimeout, whichever
		/// comes first, since both clear onAuthFinish. When reconnecting, the reply goes to
		/// CoreManager.OnReconnect instead.
		/// </summary>
		public static void Auth(Packet packet, Action<Packet> onFinish) {
			onAuthFinish = onFinish;

			authTimeout = Delayer.Delay(NetworkConfiguration.authTimeout, AuthTimeout);
			
			client.SendMsg(packet);
		}

		public static void Exchange(int userId, long aziks) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestExchange);
				packet.Set("user_id", userId);
				packet.Set("aziks", aziks);
				
				client.SendMsg(packet);
			}
		}
		
		/// <summary>
		/// The id parameter is not placed in the packet; user_id comes from CoreManager.profile.id.
		/// </summary>
		public static void Rename(int id, string newName) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestRename, "name", newName);
				packet.Set("user_id", CoreManager.profile.id);
				
				client.SendMsg(packet);
			}
		}
		
		public static void SetAvatar(int userId, string link) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestSetAvatar);
				packet.Set("user_id", userId);
				packet.Set("avatar", link);
				
				client.SendMsg(packet);
			}
		}
		
		public static void GetAdChips(int userId, bool click) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestAdChips);
				packet.Set("user_id", userId);
				packet.Set("click", click);
				
				client.SendMsg(packet);
			}
		}
		
		public static void GetAchieves(int userId) {
			if(connected) {
				Logger.Log("ClientManager: sending GetAchieves.");
				Packet packet = new Packet(NetworkProtocol.RequestAchieves);
				packet.Set("user_id", userId);
				client.SendMsg(packet);
			}
		}
		
		public static void GetBonus(int userId, int bonusId) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestAddBonus);
				packet.Set("user_id", userId);
				packet.Set("bonus_id", bonusId);
				client.SendMsg(packet);
			}
		}
		
		public static void BuyGift(int fromUserId, int toUserId, int giftId) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RequestBuyGift);
				packet.Set("user_id", fromUserId);
				packet.Set("to_user_id", toUserId);
				packet.Set("gift_id", giftId);
				client.SendMsg(packet);
			}
		}
		
		public static void RemoveGift(int userId, int giftId) {
			if(connected) {
				Packet packet = new Packet(NetworkProtocol.RemoveGift);
				packet.Set("user_id", userId);
				packet.Set("gift_id", giftId);
				client.SendMsg(packet);
			}
		}
		
		public static void GetUserGifts(int userId) {
			if(connected) {
				client.SendMsg(new Packet(NetworkProtocol.RequestUserGifts, "user_id", userId));
			}
		}
		
		public static void GetGifts(int userId) {
			if(connected) {
				client.SendMsg(new Packet(NetworkProtocol.RequestAllGifts, "user_id", userId));
			}
		}

		/// <summary>
		/// Lets other code add handlers on the shared client for ids beyond those registered in the
		/// static constructor.
		/// </summary>
		public static void RegisterHandler(int id, Action<Packet> action) {
			client.RegisterHandler(id, action);
		}

		public static void UnregisterHandler(int id) {
			client.UnregisterHandler(id);
		}
		
		#endregion
		
		#region update methods
		/// <summary>
		/// Events are handled first, so a connect in this tick resets lastPacketTime before the
		/// silence check runs.
		/// </summary>
		static void Update() {
			CheckClientEvents();
			CheckDisconnect();
			Ping();
		}
		
		/// <summary>
		/// With disconnectTimeout 15 and the last packet at 100s, a check at 116s disconnects.
		/// Skipped while a connect is in progress.
		/// </summary>
		static void CheckDisconnect() {
			if(connected && !client.connecting && Time.time - client.lastPacketTime > NetworkConfiguration.disconnectTimeout) {
				Logger.Log("ClientManager: disconnect timeout");
				client.Disconnect("client timeout");
				OnDisconnect();
			}
		}

		/// <summary>
		/// A server-ordered disconnect goes through OnDisconnect too, so auto-reconnect applies to
		/// it as well.
		/// </summary>
		static void OnDisconnectPacket(Packet packet) {
			client.Disconnect("command from server");
			OnDisconnect();
		}
		
		/// <summary>
		/// Drains every queued event in each tick, in arrival order.
		/// </summary>
		static void CheckClientEvents() {
			while(client.events.Count > 0) {
				NetworkEvent e = client.events.Dequeue();
				
				switch(e.id) {
					case NetworkEvent.ON_CONNECT_TO_SOCKET:
						OnConnectToServer(true, string.Empty);
						// Resets the silence clock so a new connection is not timed out for
						// silence from before the connect.
						client.lastPacketTime = Time.time;
					break;
					
					case NetworkEvent.ON_CONNECT_TO_SOCKET_FAIL:
						OnConnectToServer(false, e.error);
					break;
					
					case NetworkEvent.ON_DISCONNECT:
						OnDisconnect();
					break;
				}
			}
		}
		
		/// <summary>
		/// Stops the pending connect timer first, so it cannot report a second result.
		/// </summary>
		static void OnConnectToServer(bool success, string error = "") {
			if (connectTimeout != null) {
				connectTimeout.Stop();
			}
			
			if (reconnecting) {
				if (success) {
					Logger.Log("ClientManager: reconnected. Sending recon msg to server.");
					// The auth reply for this packet arrives while reconnecting is still true, so
					// OnAuthResponse passes it to CoreManager.OnReconnect.
					client.SendMsg(AuthPacket(true));
                } else {
					// Retries until reconnectTime has passed since the disconnect. With
					// reconnectTime 30 and a disconnect at 50s, a failure at 85s gives up, while
					// one at 70s calls Reconnect again.
					if (Time.time - disconnectTime >= NetworkConfiguration.reconnectTime) {
						Logger.Log("ClientManager: reconnect failed.");
						CoreManager.OnFailReconnect();
					} else {
						Logger.Log("ClientManager: reconnect failed. Trying more.");
						Reconnect();
					}	
				}
			} else {
				if (onConnectToServerFinish != null) {
					// The callback is copied and cleared before it is called, so it fires only
					// once, even if it starts a new Connect.
					var temp = onConnectToServerFinish;
					onConnectToServerFinish = null;
					temp(success, error);
				} else {
					Logger.Log("ClientManager: OnConnectToServerFinish, but onfinish action action is null");
				}
			}
		}

		static void OnDisconnect() {
			if (onDisconnect != null) {
				onDisconnect();
			}

			// Stamped after the listeners run and before Reconnect, so the retry window counts
			// from this disconnect.
			disconnectTime = Time.time;
			
			if (autoReconnect) {
				Logger.Log("ClientManager: auto-reconnecting...");
				Reconnect();
			}
		}

		/// <summary>
		/// The auth packet, for the first sign-in (CoreManager.Auth) and after a reconnect.
		/// </summary>
		public static Packet AuthPacket(bool reconnect) {
			Packet packet = new Packet(NetworkProtocol.RequestAuth);
			packet.Set("game_service_id", SocialManager.userId);
			packet.Set("version", ServiceParameters.version);
			packet.Set("device", TechManager.device);
			packet.Set("email", SocialManager.userEmail);
			packet.Set("lang", SimpleLocalizator.LanguageManager.currentLanguage);
			packet.Set("reconnect", reconnect);
			return packet;
		}

		/// <summary>
		/// Starts the reconnect path with no disconnect; the auth reply then goes to
		/// CoreManager.OnReconnect.
		/// </summary>
		public static void TestReconnect() {
			Logger.Log("ClientManager: reconnecting...");
			Reconnect();
		}

		/// <summary>
		/// Runs the failure path with the current reconnecting flag. It either retries, gives up
		/// through CoreManager, or reports false to the pending Connect callback.
		/// </summary>
		public static void TestFailReconnect() {
			Logger.Log("ClientManager: simulating fail reconnect");
			OnConnectToServer(false, string.Empty);
		}
		
		static void OnAppQuit() {
			client.Disconnect("app quit");
		}
		#endregion
		
		#region managing connection, authentication and ping
		/// <summary>
		/// Sends at most once per pingPeriod, and only on a one-second tick. Because the comparison
		/// is strict, a pingPeriod of 5 sends roughly every 6 seconds.
		/// </summary>
		static void Ping() {
			if(Time.time - lastPing > NetworkConfiguration.pingPeriod && client.isConnected && !client.connecting) {
				client.SendMsg(new Packet(NetworkProtocol.Ping, "user_id", CoreManager.profile.id));
				lastPing = Time.time;
			}
		}
		
		/// <summary>
		/// Builds a fake ResponseAuth with answer "false" and message "timeout", so the caller
		/// handles a timeout like a rejection. Clearing the callback makes a later real reply be
		/// ignored when not reconnecting.
		/// </summary>
		static void AuthTimeout() {
			Logger.Log("ClientManager: auth timeout.");
			
			if(onAuthFinish != null) {
				Packet packet = new Packet(NetworkProtocol.ResponseAuth, "answer", "false");
				packet.Set("message", "timeout");
				
				onAuthFinish(packet);
				onAuthFinish = null;
			}
		}
		
		/// <summary>
		/// A reconnect reply never touches onAuthFinish or authTimeout; only a first sign-in reply
		/// does.
		/// </summary>
		static void OnAuthResponse(Packet packet) {
			if(reconnecting) {
				CoreManager.OnReconnect(packet);
			} else {
				if(onAuthFinish != null) {
					onAuthFinish(packet);
					onAuthFinish = null;
					
					if (authTimeout != null) {
						authTimeout.Stop();
					}
				}
			}
		}

		/// <summary>
		/// Passes the transaction id string from the server in the int-typed second argument of
		/// onPurchaseResponse.
		/// </summary>
		static void OnResponsePurchase(Packet packet) {
			int userID = packet.GetInt("user_id");
			string transactionId = packet.GetString("transaction_id");
			bool answer = packet.GetBool("answer");
            string message = packet.GetString("message");

			Logger.Log("ClientManager: received response from server: purchase: " + answer + ".");
			
			if(onPurchaseResponse != null) {
				onPurchaseResponse(userID, transactionId, answer, message);
			}
		}
		
		/// <summary>
		/// Acts only if the client is still not connected and more than connectTimeout has passed
		/// since it started. It then reports failure only if the client is still connecting;
		/// otherwise nothing happens.
		/// </summary>
		static void OnConnectToServerTimeout() {
			if(!connected && Time.time - client.startConnect > NetworkConfiguration.connectTimeout) {
				Logger.Log("ClientManager: timeout connect.");
				
				if(client.connecting) {
					Logger.Log("ClientManager: shutdown client on connect because timeout.");
					client.Disconnect("connect timeout");
					// Reports failure through the same path as a socket failure, so a reconnect
					// may retry or give up here.
					OnConnectToServer(false, string.Empty);
				}
			}
		}
		#endregion
		
		#region receive message from server
		static void OnAdminMessage(Packet packet) {
			string eng = packet.GetString("eng");
			string rus = packet.GetString("rus");
			
			Logger.Log("ClientManager: received admin message: " + eng + " " + rus);
			
			if(onAdminMessage != null) {
				onAdminMessage(eng, rus);
			}
		}
		
		static void OnAdChips(Packet packet) {
			bool success = packet.GetBool("answer");
			long chips = packet.GetLong("chips");
			
			Logger.Log("ClientManager: received message about ad chips: success: " + success +", chips: " + chips + ".");
			
			if(onRewardChips != null) {
				onRewardChips(success, chips);
			}
		}

		/// <summary>
		/// The three strings are passed on as received, without parsing.
		/// </summary>
		static void OnAchieves(Packet packet) {
			string allAcheives = packet.GetString("all_achieves");
			string userAchieves = packet.GetString("user_achieves");
			string unread = packet.GetString("unread");
			
			if(onAchieves != null) {
				onAchieves(allAcheives, userAchieves, unread);
			}
		}
		
		static void OnRequestLog(Packet packet) {
			Logger.Log("ClientManager: server request log");
			
			if (onRequestLog != null) {
				onRequestLog();
			}
		}
		
		/// <summary>
		/// The unread ids are passed second, after the user's achievements.
		/// </summary>
		static void OnBonus(Packet packet) {
			string unread = packet.GetString("unread");
			string userAchieves = packet.GetString("user_achieves");
			
			if(onBonus != null) {
				onBonus(userAchieves, unread);
			}
		}
		
		static void OnGifts(Packet packet) {
			if(onGifts != null) {
				onGifts(packet.GetString("gifts"));
			}
		}
		
		static void OnUserGifts(Packet packet) {
			if(onUserGifts != null) {
				onUserGifts(packet.GetString("gifts"));
			}
		}
		
		/// <summary>
		/// The server message is only logged; subscribers get just the answer.
		/// </summary>
		static void OnResponseExchange(Packet packet) {
			bool answer = packet.GetBool("answer");
			string message = packet.GetString("message");
			
			Logger.Log("ClientManager: exchange answer: " + answer + ", message: " + message);
			
			if(onExchange != null) {
				onExchange(answer);
			}
		}
		
		static void OnResponseStatus(Packet packet) {
			if(onStatus != null) {
				onStatus(packet);
			}
		}
		
		/// <summary>
		/// As with exchange, the message is logged but not passed on.
		/// </summary>
		static void OnResponseSetAvatar(Packet packet) {
			bool answer = packet.GetBool("answer");
			string message = packet.GetString("message");
			
			Logger.Log("ClientManager: response set avatar: " + answer + ", message: " + message);
			
			if(onSetAvatar != null) {
				onSetAvatar(answer);
			}
		}
		
		static void OnResponseRename(Packet packet) {
			bool answer = packet.GetBool("answer");
			string message = packet.GetString("message");

			if(onRename != null) {
				onRename(answer, message);
			}
		}

		static void OnResponseBuyGift(Packet packet) {
			if(onBuyGift != null) {
				onBuyGift(packet.GetInt("gift_id"), packet.GetBool("answer"));
			}
		}

		static void OnResponseRemoveGift(Packet packet) {
			if(onRemoveGift != null) {
				onRemoveGift(packet.GetInt("gift_id"), packet.GetBool("answer"));
			}
		}

		/// <summary>
		/// Starts from a generic error chosen by the answer. On failure it is replaced by one
		/// parsed from the server message, so callers get a specific reason.
		/// </summary>
		static void OnResponseJoinMatch(Packet packet) {
			bool answer = packet.GetBool("answer");
			string message = packet.GetString("message");
			int tableID = packet.GetInt("table_id");
			
			Logger.Log("ClientManager: join table:" + answer + ", tableId:" + tableID + ", msg: " + message);

			EnterTableError error = new EnterTableError(answer ? EnterTableError.Success : EnterTableError.Error);
			
			if (!answer) {
				error = EnterTableError.ParseEnterTableError(message);
			}
			
			// Cleared after the call, so a second reply for the same request is ignored.
			if(onJoinTableFinish != null) {
				onJoinTableFinish(error);
				onJoinTableFinish = null;
			}
		}

		/// <summary>
		/// The message is only logged here. A failure always reaches the caller as the generic
		/// Error, and the table id and name are passed in both cases.
		/// </summary>
		static void OnResponseCreateMatch(Packet packet) {
			bool answer = packet.GetBool("answer");
			string message = packet.GetString("message");
			int tableID = packet.GetInt("table_id");
			string tableName = packet.GetString("table_name");
			
			Logger.Log("ClientManager: create table:" + answer + ", tableId:" + tableID+ ", msg: " + message);

			CreateTableError error = new CreateTableError(answer ? CreateTableError.Success : CreateTableError.Error);
			
			if(onCreateTableFinish != null) {
				onCreateTableFinish(error, tableID, tableName);
				onCreateTableFinish = null;
			}
		}

		static void OnResponseTables(Packet packet) {
			int roomId = packet.GetInt("room_id");
			string tables = packet.GetString("tables");
			
			if(onTables != null) {
				onTables(roomId, tables);
			}
		}

		static void OnResponseLeaders(Packet packet) {
			string leaders = packet.GetString("leaders");

			if(onLeaders != null) {
				onLeaders(leaders);
			}
		}

		static void OnResponseAvatars(Packet packet) {
			string avatars = packet.GetString("avatars");

			if(onAvatars != null) {
				onAvatars(avatars);
			}
		}

		/// <summary>
		/// online is passed with the room list as received, without checks.
		/// </summary>
		static void OnResponseRooms(Packet packet) {
			string rooms = packet.GetString("rooms");
			int online = packet.GetInt("online");

			if(onRooms != null) {
				onRooms(rooms, online);
			}
		}

		static void OnResponseChatTemplates(Packet packet) {
			string templates = packet.GetString("chat_templates");
			Logger.Log("ClientManager: received chat templates: " + templates);

			if(onChatTemplates != null) {
				onChatTemplates(templates);
			}
		}

		static void OnResponseGoods(Packet packet) {
			string goods = packet.GetString("goods");
			Logger.Log("ClientManager: received goods: " + goods);

			if(onGoods != null) {
				onGoods(goods);
			}
		}

        static void OnFriends(Packet packet) {
            string friends = packet.GetString("friends");
            string invitations = packet.GetString("invitations");

            if (onFriends != null) {
                onFriends(friends, invitations);
            }
        }

        /// <summary>
        /// The callback gets the username first and the result second, the reverse of the order the
        /// packet is read in.
        /// </summary>
        static void OnSearchFriends(Packet packet) {
            string result = packet.GetString("result");
            string username = packet.GetString("username");

            if (onSearchFriends != null) {
                onSearchFriends(username, result);
            }
        }
		
		/// <summary>
		/// Builds a Table from the invite with only its id, name, bet and private flag set. Other
		/// fields keep whatever the Table(int) constructor sets.
		/// </summary>
		static void OnInviteToTable(Packet packet) {
			string from = packet.GetString("friend_name");
			int fromID = packet.GetInt("friend_id");
			int tableID = packet.GetInt("table_id");
			string tableName = packet.GetString("table_name");
			long bet = packet.GetLong("bet");
			bool isPrivate = packet.GetBool("is_private");

			var table = new Table(tableID);
			table.tableName = tableName;
			table.bet = bet;
			table.isPrivate = isPrivate;
			
			if(onInviteToTable != null) {
				onInviteToTable(from, fromID, table);
			}
		}

		static void OnFriendUnread(Packet packet) {
			string messages = packet.GetString("messages");
			
			if(onFriendUnread != null) {
				onFriendUnread(messages);
			}
		}

		/// <summary>
		/// Passes the whole packet on, so subscribers read the ad settings keys themselves.
		/// </summary>
		static void OnAdConfig(Packet packet) {
			if(onAdConfig != null) {
				onAdConfig(packet);
			}
		}
		#endregion
	}
}
