// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api.Appodeal and the listener interfaces that
// src/AppodealAds/Unity/Common lacks): every initialized ad type is loaded; a shown rewarded video
// finishes on the next frame and calls the listener (see README).
using AppodealAds.Unity.Common;
using PluginSupport;
using UnityEngine;

namespace AppodealAds.Unity.Common {
	public interface IRewardedVideoAdListener {
		void onRewardedVideoLoaded();
		void onRewardedVideoFailedToLoad();
		void onRewardedVideoShown();
		void onRewardedVideoFinished( int amount, string name );
		void onRewardedVideoClosed( bool finished );
	}

	public interface IInterstitialAdListener {
		void onInterstitialLoaded( bool isPrecache );
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
	}
}

namespace AppodealAds.Unity.Api {
	public static class Appodeal {
		public const int NONE = 0;
		public const int INTERSTITIAL = 1;
		public const int BANNER = 2;
		public const int REWARDED_VIDEO = 4;
		public const int NON_SKIPPABLE_VIDEO = 8;

		/// What a finished rewarded video reports.
		public const int rewardAmount = 1;
		public const string rewardName = "reward";

		static int loadedTypes;
		static bool testing;
		static IRewardedVideoAdListener rewardedListener;
		static IInterstitialAdListener interstitialListener;

		/// Loads the given ad types; the listeners hear "loaded" on the next frame.
		public static void initialize( string appKey, int adTypes ) {
			PluginRunner.Ensure();
			loadedTypes |= adTypes;
			Debug.Log( "Appodeal: initialized " + adTypes + " for app key " + appKey );
			PluginRunner.Post( () => {
				if( ( adTypes & REWARDED_VIDEO ) != 0 && rewardedListener != null ) {
					rewardedListener.onRewardedVideoLoaded();
				}
				if( ( adTypes & INTERSTITIAL ) != 0 && interstitialListener != null ) {
					interstitialListener.onInterstitialLoaded( false );
				}
			} );
		}

		public static void setTesting( bool test ) {
			testing = test;
		}

		public static void setRewardedVideoCallbacks( IRewardedVideoAdListener listener ) {
			rewardedListener = listener;
		}

		public static void setInterstitialCallbacks( IInterstitialAdListener listener ) {
			interstitialListener = listener;
		}

		public static bool isLoaded( int adType ) {
			return adType != NONE && ( loadedTypes & adType ) == adType;
		}

		/// Shows a loaded ad: "shown" now; on the next frame a rewarded video finishes and closes, an
		/// interstitial closes.
		public static bool show( int adType ) {
			if( !isLoaded( adType ) ) {
				return false;
			}
			Debug.Log( "Appodeal: showing " + adType + ( testing ? " (test)" : string.Empty ) );
			if( adType == REWARDED_VIDEO ) {
				IRewardedVideoAdListener listener = rewardedListener;
				if( listener != null ) {
					listener.onRewardedVideoShown();
					PluginRunner.Post( () => {
						listener.onRewardedVideoFinished( rewardAmount, rewardName );
						listener.onRewardedVideoClosed( true );
					} );
				}
			} else if( adType == INTERSTITIAL ) {
				IInterstitialAdListener listener = interstitialListener;
				if( listener != null ) {
					listener.onInterstitialShown();
					PluginRunner.Post( listener.onInterstitialClosed );
				}
			}
			return true;
		}

		/// Called when the app regains focus; nothing is paused here, so there is nothing to resume.
		public static void onResume() {
		}
	}
}
