using System;
using System.Collections.Generic;
using System.Linq;
using CALVENEX.Networking;

namespace CALVENEX {
	/// <summary>
	/// The client's centre: signs in through ClientManager and keeps what the server tells about
	/// the player (profile, table, rooms, leaders, goods), raising an event when one of them
	/// changes. Every handler runs on the main thread, from ClientManager's cycles.
	/// </summary>
	public static class CoreManager {

		/// <summary>
		/// Label of the loading text; the game's strings have one loading text for every stage.
		/// </summary>
		const int loadingLabel = 9;

		public static Profile profile = new Profile();
		public static Table table = new Table();
		public static List<Room> rooms = new List<Room>();
		public static List<TopPlayer> topPlayers = new List<TopPlayer>();
		public static List<GoodInfo> goods = new List<GoodInfo>();
		public static int selectedRoom;
		public static int onlineCount;
		public static string banReason = string.Empty;
		public static long unbanTime;

		public static bool inAccount { get; private set; }
		public static bool inTable { get; private set; }

		public static Action onAccount;
		public static Action onTable;
		public static Action onTableChanged;
		public static Action onProfileChanged;
		public static Action onRoomsChanged;
		public static Action<List<Table>> onTablesChanged;
		public static Action onTopPlayersChanged;
		public static Action onGoodsChanged;
		public static Action onOnlineCount;
		public static Action onReconnect;
		public static Action onLoadingStage;
		public static Action<float> onAuthProgress;

		static LoadingAction _loadStage = LoadingAction.connectToMaster;
		public static LoadingAction loadStage {
			get {
				return _loadStage;
			}
			set {
				_loadStage = value;
				onLoadingStage?.Invoke();
			}
		}

		public static int loadStageStr {
			get {
				return loadingLabel;
			}
		}

		/// <summary>
		/// The player's place among the leaders, 0 when not among them.
		/// </summary>
		public static int top {
			get {
				return IsTop(profile.id);
			}
		}

		/// <summary>
		/// Server's unix time minus this machine's, taken from the last profile.
		/// </summary>
		static long timeOffset = 0;
		static Delayer profileRefresh;

		static CoreManager() {
			ClientManager.onStatus += ReadProfile;
			ClientManager.onRooms += OnRooms;
			ClientManager.onTables += OnTables;
			ClientManager.onLeaders += OnLeaders;
			ClientManager.onGoods += OnGoods;
		}

		#region account
		/// <summary>
		/// Connects (trying up to tries times) and signs in with the platform's account. onFinish
		/// gets a success AuthError, or the reason and the server's message.
		/// </summary>
		public static void Auth(Action<AuthError, string> onFinish, int tries) {
			loadStage = LoadingAction.connectToMaster;
			onAuthProgress?.Invoke(0);

			ClientManager.Connect(delegate(bool success, string error) {
				if (!success) {
					Logger.Log("CoreManager: cannot connect to server: " + error);
					if (tries > 1) {
						Auth(onFinish, tries - 1);
					} else {
						onFinish?.Invoke(AuthError.ParseAuthError(error), error);
					}
					return;
				}

				loadStage = LoadingAction.auth;
				onAuthProgress?.Invoke(0.5f);

				ClientManager.Auth(ClientManager.AuthPacket(false), delegate(Packet answer) { OnAuth(answer, onFinish); });
			});
		}

		static void OnAuth(Packet packet, Action<AuthError, string> onFinish) {
			string message = packet.GetString("message");

			if (!packet.GetBool("answer")) {
				Logger.Log("CoreManager: auth refused: " + message);
				banReason = packet.GetString("ban_reason");
				unbanTime = packet.GetLong("unban_time");
				ClientManager.autoReconnect = false;
				ClientManager.Disconnect("auth refused");
				onFinish?.Invoke(AuthError.ParseAuthError(message), message);
				return;
			}

			ClientManager.autoReconnect = true;
			ReadProfile(packet);
			onAuthProgress?.Invoke(1);
			Logger.Log("CoreManager: signed in as " + profile.idLog);

			inAccount = true;
			onAccount?.Invoke();

			ClientManager.GetGoods();
			ClientManager.GetLeaders();
			ClientManager.GetChatTemplates();
			if (profileRefresh == null) {
				profileRefresh = Delayer.Cycle(ServiceParameters.refreshProfilePeriod, RefreshProfile);
			}

			onFinish?.Invoke(new AuthError(ErrorBase.Success), message);
		}

		/// <summary>
		/// The answer to the auth that ClientManager sends after reconnecting.
		/// </summary>
		public static void OnReconnect(Packet packet) {
			// A reconnect before any sign-in has nothing to restore.
			if (!inAccount) {
				return;
			}

			if (packet.GetBool("answer")) {
				Logger.Log("CoreManager: reconnected.");
				ReadProfile(packet);
				onReconnect?.Invoke();
			} else {
				Logger.Log("CoreManager: reconnect refused: " + packet.GetString("message"));
				SignOut("reconnect refused");
			}
		}

		public static void OnFailReconnect() {
			Logger.Log("CoreManager: cannot reconnect, signing out.");
			SignOut("reconnect failed");
		}

		/// <summary>
		/// Leaves the table when at one, otherwise signs out and closes the connection.
		/// </summary>
		public static void Leave(string reason) {
			Logger.Log("CoreManager: leave: " + reason);

			if (inTable) {
				Packet packet = new Packet(NetworkProtocol.RequestRemoveFromMatch, "user_id", profile.id);
				packet.Set("table_id", table.id);
				ClientManager.Send(packet);
				SetTable(null);
				UpdateProfile();
			} else {
				SignOut(reason);
			}
		}

