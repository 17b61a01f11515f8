/*
 * Abstract base that runs a two-phase data update: checking through the shared AppFileDownloader,
 * then either showing a store-update alert or downloading files. Subclasses implement
 * didCheckUpdateFinished and didDownloadUpdateFinished, which end each phase, including early
 * exits when there is no downloader or no network. The downloader answers through delegate
 * callbacks that set or clear the static mHasUpdate. Callers run doCheckUpdate first and
 * doUpdateResult after the check finishes, because the download decision reads mHasUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class CheckUpdateMonoBehaviour : MonoBehaviour, AppFileDownloaderDelegate, AlertControllerDelegate {

	/// <summary>
	/// Date of the last check that the downloader answered. It is null until then, and it is
	/// static, so all subclasses share it.
	/// </summary>
	public static string DailyCheckUpdateFlag;

	/// <summary>
	/// Each read points the downloader's delegate at this instance, so callbacks go to whichever
	/// subclass last touched it.
	/// </summary>
	private AppFileDownloader mDataDownloader
	{
		get{ 
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			if (downloader != null)
				downloader._delegate = this; 
			return downloader; 
		}
	}

	public abstract void didCheckUpdateFinished();//overrider
	public abstract void didDownloadUpdateFinished();//overrider

	private static AppFileDownloader sDataDownloader;
	public static bool mHasUpdate = false;

	private string getToday()
	{
		// Local date as month/day/year, compared as a plain string to allow one answered check per
		// day.
		return DateTime.Now.ToString("MM/dd/yyyy");
	}

	/// <summary>
	/// These tags tell the alerts apart in didSelectButton: Update1 offers only the update button,
	/// and Update2 also offers cancel.
	/// </summary>
	static readonly string ALERT_Force_Update1 = "AlertForceUpdate1";
	static readonly string ALERT_Force_Update2 = "AlertForceUpdate2";

	public void doCheckUpdate_Daily()
	{
		Debug.Log ("doCheckUpdate_Daily");
		// Offline or downloader-less checks never set the flag, so they are retried on the next
		// call.
		if (DailyCheckUpdateFlag == null || DailyCheckUpdateFlag.Equals (getToday ()) == false)
		{
			Debug.Log ("doCheckUpdate_Daily_True");
			doCheckUpdate ();
		}
	}

	public void doCheckUpdate()
	{
		if (mDataDownloader == null)
		{
			didCheckUpdateFinished ();
			return;
		}
		// Reset before checking so that a result from an earlier check is not reused.
		mHasUpdate = false;
		if (WWWConnection.isConnected())
		{
			mDataDownloader._delegate = this;
			mDataDownloader.checkForUpdate();
		} 
		else{
			didCheckUpdateFinished();
		}
	}

	public void doUpdateResult()
	{
		if (mDataDownloader == null)
		{
			didDownloadUpdateFinished();
			return;
		}

		// The default is the current version, so a missing key, a matching version or an empty
		// value skips the alert. For example, a stored "2.1" against a current "2.0" shows the
		// mandatory alert. The key is then emptied so the alert shows only once, and no download
		// starts.
		string forceUpdate= PlayerPrefs.GetString("ForceUpdate", AppConfig.App_CurrentVersion);
		Debug.Log("forceUpdate:"+forceUpdate);
		if(forceUpdate != AppConfig.App_CurrentVersion && forceUpdate.Length > 0){
			StartCoroutine(showForceUpdateAlert(false));
			PlayerPrefs.SetString("ForceUpdate", string.Empty);
			PlayerPrefs.Save();
			return;
		}

		// Same test on the optional-update key; its alert can be cancelled, and cancelling
		// continues to doDownloadUpdate through didSelectButton.
		forceUpdate = PlayerPrefs.GetString("CanUpdate", AppConfig.App_CurrentVersion);
		Debug.Log("forceUpdate:"+forceUpdate);
		if(forceUpdate != AppConfig.App_CurrentVersion && forceUpdate.Length > 0){
			StartCoroutine(showForceUpdateAlert(true));
			PlayerPrefs.SetString("CanUpdate", string.Empty);
			PlayerPrefs.Save();
			return;
		}

		doDownloadUpdate();

	}


	public void doDownloadUpdate()
	{
		Debug.Log("doDownloadUpdate:"+mHasUpdate);
		// The downloader is re-activated here because didAppFileDownloaderEnd deactivates it.
		if (mHasUpdate) {
			mDataDownloader._delegate = this;
			mDataDownloader.gameObject.SetActive(true);
			mDataDownloader.startDownload();
		}
		else{
			didDownloadUpdateFinished();
		}
	}

	private IEnumerator showForceUpdateAlert(bool canCancel)
	{
		Debug.Log("showForceUpdateAlert:"+canCancel);
		// Each text uses a PlayerPrefs override when one is stored, otherwise the localized
		// string.
		string forceUpdateTitle = PlayerPrefs.GetString("ForceUpdateTitle", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateTitle"));//有新的版本檔案可下載
		string forceUpdateMessage = PlayerPrefs.GetString("ForceUpdateMessage", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateMessage"));//有新的版本檔案可下載
		string forceUpdateButton = PlayerPrefs.GetString("ForceUpdateButton", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateButton"));//前往下載
		string forceUpdateButton_Cancel = PlayerPrefs.GetString("ForceUpdateButton_Cancel", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateButton_cancel"));
		string forceUpdateAlert;
		// With cancel, the cancel label goes first and update second under tag Update2; without
		// it, only the update button is shown under Update1.
		if (canCancel){
			forceUpdateAlert = AlertController.showAlert(this, ALERT_Force_Update2, forceUpdateTitle, forceUpdateMessage, false, false, forceUpdateButton_Cancel, forceUpdateButton);
		}else{
			forceUpdateAlert = AlertController.showAlert(this, ALERT_Force_Update1, forceUpdateTitle, forceUpdateMessage, false, false, forceUpdateButton, string.Empty);
		}
		// Waits one frame before looking the alert up by the key that showAlert returned and
		// calling setManualDestory(true) on it.
		yield return 0;
		AlertController.getAlert(forceUpdateAlert).setManualDestory (true);
	}

	public void showNeedUpdateAlert()
	{
		string forceUpdateTitle = PlayerPrefs.GetString("ForceUpdateTitle", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateTitle"));
		string needUpdateMessage = PlayerPrefs.GetString("ForceUpdateMessage", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateMessage_NoData"));//沒有可下載的檔案
		string forceUpdateButton = PlayerPrefs.GetString("ForceUpdateButton", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateButton"));
		string forceUpdateButton_cancel = PlayerPrefs.GetString("ForceUpdateButton_Cancel", TextLocalized.getText("STRING_HOME_Alert_ForceUpdateButton_cancel"));
		// Uses the Update2 tag, so its buttons follow the same handling as the optional-update
		// alert.
		string forceUpdateAlert = AlertController.showAlert(this, ALERT_Force_Update2, forceUpdateTitle, needUpdateMessage, false, false, forceUpdateButton_cancel, forceUpdateButton);
	}

	public void didAppFileDownloaderHasNewFiles(AppFileDownloader downloader, bool hasFile)
	{
		Debug.Log("didAppFileDownloaderHasNewFiles:"+hasFile);
		// Records today even when hasFile is false, so a check with no new files still counts as
		// the day's check.
		DailyCheckUpdateFlag = getToday();
		mHasUpdate = hasFile;
		didCheckUpdateFinished();
	}

	public void didAppFileDownloaderProgress(AppFileDownloader downloader, float progress, int fileCount, int fileTotalCount)
	{

	}

	public void didAppFileDownloaderEnd(AppFileDownloader downloader)
	{
		// Clears the pending flag and hides the downloader before notifying the subclass.
		mHasUpdate = false;
		if (downloader != null)
			downloader.gameObject.SetActive(false);
		didDownloadUpdateFinished();
	}

	public void didSelectButton(AlertController alert, int index)
	{
		// For Update2, Confirm opens the store and keeps the alert, while any other button hides
		// it and continues with the download. For Update1, any button opens the store.
		if (alert.tag == ALERT_Force_Update2) {
			if (index == AlertController.Confirm) {
				pushToUpdatePage();
				alert.setManualDestory (true);
			} else{
				alert.hideUI();
				doDownloadUpdate();
			}
		}else if(alert.tag == ALERT_Force_Update1){
			pushToUpdatePage();
			alert.setManualDestory (true);
		}

	}

	public void pushToUpdatePage()
	{
		// A stored ForceUpdateLink overrides the per-platform default. Device types other than iOS
		// and Google Play fall through to the last default link.
		if(AppConfig.AppDeviceType == AppConfig.AppDeviceTypeIOS)
			Application.OpenURL(PlayerPrefs.GetString ("ForceUpdateLink", "itms://itunes.apple.com/us/app/apple-store/idAPP_STORE_ID?mt=8"));
		else if(AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay)
			Application.OpenURL(PlayerPrefs.GetString ("ForceUpdateLink", "market://details?id=com.example.vocabapp"));
		else {
			Application.OpenURL(PlayerPrefs.GetString ("ForceUpdateLink", "samsungapps://ProductDetail/com.example.vocabapp"));
		}
	}
}
