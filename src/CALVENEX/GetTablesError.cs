/*
 * Maps a table-list reply to codes. NOT ROOM is checked first, then NOT TABLES or EMPTY gives
 * NoTables, and anything else goes through the HTTP checks.
 */
using UnityEngine;

namespace CALVENEX {
    public class GetTablesError : HTTPError {

		public const int NotRoom = 5;
		public const int NoTables = 6;

		public GetTablesError( int value ) : base( value ) { }
		
		public static GetTablesError ParseGetTablesError( string str ) {
			return new GetTablesError( ParseGetTablesErrorToInt( str ) );
		}
		
		public static int ParseGetTablesErrorToInt( string str ) {
			str = str.ToUpper();
			if ( str.Contains( "NOT ROOM" ) ) {
				return NotRoom;
			}
			// This is a substring match, so any reply containing EMPTY, in any case, becomes
			// NoTables.
			if ( str.Contains( "NOT TABLES" ) || str.Contains( "EMPTY" ) ) {
				return CALVENEX.GetTablesError.NoTables;
			}
			return HTTPError.ParseHTTPErrorToInt( str );
		}
		
		public override string ToString() {
			switch ( Value ) {
				case NotRoom: return "not room"; 
				case NoTables: return "no tables";
				default: return new HTTPError( Value ).ToString();
			}
			
		}

	}
}
