/*
 * Holds debug switches that the rest of the game reads through read-only static properties. They
 * sit over one asset loaded by name from Resources on first use. If the asset is missing, a fresh
 * instance is created and an error logged, so the field defaults apply: version shown, logs
 * written, a limit of 100000 log strings, and every other switch off. Nothing here changes the
 * values after loading.
 */
using UnityEngine;

namespace CALVENEX {
	[CreateAssetMenu(fileName = "DebugParameters", menuName = "AziWorldClub/DebugParameters")]
	public class DebugParameters : ScriptableObject {
		[SerializeField] private bool _showVersion = true;

		[SerializeField] private int _logMaxStrings = 100000;
		[SerializeField] private bool _writeLogs = true;
		[SerializeField] private bool _writeGetStatusRequests;
		[SerializeField] private bool _writeUrl;
		[SerializeField] private bool _writeGetRoomsTables;

		[SerializeField] private bool _ignoreChipsLimit;

		[SerializeField] private bool _writeFailedAds;

		[SerializeField] private bool _disableShop;

		public static bool writeLogs {
			get { return instance._writeLogs; }
		}
		public static bool disableShop {
			get { return instance._disableShop; }
		}
		public static bool ignoreChipsLimit {
			get { return instance._ignoreChipsLimit; }
		}
		public static bool writeFailedAds {
			get { return instance._writeFailedAds; }
		}
		public static int logMaxStrings {
			get { return instance._logMaxStrings; }
		}
		public static bool writeGetRoomsTables {
			get { return instance._writeGetRoomsTables; }
		}
		public static bool writeUrl {
			get { return instance._writeUrl; }
		}
		public static bool writeGetStatusRequests {
			get { return instance._writeGetStatusRequests; }
		}
		public static bool showVersion {
			get { return instance._showVersion; }
		}

		/// <summary>
		/// Cached once loaded. Unity's null check also counts a destroyed instance as null, which
		/// triggers a fresh load.
		/// </summary>
		static DebugParameters _instance;
		public static DebugParameters instance {
			get {
				if ( _instance == null ) {
					_instance = ( DebugParameters )Resources.Load( "DebugParameters" );
                    
					if ( _instance == null ) {
						_instance = ScriptableObject.CreateInstance<DebugParameters>();
                        Logger.LogError( "DebugParameters: loaded instance from resources is null, created instance" );
					}
				}
				return _instance;
			}
		}
	}
}
