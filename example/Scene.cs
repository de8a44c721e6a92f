// The start's scene (host code, not a stand-in): builds in code what the game's Unity scene holds —
// the managers, UIManager with its screens, the pool's prefabs and the fixed-position arrays.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using CALVENEX;
using CALVENEX.Achievements;
using CALVENEX.Chat;
using CALVENEX.Friends;
using CALVENEX.HTTP;
using CALVENEX.Payments;
using CALVENEX.Visual;
using NLPool;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Logger = CALVENEX.Logger;
using Object = UnityEngine.Object;

namespace Example {
	public static class Scene {
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// Pool id 15 is ChatList's template button, 1 (PrefabId.AziPlayer) the seated player.
		public const int ChatTemplateId = 15;

		/// The pool id that each visualizer's prefabId gets (20, 21, ... in the order below); the prefab
		/// registered under it holds the components listed after the visualizer.
		public static readonly Dictionary<Type, int> prefabIds = new Dictionary<Type, int>();
		static readonly Type[][] pooled = {
			new[] { typeof(RoomsVisualizer), typeof(RoomButton) },
			new[] { typeof(TablesVisualizer), typeof(TableButton) },
			new[] { typeof(TopPlayersController), typeof(TopPlayerVisual) },
			new[] { typeof(GiftsVisualizer), typeof(GiftShopItem) },
			new[] { typeof(PlayGiftsVisualizer), typeof(GiftShopItem) },
			new[] { typeof(BonusVisualizer), typeof(SiteItem) },
			new[] { typeof(AvatarsVisualizer), typeof(AchievmentItem) },
			new[] { typeof(InterfaceHandVisualizer), typeof(UICardVisualizer) },
			new[] { typeof(PlayerHandVisualizer), typeof(SpriteRenderer), typeof(CardVisualizer) },
			new[] { typeof(HandVisualizer), typeof(SpriteRenderer), typeof(CardVisualizer) },
			new[] { typeof(CardDealAnimator), typeof(SpriteRenderer), typeof(CardVisualizer) },
			new[] { typeof(PlayUserGiftsVisualizer), typeof(UserGiftItem) },
			new[] { typeof(FriendsUIController), typeof(FriendButton) },
			new[] { typeof(UserGiftsVisualizer), typeof(UserGiftItem) },
			new[] { typeof(AchievmentsVisualizer), typeof(AchievmentItem) },
		};

		public static UIManager ui { get; private set; }

		/// The screens' canvas groups, one per ScreenState.
		public static readonly Dictionary<ScreenState, CanvasGroup> screens = new Dictionary<ScreenState, CanvasGroup>();

		static readonly List<GameObject> roots = new List<GameObject>();

