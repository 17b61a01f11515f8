/*
 * Runs a campaign check from Update, using a PlayerPrefs flag to track progress. With no flag
 * stored, it sends a check-mode request, and the HasNewCampaign callback stores "TRUE" or "FALSE".
 * With "TRUE", the next Update that finds MissionSelection and a reachable network sends the real
 * request. The real reply may load the campaign scene additively, and it registers the returned
 * promotion books. Once the flag is "FALSE", the object deactivates. Separately, resotore starts a
 * purchase restore, posts each restored receipt for verification and registers the product IDs
 * that come back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class CampaignHelper : MonoBehaviour 
  ,InAppPurchaseManagerDelegate
  ,CampaignRequest.CampaignRequestDelegate
	,ConnectionDelegate
{
	/// <summary>
	/// PlayerPrefs key with three states: absent (send the check request), "TRUE" (send the real
	/// request) and "FALSE" (finished, so hide the object).
	/// </summary>
	public static string GetCampaignFinishedFlag = "GetCampaignFinished";
	private int REQUEST_TAG_Verify = 999;
	private string GetRestoreFinishedFlag = "GetRestoreFinishedFlag";
	private static string ALERT_TAG_CAMPAIGN = "ALERT_TAG_CAMPAIGN";

	CampaignRequest mCampaignRequest;
	/// <summary>
	/// Cleared only by a failure or by a check-mode "TRUE" answer. This keeps one request in flight
	/// at a time, and this instance does not repeat a real request after it answers.
	/// </summary>
	private bool isRequesting=false;
	string myAlert;

	// Use this for initialization
	void Start () {
		mCampaignRequest=new CampaignRequest (this);
		// On any other device type the object deactivates right away, so Update never polls.
		if (AppConfig.AppDeviceType != AppConfig.AppDeviceTypeSamsung ) {
			this.gameObject.SetActive (false);
		}
	}
	// Update is called once per frame
	void Update () {
		if (PlayerPrefs.HasKey (GetCampaignFinishedFlag) == true ) {
			if (PlayerPrefs.GetString (GetCampaignFinishedFlag).Equals ("TRUE") == true) {
				
				if (WWWConnection.isConnected () == true) {
					// The real request goes out only while an object named MissionSelection exists
					// in the loaded scenes.
					GameObject _gameObject = GameObject.Find ("MissionSelection");
					if (_gameObject != null) {
						if (!isRequesting) {
							isRequesting = true;
							mCampaignRequest.doGetCampaign (true);
						}
					}
				}
			} else if(PlayerPrefs.GetString (GetCampaignFinishedFlag).Equals ("FALSE") == true) {
				this.gameObject.SetActive (false);
			}
		} else {
			if (!isRequesting) {
				if (WWWConnection.isConnected () == true) {
					isRequesting = true;
					mCampaignRequest.doGetCampaign (false);
				}
			}
		}
	}	
	//-------------------------------------------------------------
	//CampaignRequestDelegate
	//-------------------------------------------------------------
	public void getCampaignRequestFinished(bool isNew,string books){
		
		// If MissionSelection is gone when the reply arrives, the flag stays "TRUE" and
		// isRequesting stays set, so this instance does not ask again.
		GameObject _gameObject = GameObject.Find ("MissionSelection");
		if (_gameObject != null) {
			if (isNew == true) {
				StartCoroutine (showScene ());
			} else {
				this.gameObject.SetActive (false);
				PlayerPrefs.SetString (GetCampaignFinishedFlag, "FALSE");
				PlayerPrefs.Save ();
			}
		}
		//Get 過的書
		string[] campaignBooks = books.Split (',');
		foreach(string book in campaignBooks){
			if(book.Length==0){
				continue;
			}
			Purchase.sharedPurchase().addPromotionBooks(book);
		}
	}
	/// <summary>
	/// Deactivation comes last because deactivating the object stops its running coroutines.
	/// </summary>
	public IEnumerator showScene(){
		AsyncOperation async = SceneManager.LoadSceneAsync ("CampaignSamsung",LoadSceneMode.Additive);
		while (!async.isDone) {
			yield return 0;
		}
		PlayerPrefs.SetString (GetCampaignFinishedFlag, "FALSE");
		PlayerPrefs.Save ();
		this.gameObject.SetActive (false);
	}
	/// <summary>
	/// "TRUE" clears isRequesting so the next Update can send the real request. "FALSE" leaves it
	/// set, and the next Update deactivates the object.
	/// </summary>
	public void getCampaignRequestFinished_HasNewCampaign(bool newCampaign){
		if (newCampaign == true) {
			PlayerPrefs.SetString (GetCampaignFinishedFlag, "TRUE");
			PlayerPrefs.Save ();
			isRequesting=false;
		} else {
			PlayerPrefs.SetString (GetCampaignFinishedFlag, "FALSE");
			PlayerPrefs.Save ();
		}
	}
	/// <summary>
	/// Clearing the flag lets Update retry on the next frame while the network is reachable.
	/// </summary>
	public void getCampaignFail(){
		isRequesting=false;
	}
	public void resotore(){
		Debug.Log ("DDDDDD");
		// The flag is saved as soon as the restore starts, whatever its outcome.
		if (PlayerPrefs.HasKey (GetRestoreFinishedFlag) == false) {
			InAppPurchaseManager.restorPurchase (this);
			PlayerPrefs.SetString (GetRestoreFinishedFlag, "TRUE");
			PlayerPrefs.Save ();
		}
	}
	#region InAppPurchaseManagerDelegate implementation
	public void didPurchaseFail_isPurchasing(string SKU)
	{
	}
	public void didPurchaseFail_isNotReady(string pid)
	{
	}
	public void didPurchaseFail_isConnectionFail(string pid) {
	}
	public void didPurchaseFail_isVerifyFail(string pid) {
	}
	public void didRestoreFail(string text){
	}
	public InAppPurchaseManagerDelegate didPurchaseIsOwnedAndStartRestore() {
		return null;
	}
	public void didPurchaseSuccess(string receipt) {		
	}
	/// <summary>
	/// Each restored receipt is posted separately to the verification page chosen by
	/// AppConfig.AppDeviceType.
	/// </summary>
	public void didRestoreSuccess(string receipt)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		result.Add("receipt",receipt);
		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay) {
		Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerify_GooglePlay.aspx", result,true);
		} else if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung) {
			Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerify_Android.aspx", result,true);
		} else {
			Connection.POST (REQUEST_TAG_Verify, this, "PaymentVerifyV2.aspx", result,true);
		}
	}
	public void didRestoreFinish() {
	}
	#endregion
	/// <summary>
	/// Only result code 1 is acted on. product_id is pipe-separated, and empty pieces are skipped.
	/// </summary>
	public void didConnectionSuccess (int requestCode, Dictionary<string, object> result, Dictionary<string, string> header){
		Debug.Log("didConnectionSuccess:"+result.ToString());
		Dictionary<string, object> jsonResult=result ["result"] as Dictionary<string, object>;
		int resultCode = int.Parse (jsonResult ["code"].ToString ());
		if (resultCode == 1) {
			//success
			string[] purchasedKey=jsonResult ["product_id"].ToString ().Split ('|');
			//Get 過的書
			foreach(string key in purchasedKey){
				if(key.Length==0){
					continue;
				}
				Purchase.sharedPurchase().addRestoreBooks(key);
			}

		}

	}
	public void didConnectionFail (int requestCode, Dictionary<string, string> header)
	{

	}
	public void didConnectionUpdate(float progress){

	}
}