		static void SignOut(string reason) {
			ClientManager.autoReconnect = false;
			ClientManager.Disconnect(reason);

			if (inTable) {
				SetTable(null);
			}

			if (inAccount) {
				profile.Reset();
				inAccount = false;
				onAccount?.Invoke();
			}
		}

		public static void UpdateProfile() {
			ClientManager.RequestStatus(profile.id);
		}

		static void RefreshProfile() {
			if (inAccount && ClientManager.connected) {
				UpdateProfile();
				ClientManager.GetLeaders();
			}
		}

		/// <summary>
		/// Reads the profile fields of an auth or status answer.
		/// </summary>
		static void ReadProfile(Packet packet) {
			profile.id = packet.GetInt("user_id");
			profile.userName = packet.GetString("username");
			profile.chips = packet.GetLong("chips");
			profile.aziks = packet.GetLong("aziks");
			profile.level = packet.GetInt("level");
			profile.experience = packet.GetLong("experience");
			profile.leftExperience = packet.GetLong("left_experience");
			profile.gamesCount = packet.GetLong("games_count");
			profile.winnerCount = packet.GetLong("winner_count");
			profile.avatar = packet.GetString("avatar");
			profile.email = packet.GetString("email");
			profile.dayMessage = packet.GetString("day_message");
			profile.blockAds = packet.GetBool("block_ads");
			profile.chatUnbanTime = packet.GetLong("chat_unban_time");

			long serverTime = packet.GetLong("server_time");
			if (serverTime > 0) {
				timeOffset = serverTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}

			SetOnline(packet.GetInt("online"));
			onProfileChanged?.Invoke();
		}
		#endregion

		#region tables
		public static void EnterToTable(Table value, Action<EnterTableError> onFinish) {
			loadStage = LoadingAction.connectToGame;

			ClientManager.JoinTable(value.id, value.password, delegate(EnterTableError error) {
				onFinish?.Invoke(error);
				if (error.Value == ErrorBase.Success) {
					SetTable(value);
				}
			});
		}

		public static void AcceptInviteToTable(Table value, Action<EnterTableError> onFinish) {
			EnterToTable(value, onFinish);
		}

		/// <summary>
		/// The server seats the creator at the new table, so success means being at it.
		/// </summary>
		public static void CreateTable(Table value, Action<CreateTableError> onFinish) {
			loadStage = LoadingAction.connectToGame;

			ClientManager.CreateTable(value, delegate(CreateTableError error, int id, string name) {
				onFinish?.Invoke(error);
				if (error.Value == ErrorBase.Success) {
					value.id = id;
					value.tableName = name;
					value.userId = profile.id;
					SetTable(value);
				}
			});
		}

		static void SetTable(Table value) {
			inTable = value != null;
			table = value ?? new Table();
			if (!inTable) {
				AziPlayer.DestroyAll();
			}
			onTableChanged?.Invoke();
			onTable?.Invoke();
		}

		/// <summary>
		/// 0 when the player's chips cover the bet; otherwise 1, with betMod the chips needed.
		/// </summary>
		public static int CanEnterToRoom(long bet, out long betMod) {
			betMod = bet;
			return profile.chips < bet ? 1 : 0;
		}
		#endregion

		#region lists
		public static void RefreshRooms() {
			ClientManager.GetRooms();
		}

		public static void RefreshTables(int roomId) {
			ClientManager.GetTables(roomId);
		}

		static void OnRooms(string json, int online) {
			List<Room> list;
			if (AziJsonParser.ParseRooms(json, out list)) {
				rooms = list;
				onRoomsChanged?.Invoke();
			}
			SetOnline(online);
		}

		/// <summary>
		/// Answers for another room than the selected one come late and are dropped.
		/// </summary>
		static void OnTables(int roomId, string json) {
			List<Table> list;
			if (roomId == selectedRoom && AziJsonParser.ParseTables(json, out list)) {
				onTablesChanged?.Invoke(list);
			}
		}

		static void OnLeaders(string json) {
			List<TopPlayer> list;
			if (AziJsonParser.ParseTopPlayers(json, out list)) {
				topPlayers = list;
				onTopPlayersChanged?.Invoke();
			}
		}

		static void OnGoods(string json) {
			List<GoodInfo> list;
			if (AziJsonParser.ParseGoods(json, out list)) {
				goods = list;
				onGoodsChanged?.Invoke();
			}
		}

		static void SetOnline(int count) {
			onlineCount = count;
			onOnlineCount?.Invoke();
		}

		/// <summary>
		/// The place of the player with this id among the leaders, 0 when not among them.
		/// </summary>
		public static int IsTop(int id) {
			TopPlayer player = topPlayers.Find(x => x.id == id);
			return player != null ? player.number : 0;
		}

		/// <summary>
		/// The largest bonus modifier of the goods, 1 when there are none.
		/// </summary>
		public static int MaxModifier() {
			return goods.Count > 0 ? goods.Max(x => x.modifier) : 1;
		}
		#endregion

		#region time
		/// <summary>
		/// Unix seconds on the server's clock.
		/// </summary>
		public static long GetUnixTime() {
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + timeOffset;
		}

		/// <summary>
		/// Local date and time of a unix time on the server's clock.
		/// </summary>
		public static DateTime UnixToDateTime(long unix) {
			return DateTimeOffset.FromUnixTimeSeconds(unix - timeOffset).LocalDateTime;
		}
		#endregion
	}
}
