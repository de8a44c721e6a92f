// Stand-in for the Sharing plugin (SharingManager.ShareVia, ShareApp): there is no phone share
// sheet on this host, so a share is logged and kept as the last share (see README).
using UnityEngine;

namespace Sharing {
	public enum ShareApp {
		Any,
		Facebook,
		Twitter,
		VK,
		WhatsApp,
		Telegram
	}

	public static class SharingManager {
		/// What the last ShareVia handed on: "app: text url image".
		public static string lastShare { get; private set; }

		public static void ShareVia( ShareApp app, string text, string url, string imagePath ) {
			lastShare = app + ": " + text + " " + url + ( string.IsNullOrEmpty( imagePath ) ? string.Empty : " " + imagePath );
			Debug.Log( "Sharing: " + lastShare );
		}
	}
}
