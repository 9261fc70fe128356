using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Wraps Unity IAP for the non-consumable fidget products and reports results through events, so
/// callers never poll the store.
/// </summary>
public class IAPManager : IStoreListener
{

    /// <summary>
    /// Static, so every IAPManager shares one store connection, including instances made with new
    /// instead of Instance().
    /// </summary>
    static IStoreController m_StoreController;          // The Unity Purchasing system.
    static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public event EventHandler OnInitComplete;
    protected virtual void InitComplete(EventArgs e)
    {
        if (OnInitComplete != null)
        {
            OnInitComplete(this, e);
        }
    }

    public event EventHandler OnFidgetBought;
    protected virtual void FidgetBought(EventArgs e)
    {
        if (OnFidgetBought != null)
        {
            OnFidgetBought(this, e);
        }
    }
    public event EventHandler OnFidgePurchaseFailed;
    protected virtual void FidgePurchaseFailed(EventArgs e)
    {
        if (OnFidgePurchaseFailed != null)
        {
            OnFidgePurchaseFailed(this, e);
        }
    }

    /// <summary>
    /// Holds the id of the one purchase in flight. A second BuyProductID before the store answers
    /// overwrites it.
    /// </summary>
    public string bought_fidget_id;
    /// <summary>
    /// Owned ids, filled from receipts at initialization and from each matched purchase. Add does
    /// not skip duplicates.
    /// </summary>
    public List<string> ownerFidgetsBought;

    private static IAPManager instance = null;
    public static IAPManager Instance()
    {
        if (instance == null)
        {
            instance = new IAPManager();
        }
        return instance;
    }


    /// <summary>
    /// Clears the owned list. Only OnInitialized and ProcessPurchase refill it, so this must run
    /// before the store initializes.
    /// </summary>
    public void Init()
    {
        ownerFidgetsBought = new List<string>();
        if (m_StoreController == null)
        {
            InitializePurchasing();  
        }
    }



    public void InitializePurchasing()
    {
        // Already connected: report completion at once instead of registering the products again.
        if (IsInitialized())
        {
            InitComplete(EventArgs.Empty);
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("fid009", ProductType.NonConsumable);
        builder.AddProduct("fid010", ProductType.NonConsumable);
        builder.AddProduct("fid011", ProductType.NonConsumable);
        builder.AddProduct("fid012", ProductType.NonConsumable);
        builder.AddProduct("fid013", ProductType.NonConsumable);
        builder.AddProduct("fid014", ProductType.NonConsumable);
        builder.AddProduct("fid015", ProductType.NonConsumable);
        builder.AddProduct("fid016", ProductType.NonConsumable);
        builder.AddProduct("fid017", ProductType.NonConsumable);
        builder.AddProduct("fid018", ProductType.NonConsumable);
        builder.AddProduct("fid019", ProductType.NonConsumable);
        builder.AddProduct("fid020", ProductType.NonConsumable);
        builder.AddProduct("fid021", ProductType.NonConsumable);
        // Asynchronous. The answer arrives through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // OnInitialized sets both fields together, so if either is null the store is not ready.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    #region public methods
    public void BuyFIDGET(string id)
    {
        // The intent is logged before the store call, so it is recorded even when the purchase
        // cannot start.
        FirebaseManager.IntentBuyFidgetIAP(id);
        BuyProductID(id);        
    }
    #endregion



    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // Must be set before InitiatePurchase, because ProcessPurchase compares the
                // delivered id against it.
                bought_fidget_id = productId;
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }





    // Called when Unity IAP is ready to make purchases.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Reads receipts already on the device so earlier purchases count as owned without a
        // restore. m_StoreController must be assigned first.
        CheckFidgetRecepted("fid009"); 
        CheckFidgetRecepted("fid010"); 
        CheckFidgetRecepted("fid011"); 
        CheckFidgetRecepted("fid012"); 
        CheckFidgetRecepted("fid013"); 
        CheckFidgetRecepted("fid014");
        CheckFidgetRecepted("fid015");
        CheckFidgetRecepted("fid016");
        
        Debug.Log("IAPManager.OnInitalized() => InitComplete(EventArg);");
        // Raised only after the owned list is filled, so handlers can read it.
        InitComplete(EventArgs.Empty);
    }



    void CheckFidgetRecepted(string prodId)
    {
        if (m_StoreController.products.WithID(prodId).hasReceipt)
        {
            ownerFidgetsBought.Add(prodId); 
            Debug.Log("Non Consumable FIDGET "+prodId+" receipt");
        }
        else
        {
            Debug.Log("Non Consumable FIDGET"+prodId+" has not receipt");
        }
    }



    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // Completion is raised on failure too, so the startup chain continues without a store.
        // After that, buying and restoring only log.
        InitComplete(EventArgs.Empty);
    }



    /// <summary>
    /// Unity IAP calls this for every delivered purchase, including restored ones.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison: the ids must match exactly, case included.
        if (String.Equals(args.purchasedProduct.definition.id, bought_fidget_id, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            ownerFidgetsBought.Add(this.bought_fidget_id);
            FidgetBought(EventArgs.Empty);   
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            FidgePurchaseFailed(EventArgs.Empty);
        }
        
        // Complete marks the purchase as finished for Unity IAP in both branches, so the store
        // does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }



    /// <summary>
    /// No event is raised here. Listeners hear only of mismatches found in ProcessPurchase.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
