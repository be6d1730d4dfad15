/*
 * Builds a Unity Purchasing catalogue of chapter products and then buys and restores them through
 * the controller and extensions handed to OnInitialized. Until that callback has run,
 * GetProductInfo returns null, BuyProductID raises OnPurchaseFailed and RestorePurchases only logs
 * an error. Every purchase, whether new or restored, arrives in ProcessPurchase, which stores the
 * receipt in the game data and shows the IAP loading canvas. Failures from the store, and
 * purchases of unavailable products, reach listeners through the static OnPurchaseFailed event.
 */
using System.Collections.Generic;
using ObriTro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityExtensions;

/// <summary>
/// The app store front: lists the chapter products, buys them, and hands each paid receipt to the
/// game data and the IAP loading screen, which has the server check it before anything unlocks.
/// </summary>
public class IAPService : CSingleton, IStoreListener
{
    /// <summary>
    /// Each product passes one string for all three of its ids, so the catalogue id matches the id
    /// on both stores.
    /// </summary>
    public static IAPObject kChapter2Object = new IAPObject("chap2", "chap2", "chap2");
    public static IAPObject kChapter3Object = new IAPObject("chap3", "chap3", "chap3");
    public static IAPObject kChapter4Object = new IAPObject("chap4", "chap4", "chap4");
    public static IAPObject kChapter5Object = new IAPObject("chap5", "chap5", "chap5");
    public static IAPObject kChapter6Object = new IAPObject("chap6", "chap6", "chap6");
    public static IAPObject kChapter7Object = new IAPObject("chap7", "chap7", "chap7");
    public static IAPObject kChapter3OnwardsID = new IAPObject("chap3onwards", "chap3onwards", "chap3onwards");
    public static IAPObject kChapter4OnwardsID = new IAPObject("chap4onwards", "chap4onwards", "chap4onwards");
    public static IAPObject kChapterAllID = new IAPObject("chapall", "chapall", "chapall");
    public static IAPObject kChapterAllSaleID = new IAPObject("chapallsale", "chapallsale", "chapallsale");

    /// <summary>
    /// Raised with the product id when a purchase does not go through.
    /// </summary>
    public static event BELRENEXAction OnPurchaseFailed;

    private IStoreController m_storeController;
    private IExtensionProvider m_storeExtensions;
    /// <summary>
    /// True from the start of Initialize until either store callback runs, so a second call made
    /// meanwhile does not start another initialization. A failed initialization clears it, so a
    /// later call can retry.
    /// </summary>
    private bool m_initializing;

    private static IAPObject[] Products
    {
        get
        {
            // Builds a new array on every read. All ten products listed here are registered in
            // Initialize.
            return new IAPObject[] { kChapter2Object, kChapter3Object, kChapter4Object, kChapter5Object, kChapter6Object, kChapter7Object,
                kChapter3OnwardsID, kChapter4OnwardsID, kChapterAllID, kChapterAllSaleID };
        }
    }

    public void Initialize()
    {
        if (IsInitialized() || m_initializing)
        {
            return;
        }

        m_initializing = true;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAPObject product in Products)
        {
            IDs storeIds = new IDs();
            storeIds.Add(product.googleplayid, GooglePlay.Name);
            storeIds.Add(product.appstoreid, AppleAppStore.Name);
            // Registered as NonConsumable, so each chapter is bought once and can come back
            // through RestorePurchases.
            builder.AddProduct(product.id, ProductType.NonConsumable, storeIds);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // OnInitialized sets both fields together, so either one being null means the store is not
        // ready.
        return m_storeController != null && m_storeExtensions != null;
    }

    /// <summary>
    /// Null until the store is initialized, or for a product it does not list.
    /// </summary>
    public ProductMetadata GetProductInfo(string productId)
    {
        if (!IsInitialized())
        {
            return null;
        }

        Product product = m_storeController.products.WithID(productId);
        return product == null ? null : product.metadata;
    }

    public void BuyProductID(string productId)
    {
        Product product = IsInitialized() ? m_storeController.products.WithID(productId) : null;
        // Covers an uninitialized store, an id the store does not know and a product it marks
        // unavailable. Listeners get only the id here, while store failures also pass the reason.
        if (product == null || !product.availableToPurchase)
        {
            D.Error("BuyProductID: product not available: " + productId);
            OnPurchaseFailed.InvokeEvent(productId);
            return;
        }

        D.Log("Purchasing product: " + product.definition.id);
        m_storeController.InitiatePurchase(product);
    }

    /// <summary>
    /// Restored purchases come back through ProcessPurchase like new ones.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            D.Error("RestorePurchases: store not initialized");
            return;
        }

        // Restored products arrive one by one in ProcessPurchase; the callback here only logs
        // whether the restore as a whole succeeded.
        m_storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => D.Log("RestorePurchases finished: " + result));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_storeController = controller;
        m_storeExtensions = extensions;
        m_initializing = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        m_initializing = false;
        D.Error("IAP initialization failed: " + error);
    }

    /// <summary>
    /// A paid product unlocks nothing here: its receipt is kept until the server accepts it.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        IAPReceiptData receipt = new IAPReceiptData();
        receipt.productid = e.purchasedProduct.definition.id;
        receipt.receiptdata = e.purchasedProduct.receipt;
        // The store's transaction id is stored in the receipt's signature field.
        receipt.signature = e.purchasedProduct.transactionID;
        GameUtility.GetGameData().AddUnprocessReceipt(receipt);

        Service.Get<PopupService>().ShowIAPLoadingCanvas();
        // Complete ends the store's side of the transaction at once, so the receipt stored above
        // is the only record left for the server check.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Implemented explicitly because the static event has the same name, so OnPurchaseFailed
    /// inside this class means the event.
    /// </summary>
    void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        D.Log("Purchase failed: " + product.definition.id + " " + failureReason);
        OnPurchaseFailed.InvokeEvent(product.definition.id, failureReason);
    }
}
