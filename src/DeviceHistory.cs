/*
 * One queued page-visit record, running from the page entered to the page that followed, with
 * enter and exit times. createHistory stamps it with the shared device's GUID, and toDict gives
 * the fields Device posts.
 */
using System;
using System.Collections.Generic;

[Serializable]
internal class DeviceHistory
{
	private string _pageStart;

	private string _pageNext;

	private DateTime _timeEnter;

	private DateTime _timeExit;

	private bool _isCloseApp;

	private string _appConfig;

	private string GUID;

	private string GUIDVersion;

	public bool isReady;

	/// <summary>
	/// Creation goes through createHistory, and a new record starts unready.
	/// </summary>
	private DeviceHistory()
	{
		this.isReady = false;
	}

	public void updateGUID(string GUID, string GUIDVersion)
	{
		// Only a non-empty GUID and version mark the record ready for Device to upload; empty ones
		// change nothing.
		if (GUID.Length > 0 && GUIDVersion.Length > 0)
		{
			this.GUID = GUID;
			this.GUIDVersion = GUIDVersion;
			this.isReady = true;
		}
	}

	public Dictionary<string, string> toDict()
	{
		return new Dictionary<string, string>
		{
			{
				"PageStart",
				this._pageStart
			},
			{
				"PageNext",
				this._pageNext
			},
			{
				"TimeEnter",
				this._timeEnter.ToString(AppConfig.App_DateTimeFormat)
			},
			{
				"TimeExit",
				this._timeExit.ToString(AppConfig.App_DateTimeFormat)
			},
			{
				"IsCloseApp",
				this._isCloseApp ? "1" : "0"
			},
			{
				"AppConfig",
				this._appConfig
			},
			{
				"GUID",
				this.GUID
			},
			{
				"GUIDVersion",
				this.GUIDVersion
			}
		};
	}

	/// <summary>
	/// Device.logHistory passes false for isCloseApp.
	/// </summary>
	public static DeviceHistory createHistory(string pageStart, string pageNext, DateTime timeEnter, DateTime timeExit, bool isCloseApp, string _configString)
	{
		DeviceHistory deviceHistory = new DeviceHistory
		{
			_pageStart = pageStart, 
			_pageNext = pageNext, 
			_timeEnter = timeEnter, 
			_timeExit = timeExit, 
			_isCloseApp = isCloseApp, 
			_appConfig = _configString
		};
		Device device = AppConfig.device;
		deviceHistory.updateGUID(device.GUID, device.GUIDVersion);
		return deviceHistory;
	}
}
