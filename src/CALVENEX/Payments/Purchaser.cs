/*
 * Start registers each good in PaymentParameters as a consumable under its store ids and starts
 * the store. OnInitialized then stores the controller that BuyProduct needs, so a buy made before
 * initialization ends fails at once. The store answers later through ProcessPurchase or
 * OnPurchaseFailed, and both map the product back to its siteID before reporting through
 * onPurchase.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CALVENEX.Payments
{
	/// <summary>
	/// The game's side of the store: registers the goods of PaymentParameters with the platform's
	/// store and reports each purchase through onPurchase(success, siteID, transactionId or failure
	/// reason, purchaseToken).
	/// </summary>
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		public static Purchaser instance;

		/// <summary>
		/// The delegate is static, so subscribers keep getting results even if the instance is
		/// replaced.
		/// </summary>
		public static Action<bool, int, string, string> onPurchase;

		private IStoreController controller;

		/// <summary>
		/// The good last asked for, reported when the store fails without naming a product.
		/// </summary>
		private int pendingSiteID;

		void Awake()
		{
			instance = this;
		}

		void Start()
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			for (int i = 0; i < PaymentParameters.goods.Count; i++)
			{
				builder.AddProduct(PaymentParameters.goods[i].id, ProductType.Consumable, PaymentParameters.goods[i].GetIDs());
			}

			Logger.Log("Purchaser: initializing store with " + PaymentParameters.goods.Count + " goods.");
			UnityPurchasing.Initialize(this, builder);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Logger.Log("Purchaser: store initialized.");
			// While this stays null, BuyProduct reports every purchase as PurchasingUnavailable.
			this.controller = controller;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Logger.LogError("Purchaser: store initialization failed: " + error + ".");
		}

		/// <summary>
		/// A purchase the store cannot start fails at once with the reason.
		/// </summary>
		public void BuyProduct(int siteID)
		{
			// This is set before any check, so a later failure with no product still reports this
			// siteID.
			pendingSiteID = siteID;
			StoreGood good = PaymentParameters.goods.Find(x => x.siteID == siteID);
			// This is null when the store is not ready or no good has this siteID.
			Product product = controller != null && good != null ? controller.products.WithID(good.id) : null;

			if (product == null || !product.availableToPurchase)
			{
				Logger.LogError("Purchaser: cannot buy [siteID: " + siteID + "]: " + (controller == null ? "store not initialized" : "product unavailable") + ".");
				Report(false, siteID, PurchaseFailureReason.PurchasingUnavailable.ToString(), null);
				return;
			}

			Logger.Log("Purchaser: buying " + product.definition.id + " [siteID: " + siteID + "].");
			controller.InitiatePurchase(product);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Product product = e.purchasedProduct;
			Logger.Log("Purchaser: purchased " + product.definition.id + ", transaction " + product.transactionID + ".");
			Report(true, SiteID(product), product.transactionID, product.receipt);
			// Complete tells the store that the transaction is finished; the result has already
			// been passed to onPurchase.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Logger.Log("Purchaser: purchase of " + (product != null ? product.definition.id : "unknown product") + " failed: " + reason + ".");
			Report(false, SiteID(product), reason.ToString(), null);
		}

		private int SiteID(Product product)
		{
			StoreGood good = product != null ? PaymentParameters.goods.Find(x => x.id == product.definition.id) : null;
			// Example: buying siteID 7 and then failing with a null product reports 7.
			return good != null ? good.siteID : pendingSiteID;
		}

		private static void Report(bool success, int siteID, string transactionId, string purchaseToken)
		{
			// With no subscriber, the result is dropped.
			if (onPurchase != null) onPurchase(success, siteID, transactionId, purchaseToken);
		}
	}
}
