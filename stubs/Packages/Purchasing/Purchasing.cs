// Stand-in for Unity IAP (UnityEngine.Purchasing): configured products with set prices; purchases fail as unpaid unless a test allows one.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP the store sets this value, and it is false for products
        /// the store cannot sell.
        /// </summary>
        public bool availableToPurchase => true;
        public override string ToString() => definition.id;
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) => list.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Exists(p => p.id == id)) products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly Dictionary<string, ProductMetadata> prices = new Dictionary<string, ProductMetadata>();
        static bool allowNext;

        // Host/test: the store's price for a product (default 0.99 USD, "$0.99").
        public static void SetPrice(string productId, decimal price, string isoCurrencyCode, string localizedPriceString) =>
            prices[productId] = new ProductMetadata { localizedPrice = price, isoCurrencyCode = isoCurrencyCode, localizedPriceString = localizedPriceString };

        // Test only: the next InitiatePurchase is paid and reaches ProcessPurchase; every other one fails as unpaid.
        public static void AllowNextPurchaseForTest() => allowNext = true;

        // Succeeds on a later frame with the configured products (fails if none were added).
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var defs = builder.products.ToArray();
            PackageTicker.Later(() =>
            {
                if (defs.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                var c = new Controller { listener = listener };
                foreach (var d in defs)
                    c.products.list.Add(new Product
                    {
                        definition = d,
                        metadata = prices.TryGetValue(d.id, out var m) ? m
                            : new ProductMetadata { localizedPrice = 0.99m, isoCurrencyCode = "USD", localizedPriceString = "$0.99" }
                    });
                listener.OnInitialized(c, c);
            });
        }

        class Controller : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                bool paid = allowNext;
                allowNext = false;
                PackageTicker.Later(() =>
                {
                    // ProcessPurchase's return value is dropped, so Pending acts like Complete;
                    // Unity IAP keeps a pending purchase and delivers it again until it is
                    // confirmed.
                    if (product == null || !products.list.Contains(product))
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    else if (paid)
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}
