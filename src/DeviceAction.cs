/*
 * One queued analytics action: createAction fills it and stamps it with the shared device's GUID.
 * toDict gives the fields Device posts, with the date formatted by AppConfig.App_DateTimeFormat.
 */
using System;
using System.Collections.Generic;

[Serializable]
internal class DeviceAction
{
	private string _action;

	private string _type;

	private DateTime _actionDate;

	private string _reference;

	private string _appConfig;

	private string GUID;

	private string GUIDVersion;

	public bool isReady;

	/// <summary>
	/// The private constructor leaves creation to createAction, and entries start not ready.
	/// </summary>
	private DeviceAction()
	{
		this.isReady = false;
	}

	public void updateGUID(string GUID, string GUIDVersion)
	{
		// Both values must be non-empty; otherwise the entry stays unready and keeps its old
		// values, so Device holds it back from upload.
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
				"Action",
				this._action
			},
			{
				"Type",
				this._type
			},
			{
				"Date",
				this._actionDate.ToString(AppConfig.App_DateTimeFormat)
			},
			{
				"Reference",
				this._reference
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

	public static DeviceAction createAction(string action, string type, string reference, DateTime actionDate, string _configString)
	{
		DeviceAction deviceAction = new DeviceAction
		{
			_action = action, 
			_type = type, 
			_reference = reference, 
			_actionDate = actionDate, 
			_appConfig = _configString
		};
		Device device = AppConfig.device;
		deviceAction.updateGUID(device.GUID, device.GUIDVersion);
		return deviceAction;
	}
}
