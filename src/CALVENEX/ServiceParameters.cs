/*
 * Exposes the version string and profile refresh period, read-only, from a Resources asset loaded
 * on first use. When the asset is missing, a fallback instance is created and an error logged. In
 * that case the version reads "0.1" and the period is 20.
 */
using UnityEngine;

namespace CALVENEX {
	[CreateAssetMenu(fileName = "ServiceParameters", menuName = "AziWorldClub/ServiceParameters")]
	public class ServiceParameters : ScriptableObject {

		[SerializeField] private float _refreshProfilePeriod = 20;
		[SerializeField] private string _version = "0.1";

		public static string version {
			get { return instance._version; }
		}
		public static float refreshProfilePeriod {
			get { return instance._refreshProfilePeriod; }
		}

		private static ServiceParameters _instance;
		public static ServiceParameters instance {
			get {
				if ( _instance == null ) {
					_instance = ( ServiceParameters )Resources.Load( "ServiceParameters" );
					if ( _instance == null ) {
						_instance = ScriptableObject.CreateInstance<ServiceParameters>();
                        Logger.LogError( "ServiceParameters: loaded instance from resources is null, created instance" );
					} else {
					}
				}
				return _instance;
			}
		}
	}
}
