/*
 * Builds four shop items under _contentsParent. Once the purchase manager's local access arrives,
 * each item is bound to the product at its own list position and shows that product's title and
 * localized price. A click disables every Button in the scene and starts the purchase. On success
 * it records analytics, re-enables the buttons, adds the product's Value in orbs and confirms. On
 * failure it re-enables the buttons and shows a failure dialog. If local access fails, every item
 * is disabled. The video ad button grants one orb with a reward dialog per click.
 */
namespace CutTheBalloon.Scene
{
    using AutoyaFramework.Purchase;
    using CutTheBalloon.Audio;
    using CutTheBalloon.Database;
    using CutTheBalloon.UI;
    using CutTheBalloon.UI.CustomButton;
    using CutTheBalloon.UI.Screen;
    using PrimeFramework.Analytics;
    using PrimeFramework.Audio;
    using PrimeFramework.DI;
    using PrimeFramework.Semantic;
    using PrimeFramework.Utilities.Extends.ObjectExtends;
    using PrimeFrameworkExternal.Purchase;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Purchasing;
    using UnityEngine.UI;

    /// <summary>  
    /// メイン画面内のショップシーン
    /// </summary>
    public class ShopScene : SelectSceneBase
    {
        #region Field
        #region Serialize Field
        /// <summary>
        /// ボタン : 動画広告
        /// </summary>
        [SerializeField]
        private ButtonVideoAd _btnVideoAd = null;

        /// <summary>
        /// ショップのアイテム(料金確認表示)
        /// </summary>
        [SerializeField] 
        private ShopItem _shopItemPrefab = null;
        #endregion

        /// <summary>
        /// ショップ内のアイテムのリスト
        /// </summary>
        private readonly List<ShopItem> _shopItems = new List<ShopItem>();
        #endregion

        #region NonPublic Members
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // ボタン : 動画広告
            this._btnVideoAd
                .OnClickVideoAdAsObservable
                .Subscribe(_ =>
                {
                    // Each click notification shows the reward dialog and adds one orb, with no
                    // handling of the update's result.
                    Dialog.Show(new Dialog.ConfirmMessage("Reward", "Orb +1", "OK"));
                    Database<CutTheBalloon.Database.UserDatabase>
                        .Instance
                        .UserRecord
                        .OrbUpdateAsObservable(1)
                        .Subscribe();
                });

            // 4回繰り返し
            Observable.Range(1, 4).Subscribe(index =>
            {
                // The index runs 1 to 4, one more than the item's position in _shopItems, which is
                // what ApplyPurchaseEvent uses to pick the product.
                var shopItem = Instantiate(this._shopItemPrefab, this._contentsParent);
                shopItem.IndexProperty.SetValueAndForceNotify(index);
                this._shopItems.Add(shopItem);
            });

            // 課金処理のマネージャー
            var purchaseManager = this.GetManager<PurchaseManager>();

            // Localでのアクセス
            purchaseManager
                .PurchaseManage
                .LocalAccess
                .CatchIgnore((Exception ex) => 
                {
                    // CatchIgnore swallows the error and ends the stream, so on failure the items
                    // are disabled and never get purchase handlers.
                    this._shopItems.ForEach(item => item.EnableProperty.SetValueAndForceNotify(false));
                })
                .Subscribe(access =>
                {
                    // ショップ内のアイテムに対して
                    this._shopItems.ForEach(item => ApplyPurchaseEvent(access, item));
                });
        }

        /// <summary>  
        /// ショップのアイテムに購入処理を設定
        /// </summary>
        private void ApplyPurchaseEvent(IPurchaseAccessGetter access, ShopItem shopItem)
        {
            // The item's position picks the product: item 0 gets ProductInfos()[0], and so on. The
            // product list needs at least four entries for the four items.
            ProductInfo id = access.LocalPurchaseRouter.ProductInfos()[this._shopItems.IndexOf(shopItem)];

            // The store product is looked up by the same productId to read its localized price and
            // to pass it to analytics.
            var product = access.LocalPurchaseRouter.ProductCollection.WithID(id.productId);
            Debug.Log(product.metadata.localizedPriceString);
            shopItem.EnableProperty.SetValueAndForceNotify(true);
            // A product whose Value is 10 shows the title ×10.
            shopItem.TitleText = $"×{id.Value}";
            shopItem.PriceText = product.metadata.localizedPriceString;

            // Each call adds one click subscription, tied to this object's lifetime.
            shopItem
                .OnClickAsObservable
                .Subscribe(_ =>
                {
                    // タッチ音を再生
                    this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);

                    // 押せなくする
                    GameObject.FindObjectsOfType<Button>().ToList().ForEach(b => b.interactable = false);

                    // The buttons stay disabled until this purchase succeeds or fails, so a second
                    // purchase cannot start in the meantime.
                    access.Buyer.PurchaseAsObservable(id.productId)
                        .CatchIgnore((Exception ex) =>
                        {
                            GameObject.FindObjectsOfType<Button>().ToList().ForEach(b => b.interactable = true);

                            // CatchIgnore ends the stream here, so the success branch below never
                            // runs for a failed purchase.
                            Dialog.Show(FailedDialogMessage(id.info));
                            Debug.LogError(ex);
                        })
                        .Subscribe(productId =>
                    {
                        // 分析
                        this.GetManager<AnalyticsManager>().PurchaseRecord.Purchase(productId, product, true);

                        // 押せるようにする
                        GameObject.FindObjectsOfType<Button>().ToList().ForEach(b => b.interactable = true);

                        // 所持してる
                        Database<UserDatabase>
                            .Instance
                            .UserRecord
                            .OrbUpdateAsObservable(id.Value.ToInt().Result)
                            .Subscribe()
                            .AddTo(this);

                        // The success dialog is shown right after the orb update starts, naming
                        // the product by its info.
                        Dialog.Show(OkDialogMessage(id.info));
                    });
                })
                .AddTo(this);
        }

        /// <summary>  
        /// 購入成功時のメッセージ
        /// </summary>
        private static Dialog.ConfirmMessage OkDialogMessage(string info)
        {
            // With info "100 Orbs" the message reads "Bought 100 Orbs.".
            return new Dialog.ConfirmMessage(
                "Confirm",
                $"Bought {info}.",
                "OK");
        }

        /// <summary>
        /// 購入失敗時のメッセージ
        /// </summary>
        private static Dialog.ConfirmMessage FailedDialogMessage(string info)
        {
            // With info "100 Orbs" the message reads "Purchase failed: 100 Orbs.".
            return new Dialog.ConfirmMessage(
                "Confirm",
                $"Purchase failed: {info}.",
                "OK");
        }
        #endregion
    }
}
