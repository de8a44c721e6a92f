/*
 * Supplies HTTP request limits from a Resources asset loaded on first use. When the asset is
 * missing, a fallback instance is created and an error logged.
 */
using UnityEngine;

namespace CALVENEX {
	[CreateAssetMenu(fileName = "HTTPParameters", menuName = "AziWorldClub/HTTPParameters")]
	public class HTTPParameters : ScriptableObject {

		[SerializeField] private int _timeout = 60;
		[SerializeField] private int _maxTries = 10;
		[SerializeField] private int _maxConnectionsPerServer = 50;

		public static int maxConnectionsPerServer {
			get { return instance._maxConnectionsPerServer;  }
		}
		public static int maxTries {
			get { return instance._maxTries; }
		}
		public static int timeout {
			get { return instance._timeout; }
		}

		private void OnValidate() {
		
		}

		/// <summary>
		/// Reads through the static properties, so it shows the shared instance's values, not
		/// necessarily this object's.
		/// </summary>
		public override string ToString() {
			return string.Format( "[timeout:{0}, maxTries:{1}]", timeout, maxTries );
		}

		private static HTTPParameters _instance;
		public static HTTPParameters instance {
			get {
				if ( _instance == null ) {
					_instance = ( HTTPParameters )Resources.Load( "HTTPParameters" );
					if ( _instance == null ) {
						_instance = ScriptableObject.CreateInstance<HTTPParameters>();
                        Logger.LogError( "HTTPParameters: loaded instance from resources is null, created instance" );
					} else {
					}
					// Runs on every fresh load, whether from the asset or the fallback. Callers
					// therefore see 4 connections per server, whatever the asset or the default of
					// 50 says.
					_instance._maxConnectionsPerServer = 4;
				}
				return _instance;
			}
		}
	}
}
