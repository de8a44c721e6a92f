// Stand-in for the Google Play Games plugin (PlayGamesPlatform, PlayGamesLocalUser,
// PlayGamesClientConfiguration, CommonStatusCodes and the types that src/GooglePlayGames names):
// signs in the engine stand-in's local user (LocalUser.defaultId / defaultUserName; see README).
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
	public enum CommonStatusCodes {
		SuccessCached = -1,
		Success = 0,
		SignInRequired = 4,
		InternalError = 8,
		Error = 13,
		Timeout = 15
	}

	public class PlayGamesClientConfiguration {
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();

		public class Builder {
			public PlayGamesClientConfiguration Build() {
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Video {
	public enum VideoCaptureMode {
		Unknown = -1,
		File = 0,
		Stream = 1
	}
}

namespace GooglePlayGames.Native {
	public static class NativeClientInfo { }
}

namespace GooglePlayGames.Native.PInvoke {
	public abstract class PlatformConfiguration { }
}

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform {
		static PlayGamesPlatform instance;

		/// The signed-in user's email that GetUserEmail reports; empty means none is shared.
		public static string defaultEmail = string.Empty;
		public static bool DebugLogEnabled;

		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

		public PlayGamesClientConfiguration configuration { get; private set; }

		public static PlayGamesPlatform Instance {
			get {
				if( instance == null ) {
					InitializeInstance( PlayGamesClientConfiguration.DefaultConfiguration );
				}
				return instance;
			}
		}

		public static void InitializeInstance( PlayGamesClientConfiguration config ) {
			instance = new PlayGamesPlatform();
			instance.configuration = config;
		}

		/// Makes Play Games the active social platform, so Social.localUser is its user.
		public static PlayGamesPlatform Activate() {
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser {
			get { return user; }
		}

		/// Success and the email when signed in with one, else SignInRequired (not signed in) or Error (no email).
		public void GetUserEmail( Action<CommonStatusCodes, string> callback ) {
			if( callback == null ) {
				return;
			}
			if( !user.authenticated ) {
				callback( CommonStatusCodes.SignInRequired, null );
			} else if( string.IsNullOrEmpty( defaultEmail ) ) {
				callback( CommonStatusCodes.Error, null );
			} else {
				callback( CommonStatusCodes.Success, defaultEmail );
			}
			if( DebugLogEnabled ) {
				Debug.Log( "PlayGamesPlatform: email requested." );
			}
		}
	}

	/// The engine stand-in's local user, signed in through Play Games.
	public class PlayGamesLocalUser : ILocalUser {
		readonly LocalUser user = new LocalUser();

		public string id { get { return user.id; } }
		public string userName { get { return user.userName; } }
		public bool authenticated { get { return user.authenticated; } }
		/// No avatar image is served for the local user.
		public string AvatarURL { get { return string.Empty; } }

		public void Authenticate( Action<bool> callback ) {
			user.Authenticate( callback );
		}
	}
}
