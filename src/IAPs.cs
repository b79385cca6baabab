/*
 * Wraps Unity IAP for one non-consumable "no_ads" product. Awake starts store initialization with
 * this object as the listener, and the callbacks record success or failure. UnlockGame buys at
 * once when the store is initialized. Otherwise it queues a coroutine that waits for
 * initialization and then buys. It returns false only after initialization has failed. Store
 * results reach subscribers through OnPurchase with a success flag and the product id.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPs : MonoBehaviour, IStoreListener
{
    IStoreController controller;
    public IStoreController Controller
    {
        get
        {
            return controller;
        }
    }
    IExtensionProvider extensions;
    ConfigurationBuilder builder;
    bool initialized = false;
    bool failed = false;
    bool ready = false;
    public delegate void SimpleEventHandler(bool success);
    public delegate void SimpleStringEventHandler(bool success, string id);

    public bool Ready
    {
        get
        {
            return ready;
        }
    }
    public event SimpleStringEventHandler OnPurchase;

    public void Awake()
    {
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("no_ads", ProductType.NonConsumable, new IDs() { { "no_ads", "GooglePlay" } });
        UnityPurchasing.Initialize(this, builder);
        // ready is set when initialization is requested, not when it completes. UnlockGame clears
        // it when it has to queue a purchase.
        ready = true;
    }

    public bool UnlockGame()
    {
        if(failed)
        {
            return false;
        }
        if(initialized)
        {
            Controller.InitiatePurchase("no_ads");
        }
        else
        {
            ready = false;
            StartCoroutine(purchaseOnInitialized("no_ads"));
        }
        return true;
    }

    System.Collections.IEnumerator purchaseOnInitialized(string v)
    {
        while(!initialized && !failed)
        {
            yield return null;
        }
        if(initialized)
        { 
            Controller.InitiatePurchase("no_ads");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        initialized = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        failed = true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if(OnPurchase!=null)
        {
            OnPurchase(true, e.purchasedProduct.definition.id);
        }
        // Complete tells the store the purchase is finished and needs no later confirmation.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if(OnPurchase!=null)
        {
            OnPurchase(false, i.definition.id);
        }
    }
}
