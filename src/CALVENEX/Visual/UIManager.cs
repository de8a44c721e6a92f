/*
 * Runs the game's screen flow from one scene object. Each ScreenState maps to a CanvasGroup in the
 * screens array, and SetState hides the old group, records navigation history and runs the setup
 * for the new screen. OnEnable subscribes to events from the core, client, friends, payment and
 * in-table play managers and turns them into screen changes, queued notices or widget refreshes.
 * Notices wait in notifyQueue and NextNotify shows them one at a time over the current screen,
 * falling back to history when the queue is empty. Game buttons forward commands to the local
 * AziPlayer only when one exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALVENEX.Achievements;
using CALVENEX.AssetSystem;
using CALVENEX.Chat;
using CALVENEX.Friends;
using CALVENEX.Networking;
using NLExtensions;
using SimpleLocalizator;
using SLF;
using UnityEngine;
using UnityEngine.UI;
using StringExtensions = NLExtensions.StringExtensions;

namespace CALVENEX.Visual
{
    /// <summary>
    /// Scene singleton whose instance is assigned in Start, so the static helpers ShowNotify and
    /// GetPotPos check it for null, and OpenProfile needs Start to have run.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key under which RefreshPlayerPrefs stores the PC id field's text; Start
        /// reads it back into the field.
        /// </summary>
        private const string gIdKey = "gIdRemember";
        /// <summary>
        /// PlayerPrefs key for the chosen language, holding the Language enum's ToString() value,
        /// which InitLang compares with "english" and "russian".
        /// </summary>
        private const string langKey = "language";

        /// <summary>
        /// Store pages that OnLogin opens when auth fails with chipsLess on a mobile platform;
        /// TechManager.platformStr equal to "IOS" picks appleUrl, and any other value picks
        /// googleUrl.
        /// </summary>
        private const string googleUrl = "https://play.google.com/store/apps/details?id=com.mimebex.aziworldclub";
        private const string appleUrl = "https://itunes.apple.com/us/app/%D0%B0%D0%B7%D0%B8-%D0%BA%D0%B0%D1%80%D1%82%D0%BE%D1%87%D0%BD%D0%B0%D1%8F-%D0%B8%D0%B3%D1%80%D0%B0/id1206308910";

        /// <summary>
        /// Seconds that HideErrorPc waits before fading out the PC entry output label.
        /// </summary>
        private const float errorHideDelay = 10f;

        #region Public members

        /// <summary>
        /// Assigned in Start, not Awake, so code that runs earlier sees null here.
        /// </summary>
        public static UIManager instance { get; private set; }

        /// <summary>
        /// Pairs each ScreenState with its CanvasGroup; GetStateCanvasGroup returns the first
        /// matching entry, and null for a state that has none.
        /// </summary>
        [SerializeField] private ScreenObject[] screens;

        /// <summary>
        /// Switched on or off together by UpdateShopObjects, which Start calls with the negation of
        /// DebugParameters.disableShop.
        /// </summary>
        [SerializeField] private GameObject[] shopObjects;

        #region Screens

        #region Loading

        [SerializeField] [Header("References")] private GameObject blackBackground;

        [SerializeField] private GameObject mainBackground;

        [SerializeField] private ChipsLoadBar loadBar;

        [SerializeField] private Text versionText;

        [SerializeField] private MultiLanguageTextUI loadingTipText;

        [SerializeField] private Text notificationText;

        [SerializeField] private GameObject notifyOkButton;

        /// <summary>
        /// Shown only while the displayed notice is a table invite; for those notices NextNotify
        /// hides notifyOkButton, so the answer goes through AnswerTableInvite.
        /// </summary>
        [SerializeField] private GameObject[] inviteTableButtons;

        /// <summary>
        /// NextNotify turns this on only for daily notices.
        /// </summary>
        [SerializeField] private GameObject notifyChips;

        /// <summary>
        /// Text of the error screen; each caller sets labelID to a language string id before it
        /// switches to ScreenState.error.
        /// </summary>
        [SerializeField] private MultiLanguageTextUI errorText;

        [SerializeField] private MultiLanguageTextUI loadingStageText;

        /// <summary>
        /// Both language toggles are detached from langToggleGroup while InitLang sets their
        /// initial values, and their change handlers do nothing until initLang is true.
        /// </summary>
        [SerializeField] private Toggle rusToggle;

        [SerializeField] private Toggle engToggle;

        [SerializeField] private ToggleGroup langToggleGroup;

        [SerializeField] private InputField pcGIdField;

        [SerializeField] private Text pcEnterOutputLabel;

        #endregion

        #region Rooms

        [SerializeField] [Space] private GameObject chatButton;

        [SerializeField] private MainScreenProfileController profileController;

        [SerializeField] private PlayScreenProfileController playProfileController;

        [SerializeField] private PlayerUIInfo[] playerInfos;

        [SerializeField] private RoomsVisualizer roomsVisualizer;

        [SerializeField] private TablesVisualizer tablesVisualizer;

        [SerializeField] private TableCreateController tableCreator;

        [SerializeField] private MainScreenShopController shopController;

        #endregion

        #region Setting

        [SerializeField] private Text roomNameText;

        /// <summary>
        /// The setting toggles are arrays because the same setting appears in several places; the
        /// Switch methods set every copy to the new value.
        /// </summary>
        [SerializeField] private Toggle[] soundToggle;

        [SerializeField] private Toggle[] musicToggle;

        [SerializeField] private Toggle[] vibroToggle;

        #endregion

        #region Chat

        [SerializeField] private GameObject chatGroup;

        [SerializeField] private ChatController chat;

        #endregion

        #region Shop

        [SerializeField] private Payments.PaymentVisualizer paymentVisualizer;

        #endregion

        #region Error room

        [SerializeField] private Text otherRoomText;

        #endregion

        #region Exhange

        [SerializeField] private ExchangeVisualizer exchangeVisualizer;

        #endregion

        #region Table password

        [SerializeField] private InputField tablePasswordField;

        #endregion

        #region ChangeName

        [SerializeField] private InputField newLoginField;

        #endregion

        #region Day message

        [SerializeField] private Text dayMessageText;

        #endregion

        #region Payment modifier

        [SerializeField] private Text[] paymentModTexts;

        #endregion

        #region Bonus

        /// <summary>
        /// Shown or hidden together from bonusVisualizer.hasBonus by OnBonusAvailable.
        /// </summary>
        [SerializeField] private GameObject[] bonusButtons;

        [SerializeField] private BonusVisualizer bonusVisualizer;

        [SerializeField] private Text playersOnlineText;

        #endregion

        #region Message alert

        /// <summary>
        /// OnUnread and OnInvitations drive these badges: circles appear when the count is above
        /// zero, and the texts show the count itself.
        /// </summary>
        [SerializeField] private GameObject[] newMessageCircles;

        [SerializeField] private GameObject[] newInviteCircles;

        [SerializeField] private Text[] newMessageTexts;

        [SerializeField] private Text[] newInviteTexts;

        #endregion

        #region Friends

        [SerializeField] private FriendsUIController friendsController;

        #endregion

        #region Email

        [SerializeField] private InputField emailInputField;

        #endregion

        #endregion

        #region Play

        #region References

        [SerializeField] [Space] private TextMesh tableLabelName;

        /// <summary>
        /// Its step is set to the table bet in SetPlayDefaults, and its minimum is recomputed by
        /// OnMinBetChanged; Turn and Raise send its intValue.
        /// </summary>
        [SerializeField] private IntSlider betSlider;

        [SerializeField] private InterfaceHandVisualizer handVisualizer;

        [SerializeField] private UIBribeSlider bribeSlider;

        [SerializeField] private StageMessager messager;

        [SerializeField] private CardVisualizer trumpVisualizer;

        [SerializeField] private BetVisualizer potVisualizer;

        [SerializeField] private HandVisualizer tableDeckVisualizer;

        [SerializeField] private ChatController chatController;

        [SerializeField] private ChatList playChatList;

        [SerializeField] private CardDealAnimator dealAnimator;

        /// <summary>
        /// GetPotPos exposes the world position of this transform to other code.
        /// </summary>
        [SerializeField] private Transform potChip;

        #endregion

        #region Button references

        [SerializeField] [Header("Button references")] private GameObject darkButtons;

        [SerializeField] private GameObject tradeButtons;

        [SerializeField] private GameObject joinButtons;

        [SerializeField] private GameObject callButtonCanvas;

        /// <summary>
        /// RefreshButtons sets the interactable flag of these buttons by comparing the profile's
        /// chips with minBet, halfPot and the local player's bet.
        /// </summary>
        [Header("Button references for borders")] [SerializeField]
        private Button turnButton;

        [SerializeField] private Button raiseButton;

        [SerializeField] private Button callButton;

        [SerializeField] private Button joinButton;

        #endregion

        #endregion

        /// <summary>
        /// Seconds between RefreshTables requests while the tables screen is shown.
        /// </summary>
        [SerializeField] [Header("Settings")] private float refreshTablesPeriod = 5f;

        /// <summary>
        /// Alpha given to the screen left under an overlay (exit, notification, email, password,
        /// errorRoom, changeName), and to the shop group while a purchase runs.
        /// </summary>
        [SerializeField] private float screenDarkAlpha = 0.9f;

        /// <summary>
        /// Raised at the end of each switch that SetState completes, with the new state.
        /// </summary>
        public static Action<ScreenState> onStateChanged;

        /// <summary>
        /// Raised by OnTableClickCollider for any subscriber.
        /// </summary>
        public static Action onTableClick;

        #endregion

        #region Private members

        #region Play

        /// <summary>
        /// Time.time of the last vibration, so OnTurn vibrates at most once every 0.3 seconds.
        /// </summary>
        private float lastVibro;

        /// <summary>
        /// SetPlayDefaults resets minBet, halfPot, activeTurn and step to zero or false on every
        /// table entry.
        /// </summary>
        private long minBet;
        /// <summary>
        /// Pot value captured when the stage becomes join; RefreshButtons enables the join button
        /// only when the profile has at least this many chips.
        /// </summary>
        private long halfPot;
        private bool activeTurn;
        private int step;

        #region Joined

        /// <summary>
        /// Set by Leave, so the disconnect that follows leaves the table quietly instead of showing
        /// an error.
        /// </summary>
        private bool disconnectRequest;
        /// <summary>
        /// Set when a table disconnect shows the error screen, so that Back on that screen leaves
        /// the table.
        /// </summary>
        private bool disconnect;

        #endregion

        #endregion

        #region Rooms

        /// <summary>
        /// Set to false when a purchase starts and to true when its callback reports success.
        /// </summary>
        private bool successTransaction;
        /// <summary>
        /// Table picked on the tables screen, kept while the password screen is open, and read by
        /// OnTablePasswordEnterClick.
        /// </summary>
        private Table clickTable;

        #endregion

        /// <summary>
        /// Last game stage, taken from a full table snapshot or from a stage event; card clicks and
        /// the button layout depend on it.
        /// </summary>
        private GameState gameState;

        /// <summary>
        /// Notices waiting to be shown, in arrival order; SetPlayDefaults and Start clear it.
        /// </summary>
        private Queue<Notify> notifyQueue = new Queue<Notify>();
        /// <summary>
        /// Notice now on screen; NextNotify clears it before taking the next one, so it is null
        /// once the queue runs dry.
        /// </summary>
        private Notify currentNotify;

        private Room selectedRoom;
        /// <summary>
        /// The most recent screens, newest last, at most five entries, with no consecutive
        /// duplicates and no overlays; Back and NextNotify walk it through SetStateFromHistory.
        /// </summary>
        private List<ScreenState> stateHistory = new List<ScreenState>();

        /// <summary>
        /// True while an auth request is pending, which keeps EnterGameService, OnStartEnter and
        /// AuthGameService from starting a second one. Setting it to true also switches to loading
        /// and resets the bar to zero.
        /// </summary>
        private bool enterOnProcess
        {
            get { return _enterOnProcess; }
            set
            {
                _enterOnProcess = value;
                if (value)
                {
                    SetState(ScreenState.loading);
                    loadBar.progress = 0f;
                }
            }
        }

        private bool _enterOnProcess;

        /// <summary>
        /// Table of the invite being accepted; while it is non-null, OnTablePasswordEnterClick
        /// takes the invite path instead of using clickTable.
        /// </summary>
        private Table tableToInvite;

        /// <summary>
        /// The tables of the invites received, by table id, so each invite notice answers for its own.
        /// </summary>
        private readonly Dictionary<int, Table> inviteTables = new Dictionary<int, Table>();

        /// <summary>
        /// Accepts only tables or rooms; any other value is ignored, so the last accepted screen is
        /// kept.
        /// </summary>
        public ScreenState stateBeforeProfile
        {
            get { return _stateBeforeProfile; }
            set
            {
                if (value == ScreenState.tables || value == ScreenState.rooms)
                {
                    _stateBeforeProfile = value;
                }
            }
        }

        private ScreenState _stateBeforeProfile = ScreenState.rooms;

        /// <summary>
        /// False until InitLang has finished, so that toggle callbacks fired while it sets the
        /// toggles do not overwrite the saved language.
        /// </summary>
        private bool initLang;

        private Coroutine hideErrorCoroutine;

        private Coroutine refreshTablesCoroutine;

        /// <summary>
        /// Screen that lies under an overlay. The setter ignores overlays and transient states, so
        /// it keeps the last full screen. For example, going rooms, then notification, then error
        /// leaves it at rooms, because notification is rejected.
        /// </summary>
        private ScreenState oldState
        {
            get { return _oldState; }
            set
            {
                if (value != ScreenState.error && value != ScreenState.notification &&
                    value != ScreenState.errorRoom && value != ScreenState.changeName && value != ScreenState.email &&
                    value != ScreenState.loading && value != ScreenState.exit && value != ScreenState.passwordEnter)
                {
                    _oldState = value;
                }
            }
        }

        private ScreenState _oldState;

        /// <summary>
        /// Read-only view of _state; only SetState writes the field, which is serialized so the
        /// current screen appears in the inspector.
        /// </summary>
        private ScreenState state
        {
            get { return _state; }
        }

        [SerializeField] private ScreenState _state;

        #endregion

        #region Methods

        #region Main

        #region Visual

        /// <summary>
        /// Switches screens. If notices are waiting, the target is a full screen, and the current
        /// screen is not auth, loading or siteAuth, the next notice is shown instead and the
        /// requested screen is dropped. Otherwise the old group is hidden, history is updated, the
        /// target gets its per-state setup, and listeners are told of the change.
        /// </summary>
        private void SetState(ScreenState value, bool back = false)
        {
            // The table refresh cycle belongs to the tables screen only, so every switch stops it,
            // and the tables case below starts a new one.
            if (refreshTablesCoroutine != null)
            {
                StopCoroutine(refreshTablesCoroutine);
            }

            // Example: a notice queued while the error screen was up; Back there asks for the
            // rooms screen, and this branch shows the notice instead, leaving the rooms screen to
            // NextNotify once the queue is empty.
            if (notifyQueue.Count > 0 && value != ScreenState.error && value != ScreenState.notification &&
                value != ScreenState.errorRoom
                && value != ScreenState.createTable && value != ScreenState.changeName && value != ScreenState.email &&
                value != ScreenState.loading && value != ScreenState.changeName && value != ScreenState.exit &&
                value != ScreenState.passwordEnter
                && state != ScreenState.auth && state != ScreenState.loading && state != ScreenState.siteAuth)
            {
                NextNotify();
            }
            else
            {
                // Recorded before _state changes; the setter drops overlay states, so the dimmed
                // screen below is always the last full screen.
                oldState = _state;

                // The current group is hidden first and then every group, so only the target is
                // switched on below.
                GetStateCanvasGroup(state).Switch(false);
                SwitchOffAllCanvasGroups();
                _state = value;
                // A back navigation pops the newest history entry, the screen left, but not the
                // screen returned to (as from an overlay), and the default screen is never popped.
                // This leaves a fallback entry at the bottom of the history.
                if (back)
                {
                    if (stateHistory.Count > 0 && stateHistory[stateHistory.Count - 1] != GetDefaultState()
                        && stateHistory[stateHistory.Count - 1] != value)
                    {
                        stateHistory.RemoveAt(stateHistory.Count - 1);
                    }
                }
                else
                {
                    AddToHistory();
                }

                // Runs only when the state is set in the editor outside play mode, keeping both
                // backgrounds in step with whether the play screen is chosen.
                if (Application.isEditor && !Application.isPlaying)
                {
                    blackBackground.SetActive(state != ScreenState.play);
                    mainBackground.SetActive(state != ScreenState.play);
                }

                switch (value)
                {
                    // Shows the cached rooms at once and then asks for fresh ones; RefreshRooms
                    // draws them when onRoomsChanged fires.
                    case ScreenState.rooms:
                        RefreshAvatar();
                        roomsVisualizer.SetRooms(CoreManager.rooms);
                        CoreManager.RefreshRooms();
                        break;
                    case ScreenState.exit:
                        // Each overlay case sets the alpha of the group named by oldState, which
                        // the assignment above has already pointed at the screen underneath.
                        GetStateCanvasGroup(oldState).alpha = screenDarkAlpha;
                        break;
                    case ScreenState.loading:
                        loadBar.progress = 0f;
                        break;
                    case ScreenState.tables:
                        RefreshAvatar();
                        // selectedRoom has to be set before this switch, as OnRoomClick does; the
                        // list is cleared first and filled by RefreshTables as the cycle delivers
                        // results.
                        roomNameText.text = selectedRoom.name(LanguageManager.currentLanguage);
                        tablesVisualizer.SetTables(null, true);
                        refreshTablesCoroutine = StartCoroutine(RefreshTablesCycle());
                        break;
                    case ScreenState.profile:
                        RefreshAvatar();
                        profileController.Open(null, true, true, true);
                        break;
                    case ScreenState.notification:
                        GetStateCanvasGroup(oldState).alpha = screenDarkAlpha;
                        break;
                    case ScreenState.email:
                        GetStateCanvasGroup(oldState).alpha = screenDarkAlpha;
                        break;
                    case ScreenState.passwordEnter:
                        GetStateCanvasGroup(oldState).alpha = screenDarkAlpha;
                        break;
                    case ScreenState.shop:
                        break;
                    case ScreenState.topPlayers:
                        break;
                    case ScreenState.errorRoom:
                        GetStateCanvasGroup(oldState).alpha = screenDarkAlpha;
                        break;
                    case ScreenState.changeName:
                        GetStateCanvasGroup(oldState).alpha = screenDarkAlpha;
                        // The field is prefilled with the current name, so ChangeName sees no
                        // change and simply goes back if the user submits it untouched.
                        newLoginField.text = CoreManager.profile.userName;
                        break;
                }

                GetStateCanvasGroup(state).Switch(true);
                // The chat group is only available on the rooms and tables screens.
                chatGroup.SetActive(state == ScreenState.rooms || state == ScreenState.tables);
                // Refreshes the profile widgets and avatar on every completed switch.
                OnProfileRefresh();
                if (onStateChanged != null)
                {
                    onStateChanged(state);
                }

                if (state == ScreenState.friends)
                {
                    // Called after the listeners, once the friends group is visible.
                    friendsController.OnOpen();
                }
            }
        }

        /// <summary>
        /// Handles the invite buttons on a notice. Accepting only counts while the shown notice is
        /// a table invite, whose table is remembered. Private tables first ask for the
        /// password, and the password screen then calls EnterInviteTable. Declining, or any other
        /// case, drops the remembered table and goes back.
        /// </summary>
        public void AnswerTableInvite(bool accept)
        {
            if (currentNotify != null && currentNotify.type == NotifyType.inviteToTable)
            {
                // TryGetValue sets tableToInvite to null when the shown invite's id is not stored,
                // so the accept branch below falls through to declining.
                inviteTables.TryGetValue(currentNotify.tableId, out tableToInvite);
            }

            if (accept && tableToInvite != null && currentNotify.type == NotifyType.inviteToTable)
            {
                if (tableToInvite.isPrivate)
                {
                    SetState(ScreenState.passwordEnter);
                }
                else
                {
                    EnterInviteTable();
                }
            }
            else
            {
                tableToInvite = null;
                Back();
            }
        }

        /// <summary>
        /// Joins the remembered invite table. CanEnterToRoom checks the table's bet against the
        /// player's chips and reports betMod: 0 allows entry, a positive result becomes a notice
        /// and a negative one opens the errorRoom screen, each quoting betMod.
        /// DebugParameters.ignoreChipsLimit skips the check.
        /// </summary>
        private void EnterInviteTable()
        {
            var betMod = 0L;
            var error = CoreManager.CanEnterToRoom(tableToInvite.bet, out betMod);
            if (error == 0 || DebugParameters.ignoreChipsLimit)
            {
                // The callback maps each EnterTableError to a language string id for the error
                // screen; on success the loading screen stays up until the table event arrives.
                CoreManager.AcceptInviteToTable(tableToInvite, delegate(EnterTableError result)
                {
                    if (result != EnterTableError.none)
                    {
                        var stringID = 0;
                        switch (result)
                        {
                            case EnterTableError.notEnoughChips:
                                stringID = 59;
                                break;
                            case EnterTableError.passwordError:
                                stringID = 26;
                                break;
                            case EnterTableError.alreadyInGame:
                                stringID = 62;
                                break;
                            case EnterTableError.banned:
                                stringID = 115;
                                break;
                            case EnterTableError.minorVersion:
                                stringID = 104;
                                break;
                            default:
                                stringID = 61;
                                break;
                        }

                        errorText.labelID = stringID;
                        SetState(ScreenState.error);
                    }
                    else
                    {
                        SetState(ScreenState.loading);
                    }
                });
            }
            else
            {
                if (error > 0)
                {
                    // The "1" in the localized text is replaced by betMod as formatted by
                    // LongToStr.
                    var message = LanguageManager.GetString(253).Replace("1", betMod.LongToStr());
                    // Taken before AddNotify, which skips showing the notice while the
                    // notification screen is up.
                    var onNotice = state == ScreenState.notification;
                    AddNotify(message);
                    // AddNotify shows this notice itself, unless the invite notice is still on
                    // screen; then this call shows it.
                    if (onNotice)
                    {
                        NextNotify();
                    }
                }
                else
                {
                    if (error < 0)
                    {
                        otherRoomText.text = LanguageManager.GetString(252) + betMod.LongToStr() + ".";
                        SetState(ScreenState.errorRoom);
                    }
                }
            }

            // The invite is answered, so a later password entry goes to the table clicked then.
            tableToInvite = null;
        }

        /// <summary>
        /// Pulls the player back to the play screen from any other screen, only while signed in, at
        /// a table and connected, with a throttled vibration when the vibro preference is 1. The
        /// play and error screens are left as they are, and so is the notification screen while no
        /// notice is current or the current one is a reconnect notice.
        /// </summary>
        public void OnTurn()
        {
            if (CoreManager.inAccount && CoreManager.inTable && ClientManager.connected)
            {
                if (Time.time - lastVibro > 0.3f)
                {
                    lastVibro = Time.time;
                    if (PlayerPrefs.GetInt("vibro") == 1)
                    {
                        Handheld.Vibrate();
                    }
                }

                // Closes the in-game chat list before anything else, even if no switch follows.
                playChatList.Hide();
                chatController.opened = false;

                if (state == ScreenState.play || state == ScreenState.error)
                {
                    return;
                }

                if (state == ScreenState.notification &&
                    (currentNotify == null || currentNotify.type == NotifyType.reconnect))
                {
                    return;
                }

                SetState(ScreenState.play);
            }
        }

        /// <summary>
        /// Relies on instance being set; it fills the play-screen profile controller first, so its
        /// data is ready when SetState runs the profile setup.
        /// </summary>
        public static void OpenProfile(AziPlayer player, bool local, bool enableShop, bool firstUser)
        {
            instance.playProfileController.Open(player, local, enableShop, firstUser);
            instance.SetState(ScreenState.profile);
        }

        /// <summary>
        /// Acts only once initLang is set, only when the toggle turned on and only if the language
        /// actually changes; the new language is saved under langKey.
        /// </summary>
        public void OnRusToggleChanged()
        {
            if (initLang && rusToggle.isOn && LanguageManager.currentLanguage != Language.russian)
            {
                LanguageManager.currentLanguage = Language.russian;
                PlayerPrefs.SetString(langKey, LanguageManager.currentLanguage.ToString());
                Logger.Log("UIManager: user changed language to russian.");
            }
        }

        public void OnEngToggleChanged()
        {
            if (initLang && engToggle.isOn && LanguageManager.currentLanguage != Language.english)
            {
                LanguageManager.currentLanguage = Language.english;
                PlayerPrefs.SetString(langKey, LanguageManager.currentLanguage.ToString());
                Logger.Log("UIManager: user changed language to english.");
            }
        }

        #endregion

        #region GUI Actions

        #region Main

        public void Enter()
        {
        }

        /// <summary>
        /// On mobile, signs in through SocialManager: it authenticates directly when already signed
        /// in or on iPhone, and otherwise runs Authenticate first, turning a failure into a notice.
        /// Nothing starts while enterOnProcess is set or a social auth is running. Non-mobile
        /// platforms open the siteAuth screen instead.
        /// </summary>
        public void EnterGameService()
        {
            if (TechManager.platformType == PlatformType.mobile)
            {
                Logger.Log("UIManager: EnterGameService. Authenticated: " + SocialManager.authenticated +
                           ", authOnProcess: " + SocialManager.authOnProcess);
                if (!enterOnProcess)
                {
                    if (SocialManager.authenticated)
                    {
                        AuthGameService();
                    }
                    else
                    {
                        if (!SocialManager.authOnProcess)
                        {
                            if (Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                AuthGameService();
                            }
                            else
                            {
                                SocialManager.Authenticate(delegate(bool success)
                                {
                                    Logger.Log("UIManager: auth result:" + success);
                                    if (success)
                                    {
                                        AuthGameService();
                                    }
                                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                                    {
                                        AuthGameService();
                                    }
                                    else
                                    {
                                        AddNotify(LanguageManager.GetString(116));
                                    }
                                });
                            }
                        }
                    }
                }

                // The load tip is refreshed on every mobile call, even when no auth starts.
                RefreshLoadTip();
                return;
            }

            OpenSiteAuthScreen();
        }

        /// <summary>
        /// The int comes from the UI and is cast to Sharing.ShareApp without a range check.
        /// </summary>
        public void Share(int app)
        {
            SocialManager.Share((Sharing.ShareApp) app);
        }

        public void OkNotify()
        {
            NextNotify();
        }

        public void WatchRewardVideo()
        {
            AdManager.ShowRewardVideo();
        }

        /// <summary>
        /// Checks the new name before sending it. A name shorter than four characters is padded
        /// with '*' and rejected, for example "ab" becomes "ab**". A name with filtered words is
        /// rewritten by SLFManager and rejected. A name containing the admin word in either
        /// alphabet, compared in upper case, is reset to the current name and rejected. The field
        /// keeps the rewritten text, so the user sees what changed.
        /// </summary>
        public void ChangeName()
        {
            if (newLoginField.text.Equals(CoreManager.profile.userName))
            {
                Back();
            }
            else
            {
                var canRename = true;
                if (newLoginField.text.Length < 4)
                {
                    canRename = false;
                    newLoginField.text = newLoginField.text + new string('*', 4 - newLoginField.text.Length);
                }

                if (SLFManager.Contains(newLoginField.text))
                {
                    canRename = false;
                    newLoginField.text = SLFManager.Replace(newLoginField.text);
                }

                var upperText = newLoginField.text.ToUpper();
                if (upperText.Contains("ADMIN") || upperText.Contains("АДМИН"))
                {
                    canRename = false;
                    newLoginField.text = CoreManager.profile.userName;
                }

                if (canRename)
                {
                    // Leaves the rename screen before sending; the result arrives later through
                    // OnResponseRename as a notice.
                    Back();
                    Logger.Log("UIManager: renaming user to " + newLoginField.text + ".");
                    ClientManager.Rename(CoreManager.profile.id, newLoginField.text);
                }
            }
        }

        public void ExchangeAziks()
        {
            // Blocks input on the current screen while the request runs; the outcome comes back to
            // OnResponseExchange as a notice.
            GetStateCanvasGroup(state).interactable = false;
            Logger.Log("UIManager: exchange " + exchangeVisualizer.aziks + " aziks.");
            ClientManager.Exchange(CoreManager.profile.id, exchangeVisualizer.aziks);
        }

        /// <summary>
        /// Handles a back press, ignored on the loading screen. On the error screen: after a forced
        /// table disconnect it leaves the table, with a live connection it goes to the default
        /// screen, with no connection it leaves, and when signed out it goes to auth. Notifications
        /// advance the queue when signed in. The password screen is closed, tables go to rooms,
        /// rooms ask to exit, and every other screen uses history.
        /// </summary>
        public void Back()
        {
            if (state != ScreenState.loading)
            {
                if (state == ScreenState.error)
                {
                    if (CoreManager.inAccount)
                    {
                        if (ClientManager.connected)
                        {
                            if (CoreManager.inTable && disconnect)
                            {
                                CoreManager.Leave("disconnect: max missed turns or something, user clicked error ok button");
                            }
                            else
                            {
                                SetState(GetDefaultState());
                            }
                        }
                        else
                        {
                            CoreManager.Leave("UI - close error window, ClientManager not connected");
                        }
                    }
                    else
                    {
                        SetState(ScreenState.auth);
                    }
                }
                else
                {
                    if (state == ScreenState.notification)
                    {
                        if (CoreManager.inAccount)
                        {
                            OkNotify();
                        }
                        else
                        {
                            SetStateFromHistory();
                        }
                    }
                    else
                    {
                        if (state == ScreenState.passwordEnter)
                        {
                            CloseTablePassword();
                        }
                        else
                        {
                            if (state == ScreenState.tables)
                            {
                                SetState(ScreenState.rooms);
                            }
                            else
                            {
                                if (state == ScreenState.rooms)
                                {
                                    OpenExitScreen();
                                }
                                else
                                {
                                    SetStateFromHistory();
                                }
                            }
                        }
                    }
                }
            }
        }

        private ScreenState GetDefaultState()
        {
            // Auth when signed out, play when at a table, and rooms otherwise.
            return CoreManager.inAccount ? (!CoreManager.inTable ? ScreenState.rooms : ScreenState.play) : ScreenState.auth;
        }

        /// <summary>
        /// Walks the history from newest to oldest to the first entry that differs from the current
        /// screen and switches there with back set to true; with no such entry it goes to the
        /// default screen. Example: history [rooms, tables, shop] while on shop leads to tables,
        /// and the back switch pops shop, leaving [rooms, tables]. Nothing happens while the
        /// default screen is already shown.
        /// </summary>
        private void SetStateFromHistory()
        {
            if (state != GetDefaultState())
            {
                for (var i = stateHistory.Count - 1; i >= 0; i--)
                {
                    if (stateHistory[i] != state)
                    {
                        SetState(stateHistory[i], true);
                        return;
                    }
                }

                SetState(GetDefaultState());
            }
        }

        public void SetEmail()
        {
            var email = emailInputField.text;
            // Returns to the bonus screen before the check, so the confirmation notice below can
            // be shown at once.
            SetState(ScreenState.bonus);
            // Only text containing "@" is sent; in every case the field is cleared afterwards.
            if (email != null && email.Length > 0 && email.Contains("@"))
            {
                ClientManager.SetEmail(email);
                AddNotify(LanguageManager.GetString(262));
            }
            emailInputField.text = string.Empty;
        }

        #endregion

        #region Rooms

        /// <summary>
        /// Acts only on the rooms screen. Entry follows the same CanEnterToRoom rule as invites: 0
        /// selects the room and opens its tables, a positive result becomes a notice quoting
        /// betMod, and a negative one opens errorRoom.
        /// </summary>
        public void OnRoomClick(Room room)
        {
            if (state == ScreenState.rooms)
            {
                var betMod = 0L;
                var error = CoreManager.CanEnterToRoom(room.minBet, out betMod);
                if (error == 0 || DebugParameters.ignoreChipsLimit)
                {
                    selectedRoom = room;
                    CoreManager.selectedRoom = room.id;
                    SetState(ScreenState.tables);
                }
                else
                {
                    if (error > 0)
                    {
                        var message = LanguageManager.GetString(119).Replace("1", betMod.LongToStr());
                        AddNotify(message);
                    }
                    else
                    {
                        if (error < 0)
                        {
                            otherRoomText.text = LanguageManager.GetString(93) + betMod.LongToStr() + ".";
                            SetState(ScreenState.errorRoom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static entry point for other code; the notice is dropped if no instance exists yet.
        /// </summary>
        public static void ShowNotify(string str, NotifyType type = NotifyType.std)
        {
            if (instance != null)
            {
                instance.AddNotify(str, type);
            }
        }

        /// <summary>
        /// Acts only on the tables screen. Private tables wait on the password screen with the
        /// table kept in clickTable; open tables block input on the current screen and request
        /// entry, and any EnterTableError becomes a language string id for the error screen.
        /// </summary>
        public void OnTableClick(Table table)
        {
            if (state == ScreenState.tables)
            {
                clickTable = table;
                if (table.isPrivate)
                {
                    SetState(ScreenState.passwordEnter);
                }
                else
                {
                    GetStateCanvasGroup(state).interactable = false;
                    CoreManager.EnterToTable(table, delegate(EnterTableError result)
                    {
                        if (result != EnterTableError.none)
                        {
                            var stringID = 0;
                            switch (result)
                            {
                                case EnterTableError.notEnoughChips:
                                    stringID = 59;
                                    break;
                                case EnterTableError.passwordError:
                                    stringID = 26;
                                    break;
                                case EnterTableError.alreadyInGame:
                                    stringID = 62;
                                    break;
                                case EnterTableError.banned:
                                    stringID = 115;
                                    break;
                                default:
                                    stringID = 61;
                                    break;
                            }

                            errorText.labelID = stringID;
                            SetState(ScreenState.error);
                        }
                        else
                        {
                            SetState(ScreenState.loading);
                        }
                    });
                }
            }
        }

        #endregion

        #region Exit

        public void ExitAnswer(bool value)
        {
            if (value)
            {
                // Shows loading before leaving so that the screen stays covered until the core's
                // account or table event switches it.
                SetState(ScreenState.loading);
                CoreManager.Leave("UI - user pressed exit yes");
            }
            else
            {
                Back();
            }
        }

        #endregion

        #region Password

        /// <summary>
        /// Clears both the clicked and the invite table, so the next password entry starts fresh,
        /// then returns through history.
        /// </summary>
        public void CloseTablePassword()
        {
            clickTable = null;
            tableToInvite = null;
            SetStateFromHistory();
        }

        /// <summary>
        /// Returns to the screen under the password overlay first and then blocks its input, so the
        /// request runs with the previous screen shown. The typed password is stored on the table
        /// object before the entry request. An invite in progress takes the invite path.
        /// </summary>
        public void OnTablePasswordEnterClick()
        {
            SetStateFromHistory();
            GetStateCanvasGroup(state).interactable = false;
            if (tableToInvite != null)
            {
                tableToInvite.password = tablePasswordField.text;
                EnterInviteTable();
            }
            else
            {
                clickTable.password = tablePasswordField.text;
                CoreManager.EnterToTable(clickTable, delegate(EnterTableError result)
                {
                    if (result != EnterTableError.none)
                    {
                        var stringID = 0;
                        switch (result)
                        {
                            case EnterTableError.notEnoughChips:
                                stringID = 59;
                                break;
                            case EnterTableError.passwordError:
                                stringID = 26;
                                break;
                            case EnterTableError.alreadyInGame:
                                stringID = 62;
                                break;
                            case EnterTableError.minorVersion:
                                stringID = 104;
                                break;
                            default:
                                stringID = 61;
                                break;
                        }

                        errorText.labelID = stringID;
                        SetState(ScreenState.error);
                    }
                    else
                    {
                        SetState(ScreenState.loading);
                    }
                });
            }
        }

        #endregion

        #region Setting

        /// <summary>
        /// SoundManager holds the music setting; each toggle copy is set to the new value.
        /// </summary>
        public void SwitchMusic(bool value)
        {
            SoundManager.SwitchMusic(value);

            for (var i = 0; i < musicToggle.Length; ++i)
            {
                musicToggle[i].isOn = value;
            }
        }

        public void SwitchAudio(bool value)
        {
            SoundManager.SwitchAudio(value);

            for (var i = 0; i < soundToggle.Length; ++i)
            {
                soundToggle[i].isOn = value;
            }
        }

        public void SwitchVibro(bool value)
        {
            // Stored as 1 or 0; OnTurn vibrates only when it reads 1.
            PlayerPrefs.SetInt("vibro", value ? 1 : 0);

            for (var i = 0; i < vibroToggle.Length; ++i)
            {
                vibroToggle[i].isOn = value;
            }
        }

        #endregion

        #region Create table

        /// <summary>
        /// Acts only on the create-table screen. The bet chosen in tableCreator goes through the
        /// same CanEnterToRoom check as room entry, and a CreateTableError maps to a language
        /// string id for the error screen. Success waits on loading for the table event.
        /// </summary>
        public void CreateTable()
        {
            if (state == ScreenState.createTable)
            {
                var betMod = 0L;
                var error = CoreManager.CanEnterToRoom(tableCreator.value.bet, out betMod);
                if (error == 0 || DebugParameters.ignoreChipsLimit)
                {
                    GetStateCanvasGroup(state).interactable = false;
                    CoreManager.CreateTable(tableCreator.value, delegate(CreateTableError result)
                    {
                        if (result != CreateTableError.none)
                        {
                            var stringID = 0;
                            switch (result)
                            {
                                case CreateTableError.notEnough:
                                    stringID = 64;
                                    break;
                                default:
                                    stringID = 63;
                                    break;
                            }

                            errorText.labelID = stringID;
                            SetState(ScreenState.error);
                        }
                        else
                        {
                            SetState(ScreenState.loading);
                        }
                    });
                }
                else
                {
                    if (error > 0)
                    {
                        var message = LanguageManager.GetString(135).Replace("1", betMod.LongToStr());
                        AddNotify(message);
                    }
                    else
                    {
                        if (error < 0)
                        {
                            otherRoomText.text = LanguageManager.GetString(95) + betMod.LongToStr() + ".";
                            SetState(ScreenState.errorRoom);
                        }
                    }
                }
            }
        }

        #endregion

        #region DAT SHIET

        public void AddChips()
        {
            shopController.state = ShopContentType.chips;
            SetState(ScreenState.shop);
        }

        public void AddAziki()
        {
            shopController.state = ShopContentType.exchange;
            SetState(ScreenState.shop);
        }

        #endregion

        /// <summary>
        /// Picks a starting bet for the slider: the room's minimum on the tables screen; elsewhere
        /// 0 below 1,000,000 chips or with at most two rooms, and otherwise the minBet of the first
        /// room whose minBet is above 50.
        /// </summary>
        public void OpenCreateTableScreen()
        {
            tableCreator.betSlider.value = state == ScreenState.tables ? selectedRoom.minBet : 0;
            if (state == ScreenState.tables)
            {
                tableCreator.betSlider.value = selectedRoom.minBet;
            }
            else
            {
                if (CoreManager.profile.chips < 1000000L)
                {
                    tableCreator.betSlider.value = 0;
                }
                else
                {
                    if (CoreManager.rooms.Count > 2)
                    {
                        tableCreator.betSlider.value = CoreManager.rooms.Find(x => x.minBet > 50).minBet;
                    }
                    else
                    {
                        tableCreator.betSlider.value = 0;
                    }
                }
            }

            // Random.Range with ints excludes its upper bound, so the default name ends in a
            // number from 100 to 998.
            tableCreator.tableName = "Table " + UnityEngine.Random.Range(100, 999);
            SetState(ScreenState.createTable);
        }

        #endregion

        #region Play

        public static Vector3 GetPotPos()
        {
            // Falls back to the origin when no instance exists yet.
            return instance != null ? instance.potChip.position : Vector3.zero;
        }

        #region Buttom bar

        public void OnTableClickCollider()
        {
            if (onTableClick != null)
            {
                onTableClick();
            }
        }

        public void SwitchChat()
        {
            chatController.Switch();
        }

        public void Leave()
        {
            Logger.Log("UIManager: pressed Leave button.");
            // Set before anything else so that the disconnect caused by CmdLeave is treated as
            // requested and leaves without an error screen.
            disconnectRequest = true;
            SetState(ScreenState.loading);
            if (AziPlayer.localPlayer != null)
            {
                AziPlayer.localPlayer.CmdLeave();
            }
            else
            {
                // With no local player there is no server command to send, so the disconnect
                // handling runs directly.
                OnDisconnectFromServer();
            }

            CoreManager.Leave("playscreenview - pressed leave button");
        }

        #endregion

        #region Game buttons

        public void Join()
        {
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdJoin();
            }
        }

        public void CancelJoin()
        {
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdCancelJoin();
            }
        }

        public void Fold()
        {
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdFold();
            }
        }

        public void Turn()
        {
            // The slider value is read before the check; the command is sent only when a local
            // player exists.
            var bet = betSlider.intValue;
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdTurn(bet);
            }
        }

        public void PassTurn()
        {
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdPassTurn();
            }
        }

        public void Raise()
        {
            var bet = betSlider.intValue;
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdRaise(bet);
            }
        }

        public void Call()
        {
            if (CanCallCmd())
            {
                AziPlayer.localPlayer.CmdCall();
            }
        }

        #endregion

        #region Card

        /// <summary>
        /// Sends the card only when the local player is the current player, the stage is play and
        /// the turn is active; the highlights are cleared right after sending, so a second card is
        /// not offered before the server answers.
        /// </summary>
        public void OnCardClick(Card card)
        {
            if (CanCallCmd())
            {
                if (AziPlayer.localPlayer.currentPlayer)
                {
                    if (gameState == GameState.play)
                    {
                        if (activeTurn)
                        {
                            // Card.CardToInt turns the card into the int sent to the server.
                            AziPlayer.localPlayer.CmdSelectCard(Card.CardToInt(card));
                            handVisualizer.RefreshActiveCards(null);
                        }
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Events

        #region Friends

        public void OpenFriendsScreen()
        {
            SetState(ScreenState.friends);
        }

        #endregion

        #region Top players

        public void OpenTopPlayersScreen()
        {
            SetState(ScreenState.topPlayers);
        }

        #endregion

        #region Bonus

        public void OpenBonusScreen()
        {
            SetState(ScreenState.bonus);
        }

        #endregion

        #region Change name

        public void OpenChangeNameScreen()
        {
            // Needs at least 10 aziks; otherwise the errorRoom screen explains why.
            if (CoreManager.profile.aziks >= 10L)
            {
                SetState(ScreenState.changeName);
            }
            else
            {
                otherRoomText.text = LanguageManager.GetString(138);
                SetState(ScreenState.errorRoom);
            }
        }

        #endregion

        #region Store

        public void OpenShopScreen()
        {
            shopController.state = ShopContentType.chips;
            SetState(ScreenState.shop);
        }

        #endregion

        #region Profile

        public void OpenProfileScreen()
        {
            // Only rooms or tables are kept by the setter, so opening the profile from anywhere
            // else leaves the earlier value.
            stateBeforeProfile = state;
            SetState(ScreenState.profile);
        }

        #endregion

        public void OpenExitScreen()
        {
            SetState(ScreenState.exit);
        }

        public void OpenSiteAuthScreen()
        {
            SetState(ScreenState.siteAuth);
        }

        public void OpenRulesScreen()
        {
            SetState(ScreenState.rules);
        }

        public void OpenEmailScreen()
        {
            SetState(ScreenState.email);
        }

        #region Private

        /// <summary>
        /// Works only while at a table: opens the friends screen and then the chat with that
        /// player's id.
        /// </summary>
        private void OnPlayerChatClick(int id)
        {
            if (CoreManager.inTable)
            {
                SetState(ScreenState.friends);
                friendsController.OpenChatFriend(id);
            }
        }

        private void OnUnread()
        {
            var unread = FriendsManager.GetUnreadCount();
            for (var i = 0; i < newMessageCircles.Length; ++i)
            {
                newMessageCircles[i].SetActive(unread > 0);
            }

            var unreadStr = unread.ToString();
            for (var i = 0; i < newMessageTexts.Length; ++i)
            {
                newMessageTexts[i].text = unreadStr;
            }
        }

        private void OnInvitations()
        {
            var anyInvites = FriendsManager.invitations.Count > 0;
            for (var i = 0; i < newInviteCircles.Length; ++i)
            {
                newInviteCircles[i].SetActive(anyInvites);
            }

            var invites = FriendsManager.invitations.Count.ToString();
            for (var i = 0; i < newInviteTexts.Length; ++i)
            {
                newInviteTexts[i].text = invites;
            }
        }

        /// <summary>
        /// Adds the current screen unless it is an overlay or a transient state, or it matches the
        /// newest entry. Beyond five entries the oldest is dropped. For example, [a,b,c,d,e] plus f
        /// gives [b,c,d,e,f]. Outside play mode nothing is recorded.
        /// </summary>
        private void AddToHistory()
        {
            if (state != ScreenState.loading && state != ScreenState.error && state != ScreenState.errorRoom
                && state != ScreenState.exit && state != ScreenState.notification && state != ScreenState.changeName &&
                state != ScreenState.passwordEnter && state != ScreenState.email)
            {
                if (stateHistory.Count <= 0 || stateHistory[stateHistory.Count - 1] != state)
                {
                    if (Application.isPlaying)
                    {
                        stateHistory.Add(state);
                        if (stateHistory.Count > 5)
                        {
                            stateHistory.RemoveAt(0);
                        }
                    }
                }
            }
        }

        private void RefreshLoadTip()
        {
            loadingTipText.labelID = SocialManager.loadTip;
        }

        private void OnLoadingStage()
        {
            loadingStageText.labelID = CoreManager.loadStageStr;
        }

        /// <summary>
        /// Sets the stage text's label id to 9, refreshes the tip, and shows the loading screen.
        /// </summary>
        private void OnSceneLoadStart()
        {
            loadingStageText.labelID = 9;
            RefreshLoadTip();
            SetState(ScreenState.loading);
        }

        private void OnSceneLoadProgress(float progress)
        {
            loadBar.progress = progress;
        }

        /// <summary>
        /// Saves the PC id field immediately, so it survives an abrupt exit.
        /// </summary>
        private void RefreshPlayerPrefs()
        {
            PlayerPrefs.SetString(gIdKey, pcGIdField.text);
            PlayerPrefs.Save();
        }

        private void OnReturnButton()
        {
            if (state == ScreenState.siteAuth)
            {
                Enter();
            }
        }

        /// <summary>
        /// Runs only when no auth is pending. OnSceneLoadStart shows loading, then setting
        /// enterOnProcess resets the bar, and CoreManager.Auth reports back to OnLogin.
        /// </summary>
        private void AuthGameService()
        {
            if (!enterOnProcess)
            {
                Logger.Log("UIManager: AuthGameService.");
                RefreshLoadTip();
                OnSceneLoadStart();
                enterOnProcess = true;
                CoreManager.Auth(OnLogin, 1);
            }
        }

        /// <summary>
        /// Called on the social auth event; starts the game auth on mobile when signed in socially,
        /// or on iPhone regardless, unless an auth of either kind is already running.
        /// </summary>
        private void OnStartEnter()
        {
            if (TechManager.platformType == PlatformType.mobile && !enterOnProcess)
            {
                if (SocialManager.authenticated || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (!SocialManager.authOnProcess)
                    {
                        AuthGameService();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the pending flag first so that a new attempt is possible. Each AuthError maps to
        /// a language string id, and serverIsNotReady picks one of ten consecutive ids at random.
        /// The auth screen is shown before the message is queued, so AddNotify can display it
        /// straight away.
        /// </summary>
        private void OnLogin(AuthError error, string message)
        {
            Logger.Log("UIManager: auth result: " + error + ".");
            enterOnProcess = false;
            if (error != AuthError.none)
            {
                var stringID = 44;
                switch (error)
                {
                    case AuthError.chipsLess:
                        stringID = 10;
                        // On mobile this error also opens the store page for the current platform.
                        if (TechManager.platformType == PlatformType.mobile)
                        {
                            Application.OpenURL(TechManager.platformStr.Equals("IOS") ? appleUrl : googleUrl);
                        }

                        break;
                    case AuthError.serverIsNotReady:
                        stringID = UnityEngine.Random.Range(120, 130);
                        break;
                    case AuthError.banned:
                        stringID = 107;
                        break;
                    case AuthError.minorVersion:
                        stringID = 190;
                        break;
                    case AuthError.wrongPlatform:
                        stringID = 41;
                        break;
                    case AuthError.accountLoginedAnotherDevice:
                        stringID = 41;
                        break;
                    default:
                        stringID = 43;
                        break;
                }

                var str = LanguageManager.GetString(stringID);
                // The server message is appended for serverAuthFailed, and for wrongPlatform or
                // another-device logins on iOS or Windows.
                if (error == AuthError.serverAuthFailed || ((error == AuthError.wrongPlatform ||
                                                             error == AuthError.accountLoginedAnotherDevice) &&
                                                            (TechManager.platform == Platform.iOS ||
                                                             TechManager.platform == Platform.Windows)))
                {
                    str = str + " \n\n" + message;
                }
                else
                {
                    if (error == AuthError.banned)
                    {
                        // A ban message adds the unban time, converted from Unix time and
                        // formatted as dd/MM/yyyy HH:mm:ss, followed by the reason when one is
                        // given.
                        str = str + " " + LanguageManager.GetString(215) +
                              CoreManager.UnixToDateTime(CoreManager.unbanTime).ToString("dd/MM/yyyy HH:mm:ss");
                        if (CoreManager.banReason != null && CoreManager.banReason.Length > 0)
                        {
                            str = str + ". " + LanguageManager.GetString(216) + CoreManager.banReason + ".";
                        }
                    }
                }

                SetState(ScreenState.auth);
                AddNotify(str);
            }
        }

        private void OnDisconnectFromServer()
        {
            OnDisconnectFromServer(string.Empty);
        }

        /// <summary>
        /// At a table: a requested leave just leaves; the reason "max missed turns" shows its own
        /// error; any other reason shows an error while the connection is alive, with "close_table"
        /// getting its own text, and a reconnect notice when the connection is gone. Outside a
        /// table only a lost connection shows the reconnect notice. Each error branch sets
        /// disconnect, so Back leaves the table.
        /// </summary>
        private void OnDisconnectFromServer(string reason)
        {
            if (CoreManager.inTable)
            {
                if (disconnectRequest)
                {
                    CoreManager.Leave("playscreenview - onDisconnect, has disconnectrequest");
                }
                else
                {
                    if (reason.Equals("max missed turns"))
                    {
                        disconnect = true;
                        errorText.labelID = 113;
                        SetState(ScreenState.error);
                    }
                    else
                    {
                        if (ClientManager.connected)
                        {
                            Logger.Log("UIManager: disconnect from table. Showing error.");
                            disconnect = true;
                            if (reason.Equals("close_table"))
                            {
                                errorText.labelID = 227;
                            }
                            else
                            {
                                errorText.labelID = 228;
                            }

                            SetState(ScreenState.error);
                        }
                        else
                        {
                            Logger.Log("UIManager: disconnect from table, but not connect to server. Showing reconnect.");
                            AddNotify(LanguageManager.GetString(149), NotifyType.reconnect);
                        }
                    }
                }
            }
            else
            {
                if (!ClientManager.connected)
                {
                    AddNotify(LanguageManager.GetString(149), NotifyType.reconnect);
                }
            }
        }

        private void OnSuccessReward()
        {
            AddNotify(LanguageManager.GetString(141));
        }

        private void OnAppBonus(AppBonus bonus)
        {
            var str = LanguageManager.GetString(186);
            str = str.Replace("{0}", bonus.name);
            // The "{1}" placeholder is always filled with the fixed text "20".
            str = str.Replace("{1}", "20");
            AddNotify(str);
        }

        /// <summary>
        /// Clears the reconnect notice only if it is the one on screen. Back then runs OkNotify,
        /// which advances because the connection is live again. A tables screen reached that way is
        /// replaced by rooms.
        /// </summary>
        private void OnSuccessReconnect()
        {
            if (state == ScreenState.notification && currentNotify != null &&
                currentNotify.type == NotifyType.reconnect)
            {
                Back();
                if (state == ScreenState.tables)
                {
                    SetState(ScreenState.rooms);
                }
            }
        }

        private void OnBonusAvailable()
        {
            for (var i = 0; i < bonusButtons.Length; ++i)
            {
                bonusButtons[i].SetActive(bonusVisualizer.hasBonus);
            }
        }

        /// <summary>
        /// Acts only on the shop, and only on mobile or in the editor. The server purchase request
        /// and the store purchase both start here, while the shop is dimmed and locked. The
        /// callback is ignored once the shop is left. Success refreshes the profile and queues a
        /// notice, a cancel restores the shop, and other errors map to string ids for the error
        /// screen.
        /// </summary>
        private void OnPaymentPressed(int id)
        {
            if (state == ScreenState.shop)
            {
                if (TechManager.platformType == PlatformType.mobile || TechManager.isEditor)
                {
                    ClientManager.TryBuy(CoreManager.profile.id, id, TechManager.platformStr);
                    var current = GetStateCanvasGroup(state);
                    current.alpha = screenDarkAlpha;
                    current.interactable = false;
                    successTransaction = false;
                    Payments.PurchaseManager.Buy(id, delegate(PaymentError error)
                    {
                        if (state == ScreenState.shop)
                        {
                            var stringID = 0;
                            if (error == PaymentError.none)
                            {
                                CoreManager.UpdateProfile();
                                stringID = 70;
                                successTransaction = true;
                                AddNotify(LanguageManager.GetString(stringID));
                            }
                            else
                            {
                                if (error == PaymentError.purchaseCanceled)
                                {
                                    current.alpha = 1f;
                                    current.interactable = true;
                                }
                                else
                                {
                                    stringID = 71;
                                    switch (error)
                                    {
                                        case PaymentError.networkError:
                                            stringID = 72;
                                            break;
                                        case PaymentError.initializeFailed:
                                            stringID = 73;
                                            break;
                                    }

                                    errorText.labelID = stringID;
                                    SetState(ScreenState.error);
                                }
                            }
                        }
                    });
                }
            }
        }

        private void RefreshAvatar()
        {
            // The sprite is applied to every player info that has an avatar image; when no sprite
            // is found, the old avatars stay.
            var sprite = AssetManager.GetSpriteLink(CoreManager.profile.avatar);
            if (sprite != null)
            {
                for (var i = 0; i < playerInfos.Length; ++i)
                {
                    if (playerInfos[i].playerAvatar != null)
                    {
                        playerInfos[i].playerAvatar.sprite = sprite;
                    }
                }
            }
        }

        #region Core events

        /// <summary>
        /// Runs on profile change and after every screen switch, pulling the player infos, the day
        /// message and the avatar from the core profile.
        /// </summary>
        private void OnProfileRefresh()
        {
            for (var i = 0; i < playerInfos.Length; ++i)
            {
                playerInfos[i].UpdateFromCore();
            }

            dayMessageText.text = CoreManager.profile.dayMessage;
            RefreshAvatar();
        }

        /// <summary>
        /// Updates are drawn only while their screen is shown; the tables screen fills from the
        /// refresh cycle's results.
        /// </summary>
        private void RefreshRooms()
        {
            if (state == ScreenState.rooms)
            {
                roomsVisualizer.SetRooms(CoreManager.rooms);
            }
        }

        private void RefreshTables(List<Table> tables)
        {
            if (state == ScreenState.tables)
            {
                tablesVisualizer.SetTables(tables, false);
            }
        }

        private void RefreshGoods()
        {
            paymentVisualizer.SetGoods(CoreManager.goods);
            // The modifier label reads "X" followed by the value and is shown only above 1, for
            // example "X2".
            var maxModifier = CoreManager.MaxModifier();
            for (var i = 0; i < paymentModTexts.Length; ++i)
            {
                paymentModTexts[i].text = "X" + maxModifier;
                paymentModTexts[i].gameObject.SetActive(maxModifier > 1);
            }
        }

        private void OnAchieves()
        {
            // Each unread achievement becomes its own notice, with its own type.
            var toShow = AchievmentsManager.GetUnread();
            for (var i = 0; i < toShow.Count; ++i)
            {
                AddNotify(toShow[i].msg, toShow[i].type);
            }
        }

        private void OnAdminMessage(string eng, string rus)
        {
            // English text for English, and the Russian text for any other language.
            AddNotify(LanguageManager.currentLanguage == Language.english ? eng : rus);
        }

        private void OnResponseExchange(bool success)
        {
            var str = string.Empty;
            if (success)
            {
                str = LanguageManager.GetString(98);
            }
            else
            {
                str = LanguageManager.GetString(99);
            }

            AddNotify(str);
        }

        private void OnResponseRename(bool success, string error)
        {
            Logger.Log("UIManager: rename result: " + success + ".");
            if (!success)
            {
                Logger.Log("UIManager: rename error: " + error + ".");
            }

            // Picks the success or failure string id; a failure also appends the server's error
            // text.
            var str = LanguageManager.GetString(success ? 133 : 134);
            if (!success)
            {
                str = str + " " + error;
            }

            AddNotify(str);
        }

        private void RefreshBonusButton()
        {
            for (var i = 0; i < bonusButtons.Length; ++i)
            {
                bonusButtons[i].SetActive(false);
            }
        }

        /// <summary>
        /// Invites are only taken from known friends. An identical invite already queued or on
        /// screen is dropped. Each invite's table is kept by its id for when its notice is answered.
        /// </summary>
        private void OnInviteToTable(string username, int friendId, Table table)
        {
            if (FriendsManager.friends.Any(x => x.id == friendId))
            {
                // ToList copies the queue so it can be indexed; the copy is only read.
                var list = notifyQueue.ToList();
                for (var i = 0; i < list.Count; ++i)
                {
                    if (list[i].type == NotifyType.inviteToTable && list[i].friendId == friendId &&
                        list[i].tableId == table.id)
                    {
                        return;
                    }
                }

                if (currentNotify != null && currentNotify.type == NotifyType.inviteToTable &&
                    currentNotify.friendId == friendId && currentNotify.tableId == table.id)
                {
                    return;
                }

                var str = LanguageManager.GetString(251);
                str = str.Replace("{0}", username);
                str = str.Replace("{1}", table.tableName);
                str = str.Replace("{2}", table.bet.ToString());
                inviteTables[table.id] = table;
                AddNotify(str, NotifyType.inviteToTable, friendId, table.id);
            }
        }

        #endregion

        /// <summary>
        /// Queues the notice and shows it at once unless the current screen is an overlay or
        /// loading; in that case it waits until a later SetState or NextNotify reaches it. Invite
        /// notices carry the friend and table ids, which AnswerTableInvite and the duplicate check
        /// read.
        /// </summary>
        private void AddNotify(string str, NotifyType type = NotifyType.std, int friendId = 0, int tableId = 0)
        {
            var notify = new Notify(str, type);
            notify.friendId = friendId;
            notify.tableId = tableId;
            notifyQueue.Enqueue(notify);
            if (state != ScreenState.loading && state != ScreenState.exit &&
                state != ScreenState.changeName && state != ScreenState.errorRoom && state != ScreenState.error &&
                state != ScreenState.notification && state != ScreenState.passwordEnter)
            {
                NextNotify();
            }
        }

        /// <summary>
        /// A reconnect notice stays on screen while the connection is down. Otherwise the next
        /// notice is dequeued and its buttons are set by type, and when the notification screen is
        /// already up only its contents change, so no new history or state event occurs. With an
        /// empty queue it returns through history.
        /// </summary>
        private void NextNotify()
        {
            if (state == ScreenState.notification && currentNotify != null &&
                currentNotify.type == NotifyType.reconnect
                && !ClientManager.connected)
            {
                return;
            }

            currentNotify = null;
            if (notifyQueue.Count > 0)
            {
                var notify = notifyQueue.Dequeue();
                notificationText.text = notify.msg;
                notifyChips.SetActive(notify.type == NotifyType.daily);
                notifyOkButton.SetActive(notify.type != NotifyType.reconnect &&
                                         notify.type != NotifyType.inviteToTable);
                for (var i = 0; i < inviteTableButtons.Length; ++i)
                {
                    inviteTableButtons[i].SetActive(notify.type == NotifyType.inviteToTable);
                }

                if (state != ScreenState.notification)
                {
                    SetState(ScreenState.notification);
                }

                currentNotify = notify;
            }
            else
            {
                SetStateFromHistory();
            }
        }

        /// <summary>
        /// Lays out the in-game buttons. Join buttons appear in the join stage until the player has
        /// joined. The turn button needs minBet chips, call needs minBet minus the player's current
        /// bet, and raise needs minBet plus step minus that bet. Example: minBet 100, bet 40, step
        /// 0 means call needs 60 chips. It ends by recomputing the slider minimum.
        /// </summary>
        private void RefreshButtons()
        {
            if (AziPlayer.localPlayer != null)
            {
                joinButtons.SetActive(gameState == GameState.join && !AziPlayer.localPlayer.initJoin);
                if (gameState == GameState.join)
                {
                    joinButton.interactable = CoreManager.profile.chips >= halfPot;
                }

                if (AziPlayer.localPlayer.currentPlayer && activeTurn)
                {
                    darkButtons.SetActive(gameState == GameState.trade && AziPlayer.localPlayer.dark);
                    turnButton.interactable = CoreManager.profile.chips >= minBet;
                    if (gameState == GameState.trade && !AziPlayer.localPlayer.dark)
                    {
                        tradeButtons.SetActive(true);
                        callButton.interactable = CoreManager.profile.chips >= minBet - AziPlayer.localPlayer.bet;
                        raiseButton.interactable =
                            CoreManager.profile.chips >= minBet + step - AziPlayer.localPlayer.bet;
                    }
                    else
                    {
                        tradeButtons.SetActive(false);
                    }

                    // The call canvas is shown only to players who are not first.
                    callButtonCanvas.SetActive(!AziPlayer.localPlayer.firstPlayer);
                    // The bet slider is active in the trade stage for the first player or for any
                    // player who is not dark.
                    betSlider.Switch(gameState == GameState.trade &&
                                     (AziPlayer.localPlayer.firstPlayer || !AziPlayer.localPlayer.dark));
                }
                else
                {
                    darkButtons.SetActive(false);
                    tradeButtons.SetActive(false);
                    betSlider.Switch(false);
                }
            }
            else
            {
                Logger.LogError("UIManager: hasn't local player!");
            }

            OnMinBetChanged(minBet);
        }

        /// <summary>
        /// The game buttons send commands only while a local player exists.
        /// </summary>
        private static bool CanCallCmd()
        {
            return AziPlayer.localPlayer != null;
        }

        private void OnPlayScreenFullyLoaded(int index)
        {
            SetState(ScreenState.play);
        }

        /// <summary>
        /// The player argument is not used; bindings go to AziPlayer.localPlayer.
        /// </summary>
        private void AssignLocalPlayer(AziPlayer player)
        {
            BindAziPlayerEvents();
        }

        #region PlayEvents
        
        /// <summary>
        /// Stores the new minimum and sets the slider floor: minBet for a player who is neither
        /// dark nor first, and minBet minus step in every other case.
        /// </summary>
        private void OnMinBetChanged(long minBet)
        {
            this.minBet = minBet;
            if (AziPlayer.localPlayer != null)
            {
                if (AziPlayer.localPlayer.dark)
                {
                    betSlider.min = !AziPlayer.localPlayer.firstPlayer ? minBet - step : minBet - step;
                }
                else
                {
                    betSlider.min = !AziPlayer.localPlayer.firstPlayer ? minBet : minBet - step;
                }
            }
            else
            {
                Logger.Log("UIManager: null localPlayer.");
            }
        }

        private void OnFirstPlayerChanged()
        {
            RefreshButtons();
        }

        private void OnInitJoinChanged()
        {
            RefreshButtons();
        }

        /// <summary>
        /// A dark hand is redrawn from its card count only, and a normal hand from the cards
        /// themselves.
        /// </summary>
        private void OnPlayerDarkChanged()
        {
            if (AziPlayer.localPlayer.dark)
            {
                handVisualizer.Refresh(AziPlayer.localPlayer.GetHand().Count);
            }
            else
            {
                handVisualizer.Refresh(AziPlayer.localPlayer.GetHand());
            }

            RefreshButtons();
        }

        /// <summary>
        /// Applies a full table snapshot. The local state variable shadows the screen property.
        /// gameState is updated before RefreshButtons so the buttons follow the new stage, and the
        /// trump shows its back in the lobby and join stages.
        /// </summary>
        private void OnAllTableInfoRefresh(TableInfo info)
        {
            OnTrumpRefresh(Card.IntToCard(info.trump));
            var state = (GameState) info.state;
            trumpVisualizer.shirt = state == GameState.lobby || state == GameState.join;
            OnPotRefresh(info.pot);
            gameState = state;
            RefreshButtons();
            OnTableDeckRefresh(Card.CardsFromIntArray(info.tableDeck));
        }

        private void OnActiveCardsRefresh(List<Card> activeCards)
        {
            handVisualizer.RefreshActiveCards(activeCards);
        }

        /// <summary>
        /// The player's own card starts from its spot in the hand, and another player's card from
        /// that seat's dummy position after TransformIndex maps the server index.
        /// </summary>
        private void OnCardSelectByPlayer(Card card, int index)
        {
            if (AziPlayer.localPlayer != null)
            {
                if (index == AziPlayer.localPlayer.posIndex)
                {
                    tableDeckVisualizer.AddCard(card, handVisualizer.GetCardPos(card), true);
                }
                else
                {
                    var dummy = AziPlayerPlacement.dummies[AziPlayerPlacement.TransformIndex(index)];
                    tableDeckVisualizer.AddCard(card, dummy.playerPos, false);
                }
            }
            else
            {
                Logger.Log("UIManager: null localPlayer.");
            }
        }

        private void OnStageChanged(GameState state)
        {
            gameState = state;
            trumpVisualizer.shirt = state == GameState.lobby || state == GameState.join;
            if (state == GameState.join)
            {
                // On entering the join stage, the current pot is kept as the chip amount required
                // to join.
                halfPot = potVisualizer.valueBet;
            }

            RefreshButtons();
            messager.OnStageChanged(state);
        }

        private void OnCurrentPlayerChanged()
        {
            RefreshButtons();
            // Highlights are cleared unless the local player is current, the stage is play and the
            // turn is active.
            if (!AziPlayer.localPlayer.currentPlayer || gameState != GameState.play || !activeTurn)
            {
                handVisualizer.RefreshActiveCards(null);
            }
        }

        private void OnActiveTurnRefresh(bool activeTurn)
        {
            this.activeTurn = activeTurn;
            // Losing the turn also clears the active card highlights.
            if (!activeTurn)
            {
                OnActiveCardsRefresh(null);
            }

            RefreshButtons();
        }

        private void OnDealCards(int count, int[] indexes)
        {
            dealAnimator.DealCards(count, indexes);
        }

        #region
        
        private void OnHandRefresh(List<Card> cards)
        {
            if (AziPlayer.localPlayer.dark)
            {
                handVisualizer.Refresh(cards.Count);
            }
            else
            {
                handVisualizer.Refresh(cards);
            }
        }

        private void OnBribesCountRefresh()
        {
            bribeSlider.value = AziPlayer.localPlayer.bribes;
        }

        private void OnPotRefresh(long newPot)
        {
            potVisualizer.valueBet = newPot;
        }

        private void OnTrumpRefresh(Card trump)
        {
            trumpVisualizer.card = trump;
        }

        private void OnTableDeckRefresh(List<Card> deck)
        {
            tableDeckVisualizer.Refresh(deck);
        }

        private void OnBribeWin(string briber)
        {
            
        }

        private void OnPlayWin(int id, string winnerName)
        {
            
        }

        #endregion

        #endregion

        /// <summary>
        /// Sign-in or sign-out resets the history and every group, and then shows auth or rooms.
        /// The _oldState and _stateBeforeProfile fields are written after SetState, replacing the
        /// values the switch left.
        /// </summary>
        private void OnAccount()
        {
            if (!CoreManager.inAccount)
            {
                stateHistory.Clear();
                SwitchOffAllCanvasGroups();
                SetState(ScreenState.auth);
                _oldState = ScreenState.auth;
                _stateBeforeProfile = ScreenState.rooms;
            }
            else
            {
                stateHistory.Clear();
                SwitchOffAllCanvasGroups();
                SetState(ScreenState.rooms);
                _oldState = ScreenState.rooms;
                _stateBeforeProfile = ScreenState.rooms;
            }
        }

        /// <summary>
        /// Entering a table hides the backgrounds, resets play values and the notice queue, and
        /// shows loading until a local player exists. If the local player is already placed the
        /// play screen opens; otherwise the screen waits for onVisualPosChanged. Leaving a table
        /// goes back to rooms with a fresh history.
        /// </summary>
        private void OnTable()
        {
            blackBackground.SetActive(!CoreManager.inTable);
            mainBackground.SetActive(!CoreManager.inTable);
            if (CoreManager.inTable)
            {
                stateHistory.Clear();
                SwitchOffAllCanvasGroups();
                SetPlayDefaults();
                if (AziPlayer.localPlayer == null)
                {
                    SetState(ScreenState.loading);
                }
                else if (AziPlayer.localPlayer.initVisualPos)
                {
                    SetState(ScreenState.play);
                }

                _oldState = ScreenState.play;
                _stateBeforeProfile = ScreenState.rooms;
            }
            else
            {
                stateHistory.Clear();
                SwitchOffAllCanvasGroups();
                SetState(ScreenState.rooms);
                _oldState = ScreenState.rooms;
                _stateBeforeProfile = ScreenState.rooms;
            }
        }

        private void OnOnlineCount()
        {
            var str = LanguageManager.GetString(244);
            str = str.Replace("{0}", CoreManager.onlineCount.ToString());
            playersOnlineText.text = str;
            // The count text is hidden while the online count is zero.
            playersOnlineText.gameObject.SetActive(CoreManager.onlineCount > 0);
        }

        /// <summary>
        /// Requests the selected room's tables at once and then every refreshTablesPeriod seconds,
        /// until SetState stops the coroutine on the next switch.
        /// </summary>
        private IEnumerator RefreshTablesCycle()
        {
            while (true)
            {
                CoreManager.RefreshTables(selectedRoom.id);
                yield return new WaitForSeconds(refreshTablesPeriod);
            }
        }

        private IEnumerator HideErrorPc()
        {
            yield return new WaitForSeconds(errorHideDelay);
            // CrossFadeAlpha with a duration of 0 hides the label immediately.
            pcEnterOutputLabel.CrossFadeAlpha(0f, 0f, true);
        }

        /// <summary>
        /// Runs the action after the delay, skipping it if it is null.
        /// </summary>
        private IEnumerator Delay(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (action != null)
            {
                action();
            }
        }
        
        #region Mono

        /// <summary>
        /// Every subscription here is removed in OnDisable in the same order, so any handler added
        /// here needs its matching removal there.
        /// </summary>
        private void OnEnable()
        {
            CoreManager.onAuthProgress += OnSceneLoadProgress;
            InputManager.OnEscapeButton += Back;
            InputManager.OnReturnButton += OnReturnButton;
            SocialManager.onAuth += OnStartEnter;
            CoreManager.onLoadingStage += OnLoadingStage;
            PlayerVisualizer.onChatClick += OnPlayerChatClick;
            CoreManager.onTable += OnTable;
            CoreManager.onAccount += OnAccount;
            CoreManager.onProfileChanged += OnProfileRefresh;
            CoreManager.onRoomsChanged += RefreshRooms;
            CoreManager.onTablesChanged += RefreshTables;
            ClientManager.onDisconnect += OnDisconnectFromServer;
            ClientManager.onAdminMessage += OnAdminMessage;
            ClientManager.onRename += OnResponseRename;
            ClientManager.onExchange += OnResponseExchange;
            CoreManager.onGoodsChanged += RefreshGoods;
            CoreManager.onReconnect += OnSuccessReconnect;
            CoreManager.onOnlineCount += OnOnlineCount;
            ClientManager.onInviteToTable += OnInviteToTable;
            paymentVisualizer.onPurchasePressed += OnPaymentPressed;
            exchangeVisualizer.onExchange += ExchangeAziks;
            bonusVisualizer.onBonusReady += OnBonusAvailable;
            AchievmentsManager.onAchieves += OnAchieves;
            tablesVisualizer.onClick += OnTableClick;
            AdManager.onSuccessReward += OnSuccessReward;
            FriendsManager.onInvitationsChanged += OnInvitations;
            FriendsManager.onUnreadChanged += OnUnread;
            PlayEventManager.onPotRefresh += OnPotRefresh;
            PlayEventManager.onTableDeckRefresh += OnTableDeckRefresh;
            PlayEventManager.onTrumpRefresh += OnTrumpRefresh;
            PlayEventManager.onStateRefresh += OnStageChanged;
            PlayEventManager.onPlayWin += OnPlayWin;
            PlayEventManager.onAllTableInfoRefresh += OnAllTableInfoRefresh;
            PlayEventManager.onBribeWin += OnBribeWin;
            PlayEventManager.onMinBetRefresh += OnMinBetChanged;
            PlayEventManager.onCardSelectedByPlayer += OnCardSelectByPlayer;
            PlayEventManager.onDealCards += OnDealCards;
            PlayEventManager.onActiveTurn += OnActiveTurnRefresh;
            AziPlayer.onLocalPlayer += AssignLocalPlayer;
            AziPlayerManager.onDisconnect += OnDisconnectFromServer;
        }

        /// <summary>
        /// Sets the instance and starts from a clean auth screen with empty history and notices,
        /// then loads the language, toggle states and shop visibility. Finally it pulls goods,
        /// achievements, bonus, profile and friend badges from the core state already cached, since
        /// their events may have fired before this subscribed.
        /// </summary>
        private void Start()
        {
            instance = this;
            SwitchOffAllCanvasGroups();
            stateHistory.Clear();
            versionText.text = ServiceParameters.version;
            versionText.gameObject.SetActive(DebugParameters.showVersion);
            SetState(ScreenState.auth);
            oldState = ScreenState.auth;
            _stateBeforeProfile = ScreenState.rooms;
            pcGIdField.text = PlayerPrefs.GetString(gIdKey);
            RefreshLoadTip();
            OnLoadingStage();
            InitLang();
            blackBackground.SetActive(true);
            mainBackground.SetActive(true);
            clickTable = null;
            notifyQueue.Clear();
            currentNotify = null;
            this._stateBeforeProfile = ScreenState.rooms;
            this.dayMessageText.text = CoreManager.profile.dayMessage;
            this.versionText.text = ServiceParameters.version;
            this.versionText.enabled = DebugParameters.showVersion;

            for (int i = 0; i < this.musicToggle.Length; i++)
            {
                this.musicToggle[i].isOn = SoundManager.musicEnabled;
            }

            for (int j = 0; j < this.soundToggle.Length; j++)
            {
                this.soundToggle[j].isOn = SoundManager.audioEnabled;
            }

            for (int k = 0; k < this.vibroToggle.Length; k++)
            {
                this.vibroToggle[k].isOn = (PlayerPrefs.GetInt("vibro", 0) == 1);
            }

            this.UpdateShopObjects(!DebugParameters.disableShop);
            this.RefreshLoadTip();
            this.RefreshGoods();
            this.OnLoadingStage();
            this.OnAchieves();
            this.OnBonusAvailable();
            this.OnProfileRefresh();
            this.OnUnread();
            this.OnInvitations();
            Logger.Log("UIManager: initialized");
        }

        private void OnDisable()
        {
            CoreManager.onAuthProgress -= OnSceneLoadProgress;
            InputManager.OnEscapeButton -= Back;
            InputManager.OnReturnButton -= OnReturnButton;
            SocialManager.onAuth -= OnStartEnter;
            CoreManager.onLoadingStage -= OnLoadingStage;
            PlayerVisualizer.onChatClick -= OnPlayerChatClick;
            CoreManager.onTable -= OnTable;
            CoreManager.onAccount -= OnAccount;
            CoreManager.onProfileChanged -= OnProfileRefresh;
            CoreManager.onRoomsChanged -= RefreshRooms;
            CoreManager.onTablesChanged -= RefreshTables;
            ClientManager.onDisconnect -= OnDisconnectFromServer;
            ClientManager.onAdminMessage -= OnAdminMessage;
            ClientManager.onRename -= OnResponseRename;
            ClientManager.onExchange -= OnResponseExchange;
            CoreManager.onGoodsChanged -= RefreshGoods;
            CoreManager.onReconnect -= OnSuccessReconnect;
            CoreManager.onOnlineCount -= OnOnlineCount;
            ClientManager.onInviteToTable -= OnInviteToTable;
            paymentVisualizer.onPurchasePressed -= OnPaymentPressed;
            exchangeVisualizer.onExchange -= ExchangeAziks;
            bonusVisualizer.onBonusReady -= OnBonusAvailable;
            AchievmentsManager.onAchieves -= OnAchieves;
            tablesVisualizer.onClick -= OnTableClick;
            AdManager.onSuccessReward -= OnSuccessReward;
            FriendsManager.onInvitationsChanged -= OnInvitations;
            FriendsManager.onUnreadChanged -= OnUnread;
            PlayEventManager.onPotRefresh -= OnPotRefresh;
            PlayEventManager.onTableDeckRefresh -= OnTableDeckRefresh;
            PlayEventManager.onTrumpRefresh -= OnTrumpRefresh;
            PlayEventManager.onStateRefresh -= OnStageChanged;
            PlayEventManager.onPlayWin -= OnPlayWin;
            PlayEventManager.onAllTableInfoRefresh -= OnAllTableInfoRefresh;
            PlayEventManager.onBribeWin -= OnBribeWin;
            PlayEventManager.onMinBetRefresh -= OnMinBetChanged;
            PlayEventManager.onCardSelectedByPlayer -= OnCardSelectByPlayer;
            PlayEventManager.onDealCards -= OnDealCards;
            PlayEventManager.onActiveTurn -= OnActiveTurnRefresh;
            AziPlayer.onLocalPlayer -= AssignLocalPlayer;
            AziPlayerManager.onDisconnect -= OnDisconnectFromServer;
        }

        #endregion

        #region Listening players

        /// <summary>
        /// If the local player is already placed the play screen opens. The subscriptions are then
        /// made, and OnDestroyPlayer removes them when that player object goes away. Bribes and the
        /// slider minimum are synced once because their events may already have fired.
        /// </summary>
        private void BindAziPlayerEvents()
        {
            if (AziPlayer.localPlayer != null)
            {
                if (AziPlayer.localPlayer.initVisualPos && state != ScreenState.play)
                {
                    SetState(ScreenState.play);
                }

                AziPlayer.localPlayer.onHandChanged += OnHandRefresh;
                AziPlayer.localPlayer.onBribesChanged += OnBribesCountRefresh;
                AziPlayer.localPlayer.onPlayerCurrentPlayerChanged += OnCurrentPlayerChanged;
                AziPlayer.localPlayer.onDarkChanged += OnPlayerDarkChanged;
                AziPlayer.localPlayer.onActiveCardsChanged += OnActiveCardsRefresh;
                AziPlayer.localPlayer.onInitJoinChanged += OnInitJoinChanged;
                AziPlayer.localPlayer.onVisualPosChanged += OnPlayScreenFullyLoaded;
                AziPlayer.localPlayer.onFirstPlayerChanged += OnFirstPlayerChanged;
                AziPlayer.localPlayer.onDestroy += OnDestroyPlayer;
                Logger.Log("UIManager: binded local player events.");
                OnBribesCountRefresh();
                OnMinBetChanged(minBet);
            }
        }

        /// <summary>
        /// Resets play values, the notice queue and the table widgets on table entry. The table
        /// name is cropped to 18 characters, the slider step becomes the table's bet, and the trump
        /// starts face down.
        /// </summary>
        private void SetPlayDefaults()
        {
            step = 0;
            minBet = 0L;
            halfPot = 0L;
            activeTurn = false;
            disconnectRequest = false;
            disconnect = false;
            successTransaction = false;
            notifyQueue.Clear();
            currentNotify = null;
            handVisualizer.Refresh(new List<Card>());
            bribeSlider.value = 0;
            potVisualizer.valueBet = 0L;
            tableLabelName.text = StringExtensions.CropString(CoreManager.table.tableName, 18);
            betSlider.step = CoreManager.table.bet;
            betSlider.maxRatio = 10L;
            trumpVisualizer.shirt = true;
            darkButtons.SetActive(false);
            tradeButtons.SetActive(false);
            betSlider.Switch(false);
            chatController.opened = false;
            OnProfileRefresh();
        }

        /// <summary>
        /// Unsubscribes from the player that raised the event rather than from localPlayer, which
        /// may already point elsewhere.
        /// </summary>
        private void OnDestroyPlayer(AziPlayer player)
        {
            player.onHandChanged -= OnHandRefresh;
            player.onBribesChanged -= OnBribesCountRefresh;
            player.onPlayerCurrentPlayerChanged -= OnCurrentPlayerChanged;
            player.onDarkChanged -= OnPlayerDarkChanged;
            player.onActiveCardsChanged -= OnActiveCardsRefresh;
            player.onInitJoinChanged -= OnInitJoinChanged;
            player.onVisualPosChanged -= OnPlayScreenFullyLoaded;
            player.onFirstPlayerChanged -= OnFirstPlayerChanged;
            player.onDestroy -= OnDestroyPlayer;
        }

        #endregion

        #region Visual

        /// <summary>
        /// Picks the language: a saved "english" or "russian" is used; any other saved value, or
        /// none, falls back to the system language, which is then saved. The toggles are detached
        /// from their group while both values are set and reattached afterwards, and initLang is
        /// raised last so the toggle callbacks start acting only from then on.
        /// </summary>
        private void InitLang()
        {
            rusToggle.group = null;
            engToggle.group = null;
            if (PlayerPrefs.HasKey(langKey))
            {
                var savedLanguage = PlayerPrefs.GetString(langKey);
                if (savedLanguage.Equals("english"))
                {
                    LanguageManager.currentLanguage = Language.english;
                }
                else
                {
                    if (savedLanguage.Equals("russian"))
                    {
                        LanguageManager.currentLanguage = Language.russian;
                    }
                    else
                    {
                        LanguageManager.currentLanguage = LanguageManager.GetSystemLanguage();
                        PlayerPrefs.SetString(langKey, LanguageManager.currentLanguage.ToString());
                    }
                }
            }
            else
            {
                LanguageManager.currentLanguage = LanguageManager.GetSystemLanguage();
                PlayerPrefs.SetString(langKey, LanguageManager.currentLanguage.ToString());
            }

            rusToggle.isOn = LanguageManager.currentLanguage == Language.russian;
            engToggle.isOn = LanguageManager.currentLanguage == Language.english;
            rusToggle.group = langToggleGroup;
            engToggle.group = langToggleGroup;
            initLang = true;
        }

        private void UpdateShopObjects(bool on)
        {
            for (var i = 0; i < shopObjects.Length; ++i)
            {
                shopObjects[i].SetActive(on);
            }
        }

        private void SwitchOffAllCanvasGroups()
        {
            // Iterates over every ScreenState value, so groups for all states are hidden, not just
            // the current one.
            var values = Enum.GetValues(typeof(ScreenState));
            for (var i = 0; i < values.Length; ++i)
            {
                GetStateCanvasGroup((ScreenState) values.GetValue(i)).Switch(false);
            }
        }

        /// <summary>
        /// Linear scan of screens; the first entry for the state wins, and null is returned when
        /// there is none.
        /// </summary>
        private CanvasGroup GetStateCanvasGroup(ScreenState st)
        {
            for (var i = 0; i < screens.Length; ++i)
            {
                if (screens[i].state == st)
                {
                    return screens[i].group;
                }
            }

            return null;
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
