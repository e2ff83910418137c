// Stand-in for Unity IAP (namespace UnityEngine.Purchasing), the billing SDK that Purchaser.cs uses.
// No store is reachable: every purchase answers unpaid (OnPurchaseFailed with UserCancelled). Only a test's own call
// StandInStore.PayNext(productId) lets the next purchase of that product succeed (ProcessPurchase with a receipt).
// Callbacks are made at once, inside UnityPurchasing.Initialize / InitiatePurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason
    {
        ExistingPurchasePending, ProductUnavailable,
        UserCancelled
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id; this.storeSpecificId = storeSpecificId; this.type = type;
        }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        /// <summary>
        /// Every product starts and stays purchasable here. In Unity IAP, availableToPurchase comes
        /// from the store's product data, so an id the store does not know is unavailable.
        /// </summary>
        internal Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;
        internal ProductCollection(List<Product> list) { this.list = list; }
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var controller = new StandInStore(listener, builder.definitions);
            listener.OnInitialized(controller, controller);
        }
    }

    // The stand-in store: controller and extension provider in one.
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Set only by a test: product id -> number of purchases that will be paid.
        private static readonly Dictionary<string, int> payments = new Dictionary<string, int>();
        // Non-consumables paid through PayNext in this run (what RestoreTransactions hands back).
        private static readonly HashSet<string> owned = new HashSet<string>();
        private static int transactionCount;

        /// <summary>Test hook: the next purchase of productId is paid.</summary>
        public static void PayNext(string productId)
        {
            int n;
            payments.TryGetValue(productId, out n);
            payments[productId] = n + 1;
        }

        /// <summary>Test hook: forget payments and owned products.</summary>
        public static void Reset()
        {
            payments.Clear();
            owned.Clear();
            transactionCount = 0;
        }

        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        private readonly HashSet<Product> pending = new HashSet<Product>();

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            collection = new ProductCollection(definitions.Select(d => new Product(d)).ToList());
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (pending.Contains(product))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            int n;
            if (!payments.TryGetValue(product.definition.id, out n) || n <= 0)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            if (n == 1) payments.Remove(product.definition.id); else payments[product.definition.id] = n - 1;
            if (product.definition.type != ProductType.Consumable) owned.Add(product.definition.id);
            Deliver(product);
        }

        private void Deliver(Product product)
        {
            transactionCount++;
            product.transactionID = "standin-" + transactionCount;
            // Unity IAP's unified receipt carries the store's own receipt in Payload. This one
            // carries only the product id, under the store name "fake" and the counter-made
            // transaction id.
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID
                + "\",\"Payload\":\"" + product.definition.id + "\"}";
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                pending.Add(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null) pending.Remove(product);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ext ? ext : default(T);
        }

        // Apple's restore: hands back the non-consumables this store has sold, then reports success.
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product p in collection.all)
                if (owned.Contains(p.definition.id)) Deliver(p);
            if (callback != null) callback(true);
        }
    }
}
