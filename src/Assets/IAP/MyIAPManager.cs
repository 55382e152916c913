/*
 * Runs Unity IAP for the products in inApps. Awake registers every item key as a consumable and
 * starts asynchronous initialization. OnInitialized keeps the store controller and extension
 * provider, then reads localized prices into prices and into each item. A purchase goes
 * StartInAppPurchase → BuyProductID → store, and the store answers through ProcessPurchase or
 * OnPurchaseFailed. purchaseInProgress is raised at the start and cleared by PurchaseSuccessful or
 * PurchaseFailed.
 */
using System.Collections.Generic;
using UnityEngine;
using Economy;
using Economy.Items;
using System;

using UnityEngine.Purchasing;

public class MyIAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Price snapshot for one product, filled in GetPrices and found by inAppId when a purchase is
    /// logged.
    /// </summary>
    [System.Serializable]
    public class InAppPrice
    {
        public string inAppId;
        public string localizedCurrencyCode;
        public float priceNumber;


    }

    #region Singleton
    public static MyIAPManager instance;
    /// <summary>
    /// Initialization starts here, so inApps must already be filled in the inspector before Awake
    /// runs.
    /// </summary>
    void Awake()
    {
        instance = this;
        InitInApps();
    }
    #endregion

    /// <summary>
    /// Both stay null until OnInitialized; IsInitialized needs both to be set.
    /// </summary>
    IStoreController controller;
    IExtensionProvider extensions;

    /// <summary>
    /// Each item's inAppPurchaseKey is the store product ID; ProcessPurchase matches it exactly
    /// (ordinal, case-sensitive).
    /// </summary>
    public List<PurchasableItem> inApps;
    public bool purchaseInProgress;



    #region init
    //Unity IAP metode

    public void InitInApps ( ) {
        //if IAP manager nije inicijalizovan
        if ( controller == null)
        {
            InitializePurchasing();
        }
        
    }

    /// <summary>
    /// Every item is registered as Consumable whatever its purchaseType. The result arrives later
    /// through OnInitialized or OnInitializeFailed.
    /// </summary>
    void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }


        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach ( PurchasableItem item in inApps ) {
            Debug.Log("IAP DODAJE PRODUCT : " + item.inAppPurchaseKey);
             builder.AddProduct(item.inAppPurchaseKey, ProductType.Consumable);

        }

        Debug.Log("IAP INICIJALIZACIJA");
        UnityPurchasing.Initialize(this, builder);
       
    }
    private bool IsInitialized()
    {
		return controller != null && extensions != null;
	}

    /// <summary>
    /// Product metadata is read only after the store reports ready, which is why prices are fetched
    /// here.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
		this.controller = controller;
		this.extensions = extensions;
        Debug.Log("<color=white>OnInitialized , vrati cene</color>");
        GetPrices();

    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("<color=white>OnInitializeFailed: " + error.ToString() + "</color>");
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("<color=white>OnPurchaseFailed: " + i + "reason: " +p+ "</color>");
    }
    #endregion


    #region In App
    /// <summary>
    /// The type check only logs an error. The flag, the click log and the buy request still go
    /// ahead.
    /// </summary>
    public void StartInAppPurchase ( PurchasableItem item ) {
        if ( item.purchaseType != PurchasableItem.PurchaseType.Consumable ) {
            Debug.LogError("Not an inapp item");
        }


        purchaseInProgress = true;
        Debug.Log("EVENT ZA POCETAK KUPOVINE");
        LogStartPurchase(item);
        BuyProductID(item.inAppPurchaseKey);

    }

    /// <summary>
    /// Both failure branches clear purchaseInProgress at once. On success the flag stays raised
    /// until ProcessPurchase grants the item.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = controller.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log("<color=white>" + string.Format("Purchasing product asychronously: '{0}'", product.definition.id) + "</color>");
                controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("<color=white>BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase</color>");
                PurchaseFailed();
            }
        }
        else
        {
            PurchaseFailed();
            Debug.Log("<color=white>BuyProductID FAIL. Not initialized.</color>");
        }
    }

            
        

	


    /// <summary>
    /// Every inApps entry whose key equals the purchased ID is logged and granted. Complete is
    /// returned even when no key matches, so the store treats the transaction as finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true; // Presupposed valid purchase.        
        
        if (validPurchase)
        {
            foreach (PurchasableItem item in inApps)
            {
                if (String.Equals(args.purchasedProduct.definition.id, item.inAppPurchaseKey, StringComparison.Ordinal))
                {
                    Debug.Log("<color=white>" + string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id) + "</color>");
                    LogPurchaseSuccessful(item);

                    PurchaseSuccessful(item);
                }
            }
           
        }
        

        return PurchaseProcessingResult.Complete;
    }








    public List<InAppPrice> prices;
    /// <summary>
    /// prices is rebuilt from scratch. One try block covers the whole loop, so an exception for any
    /// product ends it, leaving only the entries added before it and no priceText on later items.
    /// </summary>
    public void GetPrices(){
        if(!IsInitialized()) {
			return;
		}

        try
        {
            prices = new List<InAppPrice>();

            foreach (PurchasableItem item in inApps)
            {
                string price = controller.products.WithID(item.inAppPurchaseKey).metadata.localizedPriceString;

            string localizedCurrencyCode = controller.products.WithID(item.inAppPurchaseKey).metadata.isoCurrencyCode;
            float priceNumber = (float)controller.products.WithID(item.inAppPurchaseKey).metadata.localizedPrice;

            InAppPrice inappPrice = new InAppPrice();
            inappPrice.inAppId = item.inAppPurchaseKey;
            inappPrice.localizedCurrencyCode = localizedCurrencyCode;
            inappPrice.priceNumber = priceNumber;
            prices.Add(inappPrice);
            

                Debug.Log("<color=white>" + item.inAppPurchaseKey + " Cena: " + price + "</color>");
                Debug.Log("<color=white>" +item.inAppPurchaseKey + " localizedCurrencyCode: " + localizedCurrencyCode + "</color>");
                Debug.Log("<color=white>" +item.inAppPurchaseKey + " priceNumber: " + priceNumber + "</color>");
                // Holds the store's formatted local price string, ready to display.
                item.priceText = price;



                //Earnings
                UserEarningsController.addNewInAppPriceEvent.Invoke(item.inAppPurchaseKey, new UserEarningsController.InAppPrice(priceNumber, localizedCurrencyCode));

            }
        }
        catch (Exception)
        {
            Debug.Log("<color=white>error retreving prices</color>");
            
        }
        
       
        
    }











    /// <summary>
    /// Clears the flag before granting, then reports the key to earnings tracking.
    /// </summary>
    void PurchaseSuccessful ( PurchasableItem item ) {
        purchaseInProgress = false;
        EconomyManager.instance.ItemPurchased(item);

        //Earnings
        UserEarningsController.addNewInappToEarnings.Invoke(item.inAppPurchaseKey);
    }

    void PurchaseFailed(  ) {
        purchaseInProgress = false;
    }


    #endregion



    #region Logs

    void LogStartPurchase ( PurchasableItem item ) {
        if ( EventLoggingController.instance != null )
            EventLoggingController.instance.LogujFirebase("inapp_" + item.inAppPurchaseKey + "_click");
    }

    /// <summary>
    /// The purchase value is logged only if GetPrices stored a price for this key; without one,
    /// just the purchased event is sent.
    /// </summary>
    void LogPurchaseSuccessful ( PurchasableItem item ) {
        if ( EventLoggingController.instance != null ) {
            EventLoggingController.instance.LogujFirebase("inapp_" + item.inAppPurchaseKey + "_purchased");

            for(int x = 0; x < prices.Count; x++)
            {
                if(prices[x].inAppId == item.inAppPurchaseKey)
                {
                    EventLoggingController.instance.LogujFacebookPurchase(prices[x]);
                    break;
                }

            }

        }
            
    }

    #endregion
}
