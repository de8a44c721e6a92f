/*
 * Mirrors one player seated at a card table as a pooled Unity component. Server updates arrive
 * through the Rpc methods and pass into property setters, most of which raise a per-field event
 * only when the value actually changes. Commands from the local player go out as Packets tagged
 * with the profile id and table id. Static state tracks every live player and the single local
 * player: OnStartClient registers the instance and, for the local player, subscribes to profile
 * and gift updates, while OnRemove undoes both and resets the fields so the pooled object can be
 * reused. Whether an instance is local depends only on its id, so id must be set before any call
 * that branches on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NLPool;
using CALVENEX.Networking;
using CALVENEX.Visual;
using CALVENEX.Achievements;

namespace CALVENEX
{
    public sealed class AziPlayer : MonoBehaviour
    {
        /// <summary>
        /// Mirrors of server-side table state. Reset clears all of these to false without raising
        /// their events.
        /// </summary>
        private bool _initJoin;
        private bool _currentPlayer;
        private bool _inGame;
        private bool _dealer;
        private bool _dark;
        private bool _firstPlayer;

        private int _id;
        /// <summary>
        /// Default name, restored by Reset.
        /// </summary>
        private string _username = "Player";
        /// <summary>
        /// Filled with real cards only for the local player through SetHand; for other players only
        /// a card count is passed on through onCardsCountChanged.
        /// </summary>
        private List<Card> hand = new List<Card>();
        private int _bribes;
        private long _bet;

        /// <summary>
        /// -1 means no seat has been assigned through SetPos yet; Reset puts it back to -1.
        /// </summary>
        private int _posIndex = -1;
        private bool _initVisualPos;

        /// <summary>
        /// Per-instance notifications for views. Most fire only when the value changes, but id,
        /// username and iconLink fire on every assignment.
        /// </summary>
        public Action onPlayerInGameChanged;
        public Action onPlayerDealerChanged;
        public Action onPlayerCurrentPlayerChanged;
        public Action onBribesChanged;
        public Action onUsernameChanged;
        public Action onBetChanged;
        public Action<int> onCardsCountChanged;
        public Action<PlayerAction> onPlayerAction;
        public Action<List<Card>> onHandChanged;
        public Action<int> onVisualPosChanged;
        public Action onDarkChanged;
        public Action<List<Card>> onActiveCardsChanged;
        public Action onStartLocalPlayer;
        public Action onInitJoinChanged;
        public Action<AziPlayer> onDestroy;
        public Action<bool> onChipsRequest;
        public Action onPlayerIdChanged;
        public Action<string> onPlayerIconChanged;
        public Action onIsTopChanged;
        public Action onReconnectingChanged;
        public Action onFirstPlayerChanged;
        public Action<int> onCustomTime;
        public Action onGamesChanged;
        public Action onWinGamesChanged;
        public Action onLevelChanged;
        public Action onGiftsChanged;

        /// <summary>
        /// Registry of every started player. It is added to in OnStartClient and removed from in
        /// OnRemove, each time followed by onAllPlayersCountChanged.
        /// </summary>
        public static List<AziPlayer> allPlayers = new List<AziPlayer>();
        public static Action<AziPlayer> onLocalPlayer;
        public static Action onAllPlayersCountChanged;

        // - other - //

        private int _top = -1, _level = -1;
        /// <summary>
        /// These start at -1 on a new instance. Reset sets games, winGames and level to 0 but puts
        /// top back to -1.
        /// </summary>
        private long _games = -1, _winGames = -1;
        private string _iconLink = String.Empty;
        private string _giftsStr = String.Empty;

        /// <summary>
        /// Replaced as a whole list whenever a new giftsStr parses successfully.
        /// </summary>
        public List<Gift> gifts = new List<Gift>();

        /// <summary>
        /// Removes every registered player and returns each one to its pool.
        /// </summary>
        public static void DestroyAll()
        {
            // Copying first is required because OnRemove calls RemovePlayer, which shrinks
            // allPlayers. Iterating the live list would skip entries: with three players, removing
            // index 0 shifts the second one into index 0 while the loop moves on to index 1.
            AziPlayer[] pls = new AziPlayer[allPlayers.Count];
            for (int i = 0; i < allPlayers.Count; i++)
            {
                pls[i] = allPlayers[i];
            }

            for (int i = 0; i < pls.Length; i++)
            {
                pls[i].OnRemove();
                // Called after OnRemove has already reset the fields, so the object goes back to
                // the pool in its default state.
                pls[i].GetComponent<PoolObject>().Return();
            }
        }
        
        /// <summary>
        /// Compares against the profile id at the moment of each call. A reset instance has id 0,
        /// so it counts as local only if the profile id is also 0.
        /// </summary>
        public bool isLocalPlayer { get { return id == CoreManager.profile.id; } }
        
        public string giftsStr
        {
            get
            {
                return _giftsStr;
            }
            private set
            {
                // An identical string is ignored, so the list is not re-parsed.
                if (!_giftsStr.Equals(value))
                {
                    _giftsStr = value;

                    // The string is stored even if parsing fails, but gifts and the event are
                    // updated only on success. Because of that, sending the same unparsable string
                    // again is skipped by the equality check above.
                    if(AziJsonParser.ParseUserGifts(giftsStr, out List<Gift> g))
                    {
                        gifts = g;
                        if (onGiftsChanged != null) onGiftsChanged();
                    }
                }
            }
        }

        private static AziPlayer _localPlayer = null;
        /// <summary>
        /// Set in OnStartLocalPlayer and cleared in OnRemove. Between those calls it points at the
        /// one instance whose id matches the profile.
        /// </summary>
        public static AziPlayer localPlayer
        {
            get { return _localPlayer; }
            private set { _localPlayer = value; }
        }

        public int level
        {
            get
            {
                return _level;
            }
            set
            {
                if (_level != value)
                {
                    _level = value;
                    if (onLevelChanged != null) onLevelChanged();
                }
            }
        }

        public long games
        {
            get
            {
                return _games;
            }
            set
            {
                if (_games != value)
                {
                    _games = value;
                    if (onGamesChanged != null) onGamesChanged();
                }
            }
        }

        public long winGames
        {
            get
            {
                return _winGames;
            }
            set
            {
                if (_winGames != value)
                {
                    _winGames = value;
                    if (onWinGamesChanged != null) onWinGamesChanged();
                }
            }
        }

        public int top
        {
            get { return _top; }
            set 
            { 
                // For remote players the value comes from CoreManager.IsTop(id); for the local
                // player it comes from CoreManager.top.
                if(_top != value)
                {
                    _top = value;
                    if (onIsTopChanged != null)
                        onIsTopChanged();
                }
            }
        }
        
        public int posIndex
        {
            get { return _posIndex; }
            private set { _posIndex = value; }
        }

        public bool initVisualPos
        {
            get { return _initVisualPos; }
            private set { _initVisualPos = value; }
        }

        /// <summary>
        /// Tag used in log lines, for example "[Player, id:0]" for a reset instance.
        /// </summary>
        public string IdLog()
        {
            return "[" + username + ", id:"+id + "]";
        }

        public string iconLink
        {
            get { return _iconLink; }
            private set 
            {
                // A null value is ignored and keeps the previous link. Any non-null value, even an
                // unchanged one, raises onPlayerIconChanged with that value.
                if (value != null)
                {
                    _iconLink = value;
                    if(onPlayerIconChanged != null)
                        onPlayerIconChanged(value);
                }
            }
        }

        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // There is no change check here, so every assignment raises onPlayerIdChanged.
                // That includes the reassignment to the profile id in OnStartLocalPlayer.
                _id = value;
                if (onPlayerIdChanged != null) onPlayerIdChanged();
            }
        }

        public string username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                if (onUsernameChanged != null)
                    onUsernameChanged();
                // Renames the GameObject so the scene hierarchy shows the player name.
                gameObject.name = value;
            }
        }

        /// <summary>
        /// Raises onPlayerAction locally without sending anything to the server.
        /// </summary>
        public void PlayerAction(PlayerAction action)
        {
            if(onPlayerAction != null)
                onPlayerAction(action);
        }

        public bool initJoin
        {
            get
            {
                return _initJoin;
            }
            set
            {
                if(_initJoin != value)
                {
                    _initJoin = value;
                    if(onInitJoinChanged != null)
                        onInitJoinChanged();
                }
            }
        }

        public bool inGame
        {
            get
            {
                return _inGame;
            }
            set
            {
                if (_inGame != value)
                {
                    _inGame = value;
                    if (onPlayerInGameChanged != null) onPlayerInGameChanged();
                }
            }
        }

        public bool firstPlayer
        {
            get
            {
                return _firstPlayer;
            }
            set
            {
                if(_firstPlayer != value)
                {
                    _firstPlayer = value;
                    if(onFirstPlayerChanged != null)
                        onFirstPlayerChanged();
                }
            }
        }

        public bool dealer
        {
            get
            {
                return _dealer;
            }
            set
            {
                if (_dealer != value)
                {
                    _dealer = value;
                    if (onPlayerDealerChanged != null) onPlayerDealerChanged();
                }
            }
        }

        public bool dark
        {
            get
            {
                return _dark;
            }
            set
            {
                if(_dark != value)
                {
                    _dark = value;
                    if (onDarkChanged != null) onDarkChanged();
                }
            }
        }

        public List<Card> GetHand()
        {
            return hand;
        }

        public int bribes
        {
            get
            {
                return _bribes;
            }
            set
            {
                if (_bribes != value)
                {
                    _bribes = value;
                    if (onBribesChanged != null) onBribesChanged();
                }
            }
        }

        public long bet
        {
            get
            {
                return _bet;
            }
            set
            {
                if(_bet != value)
                {
                    _bet = value;
                    if (onBetChanged != null) onBetChanged();
                }
            }
        }

        public bool currentPlayer
        {
            get { return _currentPlayer; }
            set
            {
                if (_currentPlayer != value)
                {
                    _currentPlayer = value;
                    // Losing the turn also clears firstPlayer. In that case onFirstPlayerChanged
                    // fires before onPlayerCurrentPlayerChanged.
                    if(!value && firstPlayer)
                        firstPlayer = false;
                    if (onPlayerCurrentPlayerChanged != null) onPlayerCurrentPlayerChanged();
                }
            }
        }

        /// <summary>
        /// Records the seat index. For the local player the index is also copied into
        /// AziPlayerPlacement.localServerIndex, which other placement code reads.
        /// </summary>
        public void SetPos(int index)
        {
            // Set before posIndex and the event, so subscribers already see initVisualPos as true.
            initVisualPos = true;

            posIndex = index;

            if (isLocalPlayer) AziPlayerPlacement.localServerIndex = index;

            if (onVisualPosChanged != null) onVisualPosChanged(index);
        }

        /// <summary>
        /// Must be called after id is assigned, because both the local-player check and IsTop(id)
        /// depend on it.
        /// </summary>
        public void OnStartClient()
        {
            Logger.Log("AziPlayer " + IdLog() + ": OnStartClient.");

            AddPlayer(this);

            if (isLocalPlayer)
                OnStartLocalPlayer();
            else
                top = CoreManager.IsTop(id);
        }

        /// <summary>
        /// The order matters here. The method unsubscribes and clears localPlayer while id is still
        /// valid, then unregisters the player, then raises onDestroy while username and id are
        /// still readable, and resets the fields last.
        /// </summary>
        public void OnRemove()
        {
            Logger.Log("AziPlayer: " + IdLog() + " destroying.");

            if (isLocalPlayer)
            {
                CoreManager.onProfileChanged -= OnProfileRefresh;
                AchievmentsManager.onUserGifts -= OnUserGiftsRefresh;
                localPlayer = null;
            }

            RemovePlayer(this);
                
            if (onDestroy != null) onDestroy(this);

            Reset();
        }

        // -- RPC -- //

        public void RpcRefreshGifts(string newGifts)
        {
            // The local player's profile fields come from CoreManager through OnProfileRefresh, so
            // values the server sends for the local player are ignored here and in the other
            // remote-only refreshes below.
            if (!isLocalPlayer) 
                giftsStr = newGifts;
        }

        public void RpcRefreshLevel(int newLevel)
        {
            if (!isLocalPlayer) 
                level = newLevel;
        }

        public void RpcRefreshGames(long newGames)
        {
            if (!isLocalPlayer) 
                games = newGames;
        }

        public void RpcRefreshWinGames(long newWinGames)
        {
            if (!isLocalPlayer) 
                winGames = newWinGames;
        }

        public void RpcRefreshIcon(string icon)
        {
            if (!isLocalPlayer)
                iconLink = icon;
        }

        /// <summary>
        /// The int is cast straight to PlayerAction without a range check, and the result is passed
        /// to listeners without changing any state.
        /// </summary>
        public void RpcRefreshPlayerAction(int action)
        {
            if(onPlayerAction != null)
                onPlayerAction((PlayerAction)action);
        }

        public void RpcRefreshCurrentPlayer(bool newCurrentPlayer)
        {
            currentPlayer = newCurrentPlayer;
        }

        public void RpcRefreshInGame(bool inGame)
        {
            this.inGame = inGame;
        }

        public void RpcRefreshDealer(bool dealer)
        {
            this.dealer = dealer;
        }

        public void RpcRefreshInitJoin(bool initJoin)
        {
            // This flag and the next two are applied only to the local player; copies sent for
            // other players are dropped.
            if (isLocalPlayer)
                this.initJoin = initJoin;
        }

        public void RpcRefreshFirstPlayer(bool firstPlayer)
        {
            if (isLocalPlayer)
                this.firstPlayer = firstPlayer;
        }

        public void RpcRefreshDark(bool dark)
        {
            if (isLocalPlayer)
                this.dark = dark;
        }

        /// <summary>
        /// The local player receives the actual cards. For others only the length is forwarded, so
        /// a 5-element array results in onCardsCountChanged(5).
        /// </summary>
        public void RpcRefreshHand(int[] newHand)
        {
            if (isLocalPlayer)
                SetHand(Card.CardsFromIntArray(newHand));
            else
                if (onCardsCountChanged != null) onCardsCountChanged(newHand.Length);
        }

        public void RpcRefreshUsername(string newPlayerName)
        {
            if(!isLocalPlayer)
                username = newPlayerName;
        }

        public void RpcRefreshBet(long newBet)
        {
            bet = newBet;
        }
        
        /// <summary>
        /// Unlike the single-field Rpc methods, this one applies its values to the local player
        /// too. A null icon leaves iconLink unchanged.
        /// </summary>
        public void RpcRefreshAllUserInfo(string username, int level, long games, long winGames, string icon, int[] achievments)
        {
            this.username = username;
            this.level = level;
            this.games = games;
            this.winGames = winGames;
            this.iconLink = icon;
        } 

        /// <summary>
        /// Applies a full snapshot of the seat state through the setters, so each changed field
        /// raises its own event.
        /// </summary>
        public void RpcRefreshAllPlayerInfo(long bet, int [] cards, bool currentPlayer, bool inGame, int bribes, bool dealer, bool dark, 
            bool firstPlayer, bool initJoin)
        {
            this.bet = bet;
            // currentPlayer is set before firstPlayer. If currentPlayer going false clears
            // firstPlayer, the assignment below then restores the packet's value, so the packet's
            // firstPlayer is what remains.
            this.currentPlayer = currentPlayer;
            this.inGame = inGame;
            this.bribes = bribes;
            this.dealer = dealer;
            this.dark = dark;
            this.firstPlayer = firstPlayer;
            this.initJoin = initJoin;
            // Same split as RpcRefreshHand: cards for the local player, only the count for others.
            if (isLocalPlayer)
                SetHand(Card.CardsFromIntArray(cards));
            else
                if (onCardsCountChanged != null) onCardsCountChanged(cards.Length);
        }

        public void RpcRefreshBribes(int newBribes)
        {
            bribes = newBribes;
        }

        /// <summary>
        /// Active cards are passed straight to listeners and not stored. Calls for non-local
        /// players do nothing.
        /// </summary>
        public void RpcRefreshActiveCards(int[] activeCards)
        {
            if (isLocalPlayer)
                if (onActiveCardsChanged != null) onActiveCardsChanged(Card.CardsFromIntArray(activeCards));
        }

        // -- Command -- //

        public void CmdBuyGift(int toId, int giftId)
        {
            // Every Cmd method sends only from the local player. On any other instance it logs an
            // error and sends nothing.
            if (isLocalPlayer)
                ClientManager.BuyGift(CoreManager.profile.id, toId, giftId);
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdBuyGiftAll(int giftId)
        {
            if (isLocalPlayer)
            {
                // Identifies the sender by the profile id, which for the local player equals this
                // instance's id.
                Packet p = new Packet(NetworkProtocol.RequestBuyGiftAll);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("gift_id", giftId);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdLeave()
        {
            if (isLocalPlayer)
            {
                // Each table command carries the user and the current CoreManager.table id, so a
                // table must be set before these are called.
                Packet p = new Packet(NetworkProtocol.CmdLeave);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("table_id", CoreManager.table.id);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdFold()
        {
            if (isLocalPlayer)
            {
                Packet p = new Packet(NetworkProtocol.CmdFold);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("table_id", CoreManager.table.id);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdTurn(long bet)
        {
            if (isLocalPlayer)
            {
                // The amount is sent as given; no check against any balance is made here.
                Packet p = new Packet(NetworkProtocol.CmdTurn);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("table_id", CoreManager.table.id);
                p.Set("bet", bet);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdPassTurn()
        {
            if (isLocalPlayer)
            {
                Packet p = new Packet(NetworkProtocol.CmdPassTurn);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("table_id", CoreManager.table.id);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdRaise(long bet)
        {
            if (isLocalPlayer)
            {
                Packet p = new Packet(NetworkProtocol.CmdRaise);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("table_id", CoreManager.table.id);
                p.Set("bet", bet);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdCall()
        {
            if (isLocalPlayer)
            {
                Packet p = new Packet(NetworkProtocol.CmdCall);
                p.Set("user_id", CoreManager.profile.id);
                p.Set("table_id", CoreManager.table.id);
                p.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdSelectCard(int card)
        {
            if (isLocalPlayer)
            {
                // The card is sent as the raw int, the same form Card.CardsFromIntArray reads from
                // incoming arrays.
                Packet packet = new Packet(NetworkProtocol.CmdSelectCard);    
                packet.Set("user_id", CoreManager.profile.id);
                packet.Set("table_id", CoreManager.table.id);
                packet.Set("card", card);
                packet.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdJoin()
        {
            if (isLocalPlayer)
            {
                Packet packet = new Packet(NetworkProtocol.CmdJoin);
                packet.Set("user_id", CoreManager.profile.id);
                packet.Set("table_id", CoreManager.table.id);
                packet.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        public void CmdCancelJoin()
        {
            if (isLocalPlayer)
            {
                Packet packet = new Packet(NetworkProtocol.CmdCancelJoin);
                packet.Set("user_id", CoreManager.profile.id);
                packet.Set("table_id", CoreManager.table.id);
                packet.Send();
            }
            else
                Logger.LogError("AziPlayer: trying send cmd, but not local player");
        }

        // - private - //

        private void Reset()
        {
            _username = "Player";

            _initJoin = false;
            _currentPlayer = false;
            _inGame = false;
            _dealer = false;
            _dark = false;
            _firstPlayer = false;

            _id = 0;
            // SetHand stores the list it receives by reference, so clearing here also empties the
            // list that onHandChanged listeners were given.
            hand.Clear();
            _bribes = 0;
            _bet = 0;

            _initVisualPos = false;
            _posIndex = -1;

            _top = -1;

            _iconLink = String.Empty;
            // These go to 0, not the -1 a new instance starts with, so after reuse a first
            // assignment of 0 does not raise their events.
            _level = 0;
            _games = 0;
            _winGames = 0;
            _giftsStr = String.Empty;
        }

        private static void AddPlayer(AziPlayer p)
        {
            // The same instance added twice would be listed twice; this method has no duplicate
            // check.
            allPlayers.Add(p);
            if (onAllPlayersCountChanged != null) onAllPlayersCountChanged();
        }

        private static void RemovePlayer(AziPlayer p)
        {
            // When the player is not in the list, Remove does nothing, but the count event still
            // fires.
            allPlayers.Remove(p);
            if (onAllPlayersCountChanged != null) onAllPlayersCountChanged();
        }

        private void OnUserGiftsRefresh()
        {
            // Copies the shared gifts string through the giftsStr setter, which parses it and
            // raises onGiftsChanged when the string changes.
            giftsStr = AchievmentsManager.giftsStr;
        }

        private void OnProfileRefresh()
        {
            // The guard matters because the handler can fire after the profile id has changed.
            if(isLocalPlayer)
            {
                iconLink = CoreManager.profile.avatar;
                username = CoreManager.profile.userName;
                level = CoreManager.profile.level;
                games = CoreManager.profile.gamesCount;
                winGames = CoreManager.profile.winnerCount;
            }
        }

        private void SetHand(List<Card> newHand)
        {
            if(isLocalPlayer)
            {
                // Stores the given list itself rather than a copy.
                hand = newHand;
                RefreshCards();
            }
        }

        private void RefreshCards()
        {
            if(isLocalPlayer)
                if (onHandChanged != null) onHandChanged(hand);

            // Fires for the local player too, after onHandChanged, with the new hand size.
            if (onCardsCountChanged != null) onCardsCountChanged(hand.Count);
        }

        /// <summary>
        /// Binds this instance as the local player and loads its profile data.
        /// </summary>
        private void OnStartLocalPlayer()
        {            
            if (isLocalPlayer)
            {
                // localPlayer is set and onLocalPlayer is raised before the profile values are
                // pulled in, so those listeners may still see the previous or default username,
                // level and icon.
                localPlayer = this;

                if (onLocalPlayer != null) onLocalPlayer(this);

                Logger.Log("AziPlayer: OnStartLocalPlayer. " + IdLog());

                id = CoreManager.profile.id;
                top = CoreManager.top;

                // Loads the current values once before subscribing, so later handlers only need to
                // apply changes. OnRemove removes both subscriptions.
                OnProfileRefresh();
                OnUserGiftsRefresh();

                CoreManager.onProfileChanged += OnProfileRefresh;
                AchievmentsManager.onUserGifts += OnUserGiftsRefresh;

                if (onStartLocalPlayer != null)
                    onStartLocalPlayer();
            }
        }
    }
}
