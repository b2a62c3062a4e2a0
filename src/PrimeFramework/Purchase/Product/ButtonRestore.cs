/*
 * Runs the restore-purchases button. Start hides it when ads are already removed or when getting
 * local purchase access fails. Once access arrives, a click plays the OK sound and disables every
 * interactable button. It then runs a restore and shows an OK or failed dialog depending on the
 * result. On success, if ads are not yet removed, the receipt of the product at the Restore index
 * is validated. A valid receipt sets IsAdRemoved and hides the banner. This component never
 * deactivates itself after a restore.
 */
#region

using CutTheBalloon.Audio;
using PrimeFramework.Ads;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFrameworkExternal.Purchase;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Purchasing.Security;
using AutoyaFramework.Purchase;
using CutTheBalloon.UI.Screen;
using System.Linq;

#endregion

// ReSharper disable once CheckNamespace
namespace PrimeFramework.Purchase.Product
{
    public class ButtonRestore : MonoBehaviour
    {
        [SerializeField] private Button _button;
    /// <summary>
    /// Invoking onClick triggers the Rx click handler the same way a tap does. Before access
    /// arrives, no handler is attached, so nothing happens.
    /// </summary>
    public void OnClickButton()
    {
        this._button.onClick.Invoke();
    }
        /// <summary>
        /// Same check as the remove-ad button: true only when the validator accepts the receipt,
        /// and false on IAPSecurityException.
        /// </summary>
        private static bool ValidateReceipt(UnityEngine.Purchasing.Product p)
        {
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                validator.Validate(p.receipt);
                
                return true;
            }
            catch (IAPSecurityException)
            {
                // Purchase invalid
            }

            return false;
        }
        private void Start()
        {
            var purchaseManager = this.GetManager<PurchaseManager>();
            if (purchaseManager.IsAdRemoved)
            {
                gameObject.SetActive(false); 
                return;
            }
            purchaseManager.PurchaseManage.LocalAccess
                .CatchIgnore((System.Exception ex) =>
                {
                    this.gameObject.SetActive(false);
                })
                .Subscribe(
                    access =>
                    {
                        _button.OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                // サウンドを鳴らす。
                                this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);

                                // 他のボタンを全て非アクティブにしておいて、変な操作を回避。
                                var buttons = FindObjectsOfType<Button>().Where(b => b.interactable).ToList();
                                buttons.ForEach(b => b.interactable = false);
                                // The restore emits a bool result. Buttons are re-enabled only in
                                // this result handler.
                                access.Restore.RestoreAsObservable().Subscribe(
                                    result =>
                                    {
                                        // フィードバックを見せる。
                                        buttons.ForEach(b => b.interactable = true);
                                        Dialog.Show(
                                            result ? OkDialogMessage : FailedDialogMessage);
                                        // The dialog follows the raw result, but the flag is set
                                        // only when it is still false.
                                        if (result && purchaseManager.IsAdRemoved == false)
                                        {
                                            // The receipt checked belongs to the product at the
                                            // Restore enum index, not the RemoveAd index.
                                            var productInfo = access.LocalPurchaseRouter.ProductInfos()[(int)Product.PurchaseProduct.Restore];
                                            var product = access.LocalPurchaseRouter.ProductCollection.WithID(productInfo.productId);
                                            if (ValidateReceipt(product))
                                            {
                                                purchaseManager.IsAdRemoved = true;

                                                // バナーを非表示にする。
                                                this.GetManager<AdManager>().ShowBannerAsObservable(false).Subscribe();
                                            }
                                        }
                                    }).AddTo(this);
                            }).AddTo(this);
                    }).AddTo(this);
        }
        /// <summary>
        /// These expression-bodied properties build a new message object on each read.
        /// </summary>
        private Dialog.ConfirmMessage OkDialogMessage => new Dialog.ConfirmMessage("Confirm", $"Restore ok.", "OK");
        private Dialog.ConfirmMessage FailedDialogMessage => new Dialog.ConfirmMessage("Confirm", $"Restore failed.", "OK");
        private Dialog.ConfirmMessage ErrorDialogMessage => new Dialog.ConfirmMessage("Confirm", $"Restore Error.", "OK");

    }
}
