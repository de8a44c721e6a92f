/*
 * Turns play-screen server messages into static C# events. OnEnable registers one handler per
 * Message id with ClientManager and OnDisable unregisters the same fourteen ids, so the events
 * fire only while this component is enabled. Each handler reads named fields from the Packet,
 * converts card integers with Card helpers or casts the state to GameState, and invokes the
 * matching event when it has subscribers. The table-info handler also raises the active-turn and
 * minimum-bet events and writes timing values into GameParameters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using CALVENEX.Networking;

namespace CALVENEX
{
    /// <summary>
    /// Раздает события на экране игры
    /// </summary>
    public sealed class PlayEventManager : MonoBehaviour
    {
        /// <summary>
        /// The events are static and invoked with a null check, so having no subscribers is fine;
        /// subscribers outlive any instance and must remove themselves.
        /// </summary>
        public static System.Action<Card> onTrumpRefresh;                               // Обновить козырь в столе
        public static System.Action<List<Card>> onTableDeckRefresh;                    // Обновить карты в столе
        public static System.Action<long> onPotRefresh;                                 // Обновить банк
        public static System.Action<GameState> onStateRefresh;                          // Обновить состояние игры 
        public static System.Action<int, string> onPlayWin;                             // Выигрыш в игре
        public static System.Action<string> onBribeWin;                                 // Подкуп в игре
        public static System.Action<TableInfo> onAllTableInfoRefresh;                   // Обновить всю информацию в столе
        public static System.Action<int> onBetRefresh;                                  // Обновить цену игры
        public static System.Action<bool> onActiveTurn;                                 // Игрок активен
        public static System.Action<long> onMinBetRefresh;                              // Обновить минимальный ставку
        public static System.Action<Card, int> onCardSelectedByPlayer;                  // Оппонент выбрал карту
        public static System.Action<int, int[]> onDealCards;                            // Раздать карты
        public static System.Action<int, int, int> onGift;                              // Подарок
        public static System.Action<int, int[], int> onGiftAll;                         // Подарок всем
        public static System.Action<int, int> onAddFriend;                              // Добавить друга

        // recieve functions

        private void RpcAddFriend(Packet packet)
        {
            // Passes the sender and target ids from the packet unchanged.
            onAddFriend?.Invoke(packet.GetInt("from_id"), packet.GetInt("to_id"));
        }

        private void RpcDealCards(Packet packet)
        {
            // The count and index array are forwarded as sent; interpreting them is left to
            // subscribers.
            onDealCards?.Invoke(packet.GetInt("count"), packet.GetIntArray("indexes"));
        }

        private void RpcSelectCard(Packet packet)
        {
            // The card arrives as an integer and is decoded with Card.IntToCard; index is passed
            // through unchanged.
            onCardSelectedByPlayer?.Invoke(Card.IntToCard(packet.GetInt("card")), packet.GetInt("index"));
        }

        /// <summary>
        /// Handles GetPlayRoomInfo: onAllTableInfoRefresh runs first, then onActiveTurn and
        /// onMinBetRefresh, and GameParameters is written last, so subscribers reading
        /// GameParameters during these events still see the previous timings.
        /// </summary>
        private void RpcRefreshTableInfo(Packet packet)
        {
            TableInfo info = new TableInfo();

            info.activeTurn = packet.GetBool("active_turn");
            info.pot = packet.GetLong("pot");
            // Kept as a raw integer here, while RpcRefreshState casts the same kind of value to
            // GameState.
            info.state = packet.GetInt("state");
            info.tableDeck = packet.GetIntArray("table_deck");
            info.trump = packet.GetInt("trump");

            onAllTableInfoRefresh?.Invoke(info);
            onActiveTurn?.Invoke(info.activeTurn);
            onMinBetRefresh?.Invoke(packet.GetLong("bet"));

            // Server-sent timings overwrite the shared GameParameters values for the rest of the
            // session.
            GameParameters.maxTurnTime = packet.GetFloat("max_turn_time");
            GameParameters.maxJoinTime = packet.GetFloat("max_join_time");
            GameParameters.reconnectTime = packet.GetFloat("reconnect_time");
            GameParameters.playPlayDelay = packet.GetFloat("play_play_delay");
            GameParameters.playPlayRatio = packet.GetFloat("play_play_ratio");
            GameParameters.playNewGameDelay = packet.GetFloat("play_new_game_delay");
        }

        private void RpcRefreshTableDeck(Packet packet)
        {
            // The integer array is converted to Card objects with Card.CardsFromIntArray before
            // subscribers see it.
            onTableDeckRefresh?.Invoke(Card.CardsFromIntArray(packet.GetIntArray("cards")));
        }

        private void RpcRefreshTrump(Packet packet)
        {
            onTrumpRefresh?.Invoke(Card.IntToCard(packet.GetInt("card")));
        }

        private void RpcRefreshPot(Packet packet)
        {
            onPotRefresh?.Invoke(packet.GetLong("pot"));
        }

        private void RpcRefreshMinBet(Packet packet)
        {
            onMinBetRefresh?.Invoke(packet.GetLong("bet"));
        }

        private void RpcRefreshState(Packet packet)
        {
            // The integer is cast directly to GameState.
            onStateRefresh?.Invoke((GameState)packet.GetInt("state"));
        }

        private void RpcRefreshWinner(Packet packet)
        {
            // Provides both the winner's user id and display name.
            onPlayWin?.Invoke(packet.GetInt("user_id"), packet.GetString("player_name"));
        }

        private void RpcRefreshBriber(Packet packet)
        {
            onBribeWin?.Invoke(packet.GetString("player_name"));
        }

        private void RpcRefreshActiveTurn(Packet packet)
        {
            onActiveTurn?.Invoke(packet.GetBool("active_turn"));
        }

        private void RpcGift(Packet packet)
        {
            // The sender is read from from_user_id and the recipient from to_id.
            onGift?.Invoke(packet.GetInt("from_user_id"), packet.GetInt("to_id"), packet.GetInt("gift_id"));
        }

        private void RpcGiftAll(Packet packet)
        {
            // Same as RpcGift but with an array of recipient ids.
            onGiftAll?.Invoke(packet.GetInt("from_user_id"), packet.GetIntArray("ids"), packet.GetInt("gift_id"));
        }

        /// <summary>
        /// Registration follows the enabled state, so disabling and re-enabling the component
        /// unregisters and registers the handlers again.
        /// </summary>
        void OnEnable()
        {
            RegisterClientHandlers();
        }

        void OnDisable()
        {
            UnregisterClientHandlers();
        }

        /// <summary>
        /// Each handler is keyed by its Message id cast to int; GetPlayRoomInfo maps to the
        /// table-info handler.
        /// </summary>
        void RegisterClientHandlers()
        {
            ClientManager.RegisterHandler((int)Message.DealCards, RpcDealCards);
            ClientManager.RegisterHandler((int)Message.RefreshActiveTurn, RpcRefreshActiveTurn);
            ClientManager.RegisterHandler((int)Message.RefreshBriber, RpcRefreshBriber);
            ClientManager.RegisterHandler((int)Message.RefreshMinBet, RpcRefreshMinBet);
            ClientManager.RegisterHandler((int)Message.RefreshPot, RpcRefreshPot);
            ClientManager.RegisterHandler((int)Message.RefreshState, RpcRefreshState);
            ClientManager.RegisterHandler((int)Message.RefreshTableDeck, RpcRefreshTableDeck);
            ClientManager.RegisterHandler((int)Message.GetPlayRoomInfo, RpcRefreshTableInfo);
            ClientManager.RegisterHandler((int)Message.RefreshTrump, RpcRefreshTrump);
            ClientManager.RegisterHandler((int)Message.RefreshWinner, RpcRefreshWinner);
            ClientManager.RegisterHandler((int)Message.SelectCard, RpcSelectCard);
            ClientManager.RegisterHandler((int)Message.SendGift, RpcGift);
            ClientManager.RegisterHandler((int)Message.SendGiftAll, RpcGiftAll);
            ClientManager.RegisterHandler((int)Message.AddFriendPlay, RpcAddFriend);
            Logger.Log("PlayScreenEventManager: registered client handlers.");
        }

        /// <summary>
        /// UnregisterHandler takes only the id, so whatever handler is registered for each of these
        /// messages is removed.
        /// </summary>
        void UnregisterClientHandlers()
        {
            ClientManager.UnregisterHandler((int)Message.DealCards);
            ClientManager.UnregisterHandler((int)Message.RefreshActiveTurn);
            ClientManager.UnregisterHandler((int)Message.RefreshBriber);
            ClientManager.UnregisterHandler((int)Message.RefreshMinBet);
            ClientManager.UnregisterHandler((int)Message.RefreshPot);
            ClientManager.UnregisterHandler((int)Message.RefreshState);
            ClientManager.UnregisterHandler((int)Message.RefreshTableDeck);
            ClientManager.UnregisterHandler((int)Message.GetPlayRoomInfo);
            ClientManager.UnregisterHandler((int)Message.RefreshTrump);
            ClientManager.UnregisterHandler((int)Message.RefreshWinner);
            ClientManager.UnregisterHandler((int)Message.SelectCard);
            ClientManager.UnregisterHandler((int)Message.SendGift);
            ClientManager.UnregisterHandler((int)Message.SendGiftAll);
            ClientManager.UnregisterHandler((int)Message.AddFriendPlay);
            Logger.Log("PlayScreenEventManager: unregistered client handlers.");
        }
    }
}
