/*
 * Screens the interface can show, from auth and room lists to play, friends and email.
 */
namespace CALVENEX.Visual
{
	public enum ScreenState
	{
		auth,
		siteAuth,
		createTable,
		bonus,
		rooms,
		loading,
		tables,
		shop,
		topPlayers,
		rules,
		exit,
		profile,
		play,
		changeName,
		errorRoom,
		notification,
		error,
		friends,
		passwordEnter,
		email
	}
}
