using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a queue of AppFile jobs one at a time, drives a progress bar from their sizes, and reports
/// to _delegate when the queue is empty or the update check ends.
/// </summary>
public class AppFileDownloader : MonoBehaviour, AppFile.AppFileDelegate, AlertControllerDelegate, ConnectionDelegate
{
	/// <summary>
	/// Starts at -1 because downloadNext increments before indexing, so the first call reaches item
	/// 0.
	/// </summary>
	private int downloadingIndex = - 1;
	/// <summary>
	/// Request code for the update-check POST; success replies with any other code are ignored.
	/// </summary>
	private readonly int Preparing_Download_Code = 666;

	public AppFileDownloaderDelegate _delegate;
	
	public Text				_txtTitle;
	public Text				_txtHint;
	public Text				_txtProgressWhite;
	public Text				_txtProgressBlack;
	public GameObject		_panelProgressBack;
	public GameObject		_panelProgressFont;
	public Button			_btnActionButton;
	
	// Settings
	private bool			_isQueue = false;
	public  bool			isDisableConfirmButton = false;
	public  bool			autoRetry = false;
	public  bool			isOBBFileInclude = false;
	public  bool			isWaittingOBBFile = false;
	public  List<AppFile>	_downloadQueue = new List<AppFile>();
	
	// Progress
	private bool			_isStarted = false;
	private bool			_isCheckUpdate = false;
	private double			_fileTotalSize = 0;
	private double			_fileTotalSizeCurrent = 0;
	private double 			_fileTotalSizeDownloaded = 0;
	
	private AppFileDownloader()
	{
		
	}
		
	void ConnectionDelegate.didConnectionSuccess( int requestCode, Dictionary<string, object> result, Dictionary<string, string> header )
	{
		Debug.Log("Test:didConnectionUpdate");
		// Expects a "result" object with a numeric "code"; nothing is queued unless code is 1.
		Dictionary<string, object> resultObj = result["result"] as Dictionary<string, object>;
		int code = int.Parse(resultObj["code"].ToString());
		if( requestCode == Preparing_Download_Code && code == 1 ) 
		{
			if( resultObj.ContainsKey("Books") )
			{
				List<object> fileNames = (List<object>)resultObj["Books"];
				// Entries may carry a size after a '|' ("name|size"), which AppFile splits off; a
				// non-string entry throws the cast here.
				foreach(string fileName in fileNames)
				{
					addDownload(fileName, AppFileType.Book);
				}
			}
			if( resultObj.ContainsKey("Words") )
			{
				List<object> fileNames = (List<object>)resultObj["Words"];
				foreach(string fileName in fileNames)
				{
					addDownload(fileName, AppFileType.Word);
				}
			}
			if( resultObj.ContainsKey("Previews") )
			{
				List<object> fileNames = (List<object>)resultObj["Previews"];
				foreach(string fileName in fileNames)
				{
					addDownload(fileName, AppFileType.Perview);
				}
			}
			if( resultObj.ContainsKey("Others") )
			{
				List<object> fileNames = (List<object>)resultObj["Others"];
				foreach(string fileName in fileNames)
				{
					addDownload(fileName, AppFileType.Other);
				}
			}
			if( resultObj.ContainsKey("Roots") )
			{
				List<object> fileNames = (List<object>)resultObj["Roots"];
				foreach(string fileName in fileNames)
				{
					addDownload(fileName, AppFileType.Root);
				}
			}
			if( resultObj.ContainsKey("FileSize") )
			{
				// Replaces the total used as the progress denominator, so it should be in the same
				// unit as the per-file sizes.
				_fileTotalSize = int.Parse(resultObj["FileSize"].ToString());
			}
			if( resultObj.ContainsKey("Config") )
			{
				Dictionary<string, object> config = (Dictionary<string, object>)resultObj["Config"];

				foreach( KeyValuePair<string, object> item in config )
				{
					// Every Config pair is stored as a string in PlayerPrefs, overwriting any key
					// of the same name.
					PlayerPrefs.SetString(item.Key, item.Value.ToString());
				}

				PlayerPrefs.Save();
			}
			
			// Nothing to fetch, so the busy flag is cleared and resetView can run again.
			if( _downloadQueue.Count == 0 )
			{
				_isStarted = false;
			}
			
			if( _delegate != null )
			{
				// The delegate decides whether to call startDownload; this handler never starts
				// the queue.
				_delegate.didAppFileDownloaderHasNewFiles(this, _downloadQueue.Count > 0);
			}
		}
		else if( requestCode == Preparing_Download_Code )
		{
			// Any other code ends the check as a failed connection does.
			((ConnectionDelegate)this).didConnectionFail(requestCode, header);
		}
	}

