// Stand-in for Autoya's purchase module (AutoyaFramework.Purchase): the product info and the local purchase
// router over Unity IAP (here the UnityEngine.Purchasing stand-in).
using System;
using UnityEngine.Purchasing;

namespace AutoyaFramework.Purchase
{
    /// <summary>One entry of the game's product list.</summary>
    [Serializable]
    public class ProductInfo
    {
        public string productId;
        /// <summary>What the product gives, e.g. "10" orbs.</summary>
        public string Value;
        /// <summary>Text the dialogs name the product by.</summary>
        public string info;
        public bool isConsumable = true;

        public ProductInfo() { }

        public ProductInfo(string productId, string value, string info, bool isConsumable = true)
        {
            this.productId = productId;
            Value = value;
            this.info = info;
            this.isConsumable = isConsumable;
        }
    }

    /// <summary>Initializes the store with the products on creation (onReady or onReadyFailed on a later frame),
    /// then buys one product at a time and restores. Failure reasons read "UnityIAP_Purchase_" + store reason.</summary>
    public class LocalPurchaseRouter : IStoreListener
    {
        public enum PurchaseError { NotReady, AlreadyPurchasing, UnknownProduct, UnityPurchaseError }

        private readonly ProductInfo[] _productInfos;
        private readonly Action _onReady;
        private readonly Action<string> _onReadyFailed;
        private IStoreController _controller;
        private IExtensionProvider _extensions;
        private string _purchasing;
        private Action<string> _succeeded;
        private Action<string, PurchaseError, string> _failed;

        public LocalPurchaseRouter(ProductInfo[] productInfos, Action onReady, Action<string> onReadyFailed)
        {
            _productInfos = productInfos;
            _onReady = onReady;
            _onReadyFailed = onReadyFailed;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var info in productInfos)
                builder.AddProduct(info.productId, info.isConsumable ? ProductType.Consumable : ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public ProductInfo[] ProductInfos() { return _productInfos; }

        /// <summary>The store's products with their metadata; null until ready.</summary>
        public ProductCollection ProductCollection { get { return _controller?.products; } }

        public bool IsPurchaseReady() { return _controller != null; }

        /// <summary>Buys productId: succeeded(productId) once paid, else failed(productId, error, reason).</summary>
        public void PurchaseAsync(string productId, Action<string> succeeded, Action<string, PurchaseError, string> failed)
        {
            if (_controller == null) { failed(productId, PurchaseError.NotReady, "UnityIAP_NotReady"); return; }
            if (_purchasing != null) { failed(productId, PurchaseError.AlreadyPurchasing, "UnityIAP_Purchase_ExistingPurchasePending"); return; }
            if (_controller.products.WithID(productId) == null) { failed(productId, PurchaseError.UnknownProduct, "UnityIAP_Purchase_ProductUnavailable"); return; }
            _purchasing = productId;
            _succeeded = succeeded;
            _failed = failed;
            _controller.InitiatePurchase(productId);
        }

        /// <summary>Asks the store to restore earlier purchases; onRestored(false) when not ready.</summary>
        public void RestorePurchases(Action<bool> onRestored)
        {
            if (_extensions == null) { onRestored(false); return; }
            _extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(onRestored);
        }

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
            _onReady?.Invoke();
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            _onReadyFailed?.Invoke("UnityIAP_Initialize_" + error);
        }

        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
        {
            var id = e.purchasedProduct.definition.id;
            if (id != _purchasing) return PurchaseProcessingResult.Complete;
            var succeeded = _succeeded;
            End();
            succeeded(id);
            return PurchaseProcessingResult.Complete;
        }

        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            var id = product.definition.id;
            if (id != _purchasing) return;
            var failed = _failed;
            End();
            failed(id, PurchaseError.UnityPurchaseError, "UnityIAP_Purchase_" + reason);
        }

        private void End()
        {
            _purchasing = null;
            _succeeded = null;
            _failed = null;
        }
    }
}
