/*
 * Error codes for joining a table, numbered 5 to 12 above HTTPError's range. Two parsers read
 * server text in different ways, and ToString falls back to HTTPError for codes it does not name.
 */
using UnityEngine;

namespace CALVENEX {
    public class EnterTableError : HTTPError {

		public const int HasAlready = 5;
		public const int TableClosed = 6;
		public const int InOtherTable = 7;
		public const int TableFull = 8;
		public const int IncorrectPassword = 9;
		public const int Chips = 10;
		public const int Banned = 11;
		public const int MinorVersion = 12;

		public const int none = Success, notEnoughChips = Chips, passwordError = IncorrectPassword, alreadyInGame = InOtherTable,
			banned = Banned, minorVersion = MinorVersion;

		public EnterTableError( int value ) : base( value ) { }
		
		/// <summary>
		/// Lower-cases the text and checks in order, so a reply naming both chips and a password
		/// gives Chips. Unmatched text becomes plain Error without trying the HTTP checks.
		/// </summary>
		public static EnterTableError ParseEnterTableError( string str ) {
			str = str.ToLower();
			if ( str.Contains( "not free places" ) ) {
				return new EnterTableError( TableFull );
			}
			if ( str.Contains( "chips" ) ) {
				return new EnterTableError( Chips );
			}
			if ( str.Contains( "incorrect password" ) ) {
				return new EnterTableError( IncorrectPassword );
			}
			return new EnterTableError( Error );
		}
		
		/// <summary>
		/// Upper-cases the text and returns only HasAlready, Success or an HTTP code. It never
		/// yields the table-full, chips or password codes.
		/// </summary>
		public static int ParseEnterTableErrorToInt( string str ) {
			str = str.ToUpper();
			if ( str.Contains( "HAS ALREADY" ) ) {
				return HasAlready;
			}
			if ( str.Contains( "SUCCESS" ) ) {
				return Success;
			}
			
			return HTTPError.ParseHTTPErrorToInt( str );
		}
		
		public override string ToString() {
			switch ( Value ) {
				case HasAlready: return "has already"; 
				case TableClosed: return "table closed";
				case InOtherTable: return "in other table"; 
				case TableFull: return "table is full";
				case IncorrectPassword: return "incorrect password";
				default: return new HTTPError( Value ).ToString();
			}
			
		}
		
	}
}