		/// Builds the scene for a player signed in with this id and name: every object is made inactive
		/// and wired first, as a scene file is, then switched on in scene order (Awake, OnEnable); the
		/// first RunFrame runs Start.
		public static UIManager Build(string userId = "player1", string userName = "Player") {
			LocalUser.defaultId = userId;
			LocalUser.defaultUserName = userName;
			roots.Clear();
			screens.Clear();
			prefabIds.Clear();

			// The managers, each on its own object, before the interface that subscribes to them.
			Manager<Logger>();
			Manager<TechManager>();
			Manager<SoundManager>();
			Manager<HTTPWrapper>();
			Manager<AdManager>();
			Manager<Purchaser>();
			Manager<PurchaseManager>();
			Manager<ChatManager>();
			Manager<PlayEventManager>();
			Manager<AziPlayerManager>();
			Manager<AchievmentsManager>();
			Manager<FriendsManager>();
			Manager<InputManager>();
			Set(Manager<AziPlayerPlacement>(), "_dummies", Dummies(8));

			// The interface: UIManager (the scene fill gives it its widgets), its screens and their controllers.
			ui = Manager<UIManager>();
			Transform canvas = ui.transform;
			ScreenObject[] list = new ScreenObject[Enum.GetValues(typeof(ScreenState)).Length];
			foreach (ScreenState s in Enum.GetValues(typeof(ScreenState))) {
				CanvasGroup group = Child<CanvasGroup>(canvas, "Screen " + s);
				screens[s] = group;
				list[(int)s] = new ScreenObject { state = s, group = group };
			}
			Set(ui, "screens", list);
			PlayerUIInfo profile = PlayerInfo(screens[ScreenState.profile].transform);
			Set(ui, "playerInfos", new[] { PlayerInfo(screens[ScreenState.rooms].transform), PlayerInfo(screens[ScreenState.play].transform), profile });
			PlayScreenProfileController tableProfile = Get<PlayScreenProfileController>(ui, "playProfileController");
			tableProfile.transform.SetParent(screens[ScreenState.profile].transform, false);
			Point(tableProfile, "chipsText", profile.chipsText);
			Point(tableProfile, "aziksText", profile.azikiText);
			foreach (string f in new[] { "musicToggle", "soundToggle", "vibroToggle" }) Set(ui, f, new[] { Child<Toggle>(canvas, f) });
			Set(ui, "bonusButtons", new[] { Child<Button>(screens[ScreenState.rooms].transform, "Bonus").gameObject });
			Child<TopPlayersController>(screens[ScreenState.topPlayers].transform, "TopPlayers");
			Transform rooms = screens[ScreenState.rooms].transform;
			Set(ui, "newInviteCircles", new[] { Child<Image>(rooms, "Invites badge").gameObject });
			Set(ui, "newInviteTexts", new[] { Child<Text>(rooms, "Invites count") });
			Set(ui, "newMessageCircles", new[] { Child<Image>(rooms, "Messages badge").gameObject });
			Set(ui, "newMessageTexts", new[] { Child<Text>(rooms, "Messages count") });
			Transform notice = screens[ScreenState.notification].transform;
			Set(ui, "inviteTableButtons", new[] { Child<Button>(notice, "Accept invite").gameObject, Child<Button>(notice, "Decline invite").gameObject });
			Point(Get<ChatList>(ui, "playChatList"), "chat", Get<ChatController>(ui, "chatController"));
			// The chats' tab toggles switch their channel; the rooms' chat has no table tab.
			foreach (string name in new[] { "chat", "chatController" }) {
				ChatController c = Get<ChatController>(ui, name);
				Get<Toggle>(c, "commonToggle").onValueChanged.AddListener(c.OnSwitchCommon);
				Get<Toggle>(c, "tableToggle").onValueChanged.AddListener(c.OnSwitchTable);
				Get<Toggle>(c, "adminToggle").onValueChanged.AddListener(c.OnSwitchAdmin);
			}
			Set(Get<ChatController>(ui, "chat"), "table", false);
			Set(Get<StageMessager>(ui, "messager"), "azi", Child<Image>(canvas, "Azi"));
			Get<RoomsVisualizer>(ui, "roomsVisualizer").onClick.AddListener(ui.OnRoomClick);
			Shop(Get<MainScreenShopController>(ui, "shopController"), Get<PaymentVisualizer>(ui, "paymentVisualizer"));

			// Signs in as soon as it starts: after UIManager, whose Start shows the auth screen.
			Manager<SocialManager>();

			// The pool's prefabs (inactive, as prefab assets are).
			for (int i = 0; i < pooled.Length; i++) {
				prefabIds[pooled[i][0]] = 20 + i;
				Prefab(20 + i, pooled[i][0].Name + " item", pooled[i], 1);
			}
			Prefab(ChatTemplateId, "ChatTemplate", new[] { typeof(Text), typeof(ChatTemplateButton) }, 0);
			GameObject player = Prefab((int)PrefabId.AziPlayer, "AziPlayer", new[] { typeof(AziPlayer) }, 0);
			Point(Child<PlayerVisualizer>(player.transform, "Visual"), "player", player.GetComponent<AziPlayer>());

			foreach (GameObject root in roots) {
				foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true)) {
					if (prefabIds.TryGetValue(b.GetType(), out int id)) Set(b, "prefabId", id);
					FillToggles(b);
					if (b is MultiLanguageTextUI && b.GetComponent<Text>() == null) b.gameObject.AddComponent<Text>();
				}
			}
			foreach (GameObject root in roots) {
				if (root.GetComponent<PoolObject>() == null) root.SetActive(true);
			}
			return ui;
		}

		/// Runs one frame after another (about 30 a second) until the condition holds (false: the time ran
		/// out first); a null condition runs frames for the whole time.
		public static bool RunUntil(Func<bool> condition, float seconds) {
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (condition == null || !condition()) {
				if (DateTime.UtcNow >= end) return false;
				EngineLoop.RunFrame();
				Thread.Sleep(33);
			}
			return true;
		}

		/// The screen that UIManager shows.
		public static ScreenState state { get { return Get<ScreenState>(ui, "_state"); } }

		/// What the current screen shows, in one line (the start prints it whenever it changes).
		public static string Describe() {
			ScreenState s = state;
			string line = "[screen " + s + "]";
			switch (s) {
				case ScreenState.auth:
					return line + " version " + Text(ui, "versionText");
				case ScreenState.rooms:
					PlayerUIInfo p = Get<PlayerUIInfo[]>(ui, "playerInfos")[0];
					line += " " + p.playerNameText.text + ", level " + p.playerLevelText.text + ", chips " + p.chipsText.text + ", aziks " + p.azikiText.text + "; " + Text(ui, "playersOnlineText") + "; rooms:";
					foreach (RoomButton b in Get<List<RoomButton>>(Get<RoomsVisualizer>(ui, "roomsVisualizer"), "spawned")) line += " [" + Text(b, "roomNameText") + " " + Text(b, "betRoomText") + "]";
					return line;
				case ScreenState.tables:
					line += " " + Text(ui, "roomNameText") + "; tables:";
					foreach (TableButton b in Get<List<TableButton>>(Get<TablesVisualizer>(ui, "tablesVisualizer"), "spawned")) line += " [" + Text(b, "tableNameText") + " bet " + Text(b, "betText") + " " + Text(b, "playersText") + "]";
					return line;
				case ScreenState.topPlayers:
					foreach (GameObject go in Get<List<GameObject>>(Object.FindObjectOfType<TopPlayersController>(), "spawned")) {
						TopPlayerVisual v = go.GetComponent<TopPlayerVisual>();
						line += " [" + Text(v, "numberText") + ". " + Text(v, "nameText") + " " + Text(v, "chipsText") + "]";
					}
					return line;
				case ScreenState.notification:
					return line + " " + Text(ui, "notificationText");
				case ScreenState.errorRoom:
					return line + " " + Text(ui, "otherRoomText");
				case ScreenState.error:
					return line + " " + Get<MultiLanguageTextUI>(ui, "errorText").GetComponent<Text>().text;
			}
			return line;
		}

		static string Text(object obj, string field) { return Get<Text>(obj, field).text; }

		/// Reads a (private) serialized field, declared on the object's class or a base class.
		public static T Get<T>(object obj, string field) { return (T)Field(obj.GetType(), field).GetValue(obj); }

		/// Sets a (private) serialized field, as the scene file would.
		public static void Set(object obj, string field, object value) { Field(obj.GetType(), field).SetValue(obj, value); }

		static FieldInfo Field(Type type, string name) {
			for (Type t = type; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.FullName, name);
		}

		/// Points a reference field at the scene's real object and drops the blank one the fill made.
		static void Point(Component owner, string field, Component target) {
			Component blank = Get<Component>(owner, field);
			Set(owner, field, target);
			if (blank == null || blank == target) return;
			blank.gameObject.SetActive(false);
			Object.Destroy(blank.gameObject);
		}

		static GameObject Root(string name) {
			GameObject go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			return go;
		}

		static T Manager<T>() where T : Component { return Root(typeof(T).Name).AddComponent<T>(); }

		static T Child<T>(Transform parent, string name) where T : Component {
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		static GameObject Prefab(int id, string name, Type[] parts, int skip) {
			GameObject go = Root(name);
			go.AddComponent<PoolObject>().id = id;
			for (int i = skip; i < parts.Length; i++) go.AddComponent(parts[i]);
			PoolManager.Register(id, go);
			return go;
		}

		/// The shop: its content (ShopController) follows the tabs' toggles, which MainScreenShopController sets;
		/// the pack buttons, one per store good, each tap PaymentVisualizer.OnClick with its id.
		static void Shop(MainScreenShopController tabs, PaymentVisualizer shop) {
			ShopController content = Get<ShopController>(tabs, "shopController");
			foreach (string toggle in new[] { "chipsToggle", "exchangeToggle" }) {
				Point(content, toggle, Get<Toggle>(tabs, toggle));
				Get<Toggle>(tabs, toggle).onValueChanged.AddListener(on => content.Refresh());
			}
			List<BuyItem> items = new List<BuyItem>();
			foreach (StoreGood good in PaymentParameters.goods) {
				BuyItem item = Child<BuyItem>(shop.transform, "Pack " + good.siteID);
				Set(item, "_id", good.siteID);
				int id = good.siteID;
				Get<BuyItem.ClickEvent>(item, "onClick").AddListener(() => shop.OnClick(id));
				items.Add(item);
			}
			Set(shop, "items", items.ToArray());
		}

		/// One profile panel: name, level, chips, aziks, avatar and games counter.
		static PlayerUIInfo PlayerInfo(Transform parent) {
			return new PlayerUIInfo {
				playerNameText = Child<Text>(parent, "Name"),
				playerLevelText = Child<Text>(parent, "Level"),
				chipsText = Child<Text>(parent, "Chips"),
				azikiText = Child<Text>(parent, "Aziks"),
				playerAvatar = Child<Image>(parent, "Avatar"),
				gamesCounter = Child<PlayerGamesCountVisualizer>(parent, "Games")
			};
		}

		/// The table's seats around an ellipse, seat 0 (the local player) at the bottom.
		static PlayerDummy[] Dummies(int count) {
			PlayerDummy[] seats = new PlayerDummy[count];
			for (int i = 0; i < count; i++) {
				double a = -Math.PI / 2 + 2 * Math.PI * i / count;
				float x = (float)Math.Cos(a) * 6f, y = (float)Math.Sin(a) * 3.5f;
				Func<float, Vector2> at = k => new Vector2(x * k, y * k);
				seats[i] = new PlayerDummy {
					playerPos = at(1f), betPos = at(0.7f), handPos = at(0.85f), handRot = (float)(a * 180 / Math.PI) + 90f,
					bribeOnePos = at(0.6f), bribeTwoPos = at(0.55f), messageSide = x > 0 ? HorizontalSide.left : HorizontalSide.right
				};
			}
			return seats;
		}

		/// Gives each entry of a widget's toggles array (PlayersCountSelectionWidget, CardSelectionWidget) its toggle.
		static void FillToggles(MonoBehaviour widget) {
			FieldInfo f = widget.GetType().GetField("toggles", All);
			if (f == null || !(f.GetValue(widget) is Array a) || !a.GetType().GetElementType().IsValueType) return;
			FieldInfo toggle = a.GetType().GetElementType().GetField("toggle");
			for (int i = 0; i < a.Length; i++) {
				object entry = a.GetValue(i);
				if (toggle.GetValue(entry) != null) continue;
				toggle.SetValue(entry, Child<Toggle>(widget.transform, "Toggle " + i));
				a.SetValue(entry, i);
			}
		}
	}
}
