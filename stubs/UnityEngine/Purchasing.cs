// Stand-in for Unity IAP's UnityEngine.Purchasing (the store; engine replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public static partial class GooglePlay { public const string Name = "GooglePlay"; }

	public static partial class AppleAppStore { public const string Name = "AppleAppStore"; }

	// Store-specific ids of one product: store name -> id.
	public partial class IDs : IEnumerable<KeyValuePair<string, string>> {
		private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores) {
			foreach (string s in stores) ids[s] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }

		public override string ToString() { return string.Join(", ", ids); }

		internal string For(string store, string fallback) { return ids.TryGetValue(store, out string id) && !string.IsNullOrEmpty(id) ? id : fallback; }
	}

	public partial interface IPurchasingModule { }

	public partial class StandardPurchasingModule : IPurchasingModule {
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public partial class ProductDefinition {
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		internal ProductDefinition(string id, string storeSpecificId, ProductType type) {
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public partial class Product {
		public ProductDefinition definition { get; private set; }
		/// <summary>
		/// This is always true here; in Unity IAP it reflects whether the store actually offers the
		/// product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public partial class ProductCollection {
		internal readonly List<Product> list = new List<Product>();
		public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
	}

	public partial class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// Both module arguments are ignored and a fresh empty builder is returned; Unity IAP uses
		/// the modules to choose and configure its stores.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			string storeId = storeIDs == null ? id : storeIDs.For(Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name : GooglePlay.Name, id);
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public partial class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public partial interface IExtensionProvider { }

	public partial interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public partial interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static partial class UnityPurchasing {
		// The store answers unpaid (the purchase fails with unpaidReason); only a test's own call may set answersPaid
		// to true, or unpaidReason to UserCancelled (the player closed the store's dialog).
		public static bool answersPaid;
		public static PurchaseFailureReason unpaidReason = PurchaseFailureReason.PaymentDeclined;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			StoreController controller = new StoreController(listener);
			foreach (ProductDefinition d in builder.products) controller.products.list.Add(new Product(d));
			// OnInitialized runs at once and OnInitializeFailed is never called; Unity IAP
			// initializes asynchronously and can report failure.
			listener.OnInitialized(controller, controller);
		}

		private sealed class StoreController : IStoreController, IExtensionProvider {
			private readonly IStoreListener listener;
			private int transactions;
			public ProductCollection products { get; } = new ProductCollection();

			internal StoreController(IStoreListener listener) { this.listener = listener; }

			public void InitiatePurchase(Product product) {
				if (product == null) {
					listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				} else if (!answersPaid) {
					listener.OnPurchaseFailed(product, unpaidReason);
				} else {
					product.transactionID = "standin-" + (++transactions) + "-" + product.definition.storeSpecificId;
					product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"standin-token-" + transactions + "\"}";
					// The returned PurchaseProcessingResult is ignored; in Unity IAP, Pending
					// keeps the transaction open until ConfirmPendingPurchase is called.
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
			}
		}
	}
}
