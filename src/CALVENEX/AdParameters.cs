/*
 * Serves the ad settings from one asset loaded by name from Resources, and every static property
 * reads or writes through that lazily loaded instance. The first property read loads it. If no
 * asset is found, a fresh instance with the field defaults is created and an error is logged, so
 * reads still work but both ad ids are empty. The setters change the shared instance, so every
 * later reader sees the new value.
 */
using UnityEngine;

namespace CALVENEX {
	[CreateAssetMenu(fileName = "AdParameters", menuName = "AziWorldClub/AdParameters")]
	public class AdParameters : ScriptableObject {
		
		[Header("Ad identifiers")]
		[SerializeField] private string _appodealAndroidId = string.Empty;
		[SerializeField] private string _appodealIosId = string.Empty;

		[Space]
		[Header("Ad settings")]
		[SerializeField] private int _randomPeriod = 300;
		[SerializeField] private int _maxRewardCountInTime = 3;
		[SerializeField] private int _maxRewardTime = 3600;
		[SerializeField] private bool _enableAds = true;

		[SerializeField] private int _rewardPeriod;

		public static int maxRewardCountInTime {
			get { return instance._maxRewardCountInTime; }
			set { instance._maxRewardCountInTime = value; }
		}
		public static int maxRewardTime {
			get { return instance._maxRewardTime; }
			set { instance._maxRewardTime = value; }
		}
		public static bool enableAds {
			get { return instance._enableAds; }
			set { instance._enableAds = value; }
		}
		public static int rewardPeriod {
			get { return instance._rewardPeriod; }
			set { instance._rewardPeriod = value; }
		}

		public static int randomPeriod {
			get { return instance._randomPeriod; }
			set { instance._randomPeriod = value; }
		}
		/// <summary>
		/// The iOS id on iOS, the Android id everywhere else.
		/// </summary>
		public static string appodealId {
			get { return Application.platform == RuntimePlatform.IPhonePlayer ? instance._appodealIosId : instance._appodealAndroidId; }
		}

		/// <summary>
		/// Cached between calls. Unity's null comparison also treats a destroyed object as null, so
		/// a destroyed instance is loaded again.
		/// </summary>
		static AdParameters _instance;
		public static AdParameters instance {
			get {
				if ( _instance == null ) {
					_instance = ( AdParameters )Resources.Load( "AdParameters" );

					if ( _instance == null ) {
						_instance = ScriptableObject.CreateInstance<AdParameters>();
                        Logger.LogError( "AdParameters: loaded instance from resources is null, created instance" );
					}
				}
				return _instance;
			}
		}

	}
}
