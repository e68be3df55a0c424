// Stand-in for Unity's services: the ad service (UnityEngine.Advertisements), where an ad is always
// ready and showing one prints its placement, and in-app billing (UnityEngine.Purchasing), where the
// store answers every purchase unpaid unless a test makes it pay.

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Imitates the ad service and in-app billing with no network: an ad is always ready and ends
    /// Finished, and Initialize answers the listener before it returns, where Unity's purchasing
    /// answers later, after reaching the store.
    /// </summary>
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private const string DefaultPlacement = "video";

        /// <summary>
        /// Always true, where Unity's answers true only once an ad has loaded.
        /// </summary>
        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show()
        {
            Show(DefaultPlacement);
        }

        public static void Show(string placementId)
        {
            Debug.Log("Ad shown: " + (placementId ?? DefaultPlacement));
        }

        // The ad is watched to its end: the callback gets ShowResult.Finished.
        public static void Show(string placementId, ShowOptions options)
        {
            Show(placementId);
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Finished);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }
}

namespace UnityEngine.Purchasing
{
    using UnityEngine.Purchasing.Extension;

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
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

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        /// <summary>
        /// Always the plain id, where Unity can give a product a different id in each store.
        /// </summary>
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, bool availableToPurchase)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }
    }

    public class ProductCollection
    {
        private readonly Product[] items;

        internal ProductCollection(Product[] items)
        {
            this.items = items;
        }

        public Product[] all => items;

        // Null when no product has that id.
        public Product WithID(string id)
        {
            foreach (Product product in items)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly System.Collections.Generic.List<ProductDefinition> products = new System.Collections.Generic.List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module is ignored, and each call gives a new, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Not Unity's. When false (always, outside tests) the store declines every payment:
        // InitiatePurchase answers OnPurchaseFailed(product, PaymentDeclined). Only a test may set
        // it, by its own call, to make the store pay: InitiatePurchase then calls ProcessPurchase.
        // No host code sets it.
        public static bool testStorePays = false;

        // Answers at once: OnInitialized with a controller holding the builder's products, all
        // available to purchase.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products.ConvertAll(d => new Product(d, true)).ToArray();
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
        }

        private sealed class ExtensionProvider : IExtensionProvider
        {
        }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase || products.WithID(product.definition.id) == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (testStorePays)
                {
                    // The listener's answer is dropped, so Pending gets no second delivery, where
                    // Unity's purchasing keeps a pending purchase and delivers it again until it
                    // is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
