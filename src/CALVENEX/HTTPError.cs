/*
 * Adds timeout and no-connection codes over ErrorBase. It also serves as the fallback parser and
 * labeler for most of the other error types.
 */
using UnityEngine;

namespace CALVENEX {
    public class HTTPError : ErrorBase {

		public const int Time = 3;
		public const int NoConnection = 4;

		public HTTPError( int value ) : base( value ) { }
		
		public static HTTPError ParseHTTPError( string str ) {
			return new HTTPError( ParseHTTPErrorToInt( str ) );
		}
		
		protected static int ParseHTTPErrorToInt( string str ) {
			str = str.ToUpper();
			// Checked first, so text containing TIME anywhere becomes Time, even when it also
			// reports a resolve failure.
			if ( str.Contains( "TIME" ) ) {
				return HTTPError.Time;
			}
			// UNKNOWN ERROR is grouped with the host-resolution messages and also gives
			// NoConnection.
			if ( str.Contains( "COULD NOT RESOLVE HOST" ) 
				|| str.Contains( "UNABLE TO RESOLVE" ) 
				|| str.Contains( "CANNOT RESOLVE DESTINATION" )
				|| str.Contains( "UNKNOWN ERROR" ) ) {
				return NoConnection;
			}
			return Error;
		}
		
		public override string ToString() {
			switch ( Value ) {
				case Time: return "time";
				// Generic Error falls through to ErrorBase and shows "error".
				case NoConnection: return "no connection";
				
				default: return new ErrorBase( Value ).ToString();
			}
			
		}

	}
}