	void ConnectionDelegate.didConnectionFail( int requestCode, Dictionary<string, string> header ) 
	{
		// Clearing the flag lets the next resetView or checkForUpdate proceed.
		_isStarted = false;
		
		if( _delegate != null )
		{
			_delegate.didAppFileDownloaderHasNewFiles(this, false);
		}
	}
	
	void ConnectionDelegate.didConnectionUpdate( float progress )
	{
		Debug.Log("Test:didConnectionUpdate");
	}
		
    private void Start()
    {
		resetView();
		
		_btnActionButton.onClick.AddListener(() => { onCompleteClick(); } );
    }
    
    private void Update()
	{
		// With an empty queue the bar is held at 0 so the division below never runs on a zero
		// total.
		if( _isStarted )
		{
			if( _downloadQueue.Count == 0 )
			{
				setProgress(0, true);
			}
			else
			{
				// Finished bytes plus the current file's bytes over the total; e.g. 300 done + 50
				// current over 1000 gives 0.35.
				float progress = (float)((_fileTotalSizeCurrent + _fileTotalSizeDownloaded) / _fileTotalSize);
				if( isOBBFileInclude )
				{
					// Averages with the OBB progress, read as a percent string; e.g. OBB "40" and
					// 0.6 give (0.4 + 0.6) / 2 = 0.5.
					progress = (float.Parse(AppManager.sharedManager.obbFileProgress)/100 + progress)/2;
				}
				
				if( progress >= 1 )
					progress = 1;
					
				setProgress(progress, true);
				
				// Local unpacking is held back until the OBB file is reported as downloaded;
				// loadLocalFiles sets this flag.
				if( isWaittingOBBFile)
				{
					if( AppManager.sharedManager.obbFileDownloaded )
					{
						isWaittingOBBFile = false;
						startDownload();
					}
				}
			}
		}
	}
    
    private void onCompleteClick()
    {
		_isStarted = false;
		_delegate.didAppFileDownloaderEnd(this);
	}
	
	public void resetView()
	{
		// While a run is active the queue and bar are left untouched, so callers must check
		// _isStarted after calling this.
		if( _isStarted )
		{
			Debug.Log("App download progress start, Can't stop now.");
			return;
		}
		
		_btnActionButton.gameObject.SetActive(false);
		setProgress(0, false);
		_downloadQueue.Clear();
	}
    
    public void setDownloadBookID( string bookIDs )
    {
        resetView();
        
        // Set only when a run was already active, since resetView returned early in that case.
        if( _isStarted )
		{
    		Debug.Log("You can't add more path when started download");
			return;
		}
    	
    	_isStarted = true;
    	_isCheckUpdate = false;
		
		_txtTitle.text = TextLocalized.getText("Downloader_Title");
		_txtHint.text = TextLocalized.getText("Downloader_Preparing");
        
        string loadBookIDs = string.Empty;
        string loadBookWords = string.Empty;
        string[] books = bookIDs.Split('|');
        foreach( string bookID in books ) {
        	// Book "1" is always unpacked again, even if its advanced info is marked downloaded.
        	if( !GameManager.currentManager.getBook(bookID).isDownloadedAdvancedInfo || bookID.Equals("1") ) {
	        	if( loadBookIDs.Length > 0 ) {
		        	loadBookIDs += "|";
		        }
	        	loadBookIDs += bookID;
	        }
	        
	        // Gathers each character of the requirement string missing from wordDict, once each,
	        // so its word archive gets unpacked.
	        string requirement = GameManager.currentManager.getBook(bookID).basicInfo.requirement;
	        for( int i = 0; i < requirement.Length ; i ++ ) {
	        	string c = requirement.Substring(i, 1);
	        	if( !GameManager.currentManager.wordDict.ContainsKey(c) ) {
	        		if( !loadBookWords.Contains(c) ) {
		        		loadBookWords += c;
	        		}
	        	}
		    }
		}
		
		if( !string.IsNullOrEmpty(loadBookIDs) || !string.IsNullOrEmpty(loadBookWords) ) {
			loadLocalFiles(loadBookIDs, loadBookWords);
		} else {
			_delegate.didAppFileDownloaderEnd(this);
		}
    }
	
