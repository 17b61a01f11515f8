/*
 * Records one finished level or quiz in StorageData slots: mission, level text, play time, date,
 * source count and whether the server has it. Each entry uploads itself and receives the reply as
 * its own connection delegate. A successful upload marks the entry sent and saves all profiles, so
 * Profile.uploadHistory does not post it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProfileHistory : StorageData, ConnectionDelegate
{
	private static readonly int REQUEST_UPLOAD_HISTORY = 1;
	private static readonly int TAG_BookID = 0;
	private static readonly int TAG_Text = 1;
	private static readonly int TAG_Time = 2;
	private static readonly int TAG_CreateDate = 3;
	private static readonly int TAG_IsSentToServer = 4;
	private static readonly int TAG_MissionSource = 5;
	
	public ProfileHistory () {
		this.isSentToServer = false;
	}
	
	public string missionID {
		get {
			return this.getData<string>(ProfileHistory.TAG_BookID);
		}
		set {
			this.setData(ProfileHistory.TAG_BookID, value);
		}
	}
	
	public string missionText {
		get {
			return this.getData<string>(ProfileHistory.TAG_Text);
		}
		set {
			this.setData(ProfileHistory.TAG_Text, value);
		}
	}
	
	public int playedTime {
		get {
			return this.getData<int>(ProfileHistory.TAG_Time);
		}
		set {
			this.setData(ProfileHistory.TAG_Time,value);
		}
	}
	
	public DateTime competeDate {
		get {
			return this.getData<DateTime>(ProfileHistory.TAG_CreateDate);
		}
		set {
			this.setData(ProfileHistory.TAG_CreateDate,value);
		}
	}
	
	public bool isSentToServer {
		get {
			return this.getData<bool>(ProfileHistory.TAG_IsSentToServer);
		}
		set {
			this.setData(ProfileHistory.TAG_IsSentToServer,value);
		}
	}
	
	public int missionSource {
		get {
			return this.getData<int>(ProfileHistory.TAG_MissionSource);
		}
		set {
			this.setData(ProfileHistory.TAG_MissionSource,value);
		}
	}
	
	/// <summary>
	/// profileKey is the owning profile's server key. An entry already marked sent is not posted.
	/// </summary>
	public void uploadHistory(string profileKey) {
		Dictionary<string,string> postData = new Dictionary<string, string>();
		postData.Add("action", "AHistory");
		postData.Add("ProfileKey", profileKey.ToString());
		postData.Add("Mission", this.missionID);
		postData.Add("MissionLevel", this.missionText);
		postData.Add("MissionSource", this.missionSource.ToString());
		postData.Add("PlayTime", this.playedTime.ToString());
		postData.Add("CompateDate", Connection.ConvertDateTime(this.competeDate));
		if(!this.isSentToServer){
			Connection.POST(ProfileHistory.REQUEST_UPLOAD_HISTORY, this, "MemberProfileHistory.asp", postData,true);
		}
	}
	
	public void didConnectionSuccess (int requestCode, Dictionary<string,object> result, Dictionary<string,string> header)
	{
		Dictionary<string,object> dict = result["result"] as Dictionary<string,object>;
		int resCode = int.Parse (dict["code"].ToString());
		if(requestCode == REQUEST_UPLOAD_HISTORY) {
			if(resCode == 0) {
				this.isSentToServer = true;
				Profile.save();
			}
		}
	}
	
	public void didConnectionFail (int requestCode, Dictionary<string,string> header)
	{
		// A failed upload does not resend this entry; it re-requests history for profiles still
		// waiting, and the entry stays unsent for the next Profile.uploadHistory run.
		Profile.loadPreviousProfilesHistory();
	}
	
	public void didConnectionUpdate (float progress)
	{
	}
	
	public override string ToString ()
	{
		// {4} fills Source with missionSource and {3} fills Time with playedTime.
		return string.Format ("Player History({0}):Mission({1}):Level({2}):Soruce({4}):Time({3})",
		                      this.competeDate.ToString(AppConfig.App_DateTimeFormat), this.missionID, this.missionText, this.playedTime, this.missionSource);
	}
}
