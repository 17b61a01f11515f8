/*
 * Runs the in-app purchase screen: it waits until the store reports every product loaded, lists a
 * cell for each book not yet purchased, and drives purchase and restore through the store manager.
 * Each store receipt is posted to a verification page chosen by the build's store, and the reply
 * marks the returned SKUs as purchased, maps them to book IDs and hands those to the shared file
 * downloader. When downloading ends, or nothing needs downloading, a completion panel can open the
 * mission map for the bought book. One alert, whose handle is kept in myAlert, is retagged through
 * confirmation, progress and result states, while isRestorePurchase and restorePurchaseCount
 * decide which verify reply finishes the flow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class PurchaseController : MonoBehaviour, AppFileDownloaderDelegate,AlertControllerDelegate,InAppPurchaseManagerDelegate,NavigationBarDelegate,ConnectionDelegate,PurchaseCellDelegate,Purchase_Package_View_Delegate{
	
	public static readonly int REQUEST_TAG_Verify;
	
	public NavigationBar _navigationBar;
	
	public Canvas _canvas;
	public ScrollRect _scrollRect;
	public GameObject _defaultCell;
	public GameObject _scrollablePanel;
	private List<GameObject> _cellList;
	
	public Button _btnRestorePurchse;
	public Button _btnAboutPurchase;
	
	/// <summary>
	/// isRestorePurchase picks how didConnectionSuccess treats a verify reply; restorePurchaseCount
	/// counts restore receipts sent for verification and not yet answered, rising in
	/// didRestoreSuccess and falling once per reply.
	/// </summary>
	private bool isRestorePurchase=false;
	private int  restorePurchaseCount=0;
	
	public GameObject _gmCompleteBlock;
	public GameObject _gmPurchaseComplete;
	public Button _btnPurchaseCompleteComfirm;
	public Button _btnPurchaseCompleteCancel;
	public GameObject _gmRestoreComplete;
	public Button _btnRestoreCompleteCancel;
	
	public root_banner_info_controller _gmCompleteBlock_About;
	
	public Purchase_Package_View purchasePackageView;
	public AppFileDownloader        downloader;
	
	public static readonly string ALERT_TAG_PurchaseComfirm = "ALERT_TAG_PurchaseComfirm";
	public static readonly string ALERT_TAG_Purchasing      = "ALERT_TAG_Purchasing";
	public static readonly string ALERT_TAG_Restore         = "ALERT_TAG_Restore";
	
	/// <summary>
	/// mAlert holds the handle of the "not ready" alert shown while product info loads.
	/// </summary>
	public string ALERT_Purchase_Not_Ready = "ALERT_Purchase_Not_Ready",mAlert;
	/// <summary>
	/// Retry timing for the product load: each poll adds mReloadPurchaseWaitTime to
	/// mReloadPurchaseCounting, and once it reaches mReloadPurchaseInfoTime the store is
	/// initialised again and counting restarts; with the defaults 15 and 1 that is a re-init after
	/// every 15 one-second polls.
	/// </summary>
	public int                      mReloadPurchaseInfoTime= 15;
	public int                      mReloadPurchaseWaitTime= 1;
	public int                      mReloadPurchaseCounting= 0;
	private IEnumerator             iWaittingPurchaseInfo;
	
	private BookInfo                       selectMission;
	private string                         myAlert;
	/// <summary>
	/// Static, so it lasts for the app session; it holds the MM/dd/yyyy day on which all products
	/// were last seen loaded, and Start clears the store's cached products whenever it differs from
	/// today.
	/// </summary>
	public static string DailyLoadPurchaseFlag=string.Empty;
	
	/// <summary>
	/// Product clicked while the store was not ready, kept so showPachageView can open it later.
	/// </summary>
	private PurchaseProduct                waitingProduct   = null;
	/// <summary>
	/// selectedPurchaseSKU is the SKU being bought, copied to selectedPurchaseSKUForPlay at
	/// purchase time; selectedPurchaseSKUForPush is the first SKU of a successful verify reply and
	/// picks the book the completion panel opens.
	/// </summary>
	public string                          selectedPurchaseSKU ;
	public string                          selectedPurchaseSKUForPlay;
	public string                          selectedPurchaseSKUForPush;
	public bool                            selectedPurchaseIsPack;
	public string                          selectedPurchasePackSKUIDs;
	
	/// <summary>
	/// _prepareDownloadBooks is what downloadNext checks; _prepareDownloadBooksRestore gathers IDs
	/// over several restore replies; _prepareDownloadBlock records the flow that started a download
	/// (0 purchase, 1 restore) and _prepareDownloadIndex counts downloadNext calls starting from
	/// -1.
	/// </summary>
	public List<string>                    _prepareDownloadBooks;
	public List<string>                    _prepareDownloadBooksRestore;
	public int                             _prepareDownloadBlock;
	public int                             _prepareDownloadIndex = -1;

	/// <summary>
	/// With files pending the downloader is started; otherwise this ends the same way as
	/// didAppFileDownloaderEnd: hide the downloader, reload words, show the completion panel.
	/// </summary>
	public void didAppFileDownloaderHasNewFiles(AppFileDownloader downloader,bool hasFile){
		if (hasFile) {
			downloader.startDownload();	
		} else {
			if(downloader != null){
				downloader.gameObject.SetActive(false);
			}
			GameManager.currentManager.reloadWords();
			showCompleteBlock();
		}		
	}
	/// <summary>
	/// The screen is only built in Start_Manual; until the store has all products, a "not ready"
	/// alert covers it, its button leads back to GameMenu through didSelectButton, and
	/// waittingPurchaseInfo polls.
	/// </summary>
	void Start () {
		string alertTitle = TextLocalized.getText("Animation_PurchaseNotReady_Title");
		string alertMessage = TextLocalized.getText("Animation_PurchaseNotReady_Message");
		string alertCancel = TextLocalized.getText("Animation_PurchaseNotReady_Cancel");

		_navigationBar._delegate = this;	
		_navigationBar.setTitle ( TextLocalized.getText ("STRING_Purchase_View_Title") );
		
		// On the first visit of a new day the cached products are cleared so the store's product
		// list is fetched again instead of reused.
		if (!DailyLoadPurchaseFlag.Equals (getToday ())) {
			InAppPurchaseManager.sharedManager.clearAllProduct();
		}
		
		// Tier and product XML are reread on every visit, so initData lists the current catalogue.
		Purchase_TierList.readTierXML ();
		PurchaseXML.reloadInfo ();
		
		if (InAppPurchaseManager.sharedManager.isLoadedAllProduct()) {
			Start_Manual ();			
		} else {
			InAppPurchaseManager.sharedManager.initPurchase();
			iWaittingPurchaseInfo = waittingPurchaseInfo();
			mReloadPurchaseCounting = 0;
			mAlert=AlertController.showAlert( this, ALERT_Purchase_Not_Ready,alertTitle,alertMessage, false,false,alertCancel,string.Empty);
			StartCoroutine(iWaittingPurchaseInfo);
		}		
	}
	private string getToday(){
		return System.DateTime.Now.ToString ("MM/dd/yyyy");			
	}	
	/// <summary>
	/// Polls by starting a fresh copy of itself after each wait rather than looping, and
	/// iWaittingPurchaseInfo is reassigned to the newest copy. With the defaults counting goes 1,
	/// 2, … 15; at 15 initPurchase runs again and counting drops to 0.
	/// </summary>
	private IEnumerator waittingPurchaseInfo(){
		Debug.Log("waittingPurchaseInfo:"+mReloadPurchaseCounting);
		mReloadPurchaseCounting += mReloadPurchaseWaitTime;
		
		yield return 0;
		
		if (InAppPurchaseManager.sharedManager.isLoadedAllProduct()) {
			// Hides the "not ready" alert and stamps today, so later visits that day skip the
			// cache clear, then builds the screen.
			AlertController.getAlert(mAlert).hideUI();
			DailyLoadPurchaseFlag=getToday();	
			Start_Manual();
		} else {
			if(mReloadPurchaseCounting>=mReloadPurchaseInfoTime){
				InAppPurchaseManager.sharedManager.initPurchase();
				mReloadPurchaseCounting = 0;				
			}		
			iWaittingPurchaseInfo = waittingPurchaseInfo();
			yield return new WaitForSeconds( mReloadPurchaseWaitTime );		
			StartCoroutine(iWaittingPurchaseInfo);
		}
		
	}
	/// <summary>
	/// Builds the screen once products are available: takes the app-wide downloader, sets the
	/// connection timeout to -1 while on this screen (OnDestroy sets it to 5), wires the buttons
	/// and creates the lists before initData reads them.
	/// </summary>
	private void Start_Manual(){
		
		Device.logHistory ("Purchase");

		downloader = AppManager.sharedManager._dataDownloader;
		
		WWWConnection.ConnectionTimeOut = -1;
		
		AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0);
		
		hiddenCompleteBlock ();
		// Cancel on the purchase panel only hides it; confirm on either panel goes to the mission
		// map.
		_btnPurchaseCompleteCancel.onClick.AddListener (delegate {
			didCompleteBlockComplete(false);						
		});
		_btnPurchaseCompleteComfirm.onClick.AddListener (delegate {
			didCompleteBlockComplete(true);
		});		
		_btnRestoreCompleteCancel.onClick.AddListener (delegate {
			didCompleteBlockComplete(true);
		});
		
		_btnRestorePurchse.onClick.AddListener (delegate {
			didButtonRestoreClicked();						
		});
		ETMethod.setButtonText (_btnRestorePurchse, TextLocalized.getText ("STRING_Purchase_Restore"));
		_btnAboutPurchase.onClick.AddListener (delegate {
			_gmCompleteBlock_About.showView(true);		
		});
		
		_cellList = new List<GameObject> ();
		_prepareDownloadBooks = new List<string> ();
		_prepareDownloadBooksRestore = new List<string> ();

		initData ();
	}
	void OnDestroy(){
		WWWConnection.ConnectionTimeOut = 5;
	}
	private void clearData(){
		foreach (GameObject go in _cellList) {
			Destroy(go);			
		}
		_cellList.Clear ();
	}
	/// <summary>
	/// Rebuilds every cell, so books bought since the last build drop out of the list.
	/// </summary>
	private void reloadData(){
		clearData ();
		initData ();
	}
	/// <summary>
	/// Lays cells out top-down, one per product whose book is not yet purchased. Each cell sits at
	/// the running y, which then drops by the cell height plus the 20 gap; two 100-high cells sit
	/// at -20 and -140, y ends at -260, and the panel becomes 260 high.
	/// </summary>
	private void initData(){
		float centerX = 0;
		float gap = 20f;
		float baseY = -20f;
		
		float x= centerX;
		float y= baseY;
		
		List<PurchaseProduct> prductList = PurchaseXML.getProductList ();
		foreach (PurchaseProduct product in prductList) {
			BookInfo book = GameManager.currentManager.getBook(product.bookID);
			if(book.isPurchased){
				continue;
			}
			// The name uses the product's position in the full list, so skipped purchased books
			// leave gaps in the numbering.
			int index = prductList.IndexOf(product);

			GameObject item = Instantiate(_defaultCell);
			item.name = index +"PurchaseCell" ;
			
			RectTransform rectT = item.GetComponent<RectTransform>();
			rectT.SetParent( _scrollablePanel.transform,false);
			rectT.localPosition = Vector3.one;
			rectT.anchoredPosition= new Vector2 (x,y);	
			y -= rectT.sizeDelta.y + gap;
			
			PurchaseCell cell = item.GetComponent<PurchaseCell>();
			cell.setDelegate(this);
			cell.setProduct(product);
			
			_cellList.Add(item);			
		}

		RectTransform rt = _scrollablePanel.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x,Mathf.Abs(y));
		rt.anchoredPosition = new Vector2(rt.anchoredPosition.x,0);
		
		// Vertical scrolling is turned off when the content is shorter than the canvas height less
		// 220 units.
		if (rt.sizeDelta.y < _canvas.GetComponent<RectTransform> ().sizeDelta.y - 220f) {
			_scrollRect.vertical = false; 
		}
		
		// A stored YES flag starts a restore by itself; didButtonRestoreClicked sets it to NO, so
		// this happens once.
		string oldDatePurhcase= PlayerPrefs.GetString(HomeControl.ALERT_Has_Old_Purchase);
		if(oldDatePurhcase.Equals("YES")){
			didButtonRestoreClicked();
		}
		
	}
	/// <summary>
	/// Shows the restore confirmation; its Confirm button reaches the restore branch of
	/// didSelectButton.
	/// </summary>
	private void didButtonRestoreClicked(){
		
		Device.logAction ("Purchase_Restore", "Purchase", string.Empty);
		
		myAlert = AlertController.showAlert(
			this, 
			ALERT_TAG_Restore,
			TextLocalized.getText("STRING_Purchase_Alert_Title"),
			TextLocalized.getText("STRING_Purchase_Alert_Hint_Restore"),
			false, 
			false,
			TextLocalized.getText("STRING_Purchase_Alert_Cancel"),
			TextLocalized.getText("STRING_Purchase_Alert_YES")
			);
		// When started by the stored flag, the flag is cleared and saved first, then autoYES
		// confirms the alert without a tap.
		string oldDatePurhcase= PlayerPrefs.GetString(HomeControl.ALERT_Has_Old_Purchase);
		if(oldDatePurhcase.Equals("YES")){
			PlayerPrefs.SetString(HomeControl.ALERT_Has_Old_Purchase,"NO");
			PlayerPrefs.Save();		
			StartCoroutine (autoYES(myAlert));			
		}
		
	}
	/// <summary>
	/// Spreads the alert lookup and the simulated Confirm over frames after the alert is shown,
	/// then calls didSelectButton as a tap on Confirm would.
	/// </summary>
	private IEnumerator autoYES(string myAlert){
		
		yield return 0;
		
		AlertController ac = AlertController.getAlert(myAlert);
		
		yield return 0;
		
		didSelectButton(ac,AlertController.Confirm); 
		
		yield return 0;
	}

	/// <summary>
	/// true loads MissionMap with the book whose iSKU or aSKU equals selectedPurchaseSKUForPush,
	/// falling back to book ID "1" when none match; false only hides the panel.
	/// </summary>
	private void didCompleteBlockComplete(bool goMeission){
		
		Device.logAction ("Purchase_Download_Finished", "Purchase", goMeission?"True":"False");
		
		if (goMeission) {
			string bookID="1";
			foreach(BookInfo book in GameManager.currentManager.getBookList()){
				if( book.basicInfo.iSKU.Equals(selectedPurchaseSKUForPush) ){
					bookID = book.bookID;
					break;
				} else if( book.basicInfo.aSKU.Equals(selectedPurchaseSKUForPush) ){
					bookID = book.bookID;
					break;
				}						
			}
			
			GameManager.currentManager.selectedBook = GameManager.currentManager.getBook(bookID);
			
			MissionMap.finishedLevel = -1;
			
			SceneManager.LoadScene("MissionMap");
		} else {
			hiddenCompleteBlock();
		}
	}
	/// <summary>
	/// Chooses the panel: if any book is unpurchased and neither Preparing nor ComingSoon, the
	/// purchase panel with its cancel button shows; otherwise the restore panel shows. Both sit
	/// inside _gmCompleteBlock.
	/// </summary>
	private void showCompleteBlock(){
		bool isPurchase  = false;		
		
		for(int i = 0 ; i < GameManager.currentManager.getBookCount() ; i++){          
			BookInfo book = GameManager.currentManager.getBook( i );
			
			if( book.isPurchased == true ){
				continue;               
			}
			
			if ( book.status == BookInfo.BookStatus.Preparing) {
				continue;
			}
			
			if(book.status == BookInfo.BookStatus.ComingSoon){
				continue;                   
			}
			
			isPurchase = true;                    
			break;
		} 

		_gmCompleteBlock.SetActive (true);
		if (isPurchase) {
			_gmPurchaseComplete.SetActive(true);
		} else {
			_gmRestoreComplete.SetActive(true);
		}
	}
	private void hiddenCompleteBlock(){
		_gmCompleteBlock.SetActive (false);
		_gmPurchaseComplete.SetActive (false);
		_gmRestoreComplete.SetActive (false);
	}
	#region ----- Navigation Delegate ------
	
	/// <summary>
	/// Every index returns to GameMenu.
	/// </summary>
	public void didNavigationIndexClicked(int index){
		SceneManager.LoadScene("GameMenu");
	}
	
	#endregion
	#region --- PurchaseCellDelegate -----
	/// <summary>
	/// With the store ready the package view opens at once; otherwise the product is parked in
	/// waitingProduct and _iabManager is called with getProductList and "01".
	/// </summary>
	public void didPurchaseCellDelegateClicked(PurchaseProduct product){
		
		waitingProduct = null;
		
		if (InAppPurchaseManager.sharedManager.isReady) {
			purchasePackageView._delegate = this;
			purchasePackageView.showView(product);
		} else {
			waitingProduct = product;
			InAppPurchaseManager._iabManager.Call("getProductList","01");
		}	
	}
	/// <summary>
	/// Opens the parked product, if any; does nothing when no click is waiting.
	/// </summary>
	public void showPachageView(){
		if (waitingProduct != null) {
			purchasePackageView._delegate = this;
			purchasePackageView.showView(waitingProduct);
		}
	}
	
	#endregion
	#region ---AlertControllerDelegate---
	/// <summary>
	/// Dispatches on the alert's tag. On Confirm the alert is marked for manual destruction,
	/// fetched again through myAlert, retagged as Purchasing and turned into a buttonless progress
	/// display, so the same alert later shows a result through finishAlert or is hidden on success.
	/// </summary>
	public void didSelectButton(AlertController alert,int index){		
		if (alert.tag == ALERT_Purchase_Not_Ready) {
			// Leaving while products load stops the polling before the scene changes.
			StopCoroutine(iWaittingPurchaseInfo);
			SceneManager.LoadScene("GameMenu");
		} else if (alert.tag == ALERT_TAG_PurchaseComfirm) {			
			if (index == AlertController.Confirm) {
				alert.setManualDestory(true);
				// The purchase runs only inside the personal controller callback;
				// isRestorePurchase is cleared so the verify reply is treated as a single
				// purchase.
				AppManager.sharedManager.showPersonalController( delegate{	
					
					Device.logAction ("Purchase_Confirm", "Purchase", selectedPurchaseSKU + ":" + selectedPurchasePackSKUIDs);

					AlertController newAlert = AlertController.getAlert(myAlert);
					newAlert.tag = ALERT_TAG_Purchasing;
					newAlert.setHint( TextLocalized.getText("STRING_Purchase_Purchasing_Item") );
					newAlert.setIsConnection(true);
					newAlert.hiddenButton(true);
					newAlert.setOneButton("OK");
					selectedPurchaseSKUForPlay = selectedPurchaseSKU;
					InAppPurchaseManager.purchase(this,selectedPurchaseSKU);
					isRestorePurchase = false;
				});		
			}
		} else if (alert.tag == ALERT_TAG_Restore) {	
			if(index == AlertController.Confirm ){
				alert.setManualDestory(true);
				
				AlertController newAlert = AlertController.getAlert(myAlert);
				newAlert.tag = ALERT_TAG_Purchasing;
				newAlert.setHint( TextLocalized.getText("STRING_Purchase_Alert_Hint_Restore_Progressing") );
				newAlert.setIsConnection(true);
				newAlert.hiddenButton(true);
				newAlert.setOneButton("OK");
				// The counter restarts before restoring so each didRestoreSuccess counts up from
				// zero.
				isRestorePurchase = true;
				restorePurchaseCount = 0;
				InAppPurchaseManager.restorPurchase( this );
			}
		}
	}
	
	/// <summary>
	/// Turns the progress alert back into a message with one visible OK button; every failure
	/// callback ends here.
	/// </summary>
	private void finishAlert(string hint){
		AlertController newAlert = AlertController.getAlert (myAlert);
		newAlert.hiddenButton (false);
		newAlert.setHint (hint);
		newAlert.setIsConnection (false);
		newAlert.setOneButton ("OK");		
	}
	#endregion
	#region --- InAppPurchaseManagerDelegate -----
	
	public void didPurchaseFail_isPurchasing(string SKU){
		finishAlert ( TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_Fail_Purchasing") );
	}
	public void didPurchaseFail_isNotReady(string pid){
		finishAlert ( TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_Fail_NotReady") );
	}
	public void didPurchaseFail_isConnectionFail(string pid){
		finishAlert ( TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_Fail_ConnectionFail") );
	}
	public void didPurchaseFail_isVerifyFail(string pid){
		finishAlert ( TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_Fail_VerifyFai") );
	}
	/// <summary>
	/// Sends the receipt, the SKU and the pack SKU list to the verification page for the build's
	/// store; the reply arrives in didConnectionSuccess or didConnectionFail.
	/// </summary>
	public void didPurchaseSuccess(string receipt){
		
		Dictionary<string, string> param = new Dictionary<string, string > ();	
		param.Add ("receipt", receipt);
		param.Add ("productid", selectedPurchaseSKU );
		param.Add("IncludeSKU",selectedPurchasePackSKUIDs);
		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay) {
			Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerify_GooglePlay.aspx", param, true);
		} else if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung) {
			Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerify_Android.aspx", param, true);
		} else {
		    Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerifyV2.aspx", param, true);
		}
	}
	/// <summary>
	/// The counter rises before the request goes out, so didConnectionSuccess can tell when the
	/// last reply is in; only the receipt is sent.
	/// </summary>
	public void didRestoreSuccess(string receipt){
		restorePurchaseCount ++;
		Dictionary<string, string> param = new Dictionary<string, string > ();	
		param.Add ("receipt", receipt);
		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay) {
			Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerify_GooglePlay.aspx", param, true);
		} else if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung) {
			Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerify_Android.aspx", param, true);
		} else {
		    Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerifyV2.aspx", param, true);
		}
	}
	/// <summary>
	/// No receipts by the end of a restore means no verify reply will come, so the alert closes and
	/// the completion panel shows here.
	/// </summary>
	public void didRestoreFinish(){
		
		if (restorePurchaseCount == 0) {
			AlertController newAlert = AlertController.getAlert (myAlert);
			newAlert.hideUI();
			showCompleteBlock();
		}		
	}
	public void didRestoreFail(string text){
		finishAlert ( TextLocalized.getText("STRING_Purchase_Alert_Hint_Restore_Fail_User_Cancel") );
	}
	#endregion
	#region ---- ConnectionDelegate ----
	/// <summary>
	/// Handles a verify reply. With code 1, product_id holds "|"-separated SKUs, each recorded as
	/// purchased and matched to books by iSKU or aSKU; "A|B|" yields A and B, the empty tail is
	/// skipped, and A becomes selectedPurchaseSKUForPush.
	/// </summary>
	public void didConnectionSuccess(int requestCode,Dictionary<string, object> result,Dictionary<string,string> header){		
		Dictionary<string, object> detail = result ["result"] as Dictionary<string, object>;		
		int code = int.Parse (detail ["code"].ToString ());		
		
		// Only the current reply's books are kept here. The restore list keeps growing across
		// replies, replaces this one when the last restore reply arrives, and starts afresh.
		_prepareDownloadBooks.Clear();
		
		if (code == 1) {	
			string product_id = detail["product_id"].ToString();	
			string[] items = product_id.Split(new char[]{'|'});
			selectedPurchaseSKUForPush = items[0];
			
			foreach(string item in items){         
                if (item.Length == 0) {
                    continue;
                }
				Purchase.sharedPurchase().addPurchasedBook(item);				
				foreach(BookInfo book in GameManager.currentManager.getBookList()){
					if( book.basicInfo.iSKU.Equals(item) ){
						_prepareDownloadBooks.Add(book.bookID);
						_prepareDownloadBooksRestore.Add(book.bookID);
					} else if( book.basicInfo.aSKU.Equals(item) ){
						_prepareDownloadBooks.Add(book.bookID);
						_prepareDownloadBooksRestore.Add(book.bookID);
					}						
				}              				
			}

			AudioManager.SoundEffect.playSoundEffect( AudioManager.SoundEffect.convertTypeName("StarReach"),false,"PurchaseFinish");
		}
		
		// In a restore, each reply lowers the count and only the last one hides the alert and
		// downloads the books gathered over all replies; three receipts count 3, 2, 1, 0. A
		// purchase reply downloads and closes the package view whatever the code.
		if (isRestorePurchase) {
			restorePurchaseCount--;
			if(restorePurchaseCount==0){
				AlertController newAlert = AlertController.getAlert (myAlert);
				newAlert.hideUI();
				
				_prepareDownloadBooks = _prepareDownloadBooksRestore;
				_prepareDownloadBooksRestore = new List<string>();
				startDownload(1);				
			}			
		} else {	
			AlertController newAlert = AlertController.getAlert (myAlert);
			newAlert.hideUI();
			startDownload(0);
			purchasePackageView.gameObject.SetActive(false);
		}
		// Cells are rebuilt after every reply so books just unlocked leave the list.
		reloadData ();		
	}
	/// <summary>
	/// Any failed verify request shows the connection-failure message, for purchase and restore
	/// alike.
	/// </summary>
	public void didConnectionFail(int requestCode,Dictionary<string,string> header){
		finishAlert ( TextLocalized.getText("STRING_Purchase_Alert_Hint_Purchase_Fail_ConnectionFail") );
	}
	
	public void didConnectionUpdate (float progress){
	}
	
	#endregion
	#region ---- Purchase_Package_View_Delegate ----
	
	public void Purchase_Package_View_ProductNotFound(string purchase_SKU_ID){
		
	}
	
	/// <summary>
	/// Records the SKU, then inside the personal controller callback shows a fresh purchasing alert
	/// whose handle replaces myAlert, so later callbacks and finishAlert update this alert.
	/// </summary>
	public void Purchase_Package_View_ProductDoPurchase(string purchase_SKU_ID,string message){	
		
		Device.logAction ("Purchase_Click", "Purchase", purchase_SKU_ID);
		
		selectedPurchaseSKU = purchase_SKU_ID;		
		
		AppManager.sharedManager.showPersonalController(delegate{
			
			Device.logAction ("Purchase_Confirm", "Purchase", selectedPurchaseSKU + ":" + selectedPurchasePackSKUIDs);

			myAlert = AlertController.showAlert(
				this, 
				ALERT_TAG_Purchasing,
				TextLocalized.getText("STRING_Purchase_Alert_Title"),
				TextLocalized.getText("STRING_Purchase_Purchasing_Item"),
				true, 
				true,
				TextLocalized.getText("OK"),
				string.Empty
				);				

			selectedPurchaseSKUForPlay = selectedPurchaseSKU;
			InAppPurchaseManager.purchase(this,selectedPurchaseSKU);
			isRestorePurchase = false;						
		});
		
	}
	
	private IEnumerator iTestProduct(Dictionary<string, object> resultDict){
		yield return 1f;
		didConnectionSuccess(REQUEST_TAG_Verify,resultDict,null);
	}
	/// <summary>
	/// Switches to the restore flow when the store reports the item as owned: the counter restarts,
	/// the current alert shows the restore hint, and this controller is returned as the delegate.
	/// </summary>
	public InAppPurchaseManagerDelegate didPurchaseIsOwnedAndStartRestore(){
		isRestorePurchase=true;
		restorePurchaseCount=0;
		AlertController newAlert = AlertController.getAlert (myAlert);
		newAlert.setHint( TextLocalized.getText("STRING_Purchase_Alert_Hint_Restore_Progressing") );	

		return this;
	}
	/// <summary>
	/// Records the flow and resets the index before the first downloadNext.
	/// </summary>
	public void startDownload(int finishedBlock){
		_prepareDownloadBlock = finishedBlock;
		_prepareDownloadIndex = -1;
		downloadNext();
	}
	
	/// <summary>
	/// Joins with "|" the IDs of listed books whose advanced info is not downloaded or whose
	/// missing text is not empty, e.g. "3|7". If any, the shared downloader gets them, with the OBB
	/// file added when it is not yet fetched; otherwise the end handler runs at once with no
	/// downloader.
	/// </summary>
	public void downloadNext(){
		_prepareDownloadIndex ++;
		string needDownloadBook = string.Empty;
		foreach (string bookID in _prepareDownloadBooks) {
			BookInfo book = GameManager.currentManager.getBook(bookID);
			book.loadAdvancedInfo();
			if(!book.isDownloadedAdvancedInfo || book.getMissingText().Length > 0){
				if(needDownloadBook.Length > 0){
					needDownloadBook += "|";
				}
				needDownloadBook += bookID;
			}
		}	
		if(needDownloadBook.Length > 0){
			downloader._delegate = this;
			downloader.gameObject.SetActive(true);
			if(!AppManager.sharedManager.obbFileDownloaded){
				downloader.isOBBFileInclude = true;
			}
			downloader.setDownloadBookID(needDownloadBook);
		} else {
			didAppFileDownloaderEnd (null);
		}
	}
	public void didAppFileDownloaderProgress(AppFileDownloader downloader,float progress,int fileCount, int fileTotalCount)	{
		
	}	
	/// <summary>
	/// A null downloader means no download took place, so there is nothing to hide; words reload
	/// before the completion panel shows.
	/// </summary>
	public void didAppFileDownloaderEnd(AppFileDownloader downloader){		
		if (downloader != null) {
			downloader.gameObject.SetActive(false);
		}
		GameManager.currentManager.reloadWords();
		showCompleteBlock();
		
	}	
	#endregion
		
}
