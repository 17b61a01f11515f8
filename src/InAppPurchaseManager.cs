/*
 * Connects Unity code to a native Android billing plugin. It creates one shared Java manager,
 * registers the product IDs, asks for product data, and then starts purchases and restores on
 * request. Results come back as string messages to the private handlers below, which pass them on
 * to the delegate stored by the last purchase or restore that reached the plugin. Product data
 * fills productList, which isLoadedAllProduct compares with the configured IDs; it can also
 * trigger a currency upload and a first-run language choice. initPurchase must run before purchase
 * or restorPurchase, because both call _iabManager directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class InAppPurchaseManager : MonoBehaviour
{
	public static bool _isAndroidRestore = false;
	private InAppPurchaseManagerDelegate _delegate;
	
	/// <summary>
	/// Static, so every instance shares one Java manager; initPurchaseAsync creates it only while
	/// it is still null.
	/// </summary>
	public static AndroidJavaObject _iabManager = null;
	public bool isReady;
	public bool isPurchasing;
	public CampaignHelper mCampaignHelper;
	
	/// <summary>
	/// Looks up the GameObject by name on every access. If no object has that exact name, Find
	/// returns null and GetComponent throws.
	/// </summary>
	public static InAppPurchaseManager sharedManager
	{
		get
		{
			GameObject iap=GameObject.Find("InAppPurchaseManager");
			return iap.GetComponent<InAppPurchaseManager>();
		}
	}
	public static InAppPurchaseManagerDelegate purchasingDelegate;
	
	void setDelegate(InAppPurchaseManagerDelegate _delegate)
	{
		this._delegate=_delegate;
	}
	void Start(){
		
	}
	void Awake (){
		
		// Keeps this object alive across scene loads, so the name lookup in sharedManager keeps
		// finding it.
		DontDestroyOnLoad(gameObject);
	}
	private void initData()
	{
		Purchase.sharedPurchase();
	}
	public Dictionary<string,ProductInformation> productList = new Dictionary<string,ProductInformation> ();
	private List<string> getProductID(int productType)
	{
		return PurchaseXML.getAllProductID();
	}
	
	public void initPurchase()
	{
		StartCoroutine(initPurchaseAsync());
	}
	IEnumerator initPurchaseAsync() {
		
		//Fetch the current Activity from the Unity Player.
		AndroidJavaObject playerActivityContext = null;
		
		if(_iabManager==null)
		{
			using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				playerActivityContext = actClass.GetStatic<AndroidJavaObject>("currentActivity"); 
			}
			// The device type picks which plugin class supplies the manager. Both are driven
			// through the same method names afterwards.
			if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung)
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.samsung.android.sdk.iap.lib.unity.IABManager"))
				{
					if (pluginClass != null) 
					{
						_iabManager=pluginClass.CallStatic<AndroidJavaObject> ("instance",playerActivityContext);
					}
				}
			}
			else
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.android.iab.unity.IABManager"))
				{
					if (pluginClass != null) 
					{
						_iabManager=pluginClass.CallStatic<AndroidJavaObject> ("instance",playerActivityContext);
					}
				}
			}
		}
		
		// Every ID is registered before the product list is requested. Calling initPurchase again
		// registers the same IDs again on the existing manager.
		foreach(string productID in getProductID(0))
		{
			_iabManager.Call("addItem",productID);
		}
		_iabManager.Call("getProductList","01");

		// All the work above runs on the first frame of the coroutine; this single yield only ends
		// it.
		yield return 0;
	}
	public static void purchase(InAppPurchaseManagerDelegate _delegate, string SKU)
	{
		// The static delegate is replaced even when the purchase does not start. The instance
		// delegate that the handlers use changes only in the branch that calls the plugin.
		purchasingDelegate=_delegate;
		InAppPurchaseManager iap=InAppPurchaseManager.sharedManager;
		Debug.Log("iap.isReady && !iap.isPurchasing:"+iap.isReady+":"+iap.isPurchasing);

		iap.isReady = true;
		if(iap.isReady && !iap.isPurchasing)
		{
			Debug.Log("Purchase");
			iap.setDelegate(_delegate);
			_iabManager.Call("purchaseItem",SKU);
		}else if (!iap.isReady)
		{
			Debug.Log("iap.isReady");
			_delegate.didPurchaseFail_isNotReady(SKU);
			sharedManager.initPurchase();
		}else if(iap.isPurchasing)
		{
			Debug.Log("iap.isPurchasing");
			_delegate.didPurchaseFail_isPurchasing(SKU);
		}
	}
	public static void restorPurchase(InAppPurchaseManagerDelegate _delegate)
	{
		InAppPurchaseManager iap= InAppPurchaseManager.sharedManager;
		iap.isReady = true;
		if(iap.isReady && !iap.isPurchasing)
		{
			iap.setDelegate(_delegate);
			// The restore call takes an extra argument only for the alternate device type,
			// matching the argument passed to getProductList.
			if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung)
			{
				_iabManager.Call("restorePurchase","01");
			}
			else
			{
				_iabManager.Call("restorePurchase");
			}
		}else if (!iap.isReady)
		{
			_delegate.didPurchaseFail_isNotReady("Restore");
			sharedManager.initPurchase();
			
		}else if(iap.isPurchasing)
		{
			_delegate.didPurchaseFail_isPurchasing("Restore");
		}
	}
	
	private void isIABManagerReady(string text)
	{
	}
	/// <summary>
	/// Nothing in this class calls these string handlers. Each one forwards its message to the
	/// delegate stored by setDelegate.
	/// </summary>
	private void didPurchaseProductSuccess(string text)
	{
		Debug.Log("didPurchaseProductSuccess:"+text);

		_delegate.didPurchaseSuccess(text);

	} 
	private void didPurchaseProductFailedWithError(string text)
	{
		Debug.Log("didPurchaseProductFailedWithError:"+text);
		// The text "Restore" turns the failure into a restore. It uses the delegate returned by
		// didPurchaseIsOwnedAndStartRestore.
		if("Restore".Equals(text))
		{
			restorPurchase(_delegate.didPurchaseIsOwnedAndStartRestore());
		}
		else
		{
			_delegate.didPurchaseFail_isConnectionFail(text);
		}
		Debug.Log("didPurchaseProductFailedWithError:"+text);
	}
	private void didLoadInformationSuccess(string text)
	{
		// Only "1" marks the manager ready and refreshes the package view, when a
		// PurchaseController exists; any other value is ignored.
		if(text=="1")
		{ 
			isReady = true;
			GameObject controller=GameObject.Find("PurchaseController");
			if(controller!=null)
			{
				controller.GetComponent<PurchaseController>().showPachageView();
			}
		}else{
		}
	}

	private void didRestoreProductFinished(string text)
	{
		Debug.Log("didRestoreProductFinished:"+text);
		_delegate.didRestoreFinish();
	}
	private void didRestoreProductFailedWtihError(string text)
	{
		Debug.Log("didRestoreProductFailedWtihError:"+text);
		_delegate.didRestoreFail(text);
	}
	private void didRestoreProductSuccess(string text)
	{
        _delegate.didRestoreSuccess(text);
	}
	private void didLoadInformationData(string text)
	{
		Debug.Log("didLoadInformationData:"+text);
		ProductInformation pInfo=new ProductInformation();

		// Parses pipe-separated key:value pairs. For example, "pid:gem1|title:Gems|price:1.99"
		// sets productID "gem1", title "Gems" and price "1.99". Unknown keys and fields without a
		// colon are skipped, and only the text between the first and second colon is kept as the
		// value.
		string[] fields=text.Split('|');
		foreach(string field in fields){
			if(field.Length>0){
				string[] keyValue=field.Split(':');
				if(keyValue.Length>1){
					string key=keyValue[0];
					string value=keyValue[1];
					if(key.Equals("pid"))
					{
						pInfo.productID=value;
					}else if(key.Equals("title"))
					{
						pInfo.title=value;
					}else if(key.Equals("desc"))
					{
						pInfo.description=value;
					}else if(key.Equals("price"))
					{
						pInfo.price=value;
					}else if (key.Equals("locale"))
					{
						pInfo.currencyInfo = value;
					}
				}
			}
		}

		// A repeated product ID overwrites the earlier entry, so productList holds the latest data
		// for each product.
		if(pInfo.productID.Length>0)
		{
			if(productList.ContainsKey(pInfo.productID))
			{
				productList[pInfo.productID]=pInfo;
			}else{
				productList.Add(pInfo.productID,pInfo);
			}
		}

        // Do Checking if Shoood upload currency code

        if (AppManager.sharedManager.isWaittingToUploadCurrency)
        {
            // Started as a coroutine so the upload can wait for a connection without blocking this
            // handler.
            string iapCurrencyCode = pInfo.Currency.ToUpper();
            StartCoroutine(iPostCurrency(iapCurrencyCode));
        }
		// Snippet for witing to first time lang using the purchase currency code

		if (AppManager.sharedManager.isFirstRunTextLang) {
			// HKD selects Hong Kong text with Cantonese speech; TWD selects Taiwan text with
			// Putonghua; CNY and SGD both select China text with Putonghua. Any other currency
			// leaves both languages as they were.
			string currencyCode = pInfo.Currency.ToUpper();
			if (currencyCode.Equals ("HKD")) {
				Profile.profiles[0].profileConfig.textLang = ProfileConfig.TextLanguage_HongKong;
				Profile.profiles[0].profileConfig.speakLang = ProfileConfig.SpeakLanguage_Cantonese;
			}
			else if (currencyCode.Equals ("TWD")) {
				// use traditional chinese
				Profile.profiles[0].profileConfig.textLang = ProfileConfig.TextLanguage_Taiwan;
				Profile.profiles[0].profileConfig.speakLang = ProfileConfig.SpeakLanguage_Putonghua;
			}
			else if (currencyCode.Equals ("CNY")){ 
				Profile.profiles[0].profileConfig.textLang = ProfileConfig.TextLanguage_China;
				Profile.profiles[0].profileConfig.speakLang = ProfileConfig.SpeakLanguage_Putonghua;
			}
			else if (currencyCode.Equals ("SGD")){
				Profile.profiles[0].profileConfig.textLang = ProfileConfig.TextLanguage_China;
				Profile.profiles[0].profileConfig.speakLang = ProfileConfig.SpeakLanguage_Putonghua;
			}
			// Saving and clearing the flag happen whatever the currency was, so the language
			// choice runs at most once per first run.
			Profile.save ();
			AppManager.sharedManager.isFirstRunTextLang = false;
			AppLanguageManager.updateLang (Profile.profiles [0].profileConfig.textLang);
		}


		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung && mCampaignHelper!=null)
		{
			mCampaignHelper.resotore(); 
		}
        
	}
	IEnumerator iPostCurrency(string upCurrency)
	{
		// Checks the connection once per frame with no limit, then posts the currency exactly
		// once.
		while (WWWConnection.isConnected () == false) {
			yield return 0f;
		}

		AppConfig.device.postCurrency(upCurrency);
		yield return 0f;
	}
    public void clearAllProduct()
    {
        productList.Clear();
    }

	
	public bool isLoadedAllProduct()
	{
		List<string> productIDs = getProductID (0);
		// Copies the ID list, so removing found IDs does not change the list getProductID
		// returned.
		List<string> missingIDs = productIDs.GetRange (0, productIDs.Count);
		Debug.Log ("StartChecking");
		int count = 0;
		foreach (string productID in missingIDs){
			Debug.Log("AllPurchaseHere:"+(count++)+":"+productID);
		}


		// Products in productList that are not among the configured IDs are ignored.
		foreach (KeyValuePair<string, ProductInformation> entry in productList)
		{
			if (missingIDs.Contains(entry.Key)) 
			{
				missingIDs.Remove(entry.Key);
			}
		}


		Debug.Log ("FinishChecking");
		count = 0;
		foreach (string productID in missingIDs){
			Debug.Log("Missing:"+(count++)+":"+productID);
		}

		// For example, IDs [a, b, c] with products a and c loaded leave [b], so this returns
		// false. An empty ID list returns true.
		if(missingIDs.Count==0)
		{
			return true;
		}

		return false;
	}
}
