// Stand-in for the engine's in-app purchasing (UnityEngine.Purchasing), a billing service. The store
// answers unpaid: a purchase ends in OnPurchaseFailed and no product has a receipt. Only a test's own
// call (PayNextPurchase, GiveReceipt) makes a purchase paid or gives a receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public bool hasReceipt { get { return UnityPurchasing.receipts.Contains(definition.id); } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static readonly HashSet<string> receipts = new HashSet<string>();
        static bool payNext;

        /// <summary>For a test's own call only: the next purchase is paid.</summary>
        public static void PayNextPurchase() { payNext = true; }

        /// <summary>For a test's own call only: the product has been bought before.</summary>
        public static void GiveReceipt(string productId) { receipts.Add(productId); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.products) store.products.all.Add(new Product { definition = d });
            // Calls back before Initialize returns and never ends in OnInitializeFailed. The real
            // service answers later, once the store has replied.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            internal Store(IStoreListener listener) { this.listener = listener; }

            public ProductCollection products { get; } = new ProductCollection();

            /// <summary>The store's payment dialog; unpaid unless a test paid the next purchase.</summary>
            public void InitiatePurchase(Product product)
            {
                bool paid = payNext;
                payNext = false;
                Console.WriteLine("[store] " + product.definition.id + (paid ? ": paid" : ": payment declined"));
                if (!paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                receipts.Add(product.definition.id);
                // The Complete or Pending that comes back is ignored. A pending purchase is never
                // delivered again here, while the real service delivers it again until it is
                // confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>Replays ProcessPurchase for each product with a receipt.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product p in products.all.Where(p => p.hasReceipt))
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                callback(true);
            }
        }
    }
}
