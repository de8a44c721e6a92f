/*
 * Registration reply codes above HTTPError's range. RegCodeNotReceived and IncorrectRegCode have
 * labels, but no parse rule here sets them.
 */
using UnityEngine;

namespace CALVENEX {
    public class RegError : HTTPError {

		public const int EmailAlreadyTaken = 5;
		public const int UserNameAlreadyTaken = 6;
		public const int RegCodeNotReceived = 7;
		public const int IncorrectRegCode = 8;

		public RegError( int value ) : base( value ) { }
		
		public static RegError ParseRegError( string str ) {
			return new RegError( ParseRegErrorToInt( str ) );
		}
		
		protected static int ParseRegErrorToInt( string str ) {
			str = str.ToUpper();
			// Checked first, so a plain "OK", or any text containing "SUCCESS", counts as success even
			// if it also names an error.
			if ( str.Equals( "OK" ) || str.Contains( "SUCCESS" ) ) {
				return Success;
			}
			
			// The Cyrillic word is compared against the upper-cased text, so the reply must
			// contain it for UserNameAlreadyTaken. The username case is tested before the email
			// case, so a text naming both gives UserNameAlreadyTaken.
			if ( str.Contains( "ЛОГИН" ) && str.Contains( "ALREADY BEEN TAKEN" ) ) {
				return UserNameAlreadyTaken;
			}
			if ( str.Contains( "EMAIL" ) && str.Contains( "ALREADY BEEN TAKEN" ) ) {
				return EmailAlreadyTaken;
			}
			return HTTPError.ParseHTTPErrorToInt( str );
		}

		public override string ToString() {
			switch ( Value ) {
				case EmailAlreadyTaken: return "email already taken"; 
				case UserNameAlreadyTaken: return "username already taken";
				case RegCodeNotReceived: return "regcode not received"; 
				case IncorrectRegCode: return "incorrect regcode";
				default: return new HTTPError( Value ).ToString();
			}
		}
	}
}