    /// <summary>
    /// Each archive counts as 1 in _fileTotalSize; local paths carry no "|size", so AppFile gives
    /// them size 0 and finishing adds 1 per file.
    /// </summary>
    public void loadLocalFiles( string bookIDs, string bookTexts )
	{
		_fileTotalSize = 0;
		
		string[] books = bookIDs.Split('|');
		foreach( string bookID in books )
		{
			// Skips the empty piece Split yields for an empty ID list.
			if( bookID.Length == 0 )
			{
				continue;
			}

			if( AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay )
			{
				addDownload(FileManager.AddAppStoragePath("download") + "/Books/" + bookID + ".zip", AppFileType.Book);
			}
			else
			{
				addDownload(Application.streamingAssetsPath + "/Books/" + bookID + ".zip", AppFileType.Book);
			}

			_fileTotalSize += 1;
		}

		for(int i = 0; i < bookTexts.Length ; i ++ )  {
    		string c = bookTexts.Substring(i, 1);
			if( AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay )
			{
				// Word archives are named by the hex form of the character, not by the character
				// itself.
				addDownload(FileManager.AddAppStoragePath("download") + "/Words/" + FileManager.ConvertStringToHex(c) + ".zip", AppFileType.Word);
			}
			else
			{
				addDownload(Application.streamingAssetsPath + "/Words/" + FileManager.ConvertStringToHex(c) + ".zip", AppFileType.Word);
			}

			_fileTotalSize += 1;
    	}
		
		// When an OBB file is expected, Update starts the queue once it is ready.
		if( isOBBFileInclude )
		{
			isWaittingOBBFile = true;
		}
		else
		{
			startDownload();
		}
	}
    
    public void checkForUpdate()
    {
    	resetView();
    	
    	Debug.Log("checkForUpdate:" + _isStarted );
    	if( _isStarted )
		{
    		Debug.Log("You can't add more path when started download");
			return;
		}
		
    	_isStarted = true;
    	_isCheckUpdate = true;
		
		_txtTitle.text = TextLocalized.getText("Downloader_CheckUpdateTitle");
		_txtHint.text = TextLocalized.getText("Downloader_CheckUpdate");
		
		Dictionary<string, string> header = new Dictionary<string, string>();
		// The server compares this data version to decide which files to list in its reply.
		header.Add("DataVersion", AppConfig.userConfig.dataVersion.ToString());
		
		if( AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay )
		{
			Connection.POST(Preparing_Download_Code, this, "CheckUpdate_GooglePlay.asp", header);
		}
		else if( AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung )
		{
			Connection.POST(Preparing_Download_Code, this, "CheckUpdate_Samsung.asp", header);
		}
		else
		{
			Connection.POST(Preparing_Download_Code, this, "CheckUpdate.asp", header);
		}
    }
    
    // ==========================================================
    
	private void setProgress( float progress, bool animation )
	{
		// A coroutine can't start on an inactive object, so the bar is set directly.
		if( !this.gameObject.activeSelf )
		{
			animation = false;
		}
		
		Vector2 sz = ETMethod.getNatSize(_panelProgressBack.GetComponent<RectTransform>());
		RectTransform rect = _panelProgressFont.GetComponent<RectTransform>();
		if( animation )
		{
			// The front panel is the negative of the back width times what remains; e.g. width 400
			// at 0.25 gives -300.
			endWidth = (-sz.x) * (1 - progress);
			StartCoroutine(progressAnimation());
		}
		else
		{
			rect.sizeDelta = new Vector2((-sz.x) * (1 - progress), 0 );
			rect.anchoredPosition = new Vector2((-sz.x) * (1 - progress) / 2, 0);
		}
		
		_txtProgressBlack.text = string.Format("{0:0}%", (progress * 100) );
		_txtProgressWhite.text = string.Format("{0:0}%", (progress * 100) );
	}
	
