/*
 * Integer message codes that name what each network message carries, so both sides of a connection
 * must use the same numbers. The codes fall into bands: 1 to 62 for account, lobby, shop, chat and
 * friends traffic; 501 to 516 for table-wide Rpc updates; 701 to 718 for per-player Rpc updates;
 * 801 to 809 for Cmd actions; and a short-typed band from 313 to 405 for chat text, mails and
 * gifts. No two constants share a value, so each received code maps to a single name.
 */
namespace CALVENEX.Networking
{
	public static class NetworkProtocol
	{
		/// <summary>
		/// Most Request codes are followed by their Response at the next number, for example
		/// RequestAuth 1 and ResponseAuth 2. Because these are const, each value is copied into
		/// callers at compile time, so renumbering one means rebuilding every caller.
		/// </summary>
		public const int RequestAuth = 1;

		public const int ResponseAuth = 2;

		public const int Disconnect = 3;

		public const int ConnectResponse = 4;

		public const int Test = 5;

		/// <summary>
		/// Ping 6 and Pong 7 follow the same adjacent-pair pattern as the request and response
		/// codes.
		/// </summary>
		public const int Ping = 6;

		public const int Pong = 7;

		public const int RequestCreateMatch = 8;

		public const int ResponseCreateMatch = 9;

		public const int RequestJoinMatch = 10;

		public const int ResponseJoinMatch = 11;

		public const int RequestStatus = 12;

		public const int ResponseStatus = 13;

		public const int RequestRemoveFromMatch = 14;

		public const int RequestRooms = 15;

		public const int ResponseRooms = 16;

		public const int RequestTables = 17;

		public const int ResponseTables = 18;

		public const int RequestRename = 19;

		public const int ResponseRename = 20;

		public const int RequestLeaders = 21;

		public const int ResponseLeaders = 22;

		public const int RequestGoods = 23;

		public const int ResponseGoods = 24;

		public const int RequestAdChips = 25;

		public const int ResponseAdChips = 26;

		public const int AdFail = 27;

		public const int RequestAvatars = 28;

		public const int ResponseAvatars = 29;

		public const int RequestSetAvatar = 30;

		public const int ResponseSetAvatar = 31;

		public const int RequestExchange = 32;

		public const int ResponseExchange = 33;

		public const int RequestPurchase = 34;

		public const int ResponsePurchase = 35;

		/// <summary>
		/// TryBuy 36, like AdFail 27 and FailPurchase 45, stands alone and has no paired partner.
		/// </summary>
		public const int TryBuy = 36;

		public const int RequestAchieves = 37;

		public const int ResponseAchieves = 38;

		public const int RequestAddBonus = 39;

		public const int ResponseAddBonus = 40;

		public const int AdminMsg = 41;

		public const int SendChat = 42;

		public const int ReceiveChat = 43;

		public const int ChatBan = 44;

		public const int FailPurchase = 45;

		public const int RequestLog = 46;

		public const int RequestChatTemplates = 47;

		public const int ResponseChatTemplates = 48;

		public const int RequestFriends = 49;

		public const int ResponseFriends = 50;

		public const int RequestSearchFriend = 51;

		public const int ResponseSearchFriend = 52;

		public const int RequestAgreeFriend = 53;

		/// <summary>
		/// The friend requests from 53 to 57 have no matching Response constants, while 58 and 59
		/// follow as standalone response codes.
		/// </summary>
		public const int RequestAddFriend = 54;

		public const int RequestRemoveFriend = 55;

		public const int RequestInviteFriendToTable = 56;

		public const int RequestFriendChat = 57;

		public const int ResponseFriendUnread = 58;

		public const int ResponseInviteToTable = 59;

		public const int AdConfig = 60;

		public const int RequestSetEmail = 61;

		public const int ResponseSetEmail = 62;

		/// <summary>
		/// Rpc codes from 501 to 516 refresh table-wide values such as the deck, trump, pot,
		/// minimum bet, state and winner, and also add or remove players.
		/// </summary>
		public const int RpcDealCards = 501;

		public const int RpcSelectCard = 502;

		public const int RpcRefreshTableInfo = 503;

		public const int RpcRefreshTableDeck = 504;

		public const int RpcRefreshTrump = 505;

		public const int RpcRefreshPot = 506;

		public const int RpcRefreshMinBet = 507;

		public const int RpcRefreshState = 508;

		public const int RpcRefreshWinner = 509;

		public const int RpcRefreshBriber = 510;

		public const int RpcRefreshActiveTurn = 511;

		public const int RpcGift = 512;

		public const int RpcGiftAll = 513;

		public const int RpcAddPlayer = 514;

		public const int RpcDeletePlayer = 515;

		public const int RpcAddFriend = 516;

		/// <summary>
		/// The 700 band applies the Refresh pattern to a single player: user info, level, games
		/// played and won, hand, bet, bribes and similar fields.
		/// </summary>
		public const int RpcRefreshUserInfo = 701;

		public const int RpcRefreshPlayerInfo = 702;

		public const int RpcRefreshLevel = 703;

		public const int RpcRefreshGames = 704;

		public const int RpcRefreshWinGames = 705;

		public const int RpcRefreshIcon = 706;

		public const int RpcRefreshPlayerAction = 707;

		public const int RpcRefreshCurrentPlayer = 708;

		public const int RpcRefreshInGame = 709;

		public const int RpcRefreshDealer = 710;

		public const int RpcRefreshInitJoin = 711;

		public const int RpcRefreshFirstPlayer = 712;

		public const int RpcRefreshDark = 713;

		public const int RpcRefreshHand = 714;

		public const int RpcRefreshUsername = 715;

		public const int RpcRefreshBet = 716;

		public const int RpcRefreshBribes = 717;

		public const int RpcRefreshActiveCards = 718;

		/// <summary>
		/// Cmd codes from 801 to 809 name the actions a player takes at the table, such as fold,
		/// raise, call, or join and cancelling a join.
		/// </summary>
		public const int CmdLeave = 801;

		public const int CmdFold = 802;

		public const int CmdTurn = 803;

		public const int CmdPassTurn = 804;

		public const int CmdRaise = 805;

		public const int CmdCall = 806;

		public const int CmdSelectCard = 807;

		public const int CmdJoin = 808;

		public const int CmdCancelJoin = 809;

		/// <summary>
		/// These codes are declared short rather than int, but they still convert implicitly
		/// wherever an int is expected. Their range of 313 to 405 sits between the other bands and
		/// clashes with none of them.
		/// </summary>
		public const short SendPublicChatText = 313;

		public const short SendPrivateChatText = 314;

		public const short RequestAdminMails = 366;

		public const short ResponseAdminMails = 367;

		public const short RequestAllGifts = 371;

		public const short ResponseAllGifts = 372;

		public const short RequestUserGifts = 373;

		public const short ResponseUserGifts = 374;

		public const short RequestBuyGift = 375;

		/// <summary>
		/// The gift codes interleave: by name, RequestBuyGift 375 pairs with ResponseBuyGift 377,
		/// and RemoveGift 376 pairs with ResponseRemoveGift 378.
		/// </summary>
		public const short RemoveGift = 376;

		public const short ResponseBuyGift = 377;

		public const short ResponseRemoveGift = 378;

		public const short RequestBuyGiftAll = 379;

		public const short ResponseBuyGiftAll = 380;

		public const short ToAdmin = 405;
	}
}
