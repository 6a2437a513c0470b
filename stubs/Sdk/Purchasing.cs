// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt. The
// store knows the builder's products and answers unpaid: a purchase ends in OnPurchaseFailed.
// Only a test's own call to UnityPurchasing.PayForTests() makes it pay. Callbacks come on later frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    /// <summary>Store-specific ids of a product, by store name.</summary>
    public class IDs : Dictionary<string, string>
    {
        public new void Add(string id, string store) => base.Add(store, id);
    }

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

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; } = true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var product = new Product();
            product.definition.id = id;
            product.definition.type = type;
            // The GooglePlay id is always taken, whatever the platform. Unity IAP picks the id for
            // the store in use.
            product.definition.storeSpecificId = storeIDs != null && storeIDs.TryGetValue(GooglePlay.Name, out var own) ? own : id;
            product.metadata.localizedPriceString = UnityPurchasing.price;
            products.all.Add(product);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The price string the store gives every product.</summary>
        public static string price = "$0.99";
        static bool pays;

        /// <summary>For tests only: from now on the store takes the payment.</summary>
        public static void PayForTests() => pays = true;

        internal static void Reset() => pays = false;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products);
            // Initialisation always succeeds, so OnInitializeFailed is never called here, unlike
            // the real service.
            EnginePlayer.Later(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product) => EnginePlayer.Later(() =>
            {
                // The returned PurchaseProcessingResult is ignored. Unity IAP keeps a Pending
                // purchase open until it is confirmed.
                if (pays) listener.ProcessPurchase(new PurchaseEventArgs(product));
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

            /// <summary>
            /// Restore always reports true and replays no purchases through ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => EnginePlayer.Later(() => callback(true));
        }
    }
}
