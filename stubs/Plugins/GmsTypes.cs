// Stand-in for the Google Play services (Com.Google.Android.Gms) types that the first commit's
// src/Com/** interfaces name; no code calls them, so they are declared empty (see README).

namespace Com.Google.Android.Gms.Common.Api {
	public class Status { }
	public class PendingResult<R> { }
	public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats {
	public class PlayerStats { }
	public class Stats_LoadPlayerStatsResultObject { }
}
