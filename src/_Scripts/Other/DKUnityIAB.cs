using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Firebase.Analytics;
 
/// <summary>
/// Sets up Unity IAP, grants purchases and restores them. purchaseState values set here are 0 for
/// pending or reset, 1 for success and 3 for failure or an invalid receipt.
/// </summary>
public class DKUnityIAP : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so a new instance in a later scene sees the existing connection and skips
    /// initializing again.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
 
    public GameEvents events;

    public static bool iapInitialized;

    public static bool hasPremium;
    public static bool hasCoinDoubler;

    public static int purchaseState;
    public static bool restoreFinished;

    public int smallCoinsAmt = 3000;
    public int midCoinsAmt = 20000;
    public int largeCoinsAmt = 50000;
    
    private void Awake()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Check if IAP is initialized
            if (IsInitialized())
            {
                return;
            }
            
            // Cleared only when a new store setup starts.
            purchaseState = 0;

            // Begin to configure our connection to Purchasing
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            // ProcessPurchase matches these same strings against storeSpecificId, so a store with
            // its own IDs would need to use these names. Consumables can be bought again;
            // non-consumables are owned once.
            builder.AddProduct("smallcoins", ProductType.Consumable);
            builder.AddProduct("midcoins", ProductType.Consumable);
            builder.AddProduct("largecoins", ProductType.Consumable);
            builder.AddProduct("premiumunlock", ProductType.NonConsumable);
            builder.AddProduct("coindoubler", ProductType.NonConsumable);
            DLog.Log("Initializing store", Color.magenta);

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        // Load user setting variable
        if (GameStorage.GetValue("HasPremium", false))
        {
            hasPremium = true;
            DLog.Log("Setting hasPremium to true based on local storage");
            GameStorage.SetValue("HasPremium", true);
        }
        else
        {
            DLog.Log("Setting hasPremium false");
        }

        if (GameStorage.GetValue("HasCoinDoubler", false))
        {
            hasCoinDoubler = true;
            DLog.Log("Setting hasCoinDoubler to true based on local storage");
            GameStorage.SetValue("HasCoinDoubler", true);
        }
        else
        {
            DLog.Log("Setting HasCoinDoubler false");
        }
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        iapInitialized = true;
        // These are static, so later instances see IsInitialized as true. events must be assigned
        // on the instance that runs setup.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        events.StoreWasInitialized();

        DLog.Log("Initialize done", Color.green);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        DLog.Log("process purchase called");
        bool validPurchase = true;

        // Validate purchase with stored public key
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(e.purchasedProduct.receipt);

            DLog.Log("Receipt is valid. Contents:");
            // The receipt contents are only logged; the grant below goes by product id alone.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                DLog.Log(productReceipt.productID);
                DLog.Log(productReceipt.purchaseDate.ToString());
                DLog.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            DLog.LogWarning("Invalid receipt, not unlocking content");
            validPurchase = false;
            purchaseState = 3;
        }
        
        // Non-consumables set the in-memory flag and save it; coin packs add to the saved balance
        // under dk_coins.
        if (validPurchase)
        {
            // Grant the content that matches the store specific ID
            switch (e.purchasedProduct.definition.storeSpecificId)
            {
                case "premiumunlock":
                    DLog.Log("Unlocking premium unlock from purchase validation");
                    hasPremium = true;
                    GameStorage.SetValue("HasPremium", true);
                    break;
                case "coindoubler":
                    DLog.Log("Unlocking coindoubler from purchase validation");
                    hasCoinDoubler = true;
                    GameStorage.SetValue("HasCoinDoubler", true);
                    break;
                case "smallcoins":
                    DLog.Log("Applying smallcoins from purchase validation");
                    // With 1000 coins saved, smallcoins leaves 1000 + 3000 = 4000.
                    SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + smallCoinsAmt);
                    events.CurrencyChangedNoUpdate();
                    break;
                case "midcoins":
                    DLog.Log("Applying smallcoins from purchase validation");
                    SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + midCoinsAmt);
                    events.CurrencyChangedNoUpdate();
                    break;
                case "largecoins":
                    DLog.Log("Applying smallcoins from purchase validation");
                    SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + largeCoinsAmt);
                    events.CurrencyChangedNoUpdate();
                    break;
            }
            // Also reached for a valid receipt whose id matches no case, which grants nothing but
            // still sets success.
            purchaseState = 1;
        }

        // Complete tells Unity IAP the purchase is finished, so it is not delivered again; this
        // holds for invalid receipts too.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // 3 marks failure, the same value an invalid receipt sets.
        purchaseState = 3;
        DLog.Log("Purchase failed: " + i.definition.id);
        DLog.Log(p.ToString());
    }

    public void OnPurchaseSucceeded(string storeSpecificId, string receipt, string transactionIdentifier)
    {
        DLog.Log("Success with storeSpecificID: " + storeSpecificId);
        purchaseState = 1;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DLog.Log("Billing failed to initialize!");
        // Reasons without a case only get the first log line.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                DLog.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                DLog.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                DLog.Log("No products available for purchase!");
                break;
        }
    }

    public void OnPurchaseClicked(string productId)
    {
        if (IsInitialized())
        {
            // Sending data to firebase
            Parameter[] FBparameters = { new Parameter("item", productId) };
            // Logged before the product lookup, so clicks whose product is missing or unavailable
            // are counted too.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventBeginCheckout, FBparameters);

            // Look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                DLog.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
                // Set after starting the purchase; ProcessPurchase or OnPurchaseFailed later sets
                // it to 1 or 3.
                purchaseState = 0;
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                if (product == null)
                {
                    DLog.Log("BuyProductID: FAIL. Product is null");
                }
                else if (!product.availableToPurchase)
                {
                    DLog.Log("BuyProductID: FAIL. Product is not available for purchase");
                }
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            DLog.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void OnRestoreRequest()
    {
        if (!IsInitialized())
        {
            // Ifnot initialized then stop processing.
            DLog.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Only Apple devices need an explicit restore.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (m_StoreExtensionProvider != null)
            {
                // Cleared before the request; the callback sets it to true whether or not the
                // restore succeeded.
                restoreFinished = false;

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) =>
                {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    if (result)
                    {
                        restoreFinished = true;
                    }
                    else
                    {
                        restoreFinished = true;
                        // Restoration failed.
                    }
                });

            }
        }
    }

    /// <summary>
    /// Needs an initialized store and a known id; otherwise the controller or WithID is null and
    /// this throws.
    /// </summary>
    public string RetrieveDescription(string title)
    {
        return m_StoreController.products.WithID(title).metadata.localizedDescription;
    }

    /// <summary>
    /// Same lookup and preconditions as RetrieveDescription, split across helpers.
    /// </summary>
    public string RetrievePrice(string title)
    {
        IStoreController storeController = GetStoreController();
        ProductCollection products = GetProducts(storeController);
        ProductMetadata productMetadata = GetMetadata(products, title);
        return productMetadata.localizedPriceString;
    }

    private void OnDeferred(Product item)
    {
        DLog.Log("Purchase deferred: " + item.definition.id);
    }

    private IStoreController GetStoreController()
    {
        return m_StoreController;
    }

    private ProductCollection GetProducts(IStoreController controller)
    {
        return controller.products;
    }

    private ProductMetadata GetMetadata(ProductCollection products, string title)
    {
        return products.WithID(title).metadata;
    }
}
