/*
 * Device holds device details, a server-issued GUID and two persisted queues of analytics entries:
 * actions and page-history records. It posts them through Connection with itself as the callback.
 * getGUID registers the device; on success the GUID is saved, queued entries lacking it are
 * stamped, and uploading resumes. uploadLogging sends only the head of each queue, only once that
 * entry carries a GUID, and keeps at most one post in flight per queue. A code 0 reply removes the
 * entry and sends the next, while a PlayerPrefs key limits currency posts to one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Device : ConnectionDelegate
{
	/// <summary>
	/// Request codes passed to Connection.POST and used to route replies.
	/// </summary>
	private static readonly int REQUEST_GETGUID = 0;
	private static readonly int REQUEST_LOGHistory = 1;
	private static readonly int REQUEST_LOGACTION = 2;
	private static readonly int REQUEST_Currency = 3;
	public string deviceUID;
	/// <summary>
	/// Page names that end the current visit instead of starting a new one.
	/// </summary>
	private static readonly string HISTORY_CLOSEAPP = "CloseApp";
	private static readonly string HISTORY_CRASHAPP = "CrashApp";

	public string deviceType;

	public string deviceVersion;

	public string deviceModel;

	public string deviceScreenRes;

	public string deviceVecdorID;

	public string deviceAdvertisingID;

	public string deviceLocation;

	public string deviceNotificationToken;

	public string GUID;

	public string GUIDVersion;

	public bool GUIDReady;

	private string currency_Cache;

	private List<DeviceAction> actionArray;

	private List<DeviceHistory> historyArray;

	public string historyPage;

	public DateTime historyTime;

	/// <summary>
	/// In-flight markers are not serialized, so after a reload the head entries are sent again.
	/// </summary>
	[NonSerialized]
	private DeviceAction uploadingAction;

	[NonSerialized]
	private DeviceHistory uploadingHistory;

	/// <summary>
	/// Copied into every new action and history entry.
	/// </summary>
	private string _configString = "Testing";

	public Device()
	{
		this.GUID = string.Empty;
		this.GUIDVersion = string.Empty;
		this.GUIDReady = false;
		this.renewDeviceInformation();
		// Any constructed Device, including the temporary one in checkRenew, releases a currency
		// lock left in PlayerPrefs.
		if (PlayerPrefs.HasKey("isPostingCurrency"))
		{
			PlayerPrefs.DeleteKey("isPostingCurrency");
		}
	}

	/// <summary>
	/// Builds a fresh Device and returns true when its OS string or graphics vendor ID differs from
	/// the stored values.
	/// </summary>
	public bool checkRenew()
	{
		Device device = new Device();
		if (!device.deviceVersion.Equals(this.deviceVersion))
		{
			return true;
		}
		if (!device.deviceVecdorID.Equals(this.deviceVecdorID))
		{
			return true;
		}
		return false;
	}

	public void renewDeviceInformation()
	{
		this.deviceUID = SystemInfo.deviceUniqueIdentifier;
		this.deviceType = SystemInfo.deviceType.ToString();
		this.deviceVersion = SystemInfo.operatingSystem.ToString();
		this.deviceModel = SystemInfo.deviceModel;
		this.deviceScreenRes = Screen.width + ":" + Screen.height;
		this.deviceVecdorID = SystemInfo.graphicsDeviceVendorID.ToString();
		this.deviceAdvertisingID = string.Empty;
		this.deviceLocation = Application.systemLanguage.ToString();
		this.deviceNotificationToken = string.Empty;
		this.loadDeviceToken();
	}

	public void loadDeviceToken()
	{
	}

	public void getGUID()
	{
		Dictionary<string, string> postData = new Dictionary<string, string>
		{
			{
				"DeviceID",
				this.deviceUID
			},
			{
				"Type",
				this.deviceType
			},
			{
				"Version",
				this.deviceVersion
			},
			{
				"Model",
				this.deviceModel
			},
			{
				"ScreenRes",
				this.deviceScreenRes
			},
			{
				"DeviceVecdorUID",
				this.deviceVecdorID
			},
			{
				"Location",
				this.deviceLocation
			},
			{
				"Token",
				this.deviceNotificationToken
			}
		};

		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung)
		{
			postData.Add("AppStore", "Samsung");
		}
		else
		{
			if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay)
			{
				postData.Add("AppStore", "Google");
			}
			else
			{
				postData.Add("AppStore", "Apple");			
			}
		}

		Connection.POST(Device.REQUEST_GETGUID, this, "Device.asp", postData);
	}

	/// <summary>
	/// The isPostingCurrency key acts as a lock that holds the pending currency; while it exists,
	/// further calls are dropped.
	/// </summary>
	public void postCurrency(string currency)
	{
		if (PlayerPrefs.HasKey("isPostingCurrency"))
		{
			return;
		}
		PlayerPrefs.SetString("isPostingCurrency", currency);
		Dictionary<string, string> postData = new Dictionary<string, string>
		{
			{
				"DeviceID",
				SystemInfo.deviceUniqueIdentifier
			},
			{
				"Currency",
				currency
			},
			{
				"DeviceOS",
				"Android"
			}
		};
		Connection.POST(Device.REQUEST_Currency, this, "DeviceCurrency.asp", postData);
	}

	public void didConnectionSuccess(int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
	{
		// Expects a result entry holding a dictionary with a numeric code; every branch reads that
		// code.
		Dictionary<string, object> jsonResult = result["result"] as Dictionary<string, object>;
		int code = int.Parse(jsonResult["code"].ToString());
		if (requestCode == Device.REQUEST_GETGUID)
		{
			if (code == 0)
			{
				this.GUID = jsonResult["GUID"].ToString();
				this.GUIDVersion = jsonResult["GUIDVersion"].ToString();
				this.GUIDReady = true;
				AppConfig.saveData();
				Device.GUIDUpdated(this.GUID, this.GUIDVersion);
				this.uploadLogging();
			}
		}
		else
		{
			if (requestCode == Device.REQUEST_LOGACTION)
			{
				if (code == 0)
				{
					// On code 0 the acknowledged head is removed and saved, and the next entry is
					// sent. Any other code frees the slot but leaves the entry queued until
					// uploadLogging runs again.
					this.actionArray.Remove(this.uploadingAction);
					this.uploadingAction = null;
					AppConfig.saveData();
					this.uploadLogging();
				}
				else
				{
					this.uploadingAction = null;
				}
			}
			else
			{
				if (requestCode == Device.REQUEST_LOGHistory)
				{
					if (code == 0)
					{
						this.historyArray.Remove(this.uploadingHistory);
						this.uploadingHistory = null;
						AppConfig.saveData();
						this.uploadLogging();
					}
					else
					{
						this.uploadingHistory = null;
					}
				}
				else
				{
					if (requestCode == Device.REQUEST_Currency)
					{
						// Currency uses code 1 for success; any other code releases the lock and
						// posts the same currency again at once.
						if (code == 1)
						{
							PlayerPrefs.DeleteKey("isPostingCurrency");
							// Writing the key makes isWaittingToUploadCurrency read false from now
							// on.
							AppManager.sharedManager.isWaittingToUploadCurrency = false;
						}
						else
						{
							string currency = PlayerPrefs.GetString("isPostingCurrency");
							PlayerPrefs.DeleteKey("isPostingCurrency");
							this.postCurrency(currency);
						}
					}
				}
			}
		}
	}

	public void didConnectionFail(int requestCode, Dictionary<string, string> header)
	{
		// A failed post lets its in-flight entry or lock go, so that it is sent again later.
		if (requestCode == Device.REQUEST_Currency)
		{
			PlayerPrefs.DeleteKey("isPostingCurrency");
		}
		if (requestCode == Device.REQUEST_LOGACTION)
		{
			this.uploadingAction = null;
			AppConfig.saveData();
		}
		if (requestCode == Device.REQUEST_LOGHistory)
		{
			this.uploadingHistory = null;
			AppConfig.saveData();
		}
	}

	public void didConnectionUpdate(float progress)
	{
	}

	/// <summary>
	/// Empties both queues on the shared device, including entries not yet sent.
	/// </summary>
	public static void testClear()
	{
		AppConfig.device.actionArray.Clear();
		AppConfig.device.historyArray.Clear();
	}

	/// <summary>
	/// Stamps only entries still lacking a GUID, and does so on AppConfig.device rather than on the
	/// caller.
	/// </summary>
	private static void GUIDUpdated(string GUID, string GUIDVersion)
	{
		Device device = AppConfig.device;
		if (device.actionArray != null && device.actionArray.Count > 0)
		{
			foreach (DeviceAction action in device.actionArray)
			{
				if (!action.isReady)
				{
					action.updateGUID(GUID, GUIDVersion);
				}
			}
		}
		if (device.historyArray != null && device.historyArray.Count > 0)
		{
			foreach (DeviceHistory history in device.historyArray)
			{
				if (!history.isReady)
				{
					history.updateGUID(GUID, GUIDVersion);
				}
			}
		}
	}

	public static void logAction(string action, string type, string reference)
	{
		Device device = AppConfig.device;
		if (device.actionArray == null)
		{
			device.actionArray = new List<DeviceAction>();
		}
		// The entry is stamped now if a GUID exists; otherwise it waits for GUIDUpdated.
		device.actionArray.Add(DeviceAction.createAction(action, type, reference, DateTime.Now, device._configString));
		AppConfig.saveData();
		device.uploadLogging();
	}

	public static void logHistory(string page)
	{
		Device device = AppConfig.device;
		if (device.historyArray == null)
		{
			device.historyArray = new List<DeviceHistory>();
		}
		string previousPage = device.historyPage;
		DateTime previousTime = device.historyTime;
		// Repeating the current page records nothing and keeps its start time.
		if (page.Equals(previousPage))
		{
			return;
		}
		// Each record spans the previous page to this one: going from Home at 10:00 to Book at
		// 10:05 gives Home, Book, 10:00, 10:05. With no previous page, as after AppManager clears
		// it at startup, nothing is added.
		if (!string.IsNullOrEmpty(previousPage))
		{
			device.historyArray.Add(DeviceHistory.createHistory(previousPage, page, previousTime, DateTime.Now, false, device._configString));
		}
		// CloseApp and CrashApp close the current visit and leave no page open, so the next page
		// starts without a record.
		if (page.Equals(HISTORY_CRASHAPP) || page.Equals(HISTORY_CLOSEAPP))
		{
			device.historyPage = string.Empty;
		}
		else
		{
			device.historyPage = page;
			device.historyTime = DateTime.Now;
		}
		AppConfig.saveData();
		device.uploadLogging();
	}

	public void uploadLogging()
	{
		// Only the head is sent, and only when nothing is in flight. An unstamped head is stamped
		// and retried once the GUID is known; otherwise it waits for getGUID.
		if (this.uploadingAction == null && this.actionArray != null && this.actionArray.Count > 0)
		{
			if (this.actionArray[0].isReady)
			{
				this.uploadingAction = this.actionArray[0];
				Connection.POST(Device.REQUEST_LOGACTION, this, "DeviceAction.asp", this.uploadingAction.toDict());
			}
			else
			{
				if (this.GUIDReady)
				{
					Device.GUIDUpdated(this.GUID, this.GUIDVersion);
					this.uploadLogging();
				}
			}
		}
		if (this.uploadingHistory == null && this.historyArray != null && this.historyArray.Count > 0)
		{
			if (this.historyArray[0].isReady)
			{
				this.uploadingHistory = this.historyArray[0];
				Connection.POST(Device.REQUEST_LOGHistory, this, "DeviceHistory.asp", this.uploadingHistory.toDict());
			}
			else
			{
				if (this.GUIDReady)
				{
					Device.GUIDUpdated(this.GUID, this.GUIDVersion);
					this.uploadLogging();
				}
			}
		}
	}

	public static void getMacAddress(){
		AndroidJavaObject ETWifiInfo;
		AndroidJavaObject currentActivity = null;
		// Runs only while InAppPurchaseManager._iabManager is null. It gets a helper instance from
		// a Java class for the current activity, calls its GetMacAddress, and disposes the Java
		// handles afterwards.
		if (InAppPurchaseManager._iabManager == null) { 
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				 currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
			AndroidJavaClass activ = new AndroidJavaClass("com.EvnoLin.LearnChineseWordss.framework.wifi.ETWifiInfo");
			try{
				if (activ!=null) {
					ETWifiInfo = activ.CallStatic<AndroidJavaObject>("instance",currentActivity);  
					ETWifiInfo.Call("GetMacAddress");
					ETWifiInfo.Dispose();
				}
			}finally{
				if(activ!=null)
					activ.Dispose();
				if(currentActivity!=null)
					currentActivity.Dispose();
			}	
		}
	}

	/// <summary>
	/// Returns the same value that renewDeviceInformation stores in deviceVecdorID.
	/// </summary>
	public static String getDeviceVecdorID(){
		return SystemInfo.graphicsDeviceVendorID.ToString();
	} 
}
