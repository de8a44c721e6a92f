/*
 * Holds the store goods in a ScriptableObject that is loaded lazily from Resources. Each good maps
 * a site id to a product id for each store. The static goods property goes through instance. If
 * the resource is missing, instance logs an error and creates a new instance that carries the
 * default goods below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CALVENEX.Payments {
	[System.Serializable]
	public class StoreGood {
		public int siteID = -1;
		public string id = string.Empty;
		public string googlePlayID = string.Empty;
		public string appleID = string.Empty;

		/// <summary>
		/// With only one id, that id is used for both stores. The three-argument form leaves
		/// appleID empty.
		/// </summary>
		public StoreGood(int siteID, string id) {
			this.siteID = siteID;
			this.id = id;
			googlePlayID = id;
			appleID = id;
		}

		public StoreGood(int siteID, string id, string googlePlayID) {
			this.siteID = siteID;
			this.id = id;
			this.googlePlayID = googlePlayID;
			appleID = string.Empty;
		}

		public StoreGood(int siteID, string id, string googlePlayID, string appleID) {
			this.siteID = siteID;
			this.id = id;
			this.googlePlayID = googlePlayID;
			this.appleID = appleID;
		}

		/// <summary>
		/// Builds a Unity Purchasing IDs map from each store's name to its product id, for use with
		/// the purchasing library.
		/// </summary>
		public IDs GetIDs() {
			IDs ids = new IDs();
			ids.Add(googlePlayID, GooglePlay.Name);
			ids.Add(appleID, AppleAppStore.Name);
			return ids;
		}

		public override string ToString() {
			return string.Format("siteId={0}, id={1}, googleId={2}, appleId={3}, IDs={4}", siteID, id, googlePlayID, appleID, GetIDs());
		}
	}

	[CreateAssetMenu(fileName = "PaymentParameters", menuName = "AziWorldClub/PaymentParameters")]
	public class PaymentParameters : ScriptableObject {
		public static List<StoreGood> goods {
			get {
				return instance._goods;
			}
		}

		public static PaymentParameters instance {
			get {
				if (_instance == null) {
					_instance = (PaymentParameters)Resources.Load("PaymentParameters");

					if (_instance == null) {
						_instance = CreateInstance<PaymentParameters>();
						Logger.LogError("PaymentParameters: loaded instance from resources is null, created instance");
					}
				}

				return _instance;
			}
		}

		private static PaymentParameters _instance;

		/// <summary>
		/// These are the starting contents for new or fallback instances. A saved asset's
		/// serialized list replaces them. siteID is the key that PurchaseManager.Buy searches by.
		/// </summary>
		[SerializeField]
		private List<StoreGood> _goods = new List<StoreGood> {
			new StoreGood(1, "50kchips"),
			new StoreGood(2, "350kchips"),
			new StoreGood(3, "1300kchips_10azik"),
			new StoreGood(4, "3500kchips_25azik"),
			new StoreGood(5, "17150kchips_60azik"),
			new StoreGood(6, "51500kchips_130azik")
		};
	}
}
