/*
 * Keeps the client's set of pooled AziPlayer objects in step with server packets for the table.
 * While the component is enabled, static handlers are registered with ClientManager for each
 * player-related protocol id. Add and delete packets create or return pooled players. Each refresh
 * packet is decoded by key and forwarded to the matching player found in AziPlayer.allPlayers.
 * Full user-info and player-info packets create a missing player on demand, while the single-field
 * refreshes drop packets for unknown ids. Other code learns about joins, removals and the local
 * user's disconnect through the three static events.
 */
using System;
using CALVENEX.Networking;
using NLPool;
using UnityEngine;

namespace CALVENEX
{
    public sealed class AziPlayerManager : MonoBehaviour
    {
        /// <summary>
        /// Raised with the server's reason string only when a delete packet names the local
        /// profile's id. It fires before that player object is removed.
        /// </summary>
        public static Action<string> onDisconnect;
        /// <summary>
        /// Raised after a new player has its id and seat set and OnStartClient has run, so
        /// listeners receive a fully set-up object.
        /// </summary>
        public static Action<AziPlayer> onAddPlayer;
        /// <summary>
        /// Raised with the removed player's id after its pooled object has been returned.
        /// </summary>
        public static Action<int> onDeletePlayer;
        
        /// <summary>
        /// Handler registration follows the component's enabled state. Every protocol id registered
        /// here has a matching unregister call in OnDisable, so a new handler needs an entry in
        /// both methods to keep the two lists in step.
        /// </summary>
        void OnEnable()
        {
            ClientManager.RegisterHandler(NetworkProtocol.RpcAddPlayer, RpcAddPlayer);
            ClientManager.RegisterHandler(NetworkProtocol.RpcDeletePlayer, RpcDeletePlayer);
            
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshUserInfo, RpcRefreshUserInfo);
        
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshPlayerInfo, RpcRefreshPlayerInfo);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshLevel, RpcRefreshLevel);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshGames, RpcRefreshGames);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshWinGames, RpcRefreshWinGames);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshIcon, RpcRefreshIcon);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshPlayerAction, RpcRefreshPlayerAction);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshCurrentPlayer, RpcRefreshCurrentPlayer);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshInGame, RpcRefreshInGame);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshDealer, RpcRefreshDealer);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshInitJoin, RpcRefreshInitJoin);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshFirstPlayer, RpcRefreshFirstPlayer);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshDark, RpcRefreshDark);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshHand, RpcRefreshHand);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshUsername, RpcRefreshUsername);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshBet, RpcRefreshBet);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshBribes, RpcRefreshBribes);
            ClientManager.RegisterHandler(NetworkProtocol.RpcRefreshActiveCards, RpcRefreshActiveCards);
            
            Logger.Log("AziPlayerManager: registered handlers");
        }

        /// <summary>
        /// Removes each id that OnEnable registered, one for one.
        /// </summary>
        void OnDisable()
        {
            ClientManager.UnregisterHandler(NetworkProtocol.RpcAddPlayer);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcDeletePlayer);
            
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshUserInfo);
        
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshPlayerInfo);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshLevel);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshGames);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshWinGames);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshIcon);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshPlayerAction);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshCurrentPlayer);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshInGame);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshDealer);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshInitJoin);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshFirstPlayer);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshDark);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshHand);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshUsername);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshBet);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshBribes);
            ClientManager.UnregisterHandler(NetworkProtocol.RpcRefreshActiveCards);
            
            Logger.Log("AziPlayerManager: unregistered handlers");
        }

        /// <summary>
        /// Scans AziPlayer.allPlayers in order and returns the first player with a matching id, or
        /// null when none matches. The cost grows with the number of seated players.
        /// </summary>
        private static AziPlayer FindPlayer(int id)
        {
            for (int i = 0; i < AziPlayer.allPlayers.Count; i++)
            {
                if (AziPlayer.allPlayers[i].id == id)
                {
                    return AziPlayer.allPlayers[i];
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Uses the same scan keyed on seat index. AddPlayer uses it to find whoever already
        /// occupies the seat a new player is being placed in.
        /// </summary>
        private static AziPlayer FindPlayerByPos(int posIndex)
        {
            for (int i = 0; i < AziPlayer.allPlayers.Count; i++)
            {
                if (AziPlayer.allPlayers[i].posIndex == posIndex)
                {
                    return AziPlayer.allPlayers[i];
                }
            }
            
            return null;
        }

        /// <summary>
        /// Relies on Unity's object-to-bool conversion on the found player, so a null result or a
        /// destroyed object gives false.
        /// </summary>
        public static bool ContainsPlayer(int id)
        {
            return FindPlayer(id);
        }

        /// <summary>
        /// Ignores an id that is already present, so a repeated add packet for the same user
        /// changes nothing, not even the seat. A seat holds one player: if another id sits at
        /// posIndex, that player is deleted first, and onDeletePlayer fires before onAddPlayer.
        /// Example: with player 7 at seat 2, an add for id 9 at seat 2 removes 7 and then seats 9.
        /// </summary>
        private static void AddPlayer(int id, int posIndex)
        {
            if (!ContainsPlayer(id))
            {
                Logger.Log("AziPlayerManager: adding player " + id);

                AziPlayer aziPlayer = FindPlayerByPos(posIndex);

                if (aziPlayer)
                {
                    Logger.Log("AziPlayerManager: removing player with same pos index " + aziPlayer.IdLog());

                    DeletePlayer(aziPlayer);
                }
                
                // The new player comes from the pool rather than being instantiated. Its id and
                // seat are set before OnStartClient so that the startup code sees them.
                PoolObject poolObject = PoolManager.Get((uint)PrefabId.AziPlayer);
                AziPlayer newPlayer = poolObject.GetComponent<AziPlayer>();
                
                newPlayer.id = id;
                newPlayer.SetPos(posIndex);
                
                newPlayer.OnStartClient();
                
                onAddPlayer?.Invoke(newPlayer);
            }
        }

        /// <summary>
        /// An unknown id yields null from FindPlayer, which the overload below treats as nothing to
        /// delete.
        /// </summary>
        private static void DeletePlayer(int id)
        {
            AziPlayer player = FindPlayer(id);
            
            DeletePlayer(player);
        }

        /// <summary>
        /// The Unity truthiness check skips a null or destroyed player, so no log, callback, pool
        /// return or event happens for it.
        /// </summary>
        private static void DeletePlayer(AziPlayer player)
        {
            if (player)
            {
                Logger.Log("AziPlayerManager: deleting player " + player.IdLog());
                
                // The id is read before OnRemove and the pool return, so the event reports the id
                // the player had while seated, whatever those steps do to the component.
                int id = player.id;

                player.OnRemove();
                
                player.GetComponent<PoolObject>().Return();
                
                onDeletePlayer?.Invoke(id);
            }
        }

        /// <summary>
        /// Ids of zero or below are dropped. Valid ids go through AddPlayer, which also handles
        /// duplicates and seat clashes.
        /// </summary>
        private static void RpcAddPlayer(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");
            int posIndex = packet.GetInt("pos_index");

            if (userId > 0)
            {
                AddPlayer(userId, posIndex);
            }
        }

        /// <summary>
        /// The disconnect check runs before the deletion and independently of it, so listeners hear
        /// about the local user leaving the table while that player's object still exists.
        /// </summary>
        private static void RpcDeletePlayer(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            // A match means the packet removes this client's own user. Other ids only lead to the
            // deletion below.
            if (userId == CoreManager.profile.id)
            {
                string reason = packet.GetString("reason");
                
                Logger.Log("AziPlayerManager: rpc about disconnect from table. Reason: " + reason);
                
                onDisconnect?.Invoke(reason);
            }
            
            if (userId > 0)
            {
                DeletePlayer(userId);
            }
        }
        
        /// <summary>
        /// Unlike the single-field refreshes, this handler creates the player at pos_index when the
        /// id is unknown. It then looks the player up again to get the new object before pushing
        /// every user field in one call.
        /// </summary>
        private static void RpcRefreshUserInfo(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            string username = packet.GetString("username");
            int level = packet.GetInt("level");
            long games = packet.GetLong("games");
            long win = packet.GetLong("win_games");
            string iconLink = packet.GetString("icon_link");
            int[] achievments = packet.GetIntArray("achievments");
            int posIndex = packet.GetInt("pos_index");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer == null)
            {
                // AddPlayer may first delete another player sitting at pos_index, which raises
                // onDeletePlayer before this player is filled in.
                AddPlayer(userId, posIndex);
                aziPlayer = FindPlayer(userId);
            }

            aziPlayer.RpcRefreshAllUserInfo(username, level, games, win, iconLink, achievments);
        }

        /// <summary>
        /// Every handler calls this first. Its body is empty, so the calls have no effect on the
        /// packet.
        /// </summary>
        private static void LogPacket(Packet packet)
        {
        }

        /// <summary>
        /// Applies the full game-state snapshot for one player. Like RpcRefreshUserInfo, it creates
        /// the player at pos_index if that player is missing, so a late joiner can be built from
        /// this packet alone.
        /// </summary>
        private static void RpcRefreshPlayerInfo(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            long bet = packet.GetLong("bet");
            int[] cards = packet.GetIntArray("cards");
            int posIndex = packet.GetInt("pos_index");
            bool currentPlayer = packet.GetBool("current_player");
            bool inGame = packet.GetBool("in_game");
            int bribes = packet.GetInt("bribes");
            bool dealer = packet.GetBool("dealer");
            bool dark = packet.GetBool("dark");
            bool firstPlayer = packet.GetBool("first_player");
            bool initJoin = packet.GetBool("init_join");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer == null)
            {
                AddPlayer(userId, posIndex);
                aziPlayer = FindPlayer(userId);
            }
            
            aziPlayer.RpcRefreshAllPlayerInfo(bet, cards, currentPlayer, inGame, bribes, dealer, dark, firstPlayer, initJoin);
        }

        /// <summary>
        /// This is the pattern shared by every single-field refresh below. It ignores ids of zero
        /// or below, reads one keyed value, and forwards it only if the player is already known.
        /// Packets for unknown players are dropped rather than creating them.
        /// </summary>
        private static void RpcRefreshLevel(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            int level = packet.GetInt("level");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshLevel(level);
            }
        }
        
        private static void RpcRefreshGames(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            long games = packet.GetLong("games");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshGames(games);
            }
        }
    
        private static void RpcRefreshWinGames(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            long winGames = packet.GetLong("win_games");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshWinGames(winGames);
            }
        }

        private static void RpcRefreshIcon(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            string icon = packet.GetString("icon");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshIcon(icon);
            }
        }

        /// <summary>
        /// The action arrives as a plain int and is passed on without interpretation here.
        /// </summary>
        private static void RpcRefreshPlayerAction(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            int action = packet.GetInt("action");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshPlayerAction(action);
            }
        }

        /// <summary>
        /// The single-flag refreshes below each carry one bool that matches a field of the full
        /// player-info snapshot.
        /// </summary>
        private static void RpcRefreshCurrentPlayer(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            bool currentPlayer = packet.GetBool("current_player");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshCurrentPlayer(currentPlayer);
            }
        }

        private static void RpcRefreshInGame(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            bool inGame = packet.GetBool("in_game");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshInGame(inGame);
            }
        }

        private static void RpcRefreshDealer(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            bool dealer = packet.GetBool("dealer");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshDealer(dealer);
            }
        }

        private static void RpcRefreshInitJoin(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            bool initJoin = packet.GetBool("init_join");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshInitJoin(initJoin);
            }
        }

        private static void RpcRefreshFirstPlayer(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            bool firstPlayer = packet.GetBool("first_player");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshFirstPlayer(firstPlayer);
            }
        }

        private static void RpcRefreshDark(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            bool dark = packet.GetBool("dark");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshDark(dark);
            }
        }

        /// <summary>
        /// The hand arrives as an int array of card codes and is forwarded undecoded, so any
        /// conversion to Card values happens in the player.
        /// </summary>
        private static void RpcRefreshHand(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            int[] hand = packet.GetIntArray("hand");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshHand(hand);
            }
        }

        private static void RpcRefreshUsername(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            string username = packet.GetString("username");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshUsername(username);
            }
        }

        /// <summary>
        /// The bet is read as a long, the same type the full snapshot uses for its bet field.
        /// </summary>
        private static void RpcRefreshBet(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            long bet = packet.GetLong("bet");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshBet(bet);
            }
        }

        /// <summary>
        /// The bribes count is read as an int, the same as in the full snapshot.
        /// </summary>
        private static void RpcRefreshBribes(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            int bribes = packet.GetInt("bribes");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshBribes(bribes);
            }
        }

        /// <summary>
        /// Reads the "cards" key, the same key the full snapshot uses, not the "hand" key read by
        /// RpcRefreshHand.
        /// </summary>
        private static void RpcRefreshActiveCards(Packet packet)
        {
            LogPacket(packet);

            int userId = packet.GetInt("user_id");

            if (userId <= 0)
            {
                return;
            }
            
            int[] cards = packet.GetIntArray("cards");

            AziPlayer aziPlayer = FindPlayer(userId);

            if (aziPlayer)
            {
                aziPlayer.RpcRefreshActiveCards(cards);
            }
        }
    }
}
