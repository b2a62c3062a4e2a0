/*
 * Sets up in-app purchasing from a product list in Resources and saves whether ads were removed.
 * PurchaseManager builds one PurchaseManage when its bindings are installed. PurchaseManage
 * creates the router with the product list and two callbacks, and shares that router with Buyer
 * and Restore. The router's ready or failure callback records the store state, and LocalAccess
 * lets callers wait for it whether they subscribe before or after the store starts. Buyer and
 * Restore turn the router's callbacks into observables that emit once and complete.
 */
using System;
using System.Collections.Generic;
using AutoyaFramework.Purchase;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace PrimeFrameworkExternal.Purchase
{
    /// <summary>
    /// Holds the store access and whether ads were removed, which is saved.
    /// </summary>
    public class PurchaseManager : BaseManager
    {
        private const string AdRemovedKey = "IsAdRemoved";

        public bool IsAdRemoved
        {
            // Read from PlayerPrefs on every access, giving 0 (ads shown) when the key was never
            // set.
            get => PlayerPrefs.GetInt(AdRemovedKey, 0) == 1;
            set
            {
                PlayerPrefs.SetInt(AdRemovedKey, value ? 1 : 0);
                // Written to disk at once instead of at quit.
                PlayerPrefs.Save();
            }
        }

        public PurchaseManage PurchaseManage { get; private set; }

        protected override void InstallBindings(ModuleInject inject)
        {
            base.InstallBindings(inject);
            // The asset must exist at Database/Products under Resources; without it,
            // Resources.Load gives null and reading Products throws.
            PurchaseManage = new PurchaseManage(Resources.Load<ProductList>("Database/Products").Products.ToArray());
        }
    }

    /// <summary>
    /// The game's product list, in <see cref="PrimeFramework.Purchase.Product.PurchaseProduct"/> order.
    /// </summary>
    public class ProductList : ScriptableObject
    {
        public List<ProductInfo> Products;
    }

    public interface IPurchaseAccessGetter
    {
        LocalPurchaseRouter LocalPurchaseRouter { get; }
        Buyer Buyer { get; }
        Restore Restore { get; }
    }

    /// <summary>
    /// Starts the store with the product list; LocalAccess gives the access once the store is
    /// ready, or the store's error.
    /// </summary>
    public class PurchaseManage : IPurchaseAccessGetter
    {
        /// <summary>
        /// Carries the ready or failure signal to LocalAccess subscribers that are waiting at that
        /// moment.
        /// </summary>
        private readonly Subject<IPurchaseAccessGetter> _ready = new Subject<IPurchaseAccessGetter>();
        private bool _isReady;
        private Exception _error;

        public PurchaseManage(ProductInfo[] productInfos)
        {
            LocalPurchaseRouter = new LocalPurchaseRouter(productInfos,
                () =>
                {
                    // _isReady is set before OnNext, so a subscriber reacting to the signal
                    // already sees the store as ready.
                    _isReady = true;
                    _ready.OnNext(this);
                },
                reason =>
                {
                    // The error is kept, so later LocalAccess subscriptions fail with it too;
                    // OnError ends the subject, so no ready signal can follow.
                    _error = new Exception(reason);
                    _ready.OnError(_error);
                });
            Buyer = new Buyer(LocalPurchaseRouter);
            Restore = new Restore(LocalPurchaseRouter);
        }

        /// <summary>
        /// Decided at subscription: a stored error fails at once, a ready store emits at once, and
        /// otherwise the subscriber waits. Take(1) completes it after the first signal.
        /// </summary>
        public IObservable<IPurchaseAccessGetter> LocalAccess => Observable.Defer(() =>
            _error != null ? Observable.Throw<IPurchaseAccessGetter>(_error)
            : _isReady ? Observable.Return<IPurchaseAccessGetter>(this)
            : _ready.Take(1));
        public LocalPurchaseRouter LocalPurchaseRouter { get; }
        public Buyer Buyer { get; }
        public Restore Restore { get; }
    }

    public class Buyer
    {
        private readonly LocalPurchaseRouter _router;

        public Buyer(LocalPurchaseRouter router)
        {
            _router = router;
        }

        /// <summary>
        /// Emits the product id once paid; fails with the store's reason.
        /// </summary>
        public IObservable<string> PurchaseAsObservable(string productId)
        {
            // Nothing is bought until subscription, and each subscription starts a new purchase.
            return Observable.Create<string>(observer =>
            {
                _router.PurchaseAsync(productId,
                    id =>
                    {
                        observer.OnNext(id);
                        observer.OnCompleted();
                    },
                    (id, error, reason) => observer.OnError(new Exception(reason)));
                // An empty disposable is returned, so disposing the subscription does not stop the
                // router's purchase.
                return Disposable.Empty;
            });
        }
    }

    public class Restore
    {
        private readonly LocalPurchaseRouter _router;

        public Restore(LocalPurchaseRouter router)
        {
            _router = router;
        }

        /// <summary>
        /// Emits whether the store restored the earlier purchases.
        /// </summary>
        public IObservable<bool> RestoreAsObservable()
        {
            return Observable.Create<bool>(observer =>
            {
                // The router's result is passed through as it is, and no error is raised from
                // here.
                _router.RestorePurchases(result =>
                {
                    observer.OnNext(result);
                    observer.OnCompleted();
                });
                return Disposable.Empty;
            });
        }
    }
}
