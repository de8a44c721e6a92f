using CALVENEX.Networking;

namespace CALVENEX
{
	/// <summary>
	/// The table's Rpc messages under the names PlayEventManager registers them by; the values are NetworkProtocol's ids.
	/// </summary>
	public enum Message
	{
		DealCards = NetworkProtocol.RpcDealCards,
		SelectCard = NetworkProtocol.RpcSelectCard,
		GetPlayRoomInfo = NetworkProtocol.RpcRefreshTableInfo,
		RefreshTableDeck = NetworkProtocol.RpcRefreshTableDeck,
		RefreshTrump = NetworkProtocol.RpcRefreshTrump,
		RefreshPot = NetworkProtocol.RpcRefreshPot,
		RefreshMinBet = NetworkProtocol.RpcRefreshMinBet,
		RefreshState = NetworkProtocol.RpcRefreshState,
		RefreshWinner = NetworkProtocol.RpcRefreshWinner,
		RefreshBriber = NetworkProtocol.RpcRefreshBriber,
		RefreshActiveTurn = NetworkProtocol.RpcRefreshActiveTurn,
		SendGift = NetworkProtocol.RpcGift,
		SendGiftAll = NetworkProtocol.RpcGiftAll,
		AddFriendPlay = NetworkProtocol.RpcAddFriend
	}
}
