/*
 * Payment outcome codes over ErrorBase. Parsing here uses none of the HTTP checks.
 */
using UnityEngine;

namespace CALVENEX {
    public class PaymentError : ErrorBase {

		public const int StoreError = 3;
		public const int SiteError = 4;
		public const int UserCancelled = 5;
		public const int NetworkError = 6;
		public const int InitializeFailed = 7;

		public const int none = Success, purchaseCanceled = UserCancelled, networkError = NetworkError, initializeFailed = InitializeFailed;

		public PaymentError( int value ) : base( value ) { }
		/// <summary>
		/// NetworkError and InitializeFailed have no case here, so they print "error".
		/// </summary>
		public override string ToString() {
			switch ( Value ) {
				case StoreError: return "store error"; 
				case SiteError: return "site error";
				case UserCancelled: return "user cancelled";
				default: return new ErrorBase( Value ).ToString();
			}
		}

		public static PaymentError ParsePaymentError( string str ) {
			return new PaymentError( ParsePaymentErrorToInt( str ) );
		}
		
		/// <summary>
		/// Checks the upper-cased text in order: OK or SUCCESS anywhere wins, then USER CANCELLED,
		/// then any ERROR gives SiteError, and everything else is Error. NetworkError and
		/// InitializeFailed are never produced by this parser.
		/// </summary>
		protected static int ParsePaymentErrorToInt( string str ) {
			str = str.ToUpper();
			if ( str.Contains( "OK" ) || str.Contains( "SUCCESS" ) ) {
				return Success;
			}
			if ( str.Contains( "USER CANCELLED" ) ) {
				return UserCancelled;
			}
			if ( str.Contains( "ERROR" ) ) {
                return SiteError;
			}
			return Error;
		}
	}
}
