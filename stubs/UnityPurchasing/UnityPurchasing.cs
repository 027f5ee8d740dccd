// Stand-in for Unity IAP (UnityEngine.Purchasing): no billing service is reached. Initialization lists the products
// the builder was given (the store sends no titles or prices); every purchase is answered unpaid (PaymentDeclined).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The stub ignores the modules it is given and always returns a new builder that only
        /// collects the products. Unity's builder uses the modules to choose the stores.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    /// <summary>What the store tells of a product; the stand-in's store tells nothing, so all stay empty.</summary>
    public class ProductMetadata
    {
        public string localizedTitle { get; } = "";
        public string localizedDescription { get; } = "";
        public decimal localizedPrice { get; }
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// OnInitialized is called before Initialize returns, and OnInitializeFailed is never
        /// called. Unity answers asynchronously, once the store has replied.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
            => listener.OnInitialized(new UnpaidStore(listener, builder.products.Select(d => new Product(d)).ToArray()), new NoExtensions());

        private class NoExtensions : IExtensionProvider { }

        private class UnpaidStore : IStoreController
        {
            private readonly IStoreListener listener;
            public UnpaidStore(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }
            public ProductCollection products { get; }
            public void InitiatePurchase(string productId)
                => listener.OnPurchaseFailed(products.all.FirstOrDefault(p => p.definition.id == productId), PurchaseFailureReason.PaymentDeclined);
        }
    }
}
