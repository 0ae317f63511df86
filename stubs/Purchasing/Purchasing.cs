// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Every purchase fails.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule _instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return _instance; }
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		Dictionary<string, string> _ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) _ids[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _ids.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _ids.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		/// <summary>
		/// Always true here; in Unity IAP it is false for a product the store did not offer.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		// A stand-in product is never owned: no receipt unless a test paid for it.
		public bool hasReceipt { get { return receipt != null; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			// Only the GooglePlay entry of storeIDs becomes the store id here, whatever store is
			// meant; Unity IAP takes the entry for the store it is connected to.
			if (storeIDs != null)
				foreach (KeyValuePair<string, string> pair in storeIDs) if (pair.Key == GooglePlay.Name) storeId = pair.Value;
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	/// <summary>The test-only switch: set from a test's own code, the next purchase succeeds. Nothing else reads or sets it.</summary>
	public static class StandInBilling
	{
		public static bool PaidForTest;
		static StandInBilling() { Engine.Resetting += () => PaidForTest = false; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Debug.Log("[Billing] initialize " + builder.products.Count + " products");
			StandInStore store = new StandInStore(listener, builder);
			// Initialization always succeeds here, with every configured product at a fixed 0.99
			// USD price; Unity IAP can call OnInitializeFailed and reports the store's own prices.
			HostEnvironment.RunLater(() => listener.OnInitialized(store, store));
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		IStoreListener _listener;
		ProductCollection _products = new ProductCollection();

		public StandInStore(IStoreListener listener, ConfigurationBuilder builder)
		{
			_listener = listener;
			_products.all = builder.products.ConvertAll(d => new Product {
				definition = d,
				metadata = new ProductMetadata { localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" }
			}).ToArray();
		}

		public ProductCollection products { get { return _products; } }

		public void InitiatePurchase(Product product)
		{
			bool paid = StandInBilling.PaidForTest;
			StandInBilling.PaidForTest = false;
			Debug.Log("[Billing] purchase " + (product == null ? "?" : product.definition.id) + (paid ? ": paid by the test" : ": declined"));
			HostEnvironment.RunLater(() => {
				if (!paid || product == null)
				{
					_listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"test-" + HostEnvironment.FrameCount + "\",\"Payload\":\"\"}";
				// The returned result is ignored here; Unity IAP holds a Pending purchase and
				// delivers it again until ConfirmPendingPurchase is called.
				_listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		public void RestoreTransactions(Action<bool> callback)
		{
			// Reports success with no purchase replayed; Unity IAP calls ProcessPurchase for each
			// restored purchase.
			Debug.Log("[Billing] restore: nothing to restore");
			HostEnvironment.RunLater(() => { if (callback != null) callback(true); });
		}
	}
}
