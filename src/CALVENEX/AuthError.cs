/*
 * Turns authorization reply text from the server into numbered codes, and turns those codes back
 * into short labels. Codes 5 to 12 sit above HTTPError's range. Both parsing and ToString fall
 * back to HTTPError for anything not matched here, so timeout and connection texts still get their
 * HTTP codes.
 */
using UnityEngine;
using NLExtensions;

namespace CALVENEX {
    public class AuthError : HTTPError {

		public const int WrongVersion = 5;
		public const int NoConnectionToMaster = 6;
		public const int RepairOnServer = 7;
		public const int Banned = 8;
		public const int ServerFull = 9;
		public const int ChipsLess = 10;
		public const int WrongPlatform = 11;
		public const int AnotherDevice = 12;

		/// <summary>
		/// These lower-case aliases are the same numbers; serverAuthFailed is the generic Error
		/// code and minorVersion equals WrongVersion.
		/// </summary>
		public const int none = Success, banned = Banned, minorVersion = WrongVersion, serverIsNotReady = RepairOnServer,
			serverAuthFailed = Error, chipsLess = ChipsLess, wrongPlatform = WrongPlatform, accountLoginedAnotherDevice = AnotherDevice;

		public AuthError( int value ) : base( value ) { }
		
		public static AuthError ParseAuthError( string str ) {
			return new AuthError( ParseAuthErrorToInt( str ) );
		}
		
		public static int ParseAuthErrorToInt( string str ) {
			str = str.ToUpper();
			
			if ( str.IsNullOrWhitespace() == false ) {
				if ( str.Contains( "INCORRECT VERSION" ) ) {
					return CALVENEX.AuthError.WrongVersion;
				}
				if ( str.Contains( "SERVER FULL" ) ) {
					return CALVENEX.AuthError.ServerFull;
				}
				if ( str.Contains( "USER IS BANNED" ) ) {
					return CALVENEX.AuthError.Banned;
				}
				// Four different server messages all map to NoConnectionToMaster. Matching is by
				// substring on the upper-cased text, and the first check that hits wins.
				if ( str.Contains( "CAN'T READ MESSAGE" )
				    || str.Contains( "INCORRECT GAME SERVICE ID" )
				    || str.Contains( "INCORRECT ANSWER FROM WEB-SERVER" )
				    || str.Contains( "INCORRECT PLAYER ID" )
				    ) {
					return CALVENEX.AuthError.NoConnectionToMaster;
				}
			}
			return HTTPError.ParseHTTPErrorToInt( str );
		}
		
		/// <summary>
		/// Codes with no case here, such as ChipsLess, WrongPlatform and AnotherDevice, go to
		/// HTTPError and come out as "error".
		/// </summary>
		public override string ToString() {
			switch ( Value ) {
				case WrongVersion: return "wrong version"; 
				case NoConnectionToMaster: return "no connection to server";
				case RepairOnServer: return "repair on server";
				case Banned: return "banned"; 
				case ServerFull: return "server is full";
				default: return new HTTPError( Value ).ToString();
			}
			
		}

	}
}
