/*
 * Process-wide timing values are kept in static fields with defaults. They can be read and written
 * from anywhere, and no range checks are applied.
 */
using UnityEngine;
using NLExtensions;

namespace CALVENEX {
	public static class GameParameters {
		private static float _maxTurnTime = 20;
		private static float _maxJoinTime = 30;
		private static float _reconnectTime = 20;
		private static float _playPlayDelay = 6;
		private static float _playPlayRatio = 0.6f;
		private static float _playNewGameDelay = 3.5f;

		/// <summary>
		/// Splits playPlayDelay by playPlayRatio. With 6 and 0.6, the before part is 3.6 and the
		/// after part 2.4, which add back to 6. The ratio is not clamped, so a ratio above 1 makes
		/// the after part negative.
		/// </summary>
		public static float GetPlayDelay( bool before ) {
			return before ? ( playPlayDelay * playPlayRatio ) : (playPlayDelay * ( 1 - playPlayRatio ) );
		}
		
		public static float playPlayRatio {
			get { return _playPlayRatio; }
			set { _playPlayRatio = value; }
		}
		public static float playNewGameDelay {
			get { return _playNewGameDelay; }
			set { _playNewGameDelay = value; }
		}
		public static float playPlayDelay {
			get { return _playPlayDelay; }
			set {
				_playPlayDelay = value;
			}
		}

		public static float reconnectTime {
			get { return _reconnectTime;  }
			set { _reconnectTime = value;  }
		}
		public static float maxTurnTime {
			get { return _maxTurnTime; }
			set { _maxTurnTime = value; }
		}
		public static float maxJoinTime {
			get { return _maxJoinTime; }
			set { _maxJoinTime = value; }
		}

	}
}
