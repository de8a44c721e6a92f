// Stand-in for the NLExtensions library (string/number formatting, XOR packet crypto, ExEnum,
// engine extension methods); written from the callers in src (see README).
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace NLExtensions {
	public static class CryptoExtensions {
		/// out[i] = in[i] ^ key[i % key.Length] over UTF-16 chars; an empty key leaves the text as it is.
		public static string EncryptXor( string text, string key ) {
			if( string.IsNullOrEmpty( text ) || string.IsNullOrEmpty( key ) ) {
				return text;
			}
			StringBuilder sb = new StringBuilder( text.Length );
			for( int i = 0; i < text.Length; i++ ) {
				sb.Append( (char)( text[i] ^ key[i % key.Length] ) );
			}
			return sb.ToString();
		}

		public static string DecryptXor( string text, string key ) {
			return EncryptXor( text, key );
		}
	}

	public static class StringExtensions {
		public static bool IsNullOrWhitespace( this string str ) {
			return string.IsNullOrWhiteSpace( str );
		}

		/// Cuts the text to at most length characters.
		public static string CropString( this string str, int length ) {
			if( str == null ) {
				return string.Empty;
			}
			return str.Length > length ? str.Substring( 0, Math.Max( 0, length ) ) : str;
		}

		/// Shortens a url for the log: no scheme, no query, at most 100 characters.
		public static string TrimUrl( this string url ) {
			if( url == null ) {
				return string.Empty;
			}
			int scheme = url.IndexOf( "://", StringComparison.Ordinal );
			if( scheme >= 0 ) {
				url = url.Substring( scheme + 3 );
			}
			int query = url.IndexOf( '?' );
			if( query >= 0 ) {
				url = url.Substring( 0, query );
			}
			return url.Length > 100 ? url.Substring( 0, 100 ) + "..." : url;
		}

		public static int StringToInt( this string str ) {
			int value;
			return int.TryParse( str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value ) ? value : 0;
		}

		/// Compact form: below 10000 as is, then 12.3K, 4.5M, 6.7B.
		public static string LongToStr( this long value ) {
			long abs = Math.Abs( value );
			if( abs < 10000 ) {
				return value.ToString( CultureInfo.InvariantCulture );
			}
			if( abs < 1000000 ) {
				return Short( value / 1000.0 ) + "K";
			}
			if( abs < 1000000000 ) {
				return Short( value / 1000000.0 ) + "M";
			}
			return Short( value / 1000000000.0 ) + "B";
		}

		/// Digits grouped by thousands ("1,234,567"); shortForm gives the compact form instead.
		public static string LongToStrFormat( this long value, bool shortForm ) {
			return shortForm ? value.LongToStr() : value.ToString( "#,0", CultureInfo.InvariantCulture );
		}

		public static string IntToStr( this int value ) {
			return ( (long)value ).LongToStr();
		}

		public static string IntToStrFormat( this int value, bool shortForm ) {
			return ( (long)value ).LongToStrFormat( shortForm );
		}

		/// Hours as "2d 5h" or "5h".
		public static string HoursToTime( this int hours ) {
			return hours >= 24 ? ( hours / 24 ) + "d " + ( hours % 24 ) + "h" : hours + "h";
		}

		static string Short( double v ) {
			return ( Math.Truncate( v * 10 ) / 10 ).ToString( "0.#", CultureInfo.InvariantCulture );
		}
	}

	/// An int value with value equality; converts to int, so it can be switched on and compared with constants.
	public class ExEnum {
		private readonly int _value;
		public int Value { get { return _value; } }

		public ExEnum( int value ) {
			_value = value;
		}

		public static implicit operator int( ExEnum e ) {
			return ReferenceEquals( e, null ) ? 0 : e._value;
		}

		public static bool operator ==( ExEnum a, ExEnum b ) {
			if( ReferenceEquals( a, null ) || ReferenceEquals( b, null ) ) {
				return ReferenceEquals( a, b );
			}
			return a._value == b._value;
		}

		public static bool operator !=( ExEnum a, ExEnum b ) {
			return !( a == b );
		}

		public override bool Equals( object obj ) {
			ExEnum other = obj as ExEnum;
			return !ReferenceEquals( other, null ) && other._value == _value;
		}

		public override int GetHashCode() {
			return _value;
		}

		public override string ToString() {
			return _value.ToString( CultureInfo.InvariantCulture );
		}
	}

	public static class TechExtensions {
		/// No partner app (by bundle id) is installed on this host, so the answer is always false here.
		public static bool IsAppInstalled( string bundleId ) {
			return false;
		}
	}

	public static class MathExtensions {
		/// Experience still needed for the next level, where level n starts at 100 * n * (n + 1) / 2.
		public static long GetLeftExp( long experience ) {
			long level = 0;
			while( 50L * ( level + 1 ) * ( level + 2 ) <= experience ) {
				level++;
			}
			return 50L * ( level + 1 ) * ( level + 2 ) - experience;
		}
	}

	public static class ComponentExtensions {
		/// Shows (alpha 1, interactive) or hides (alpha 0, not interactive) a canvas group.
		public static void Switch( this CanvasGroup group, bool on ) {
			group.alpha = on ? 1f : 0f;
			group.interactable = on;
			group.blocksRaycasts = on;
		}
	}
}
