/*
 * Any exchange reply containing SUCCESS, in any case, is Success; otherwise the HTTP checks
 * decide. Labels come from HTTPError's ToString.
 */
using UnityEngine;

namespace CALVENEX {
    public class ExchangeError : HTTPError {

		public ExchangeError( int value ) : base( value ) { }
		
		public static ExchangeError ParseExchangeError( string str ) {
			return new ExchangeError( ParseExchangeErrorToInt( str ) );
		}
		
		protected static int ParseExchangeErrorToInt( string str ) {
			str = str.ToUpper();
			if ( str.Contains( "SUCCESS" ) ) {
				return Success;
			}
			return HTTPError.ParseHTTPErrorToInt( str );
		}
	}
}
