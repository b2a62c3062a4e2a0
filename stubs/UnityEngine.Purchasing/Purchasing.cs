// Stand-in for Unity IAP (UnityEngine.Purchasing): the types the game and the Autoya router use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IGooglePlayStoreExtensions : IStoreExtension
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata() : this("", "", "", "", 0m) { }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub, whereas Unity IAP sets it from what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        /// <summary>Unity IAP receipt JSON (Store, TransactionID, Payload); null until bought.</summary>
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(Product[] products) { _products = products; }

        public Product[] all { get { return _products; } }

        public Product WithID(string id) { return _products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    /// <summary>The standard store module; holds the test's pay switch.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>Test switch: while false every purchase fails with PaymentDeclined and every restore answers
        /// false; while true purchases are paid (ProcessPurchase with a receipt) and restores answer true.
        /// Cleared on EngineLoop.Reset.</summary>
        public static bool TestPaymentsApproved;
        private static readonly StandardPurchasingModule Module = new StandardPurchasingModule();

        static StandardPurchasingModule()
        {
            EngineLoop.Resetting += () => TestPaymentsApproved = false;
        }

        public static StandardPurchasingModule Instance() { return Module; }
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder() { }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored in this stub, whereas Unity IAP uses them to choose and
            // configure the platform store.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }
}
