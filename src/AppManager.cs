/*
 * Boots the app: at Start it sets up storage paths and frame settings and shows a splash. It then
 * either unzips the bundled Assets.zip into persistent storage, or skips that when the stored
 * version marker matches and all four resource folders exist. Both paths meet in doUpdateRequest,
 * which loads user config and runs the base class's update check. Its didCheckUpdateFinished
 * callback sets isAllDataLoaded, and the splash coroutine loads Home once that flag is set and the
 * minimum splash time has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AppManager : CheckUpdateMonoBehaviour, AppFileDownloaderDelegate, FileManager.UnZipFileDelegate, PersonalControllerDelegate
{
	public GameObject _eventSystem;
	public Font _systemFont;

	/// <summary>
	/// Set only by didCheckUpdateFinished; the splash coroutine waits on it before leaving for
	/// Home.
	/// </summary>
	public bool isAllDataLoaded = false;

	public String macAddress;

	public GameObject _otherComponentObject;

	public Canvas _canvasSplash;

	public AppFileDownloader _dataDownloader;

	public bool obbFileDownloaded;

	private UnityAction _action;

	public float splashScreenTime = 2f;

	public string obbFileProgress = "0";

	/// <summary>
	/// PlayerPrefs key whose absence marks a fresh install and triggers removal of all old game
	/// resources.
	/// </summary>
	public static string Reinstall_Tag = "UninstalledOldData";

	void FileManager.UnZipFileDelegate.didUnZipFileBegin(string path, float fileSize)
	{
	}

	void FileManager.UnZipFileDelegate.didUnZipFileProgress(string path, float progress)
	{
	}

	void FileManager.UnZipFileDelegate.didUnZipFileFinished(string path)
	{
		// Stores the current app version under this key so the next start sees a match and skips
		// the unzip, then continues as an already-installed start would.
		PlayerPrefs.SetString("zipFileMD5", AppConfig.App_CurrentVersion);
		PlayerPrefs.Save();
		doUpdateRequest();
	}

	public static AppManager sharedManager
	{
		get
		{
			// Looks the object up by name on every access, so an active GameObject named
			// AppManager must exist in a loaded scene.
			return GameObject.Find("AppManager").GetComponent<AppManager>();
		}
	}

	private void setOOBDownloaded(string progress)
	{
		obbFileProgress = progress;
		// Only the exact string "100" counts as finished; "99" or "100.0" leave obbFileDownloaded
		// false.
		if (progress == "100")
		{
			obbFileDownloaded = true;
		}
	}

	public bool isFirstRunTextLang
	{
		get
		{
			// Reads only whether the key exists, so after any assignment, true or false, this
			// returns false; isWaittingToUploadCurrency follows the same rule.
			return !PlayerPrefs.HasKey("isFirstRunTextLang");
		}
		set
		{
			PlayerPrefs.SetString("isFirstRunTextLang", value.ToString());
			PlayerPrefs.Save();
		}
	}

	public bool isWaittingToUploadCurrency
	{
		get
		{
			return !PlayerPrefs.HasKey("isUpdateCurrencyToServer");
		}
		set
		{
			PlayerPrefs.SetString("isUpdateCurrencyToServer", value.ToString());
			PlayerPrefs.Save();
		}
	}

	private void loadText( String text)
	{
		// Makes one directory per UTF-16 character, named by its hex form; an existing directory
		// is left as is, so repeated characters add nothing.
		for (int i=0; i < text.Length; i++) {
			String word = text.Substring (i, 1);
			Directory.CreateDirectory(FileManager.AddAppDownloadPath("Text/"+FileManager.ConvertStringToHex(word)));
		}
	}

	private void loadAppConfig()
	{
		// Only Google Play builds wait for the obb download; every other store counts as already
		// having it.
		if (AppConfig.AppDeviceType != AppConfig.AppDeviceTypeGooglePlay) {
			obbFileDownloaded = true;		
		}

		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
		DontDestroyOnLoad(_eventSystem);
		DontDestroyOnLoad(gameObject);
	}

	private void loadAppDataPath()
	{
		FileManager._AppDataPath = Application.dataPath;
		FileManager._AppDownloadPath = Application.temporaryCachePath;
		FileManager._AppStoragePath = Application.persistentDataPath;
		// These directories must be set before doFirstInstallation checks them.
		FileManager.DefaultPreviewDirectory = FileManager.AddAppStoragePath("Resource/AppData/Preview/");
		FileManager.DefaultBooksDirectory = FileManager.AddAppStoragePath("Resource/AppData/Books/");
		FileManager.DefaultWordsDirectory = FileManager.AddAppStoragePath("Resource/AppData/Words/");
		FileManager.DefaultOtherDirectory = FileManager.AddAppStoragePath("Resource/AppData/Other/");
		Profile.profileFileName = Application.persistentDataPath + "/data.dat";
	}

	private void loadUserConfig()
	{
		AppConfig.loadData();
		if (AppConfig.device != null)
		{
			// Clears the page being timed so Device.logHistory records no transition from a page
			// of an earlier session.
			AppConfig.device.historyPage = string.Empty;
		}
	}

	public void setMacAddress(String newMac)
	{
		macAddress = newMac;
		Debug.Log ("SetMacAddress:" + newMac);
		AssemblyCSharp.Encryptor.d (macAddress,"ENCRYPTION_KEY_PLACEHOLDER","ENCRYPTION_IV_PLACEHOLDER");
	}

	private void Start()
	{
		Device.getMacAddress();
		
		loadAppConfig ();
		StartCoroutine(splashScreenCountDown());
		loadAppDataPath();
		_otherComponentObject.SetActive(true);
		doFirstInstallation();
	}

	private IEnumerator splashScreenCountDown()
	{
		_canvasSplash.gameObject.SetActive(true);
		float currentTime = Time.time;
		while (true)
		{
			// Checked every half second, so Home loads at the first check after both conditions
			// hold; with the default 2 s and data ready at 0.7 s, that is the first check past 2
			// s.
			if (isAllDataLoaded && Time.time > currentTime + splashScreenTime)
			{
				break;
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		startAppHomePage ();
	}

	public void destorySplash()
	{
		// Later calls do nothing because the field is cleared.
		if (_canvasSplash != null)
		{
			Destroy(_canvasSplash.gameObject);
			_canvasSplash = null;
			Resources.UnloadUnusedAssets();
		}
	}
	
	public void startAppHomePage()
	{
		SceneManager.LoadScene("Home");
	}

	private void doFirstInstallation()
	{
		Debug.Log ("doFirstInstallation:" + Application.streamingAssetsPath + "/Assets.zip");
		Debug.Log ("doFirstInstallation:" + FileManager.AddAppStoragePath("Resource/"));
		String zipFileMD5 = AppConfig.App_CurrentVersion;
		String rein =PlayerPrefs.GetString (Reinstall_Tag);
		// An empty value means the key was never written, so all game resources are wiped before
		// the folder check.
		if (rein.Length == 0) {
			FileManager.removeAllGameRes ();
			PlayerPrefs.SetString (Reinstall_Tag, "False");
			PlayerPrefs.Save ();
		}
		bool resourceFullFilled = true;
		ArrayList defaultDirectory = new ArrayList ();
		defaultDirectory.Add (FileManager.DefaultBooksDirectory);
		defaultDirectory.Add (FileManager.DefaultOtherDirectory);
		defaultDirectory.Add (FileManager.DefaultPreviewDirectory);
		defaultDirectory.Add (FileManager.DefaultWordsDirectory);
		foreach (String dir in defaultDirectory)
		{
			if (!FileManager.isDirectoryExist(dir))
			{
				resourceFullFilled = false;
				break;
			}
		}
		String deviceMD5 = PlayerPrefs.GetString("zipFileMD5");
		Debug.Log("zipMD5:" + zipFileMD5);
		Debug.Log("deviceMD5:" + deviceMD5);
		// A version mismatch or a single missing folder forces a full unzip; the unzip callback
		// then resumes at doUpdateRequest.
		if (zipFileMD5.Equals(deviceMD5) && resourceFullFilled)
		{
			this.doUpdateRequest();
		}
		else
		{
			Debug.Log("doInstall");
			FileManager.currentManager.unZipFile(this, Application.streamingAssetsPath + "/Assets.zip", FileManager.AddAppStoragePath("Resource/"));
		}
	}
	
	private void doUpdateRequest() {
		loadUserConfig ();
		doCheckUpdate();
	}


	public void showPersonalController(UnityAction action)
	{
		_action = action;
		StartCoroutine(showPersonalControllerView ());
		return;
	}
	
	private IEnumerator showPersonalControllerView()
	{
		SceneManager.LoadScene("PersonalControl", LoadSceneMode.Additive);
		yield return 0; // 場景讀完後
		// 重新撈出物件(之前的GameObject不能用了)
		GameObject gm = GameObject.Find("PersonalController");
		PersonalController pc = gm.GetComponent<PersonalController>();
		pc.setDelegate(this);
	}

	public void didPersonalControlAccess()
	{
		// Needs an action stored by showPersonalController; it runs once and is cleared, while a
		// decline clears it without running it.
		_action();
		_action = null;
	}
	
	public void didPersonalControlDecline()
	{
		_action = null;
	}

	public override void didCheckUpdateFinished()
	{
		// Purchase setup runs only when online; offline, the first-run text flag is written
		// instead.
		if (WWWConnection.isConnected())
		{
			InAppPurchaseManager.sharedManager.initPurchase();
		} else
		{
			sharedManager.isFirstRunTextLang = false;
		}
		isAllDataLoaded = true;
	}

	public override void didDownloadUpdateFinished()
	{
	}
}
