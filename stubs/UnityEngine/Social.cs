// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (the sign-in; engine replacement; see README).
using System;

namespace UnityEngine.SocialPlatforms {
	public partial interface IUserProfile {
		string id { get; }
		string userName { get; }
	}

	public partial interface ILocalUser : IUserProfile {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public partial interface ISocialPlatform {
		ILocalUser localUser { get; }
	}

	// Signs in a local user whose id and name the start sets (defaults "player1" / "Player").
	public partial class LocalUser : ILocalUser {
		public static string defaultId = "player1";
		public static string defaultUserName = "Player";

		public string id { get; private set; } = string.Empty;
		public string userName { get; private set; } = string.Empty;
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback) {
			id = defaultId;
			userName = defaultUserName;
			authenticated = !string.IsNullOrEmpty(id);
			if (callback != null) callback(authenticated);
		}
	}

	public partial class Local : ISocialPlatform {
		public ILocalUser localUser { get; } = new LocalUser();
	}
}

namespace UnityEngine {
	using UnityEngine.SocialPlatforms;

	public static partial class Social {
		// A platform plugin (Play Games) may replace it.
		public static ISocialPlatform Active { get; set; } = new Local();

		public static ILocalUser localUser { get { return Active.localUser; } }
	}
}
