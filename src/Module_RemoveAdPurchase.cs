/*
 * Uses Unity IAP for a one-time purchase that removes ads. Init registers one non-consumable
 * product with per-store ids and starts the store. The supplied callback then reports true if any
 * product already has a receipt, and false otherwise or when initialization fails. A completed
 * purchase sets the IAPnoads flag in ObscuredPrefs and hides the IAP tab.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;

[CreateAssetMenu(fileName = "Module RemoveAdPurchase", menuName = "Masked/Modules/RemoveAdPurchase")]
public class Module_RemoveAdPurchase : AppModule, IStoreListener
{
    public Action<bool> callback;

    public void Init(Action<bool> _callback)
    {
        callback = _callback;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("noads_aa", ProductType.NonConsumable, new IDs()
        {
            { "noadsaa_google", GooglePlay.Name },
            { "noadsaa_mac", MacAppStore.Name }
        });

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        callback(false);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase Complete");
        
        ObscuredPrefs.SetBool("IAPnoads", true);
        // Expects a UITab_IAP to be present in the loaded scenes when the purchase completes.
        GameObject.FindObjectOfType<UITab_IAP>().HideTab();

        // Complete tells Unity IAP that the purchase needs no further confirmation.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        foreach (var product in controller.products.all)
        {
            // One product with a receipt is enough to restore the flag and report true.
            if (product.hasReceipt)
            {
                ObscuredPrefs.SetBool("IAPnoads", true);

                callback(true);

                return;
            }
        }

        callback(false);
    }

}
