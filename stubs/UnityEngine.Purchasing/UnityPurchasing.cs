// Stand-in for Unity IAP's UnityPurchasing and the platform store behind it: a local store, no network, unpaid
// unless a test sets StandardPurchasingModule.TestPaymentsApproved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using SdkStandIns;

namespace UnityEngine.Purchasing
{
    /// <summary>Entry point: Initialize answers the listener on the next frame.</summary>
    public static class UnityPurchasing
    {
        /// <summary>The store's catalogue: product id -> localized price string (e.g. "$0.99"); the host fills
        /// it from the game's product list. Products not listed get "". Kept across EngineLoop.Reset.</summary>
        public static readonly Dictionary<string, string> Catalog = new Dictionary<string, string>();
        /// <summary>ISO currency code the store reports for every product.</summary>
        public static string CurrencyCode = "USD";

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new LocalStore(listener, builder.products.Select(Make).ToArray());
            Later.Frames(1, () =>
            {
                if (store.products.all.Length == 0)
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                    listener.OnInitialized(store, store);
            });
        }

        private static Product Make(ProductDefinition definition)
        {
            string price;
            if (!Catalog.TryGetValue(definition.id, out price)) price = "";
            decimal value;
            decimal.TryParse(new string(price.Where(c => char.IsDigit(c) || c == '.').ToArray()),
                NumberStyles.Number, CultureInfo.InvariantCulture, out value);
            // The title is the product id, the description is empty, and the price is parsed from
            // the catalogue string ("$0.99" gives 0.99, "" gives 0); Unity IAP takes these from
            // the store.
            return new Product(definition, new ProductMetadata(price, definition.id, "", CurrencyCode, value));
        }
    }

    /// <summary>The local store: answers purchases and restores on the next frame.</summary>
    internal sealed class LocalStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        private readonly IStoreListener _listener;
        private int _transactions;

        public LocalStore(IStoreListener listener, Product[] products)
        {
            _listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            Later.Frames(1, () =>
            {
                if (product == null)
                    Fail(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata()),
                        PurchaseFailureReason.ProductUnavailable);
                else if (!StandardPurchasingModule.TestPaymentsApproved)
                    Fail(product, PurchaseFailureReason.PaymentDeclined);
                else if (product.definition.type != ProductType.Consumable && product.hasReceipt)
                    Fail(product, PurchaseFailureReason.DuplicateTransaction);
                else
                    Pay(product);
            });
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity IAP uses it to finish a purchase that
        /// ProcessPurchase left Pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            var approved = StandardPurchasingModule.TestPaymentsApproved;
            Later.Frames(1, () =>
            {
                Debug.Log("[Store] restore " + (approved ? "succeeded" : "failed"));
                callback(approved);
            });
        }

        private void Pay(Product product)
        {
            var id = product.definition.id;
            product.transactionID = "LOCAL." + (++_transactions);
            var data = JsonConvert.SerializeObject(new { orderId = product.transactionID, packageName = Application.identifier, productId = id, purchaseState = 0 });
            var payload = JsonConvert.SerializeObject(new { json = data, signature = "" });
            product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = payload });
            Debug.Log("[Store] purchase of " + id + " paid");
            // The returned result is dropped, so Pending and Complete act alike here; Unity IAP
            // keeps a Pending purchase open until it is confirmed.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        private void Fail(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("[Store] purchase of " + product.definition.id + " failed: " + reason);
            _listener.OnPurchaseFailed(product, reason);
        }
    }
}