	private float endWidth;
	private IEnumerator progressAnimation()
	{
		RectTransform rect = _panelProgressFont.GetComponent<RectTransform>();
		bool isContinue = true;
		do 
		{
			float currentWidth = rect.sizeDelta.x;
			float toWidth = Mathf.Lerp(currentWidth, endWidth, 0.1f);
			// A step under 1 px ends the animation by snapping to endWidth; a shrinking step is
			// negative and also ends it.
			if( toWidth - currentWidth < 1 )
			{
				isContinue = false;
				toWidth = endWidth;
			}
			
			// A NaN target (e.g. 0/0 progress) keeps the current width rather than writing NaN
			// into the layout.
			if( float.IsNaN(toWidth) )
			{
				toWidth = currentWidth;
			}
			
			rect.sizeDelta = new Vector2(toWidth, 0 );
			rect.anchoredPosition = new Vector2(toWidth/2, 0);
			
			yield return 0;
		} while(isContinue);

		StopCoroutine(progressAnimation());
	}
	
	
	public void addDownload( string filePath, int fileType )
	{
		AppFile appFile = new AppFile(this, filePath, fileType);
		_downloadQueue.Add(appFile);
	}
	
	public void startDownload()
	{
		if( _isCheckUpdate )
		{
			_txtHint.text = TextLocalized.getText("Downloader_UpdateDownloading");
		}
		else
		{
			_txtHint.text = TextLocalized.getText("Downloader_Downloading");
		}

		_fileTotalSizeDownloaded = 0;
		downloadingIndex = -1;
		downloadNext();
	}

	public void downloadNext()
	{
		Debug.Log("downloadNext:" + (!_isStarted) + ":"  + _isCheckUpdate + ":" + isDisableConfirmButton);
		if( !_isStarted )
			return;
			
		// Moves to the next item; past the end it shows the finished text and either auto-closes
		// or shows the button.
		downloadingIndex ++;

		if( downloadingIndex < _downloadQueue.Count )
		{
			_downloadQueue[downloadingIndex].doDownload();
		}
		else
		{
			if( _isCheckUpdate )
			{
				_txtHint.text = TextLocalized.getText("Downloader_CheckUpdateFinished");
			}
			else
			{
				_txtHint.text = TextLocalized.getText("Downloader_Finished");
			}
			
			if( isDisableConfirmButton )
			{
				Debug.Log("downloadNext:" + this.gameObject.activeSelf );
				// The closing coroutine needs an active object; otherwise it closes at once.
				if( this.gameObject.activeSelf )
				{
					StartCoroutine(showFinishedMessageAndClose());
				} 
				else 
				{
					onCompleteClick();
				}

			}
			else
			{
				_btnActionButton.gameObject.SetActive(true);
			}
		}
	}
	
	private IEnumerator showFinishedMessageAndClose()
	{       
		// Cleared first so a late downloadNext call returns at once during the 0.5 s pause.
		_isStarted = false;
		setProgress(1, false);
		
		yield return new WaitForSeconds(0.5f);
		
		onCompleteClick();

		yield return 0;
	}
	
	public void didAppFileDownloadBegin( AppFile appfile )
	{
		_fileTotalSizeCurrent = 0;
	}

	public void didAppFileDownloadProgress( AppFile appfile, double downloadedSize )
	{
		_fileTotalSizeCurrent = downloadedSize;
	}

	public void didAppFileDownloadFinished( AppFile appFile )
	{
		_fileTotalSizeCurrent = 0;
		// A size-0 file counts as 1 unit, which matches loadLocalFiles adding 1 per archive.
		if( appFile.fileSize == 0 )
		{
			_fileTotalSizeDownloaded += 1;
		}
		else
		{
			_fileTotalSizeDownloaded += appFile.fileSize;
		}
		
		downloadNext();
	}

	public void didAppFileDownloadFail( AppFile appfile )
	{
    	// With autoRetry the same file is tried again with no limit; otherwise the run stops.
    	if( autoRetry && ( appfile != null ) )
    	{
			appfile.doDownload();
		}
    	else
    	{
    		_isStarted = false;
    		if( _isCheckUpdate )
    		{
				onCompleteClick();
			}
			else
			{
	    		// Hides the panel before showing the alert, so only the alert is visible.
	    		this.gameObject.SetActive(false);
				AlertController.showAlert(null, "downloadFail", TextLocalized.getText("Downloader_Hint"), TextLocalized.getText("Downloader_DownloadFail"), false, false, "OK", string.Empty );
			}
		}
	}
	
	public void didSelectButton(AlertController alert, int index)
	{
		if( index == AlertController.Confirm )
		{
			// Confirm runs the update check again; any other button ends the run.
			checkForUpdate();
		}
		else
		{
			onCompleteClick();
		}
	}
}
