/*
 * Wraps Unity IAP for the game's shop. InitializePurchasing builds the product catalog from
 * MarketManager's sale entries and starts UnityPurchasing; OnInitialized then stores the
 * controller and hands control to the login scene's NationCheck. BuyProductID switches the shared
 * mode field to Buy and starts a purchase. ProcessPurchase packs the receipt into Base64 JSON, and
 * PurchaseResult routes it by that mode: queued in Initialize mode, reported and sent to the
 * server in Buy mode, dropped in Restore mode. Purchases are returned as Pending, so the store
 * keeps each transaction open until ConfirmPendingPurchase is called.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Net.Json;
using MiniJSON;
using System.Text;
using System;

public class InAppManager : MonoBehaviour, IStoreListener
{
    private static InAppManager m_pInst;

    /// <summary>
    /// Static, so the store handles are shared by every instance; Destroy clears them, after which
    /// IsInitialized is false until the store initializes again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Recorded by BuyProductID; only the lobby's MarketBuy call receives it.
    /// </summary>
    private int m_iMarketType;

    /// <summary>
    /// Decides how PurchaseResult treats a delivered purchase. InitializePurchasing, BuyProductID
    /// and RestorePurchases each overwrite it, so the most recent of these calls wins.
    /// </summary>
    private PurchaseProcessingResultType m_ePurchaseProcessingResultType;
    /// <summary>
    /// Receipts delivered while the mode is Initialize, kept as product id plus encoded receipt for
    /// other code to process.
    /// </summary>
    public List<BuyProductData> m_lBuyProductData; 
    public class BuyProductData
    {
        public string m_strProductId;
        public string m_strInAppPaidObj;
    }
    private enum PurchaseProcessingResultType
    {
        Initialize, Buy, Restore
    };

    public static InAppManager Instance
    {
        get
        {
            if (m_pInst == null)
            {
                GameObject pObj = new GameObject("InAppHandler");
                m_pInst = pObj.AddComponent<InAppManager>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        m_pInst = this;
    }
       
    public void Destroy()
    {
        m_StoreController = null;
        m_StoreExtensionProvider = null;
        m_pInst = null;
    }

    public void Init()
    {
        // InitializePurchasing also has its own IsInitialized guard, but that guard runs only
        // after the list and mode are reset; this outer check avoids that reset once a controller
        // exists.
        if (m_StoreController == null)
            InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        // Recreated on every call, so any queued receipts are discarded even when the method
        // returns early below.
        m_lBuyProductData = new List<BuyProductData>();
        m_ePurchaseProcessingResultType = PurchaseProcessingResultType.Initialize;
        if (IsInitialized())
            return;   

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Only sale entries with m_iBuyType 1 become store products. m_isConsumable picks
        // Consumable or NonConsumable, and the in-app name is used as the id for both store
        // entries.
        for (int i = 0; i < MarketManager.GetInst().m_lMarketSaleDataList.Count; ++i)
	    {
            if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iBuyType == 1)
			{
                builder.AddProduct(MarketManager.GetInst().m_lMarketSaleDataList[i].m_strInAppName, MarketManager.GetInst().m_lMarketSaleDataList[i].m_isConsumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs() {
                    { MarketManager.GetInst().m_lMarketSaleDataList[i].m_strInAppName, "AppleAppStore" },
                    { MarketManager.GetInst().m_lMarketSaleDataList[i].m_strInAppName, "GooglePlay" },
                });
			}
	    }

        // Asynchronous; the result arrives through OnInitialized or OnInitializeFailed on this
        // listener.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both handles are set together in OnInitialized, so both being non-null means
        // initialization succeeded.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId, int marketType = 0)
    {
        // Opened before any check. Each failure path here closes it again; on the success path it
        // is closed later by ConfirmPendingPurchase or OnPurchaseFailed.
        OpenLoadingPanel(string.Empty);
        m_iMarketType = marketType;
        m_ePurchaseProcessingResultType = PurchaseProcessingResultType.Buy;

        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Asynchronous; the outcome comes back through ProcessPurchase or
                // OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                CloseLoadingPanel();
                OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_ERROR"), UI_Ok.State.Normal);
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            CloseLoadingPanel();
            OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_ERROR"), UI_Ok.State.Normal);
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Expected after the server has accepted the purchase. The product is used without a null
    /// check, so productId must exist in the store catalog.
    /// </summary>
    public void ConfirmPendingPurchase(string productId)
    {
        CloseLoadingPanel();

        Product product = m_StoreController.products.WithID(productId);
        SubUtill.ShowLog("Confirming purchase of " + product.definition.id);
        m_StoreController.ConfirmPendingPurchase(product);
    }

    public void RestorePurchases()
    {
        m_ePurchaseProcessingResultType = PurchaseProcessingResultType.Restore;

        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Restore runs only on iOS and macOS players. Restored transactions come back through
        // ProcessPurchase in Restore mode, where PurchaseResult does nothing with them.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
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
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Assumes the SceneController object with a LoginScene_Controller exists when
        // initialization completes.
        GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().NationCheck();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // A failed initialization shows an OK panel in the GameExit state.
        OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_INIT_ERROR",error.ToString()), UI_Ok.State.GameExit);
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // This second lookup is used only to add hasReceipt, metadata and availability to the log
        // line.
        Product package = m_StoreController.products.WithID(args.purchasedProduct.definition.id);
        SubUtill.ShowLog("inapp : " + args.purchasedProduct.definition.id+ ", "
            + args.purchasedProduct.definition.enabled + ", " + args.purchasedProduct.definition.storeSpecificId + ", "
            + args.purchasedProduct.transactionID + ", " + package.hasReceipt + ", " + package.metadata + ", "
            + package.availableToPurchase);
      
        JsonObjectCollection inAppVerifyData = inAppVerifyObject(args.purchasedProduct.receipt, args.purchasedProduct.transactionID);
        byte[] bytesToEncode = Encoding.UTF8.GetBytes(inAppVerifyData.ToString());
        // The verification JSON is turned into text, then UTF-8 bytes, then Base64. For example,
        // the 2-byte text {} becomes e30=.
        string encodedText = Convert.ToBase64String(bytesToEncode);

        PurchaseResult(args.purchasedProduct.definition.id, encodedText);
        // Pending leaves the transaction open in the store, which delivers it again later until
        // ConfirmPendingPurchase is called for that product.
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Expects the receipt to be JSON with a Payload string that is itself JSON with json and
    /// signature fields. Returns an empty collection when the receipt does not parse; a missing key
    /// makes the dictionary indexer throw.
    /// </summary>
    public JsonObjectCollection inAppVerifyObject(string receipt, string transactionId)
    {
        JsonObjectCollection inAppVerifyData = new JsonObjectCollection();

        var dictionary = (Dictionary<string, object>)Json.Deserialize(receipt);
        if (dictionary != null)
        {
            string payload = (string)dictionary["Payload"];
            var payloadObject = (Dictionary<string, object>)Json.Deserialize(payload);

            JsonTextParser jsonReader = new JsonTextParser();
            JsonObjectCollection signeData = (JsonObjectCollection)jsonReader.Parse((string)payloadObject["json"]);
            // Renaming the parsed object makes it nest under the key signed_data in the outer
            // collection.
            signeData.Name = "signed_data";
         
            inAppVerifyData.Add(signeData);
            inAppVerifyData.Add(new JsonStringValue("signature", (string)payloadObject["signature"]));
            inAppVerifyData.Add(new JsonStringValue("transactionID", transactionId));
        }

        return inAppVerifyData;
    }

    private void PurchaseResult(string productId, string encodedText)
    {
        switch (m_ePurchaseProcessingResultType)
        {
            // Purchases delivered during initialization, such as unfinished ones, are only queued
            // here and not sent to the server.
            case PurchaseProcessingResultType.Initialize:
                BuyProductData data = new BuyProductData();
                data.m_strProductId = productId;
                data.m_strInAppPaidObj = encodedText;
                m_lBuyProductData.Add(data);
                break;
            case PurchaseProcessingResultType.Buy:
                // Looks up the sale entry by the store product id. It then reports an analytics
                // purchase with that entry's id, name and KRW price at quantity 1 before sending
                // the receipt to the server.
                MarketManager.MarketSaleData marketData = MarketManager.GetInst().GetMarketSaleData(productId);
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.purchase(null, marketData.m_iId.ToString(),
                    marketData.m_strInAppName, marketData.m_iKrPrice, 1,
                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, null);
                WebRequestBuy(marketData.m_iId, encodedText);
                break;
            case PurchaseProcessingResultType.Restore:
                // Restored purchases are ignored, so they stay pending in the store.
                break;
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        CloseLoadingPanel();

        // A failed purchase shows the failure reason in a Normal-state OK panel after the loading
        // panel is closed.
        OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_BUY_ERROR", failureReason.ToString()), UI_Ok.State.Normal);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    #region 함수

    private void OpenOkPanel(string str, UI_Ok.State state)
    {
        // Probes the login, lobby and play controllers in order and uses the first one found; if
        // none is present, nothing is shown.
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, state);
        }
    }

    private void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, JsonObjectCollection jsonData)
    {
        // The login check is an independent if, while lobby and play form an else-if chain. The
        // play controller is therefore consulted only when no lobby controller exists. The two
        // methods below follow the same pattern.
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkCancelPanel(str, state, isImg);
        }
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkCancelPanel(str, state, isImg, jsonData);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkCancelPanel(str, state, isImg, jsonData);
        }
    }

    private void OpenLoadingPanel(string str)
    {
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenLoadingPanel(str);
        }
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenLoadingPanel(str);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenLoadingPanel(str);
        }
    }

    private void CloseLoadingPanel()
    {
        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().CloseLoadingPanel();
        }
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
        }
    }

    /// <summary>
    /// The lobby call passes m_iMarketType and the play call does not; in any other scene the
    /// receipt is not sent.
    /// </summary>
    private void WebRequestBuy(int id, string encodedText)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.MarketBuy(id, encodedText, m_iMarketType);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pPlayWebRequest.MarketBuy(id, encodedText);
        }
    }
    #endregion
}
