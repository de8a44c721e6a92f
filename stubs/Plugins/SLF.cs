// Stand-in for the SLF word filter (SLFManager); the word list ships with the game in
// Resources/SLFWords.txt, one word a line (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace SLF {
	public static class SLFManager {
		public const string fileName = "SLFWords.txt";
		static List<string> words;

		/// True if the text holds any listed word (case-insensitive, also inside longer words).
		public static bool Contains( string text ) {
			if( string.IsNullOrEmpty( text ) ) {
				return false;
			}
			foreach( string word in Load() ) {
				if( text.IndexOf( word, StringComparison.OrdinalIgnoreCase ) >= 0 ) {
					return true;
				}
			}
			return false;
		}

		/// The text with every found word masked by '*', one per letter.
		public static string Replace( string text ) {
			if( string.IsNullOrEmpty( text ) ) {
				return text;
			}
			StringBuilder sb = new StringBuilder( text );
			foreach( string word in Load() ) {
				int at = 0;
				while( ( at = text.IndexOf( word, at, StringComparison.OrdinalIgnoreCase ) ) >= 0 ) {
					for( int i = 0; i < word.Length; i++ ) {
						sb[at + i] = '*';
					}
					at += word.Length;
				}
			}
			return sb.ToString();
		}

		static List<string> Load() {
			if( words == null ) {
				words = new List<string>();
				string path = Path.Combine( AppContext.BaseDirectory, "Resources", fileName );
				try {
					foreach( string line in File.ReadAllLines( path ) ) {
						string word = line.Trim();
						if( word.Length > 0 && !word.StartsWith( "#", StringComparison.Ordinal ) ) {
							words.Add( word );
						}
					}
				} catch( Exception ex ) {
					Debug.LogError( "SLFManager: cannot read " + path + ": " + ex.Message );
				}
			}
			return words;
		}
	}
}
