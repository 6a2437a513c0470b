/// <summary>
/// 应用内购买。
/// </summary>

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;

public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Product ids used when registering and buying; an id passed to BuyProductID is only found if
    /// it was registered in InitializePurchasing.
    /// </summary>
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable"; 
    public static string kProductIDSubscription = "subscription";
    public static string kProductIDRemoveAD = "remove_ad";

    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    /// <summary>
    /// Static, so the store connection outlives this component and is shared by every Purchaser;
    /// Start only initializes while no controller has been stored yet.
    /// </summary>
    private static IStoreController m_StoreController;          
    private static IExtensionProvider m_StoreExtensionProvider; 

    public Text removeText;
    public Button removeAdsButton;


    ConfigurationBuilder builder;

    // Start is called before the first frame update
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    //初始化
    public void InitializePurchasing()
    {
        // Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed, so until
        // then IsInitialized stays false and purchase calls only log.
        if (IsInitialized())
        {
            return;
        }
        // Registers the remove-ads item as non-consumable and the subscription with separate
        // store-specific identifiers for the Apple and Google Play stores.
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //添加一个非消耗型道具
        builder.AddProduct(kProductIDRemoveAD, ProductType.NonConsumable);

        //添加一个订阅
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });

        //开始初始化
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both the controller and the extension provider must be set; they are assigned together in
    /// OnInitialized.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable()
    {
        BuyProductID(kProductIDConsumable);
    }
    public void BuyNonConsumable()
    {
        BuyProductID(kProductIDNonConsumable);
    }
    public void BuySubscription()
    {
        BuyProductID(kProductIDSubscription);
    }

    public void BuyRemoveAds()
    {
        BuyProductID(kProductIDRemoveAD);
    }

    //购买一个道具
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // An id that was not registered with the builder is not found here, and the purchase
            // is skipped with a log.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The purchase finishes asynchronously in ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    //恢复购买项
    public void RestorePurchases()
    {
        //如果购买插件没有初始化，则返回
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        //仅仅支持iOS平台和OSX平台
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            //获取扩展
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>(); 
            // Restored purchases are delivered again through ProcessPurchase; this callback only
            // reports whether the restore request succeeded.
            apple.RestoreTransactions((result) => {
                
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        Product product = m_StoreController.products.WithID(kProductIDRemoveAD);
      
        // The label shows the store's localized price for the remove-ads item, and the button is
        // enabled only when the label is assigned.
        if (removeText)
        {
            removeText.text = product.metadata.localizedPriceString;
            removeAdsButton.interactable = true;

        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // Only the label changes on failure; the remove-ads button keeps its previous interactable
        // state.
        if (removeText)
        {
            removeText.text = "failed";
        }
    }

    //成功购买一个道具
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison requires an exact id match; only the remove-ads item triggers a
        // game-side action.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDRemoveAD, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
           
            GM.Instance.RemoveAds();
           
        }
        // Complete is returned for every product, telling the store the purchase has been handled
        // so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }
    //购买失败
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id rather than the app-level product id.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
