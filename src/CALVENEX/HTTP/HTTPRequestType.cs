/*
 * Kinds of game HTTP request, from auth to fetching the user's status.
 */
namespace CALVENEX.HTTP
{
	public enum HTTPRequestType
	{
		auth,
		getRooms,
		getTablesByRoom,
		createTable,
		createTableAdmin,
		getTable,
		exit,
		roundEnd,
		takePoints,
		deleteTable,
		getStatusUser
	}
}
