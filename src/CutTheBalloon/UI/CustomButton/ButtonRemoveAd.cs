/*
 * Runs the remove-ads purchase button. Start hides the button when the purchase manager already
 * reports ads removed. Otherwise it waits for local purchase access and checks whether the
 * remove-ad product already has a valid receipt, which restores the ad-free state without a click.
 * If there is no valid receipt, a click starts a purchase. Each success path sets the IsAdRemoved
 * flag and asks the ad manager to hide the banner. A per-frame watch on that flag deactivates the
 * button once it turns true.
 */
#region

using CutTheBalloon.Audio;
using PrimeFramework.Ads;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFrameworkExternal.Purchase;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using AutoyaFramework.Purchase;
using CutTheBalloon.UI.Screen;
using System.Linq;
using Firebase.Analytics;
using Firebase;

#endregion

// ReSharper disable once CheckNamespace
namespace CutTheBalloon.UI.CustomButton
{
    public class ButtonRemoveAd : MonoBehaviour
    {
        [SerializeField] private Button _button;
        
        /// <summary>
        /// Returns true only when CrossPlatformValidator.Validate accepts the product's receipt. An
        /// IAPSecurityException is caught and becomes false; any other exception type is not caught
        /// here.
        /// </summary>
        private static bool ValidateReceipt(Product p)
        {
            // A new validator is built on every call from the Google Play and Apple tangle data
            // plus the running app's identifier.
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
            // Polls the flag every frame. Where lets only true through and DistinctUntilChanged
            // makes it fire once, so the button turns off on the first frame the flag becomes
            // true, even when another component sets it.
            this.UpdateAsObservable()
                .Select(_ => purchaseManager.IsAdRemoved)
                .Where(a => a)
                .DistinctUntilChanged()
                .Subscribe(isRmAd => gameObject.SetActive(!isRmAd));
            
            // If getting local access fails, the button hides itself, and CatchIgnore ends the
            // stream quietly.
            purchaseManager.PurchaseManage.LocalAccess
                .CatchIgnore((System.Exception ex) =>
                {
                    this.gameObject.SetActive(false);
                })
                .Subscribe(
                    access =>
                    {
                        // The product info is looked up by the RemoveAd enum value cast to int, so
                        // the order of ProductInfos must match that enum.
                        var productInfo = access.LocalPurchaseRouter.ProductInfos()[(int)PrimeFramework.Purchase.Product.PurchaseProduct.RemoveAd];
                        var product = access.LocalPurchaseRouter.ProductCollection.WithID(productInfo.productId);
                        // A receipt that already validates counts as a past purchase. The restore
                        // dialog is shown, the state is set and the button is hidden, and no click
                        // handler is ever attached.
                        if(ValidateReceipt(product))
                        {
                            Dialog.Show(RestoreDialogMessage(productInfo.info));
                            purchaseManager.IsAdRemoved = true;
                            this.GetManager<AdManager>().ShowBannerAsObservable(false).Subscribe();
                            this.gameObject.SetActive(false);
                        }
                        else
                        {                            
                            _button.OnClickAsObservable()
                                .Subscribe(_ =>
                            {
                                this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);
                                // Disables every button in the scene during the purchase so
                                // nothing else can be triggered; each outcome below re-enables
                                // the ones that were enabled.
                                var buttons = FindObjectsOfType<Button>().Where(b => b.interactable).ToList();
                                buttons.ForEach(b => b.interactable = false);
                                // A purchase error goes to the CatchIgnore handler; a successful
                                // purchase emits the product id to Subscribe. Both paths re-enable
                                // the buttons that were disabled.
                                access.Buyer.PurchaseAsObservable(productInfo.productId)
                                    .CatchIgnore((System.Exception ex) =>
                                    {
                                        buttons.ForEach(b => b.interactable = true);
                                        // A duplicate-transaction error together with a valid
                                        // receipt is treated as a restore, not a failure. The
                                        // button is not deactivated here, but the per-frame watch
                                        // hides it on the next frame.
                                        if (ex.Message.Contains("UnityIAP_Purchase_DuplicateTransaction") && ValidateReceipt(product))
                                        {
                                            Dialog.Show(RestoreDialogMessage(productInfo.info));
                                            purchaseManager.IsAdRemoved = true;
                                            this.GetManager<AdManager>().ShowBannerAsObservable(false).Subscribe();
                                        }
                                        else
                                        {
                                            Dialog.Show(FailedDialogMessage(productInfo.info));
                                            Debug.LogError(ex);
                                        }
                                    })
                                    .Subscribe(productId =>
                                    {
                                        buttons.ForEach(b => b.interactable = true);
                                        // The receipt is checked again even after a successful
                                        // purchase. If it fails, only the failed dialog is shown
                                        // and the flag stays unset.
                                        if (!ValidateReceipt(product))
                                        {
                                            Dialog.Show(FailedDialogMessage(productInfo.info));
                                            return;
                                        }
                                        this.gameObject.SetActive(false);
                                        Dialog.Show(OkDialogMessage(productInfo.info));
                                        purchaseManager.IsAdRemoved = true;
                                        this.GetManager<AdManager>().ShowBannerAsObservable(false).Subscribe();
                                        // Records the purchase in analytics with the emitted id
                                        // and the product object.
                                        this.GetManager<PrimeFramework.Analytics.AnalyticsManager>().PurchaseRecord.Purchase(productId, product, false);
                                });
                            })
                            .AddTo(this);
                        }
                    }
                )
                .AddTo(this);
        }
        /// <summary>
        /// The info argument is the product info text, inserted into the restore, bought and failed
        /// dialog texts below.
        /// </summary>
        private static Dialog.ConfirmMessage RestoreDialogMessage(string info) => new Dialog.ConfirmMessage("Confirm", $"Restore {info}.", "OK");
        private static Dialog.ConfirmMessage OkDialogMessage(string info) => new Dialog.ConfirmMessage("Confirm", $"Bought {info}.", "OK");
        private static Dialog.ConfirmMessage FailedDialogMessage(string info) => new Dialog.ConfirmMessage("Confirm", $"Purchase failed: {info}.", "OK");

    }
}
