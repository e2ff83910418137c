using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class Purchaser : MonoBehaviour, IStoreListener
{

    public static Purchaser Instance { get; private set; }

    /// <summary>
    /// The store references are static, so they outlive any single instance. IsInitialized requires
    /// both of them.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.


    private void Awake()
    {

        // シングルトンナンバーワン
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        // シングルトンナンバーツー
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }


    // Use this for initialization
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // もし購入の初期化が終了していたら何もしない
        if (IsInitialized())
        {
            return;
        }

        // These IDs must match the strings in ProcessPurchase and in the GetProduct calls in
        // UpdatePurchase. Consumables can be bought again, while the two NonConsumable items are
        // owned once.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // アイテム追加
        builder.AddProduct("ss1", ProductType.Consumable);
        builder.AddProduct("ss2", ProductType.Consumable);
        builder.AddProduct("ss3", ProductType.Consumable);
        builder.AddProduct("ss4", ProductType.Consumable);
        builder.AddProduct("ss5", ProductType.Consumable);
        builder.AddProduct("ss6", ProductType.Consumable);

        builder.AddProduct("ad_remove", ProductType.NonConsumable);
        builder.AddProduct("expand_chest", ProductType.NonConsumable);



        // The outcome arrives asynchronously in OnInitialized or OnInitializeFailed on this
        // object. Until then IsInitialized is false and every buy or restore shows the failure
        // text.
        UnityPurchasing.Initialize(this, builder);
    }


    // 購入処理の初期化が終わっているか
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyConsumable()
    {
    }



    public void BuySS1()
    {
        // Buy the disposable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID("ss1");
    }


    public void BuySS2()
    {
        // Buy the disposable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID("ss2");
    }


    public void BuySubscription()
    {
    }


    public void BuyProductID(string productId)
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
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously. 
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // On failure the message is shown, the menu and zoom camera are removed, and the
                // player's menuFlg is cleared so the town can take input again. The same steps
                // appear in the other failure paths.
                GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/failText")) as GameObject;
                resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "参照に失敗しました\n再起動してみてください";
                resultObj.transform.localScale = new Vector3(1, 1, 1);
                RectTransform rect = resultObj.GetComponent<RectTransform>();
                // Passing false keeps local values under the canvas, so the scale of 1 set above
                // is kept.
                resultObj.transform.SetParent(canvasObj.transform, false);

                GameObject menu = GameObject.FindGameObjectWithTag("Menu");
                Destroy(GameObject.Find("ZoomCamera(Clone)"));
                Destroy(menu);
                GameObject playerObj = GameObject.Find("Player");
                playerObj.GetComponent<TownPlayer>().menuFlg = false;
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/failText")) as GameObject;
            resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "購入処理の初期化が出来ていません\n再起動してみてください";
            resultObj.transform.localScale = new Vector3(1, 1, 1);
            RectTransform rect = resultObj.GetComponent<RectTransform>();
            resultObj.transform.SetParent(canvasObj.transform, false);

            GameObject menu = GameObject.FindGameObjectWithTag("Menu");
            Destroy(GameObject.Find("ZoomCamera(Clone)"));
            Destroy(menu);
            GameObject playerObj = GameObject.Find("Player");
            playerObj.GetComponent<TownPlayer>().menuFlg = false;
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/failText")) as GameObject;
            resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "復元処理の初期化がされていません\n再起動してみてください";
            resultObj.transform.localScale = new Vector3(1, 1, 1);
            RectTransform rect = resultObj.GetComponent<RectTransform>();
            resultObj.transform.SetParent(canvasObj.transform, false);
            // Unlike the buy failures, this path leaves the menu open.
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
                // The message appears only when the callback reports false. A true result with
                // nothing restored shows nothing.
                if (!result)
                {
                    GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                    GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/failText")) as GameObject;
                    resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "復元するアイテムが\nありませんでした";
                    resultObj.transform.localScale = new Vector3(1, 1, 1);
                    RectTransform rect = resultObj.GetComponent<RectTransform>();
                    resultObj.transform.SetParent(canvasObj.transform, false);
                }
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    /// <summary>
    /// The two non-consumable IDs are registered here as Consumable with a listener whose
    /// ProcessPurchase returns Complete. Any pending transactions for them are then finished
    /// without granting anything. m_StoreController is not touched.
    /// </summary>
    public void Debug_ConsumeAllProducts()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("ad_remove", ProductType.Consumable);
        builder.AddProduct("expand_chest", ProductType.Consumable);
        

        UnityPurchasing.Initialize(new DebugStoreListener(), builder);
    }



    //  
    // --- IStoreListener
    //
    private class DebugStoreListener : IStoreListener
    {
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {


        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            return PurchaseProcessingResult.Complete;
        }
    }

    /// <summary>
    /// Both references are set together here, and IsInitialized turns true only after this
    /// callback.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// purchaseKind follows registration order: ss1..ss6 map to 0..5, ad_remove to 6 and
    /// expand_chest to 7. UpdatePurchase relies on these numbers. Complete is returned at once,
    /// before UpdatePurchase's server call has finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // ここに購入商品と、購入種別ごとの処理を書く
        if (String.Equals(args.purchasedProduct.definition.id, "ss1", StringComparison.Ordinal))
        {
            // A consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // アイテム付与処理スタート
            StartCoroutine(UpdatePurchase(0));
            
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "ss2", StringComparison.Ordinal))
        {
            // A consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // アイテム付与処理スタート
            StartCoroutine(UpdatePurchase(1));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "ss3", StringComparison.Ordinal))
        {
            // A consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // アイテム付与処理スタート
            StartCoroutine(UpdatePurchase(2));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "ss4", StringComparison.Ordinal))
        {
            // A consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // アイテム付与処理スタート
            StartCoroutine(UpdatePurchase(3));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "ss5", StringComparison.Ordinal))
        {
            // A consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // アイテム付与処理スタート
            StartCoroutine(UpdatePurchase(4));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "ss6", StringComparison.Ordinal))
        {
            // A consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // アイテム付与処理スタート
            StartCoroutine(UpdatePurchase(5));
        }


        else if (String.Equals(args.purchasedProduct.definition.id, "ad_remove", StringComparison.Ordinal))
        {
            // A non-consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // 広告除去アイテム付与
            StartCoroutine(UpdatePurchase(6));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "expand_chest", StringComparison.Ordinal))
        {
            // A non-consumable product has been purchased by this user.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // 倉庫拡張アイテム付与
            StartCoroutine(UpdatePurchase(7));
        }

        // Or ... an unknown product has been purchased by this user.
        else
        {
            // An unrecognized product still falls through to the Complete return below.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

            // 不明な商品
            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/failText")) as GameObject;
            resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "購入に失敗しました";
            resultObj.transform.localScale = new Vector3(1, 1, 1);
            RectTransform rect = resultObj.GetComponent<RectTransform>();
            resultObj.transform.SetParent(canvasObj.transform, false);

            GameObject menu = GameObject.FindGameObjectWithTag("Menu");
            Destroy(GameObject.Find("ZoomCamera(Clone)"));
            Destroy(menu);
            GameObject playerObj = GameObject.Find("Player");
            playerObj.GetComponent<TownPlayer>().menuFlg = false;
        }


        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/failText")) as GameObject;
        resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "購入に失敗しました";
        resultObj.transform.localScale = new Vector3(1, 1, 1);
        RectTransform rect = resultObj.GetComponent<RectTransform>();
        resultObj.transform.SetParent(canvasObj.transform, false);

        GameObject menu = GameObject.FindGameObjectWithTag("Menu");
        Destroy(GameObject.Find("ZoomCamera(Clone)"));
        Destroy(menu);
        GameObject playerObj = GameObject.Find("Player");
        playerObj.GetComponent<TownPlayer>().menuFlg = false;
    }

	// 課金情報更新
	IEnumerator UpdatePurchase(int purchaseKind) {

        // DB更新
        //----------データベースに接続----------//
        // WWWフォームインスタンスを生成
        WWWForm form = new WWWForm();
        // Every request carries all eight product fields. The bought item gets 1 and the others 0,
        // except expand_chest, which always carries a chest size. For purchaseKind 2 the form
        // holds ss3=1, the other ss fields 0, ad_remove=0, the current expandChest and soul=670.
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        int soul = 0;

        // ssの場合
        if(purchaseKind == 0)
        {
            form.AddField("ss1",     1);
            soul = 80;
        }
        else
        {
            form.AddField("ss1",     0);
        }
        if (purchaseKind == 1)
        {
            form.AddField("ss2", 1);
            soul = 330;
        }
        else
        {
            form.AddField("ss2", 0);
        }
        if (purchaseKind == 2)
        {
            form.AddField("ss3", 1);
            soul = 670;
        }
        else
        {
            form.AddField("ss3", 0);
        }
        if (purchaseKind == 3)
        {
            form.AddField("ss4", 1);
            soul = 1020;
        }
        else
        {
            form.AddField("ss4", 0);
        }
        if (purchaseKind == 4)
        {
            form.AddField("ss5", 1);
            soul = 2490;
        }
        else
        {
            form.AddField("ss5", 0);
        }
        if (purchaseKind == 5)
        {
            form.AddField("ss6", 1);
            soul = 4120;
        }
        else
        {
            form.AddField("ss6", 0);
        }

        if (purchaseKind == 6)
        {
            form.AddField("ad_remove", 1);
            
        }
        else
        {
            form.AddField("ad_remove", 0);
        }

        if (purchaseKind == 7)
        {
            // The new chest size of 100 is sent, not an increment. Other purchases resend the
            // current value unchanged.
            form.AddField("expand_chest", 100);

        }
        else
        {
            form.AddField("expand_chest", DataManagerScript.Instance.userData.expandChest);
        }



        // soul stays 0 for ad_remove and expand_chest, because only kinds 0..5 set it.
        form.AddField("soul", soul);

        // WWWにURLとフォームを渡してPOST通信開始
        WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/update_purchase2.php"
            , CommonManagerScript.Instance.GetSqlVersion), form.data);

        // POSTの終了を待つ
        yield return result;

        //取得した結果を表示
        if (result.text.Length < 3 || (result.error == null && result.text.Substring(0, 3) != "ERR"))
        {
            Debug.Log("課金完了");
            GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            string message = "課金種類不明";
            switch(purchaseKind)
            {
                // Each amount added locally must equal the soul value sent in the form above for
                // the same kind. Otherwise the client and the server disagree on the balance.
                case 0:
                    message = "ソウルストーン×80個入手";
                    DataManagerScript.Instance.userData.soul += 80;
                    // iOSは明示的にトランザクションを終了する必要がある
                    ConfirmPendingPurchase(GetProduct("ss1"));
                    break;
                case 1:
                    message = "ソウルストーン×330個入手";
                    DataManagerScript.Instance.userData.soul += 330;
                    // iOSは明示的にトランザクションを終了する必要がある
                    ConfirmPendingPurchase(GetProduct("ss2"));
                    break;
                case 2:
                    message = "ソウルストーン×670個入手";
                    DataManagerScript.Instance.userData.soul += 670;
                    // iOSは明示的にトランザクションを終了する必要がある
                    ConfirmPendingPurchase(GetProduct("ss3"));
                    break;
                case 3:
                    message = "ソウルストーン×1020個入手";
                    DataManagerScript.Instance.userData.soul += 1020;
                    // iOSは明示的にトランザクションを終了する必要がある
                    ConfirmPendingPurchase(GetProduct("ss4"));
                    break;
                case 4:
                    message = "ソウルストーン×2490個入手";
                    DataManagerScript.Instance.userData.soul += 2490;
                    // iOSは明示的にトランザクションを終了する必要がある
                    ConfirmPendingPurchase(GetProduct("ss5"));
                    break;
                case 5:
                    message = "ソウルストーン×4120個入手";
                    DataManagerScript.Instance.userData.soul += 4120;
                    // iOSは明示的にトランザクションを終了する必要がある
                    ConfirmPendingPurchase(GetProduct("ss6"));
                    break;

                // Only the consumable kinds 0..5 call ConfirmPendingPurchase. Kinds 6 and 7
                // confirm nothing here.
                case 6:
                    message = "広告除去を適用しました";
                    DataManagerScript.Instance.userData.adRemove = 1;
                    break;
                case 7:
                    message = "倉庫を100拡張しました";
                    // This assigns 100 rather than adding, matching the value sent to the server.
                    DataManagerScript.Instance.userData.expandChest = 100;
                    break;
            }
            
            GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/buyResultText")) as GameObject;
            resultObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = message;
            RectTransform rect = resultObj.GetComponent<RectTransform>();
            resultObj.transform.SetParent(canvasObj.transform, false);
            resultObj.transform.localScale = new Vector3(1, 1, 1);

            // メニュー無理やり終了
            GameObject menu = GameObject.FindGameObjectWithTag("Menu");
            Destroy(GameObject.Find("ZoomCamera(Clone)"));
            Destroy(menu);
            GameObject playerObj = GameObject.Find("Player");
            playerObj.GetComponent<TownPlayer>().menuFlg = false;
        } else {
            // 最新のインフォメーションを表示して強制終了
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
            yield break;
        }
    }

    /// <summary>
    /// 保留中の購入を確定するメソッド
    /// </summary>
    /// <param name="product"></param>
    /// <returns></returns>
    public bool ConfirmPendingPurchase(Product product)
    {
        // Returns false without calling the store when purchasing is not initialized. true means
        // the call was made, not that the store accepted it.
        if (IsInitialized() == false)
        {
            return false;
        }
        m_StoreController.ConfirmPendingPurchase(product);
        return true;
    }

    /// <summary>
    /// 商品情報を取得するメソッド
    /// </summary>
    /// <param name="unityProductId"></param>
    /// <returns></returns>
    public Product GetProduct(string unityProductId)
    {
        // まだ初期化が終わっていない場合はnullを返す
        if (IsInitialized() == false)
        {
            // A non-null result still depends on WithID, which returns null for an ID that was not
            // registered.
            return null;
        }
        return m_StoreController.products.WithID(unityProductId);
    }

    /// <summary>
    /// 商品を全て取得するメソッド
    /// </summary>
    /// <returns></returns>
    public Product[] GetProducts()
    {
        if (IsInitialized() == false)
        {
            return null;
        }
        // Returns null before initialization, so callers must check for it before iterating.
        return m_StoreController.products.all;
    }

}
