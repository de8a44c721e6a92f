// Stand-in for the SimpleLocalizator library (LanguageManager, Language, MultiLanguageText*); the
// strings ship with the game in Resources/Localization.json (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleLocalizator {
	public enum Language {
		english = 0,
		russian = 1
	}

	public static class LanguageManager {
		public const string fileName = "Localization.json";
		static Dictionary<string, Dictionary<int, string>> strings;
		static Language _currentLanguage = Language.english;

		/// Raised when the language changes, so the shown texts refresh.
		public static event Action onLanguageChanged;

		public static Language currentLanguage {
			get { return _currentLanguage; }
			set {
				if( _currentLanguage != value ) {
					_currentLanguage = value;
					if( onLanguageChanged != null ) {
						onLanguageChanged();
					}
				}
			}
		}

		/// Russian when the system's UI culture is Russian, else English.
		public static Language GetSystemLanguage() {
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? Language.russian : Language.english;
		}

		/// The string of that id in the current language; an unknown id gives an empty string.
		public static string GetString( int id ) {
			Dictionary<int, string> table;
			string str;
			if( Load().TryGetValue( currentLanguage.ToString(), out table ) && table.TryGetValue( id, out str ) ) {
				return str;
			}
			Debug.LogWarning( "LanguageManager: no string " + id + " for " + currentLanguage );
			return string.Empty;
		}

		/// File layout: { "english": { "<id>": "text", ... }, "russian": { ... } }.
		static Dictionary<string, Dictionary<int, string>> Load() {
			if( strings == null ) {
				strings = new Dictionary<string, Dictionary<int, string>>();
				string path = Path.Combine( AppContext.BaseDirectory, "Resources", fileName );
				try {
					var raw = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>( File.ReadAllText( path ) );
					foreach( var lang in raw ) {
						var table = new Dictionary<int, string>();
						foreach( var entry in lang.Value ) {
							table[int.Parse( entry.Key, CultureInfo.InvariantCulture )] = entry.Value;
						}
						strings[lang.Key] = table;
					}
				} catch( Exception ex ) {
					Debug.LogError( "LanguageManager: cannot read " + path + ": " + ex.Message );
				}
			}
			return strings;
		}
	}

	/// A text that shows the string labelID in the current language and follows language changes.
	public class MultiLanguageTextBase : MonoBehaviour {
		[SerializeField]
		private int _labelID;

		public int labelID {
			get { return _labelID; }
			set {
				_labelID = value;
				Refresh();
			}
		}

		/// Shows the text; the base shows it nowhere (the subclasses put it on their text component).
		protected virtual void SetText( string text ) { }

		void OnEnable() {
			LanguageManager.onLanguageChanged += Refresh;
			Refresh();
		}

		void OnDisable() {
			LanguageManager.onLanguageChanged -= Refresh;
		}

		/// Label 0 (a field the scene left unset) leaves the text as it is.
		void Refresh() {
			if( _labelID != 0 ) {
				SetText( LanguageManager.GetString( _labelID ) );
			}
		}
	}

	/// Shows the string on the UI Text of its object.
	[RequireComponent( typeof( Text ) )]
	public class MultiLanguageTextUI : MultiLanguageTextBase {
		protected override void SetText( string text ) {
			Text target = GetComponent<Text>();
			if( target != null ) {
				target.text = text;
			}
		}
	}

	/// Shows the string on the TextMesh of its object.
	[RequireComponent( typeof( TextMesh ) )]
	public class MultiLanguageTextMesh : MultiLanguageTextBase {
		protected override void SetText( string text ) {
			TextMesh target = GetComponent<TextMesh>();
			if( target != null ) {
				target.text = text;
			}
		}
	}
}
