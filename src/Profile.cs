/*
 * Holds one player profile (settings, star and diamond totals, play time, mission record and play
 * history) plus a static list of all profiles. That list is saved to a local binary file and kept
 * in step with a remote service. loadSave must run first, after profileFileName is set, to fill
 * the list and pick selectedProfile. Adding or removing a profile saves locally, then asyncProfile
 * posts new profiles, edits or deletions over Connection. Replies reach didConnectionSuccess by
 * request code, which stores the server key, clears flags or merges downloaded history into the
 * counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class Profile : ConnectionDelegate
{
	private string _profileName;
	public ProfileConfig profileConfig;
	public int star;
	public int diamand;
	public int playTime;
	public DateTime createDate;
	public bool isDeleted;
	/// <summary>
	/// Created on demand by the property below, so readers never get null.
	/// </summary>
	MissionRecordInfo _missionRecordInfo;
	/// <summary>
	/// True once the server has issued profileKey; until then the profile is posted as new and its
	/// history entries stay unsent.
	/// </summary>
	public bool isSavedToServer;
	public int profileKey;
	/// <summary>
	/// Set when an existing profile is re-added or removed; cleared only when the server confirms
	/// the edit.
	/// </summary>
	public bool isProfileUpdated;
	/// <summary>
	/// Set for profiles loaded from the server until their history reply has been merged.
	/// </summary>
	public bool isWaitDownloadHistory;
	public bool isTempProfile = false;

	public static readonly int REQUEST_UPLOAD_PROFILE = 1;
	public static readonly int REQUEST_UPDATE_PROFILE = 2;
	public static readonly int REQUEST_GET_HISTORY = 3;
	public static readonly int REQUEST_GET_PROFILE = 4;

	private static readonly string ALERT_GET_PROFILE = "GetProfileAlertTag";
	private static float waitForRetrySecond = 5f;

	public static Profile selectedProfile = null;
	public static string profileFileName;

	private static List<Profile> profileList;
	private static List<Profile> profileListDeleted;
	
	public List<ProfileHistory> profileHistoryArray = null;

	public static List<Profile> profiles {
		get {
			return profileList;
		}
	}
	
	public string profileName {
		get {
			// An empty name marks a temporary profile, shown under a localized display name while
			// _profileName stays empty.
			if(isTempProfile) {
				return TextLocalized.getText("STRING_APP_StartUp_Temp_Profile_DisplayName");
			}
			return _profileName;
		}
		set {
			isTempProfile = value.Length == 0;
			if(value.Length >= 0){
				_profileName = value;
			}
		}
	}
	
	public MissionRecordInfo missionRecordInfo {
		get {
			if(_missionRecordInfo == null){
				_missionRecordInfo = new MissionRecordInfo();
			}
			return _missionRecordInfo;
		}
		set{
			_missionRecordInfo = value;
		}
	}

	public Profile ()
	{
		profileConfig = new ProfileConfig();
		missionRecordInfo = new MissionRecordInfo();
		createDate = DateTime.Now;
	}

	public void copyBasicInformation(Profile profile){
		profileConfig = new ProfileConfig(profile.profileConfig);
	}

	/// <summary>
	/// Reuses the open alert with the given tag if there is one, otherwise shows a new downloading
	/// alert. The returned tag lets the caller close whichever alert was used. The reply goes to
	/// _delegate, not to a profile.
	/// </summary>
	public static string loadPreviousProfile(ConnectionDelegate _delegate, string alert) {
		Dictionary<string,string> postData = new Dictionary<string, string>();
		postData.Add("action", "GProfile");

		string alertTag = string.Empty;
		if(alert.Length>0) {
			AlertController alertController = AlertController.getAlert(alert);
			if(alertController!=null) {
				alertTag = alert;
			}
		}
		
		if(alertTag.Length == 0) {
			alertTag = AlertController.showAlert(null,ALERT_GET_PROFILE,
			                          TextLocalized.getText("STRING_Profile_Downloading_Hint"),
			                          TextLocalized.getText("STRING_Profile_Downloading_Profile"),
			                          true,true,TextLocalized.getText("STRING_Profile_Complete"),string.Empty);
		}
		Connection.POST(REQUEST_GET_PROFILE, _delegate, "MemberProfile.asp", postData, true);
		return alertTag;
	}
	
	/// <summary>
	/// Replaces the whole local list with the server's profiles and clears the selection. Each is
	/// marked saved and waiting for history, so the asyncProfile run inside addProfile posts
	/// nothing for it: it has a key and no pending edit. A missing key in profileData throws.
	/// </summary>
	public static bool addPreviousProfile(List<object> profilesData) {
		Profile.profileList = new List<Profile>();
		Profile.selectedProfile = null;
		
		if(profilesData != null) {
			foreach (Dictionary<string,object> profileData in profilesData) {
				Profile profile = new Profile();
				int profileKey = int.Parse (profileData["ProfileKey"].ToString());
				int totalTime = int.Parse (profileData["TotalTime"].ToString());
				string name = profileData["Name"].ToString();
				string configString = profileData["Config"].ToString();
				string createDateString = profileData["CreateDate"].ToString();

				profile.profileKey = profileKey;
				profile.playTime = totalTime;
				profile.profileName = name;
				profile.profileConfig = ProfileConfig.fromString(configString);
				profile.isWaitDownloadHistory = true;
				profile.isSavedToServer = true;
				
				DateTime createDate;
				// An unparsable date leaves DateTime.MinValue.
				DateTime.TryParse(createDateString, out createDate);
				profile.createDate = createDate;

				Profile.addProfile(profile);
			}		
		}
		
		Profile.save ();
		return true;
	}
	
	public static void loadPreviousProfilesHistory() {
		foreach (Profile profile in Profile.profiles) {
			if(profile.isWaitDownloadHistory) {
				profile.loadPreviousProfileHistory();
			}
		}
	}
	
	public void loadPreviousProfileHistory() {
		Dictionary<string,string> postData = new Dictionary<string, string>();
		postData.Add("action", "GHistory");
		postData.Add("ProfileKey", this.profileKey.ToString());
		Connection.POST(REQUEST_GET_HISTORY, this, "MemberProfileHistory.asp", postData,true);
	}
	
	// Sync methods
	private void uploadProfile() {
		// With no server key the whole profile is posted as new, and the reply's key is stored in
		// didConnectionSuccess. A profile that already has a key is sent again only when it has
		// pending edits.
		if(!isSavedToServer) {
			Dictionary<string,string> postData = new Dictionary<string, string>();
			postData.Add("action", "AProfile");
			postData.Add("Name", profileName);
			postData.Add("Config", profileConfig.toServerString());
			postData.Add("Star", star.ToString());
			postData.Add("Diamand", diamand.ToString());
			postData.Add("TotalTime", playTime.ToString());
			// MaxLevel carries the mission record string built by MissionRecordInfo.ToString.
			postData.Add("MaxLevel", missionRecordInfo.ToString());
			postData.Add("CreateDate", Connection.ConvertDateTime(createDate));

			Connection.POST(REQUEST_UPLOAD_PROFILE, this, "MemberProfile.asp", postData,true);
		}
		else if(isProfileUpdated) {
			updateProfile();
		}
	}
	
	private void updateProfile() {
		// Sends the full profile under its key, including the deletion flag that removeProfile
		// sets.
		if(isProfileUpdated == true && isSavedToServer == true) {
			Dictionary<string,string> postData = new Dictionary<string, string>();
			postData.Add("action", "EProfile");
			postData.Add("ProfileKey", profileKey.ToString());
			postData.Add("Name", profileName.ToString());
			postData.Add("Config", profileConfig.toServerString());
			postData.Add("Star", star.ToString());
			postData.Add("Diamand", diamand.ToString());
			postData.Add("TotalTime", playTime.ToString());
			postData.Add("MaxLevel", missionRecordInfo.ToString());
			postData.Add("IsDeleted", isDeleted ? "1" : "0");

			Connection.POST(REQUEST_UPDATE_PROFILE, this, "MemberProfile.asp", postData,true);
		}
	}
	
	public void didConnectionSuccess (int requestCode, Dictionary<string,object> result, Dictionary<string,string> header)
	{
		// Each reply must carry result.code; 0 means success for every handled request.
		Dictionary<string,object> dict = result["result"] as Dictionary<string,object>;
		int resCode = int.Parse (dict["code"].ToString());
		if(requestCode == Profile.REQUEST_UPLOAD_PROFILE) {
			if(resCode == 0) {
				int resProfileKey = int.Parse(dict["profileKey"].ToString());
				this.profileKey = resProfileKey;
				this.isSavedToServer = true;
				save();
			}
		}
		else if(requestCode == Profile.REQUEST_UPDATE_PROFILE) {
			if(resCode == 0) {
				this.isProfileUpdated = false;
				// Drops the profile from the pending-deletion list; a profile that was only edited
				// is not in that list, so nothing changes.
				Profile.removed(this);
			}
		}
		else if(requestCode == Profile.REQUEST_GET_HISTORY && resCode == 0 && this.isWaitDownloadHistory == true) {
			bool hasData = dict["hasData"].ToString().Equals("1");
			if(hasData) {
				object historyObj = dict["historyData"];
				if(historyObj!=null) {
					List<object> historyDictArray = (List<object>)historyObj;
					foreach (Dictionary<string,object> historyData in historyDictArray) {
						string bookID = historyData["Mission"].ToString();
						string levelText = historyData["MissingLevel"].ToString();
						int missionSource = int.Parse(historyData["MissionSource"].ToString());
						int playTime = int.Parse(historyData["PlayTime"].ToString());
						string competeDateString = historyData["CompateDate"].ToString();
						
						DateTime competeDate;
						DateTime.TryParse(competeDateString, out competeDate);
						
						ProfileHistory history = this.createHistory(bookID, levelText, playTime, competeDate, missionSource);
						// Marked sent before addHistory, whose uploadHistory would otherwise post
						// the downloaded entry back to the server.
						history.isSentToServer = true;
						this.addHistory(history);
						
						// The level text decides the reward. A text containing Quiz records the
						// quiz and adds MissionSource stars (3 adds 3), one containing Test adds a
						// diamond, and any other adds one star.
						if(levelText.Contains("Quiz")) {
							missionRecordInfo.completeQuizWithBookID(bookID,levelText,missionSource);
							this.star += missionSource;
						}
						else if(levelText.Contains("Test")) {
							this.diamand += 1;
						}
						else {
							this.star += 1;
						}
					}
				}
			}
			this.isWaitDownloadHistory = false;
			Profile.save();
		}
	}
	
	public void didConnectionFail (int requestCode, Dictionary<string,string> header)
	{
		if(requestCode == Profile.REQUEST_GET_HISTORY) {
			// A failed history request is sent again after a wait, not at once.
			AppManager.sharedManager.StartCoroutine(this.retryProfileHistory(waitForRetrySecond));
		}
	}

	/// <summary>
	/// Runs on AppManager's coroutine host; each failure schedules another attempt after
	/// waitForRetrySecond, 5 seconds.
	/// </summary>
	private IEnumerator retryProfileHistory(float second)
	{
		yield return new WaitForSeconds(second);
		this.loadPreviousProfileHistory();
	}
	
	public void didConnectionUpdate (float progress)
	{
	}

	/// <summary>
	/// Does nothing until the user has registered. Deleted profiles stay in profileListDeleted
	/// until the server confirms, so each call posts their deletion again.
	/// </summary>
	public static void asyncProfile()
	{
		if(AppConfig.userConfig.hasRegistered){
			foreach(Profile profile in Profile.profileList) {
				profile.uploadProfile();
			}
			if(Profile.profileListDeleted != null) {
				foreach(Profile profile in Profile.profileListDeleted) {
					if(profile.isSavedToServer) {
						profile.uploadProfile();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A new profile is marked not deleted, appended and saved; re-adding one already in the list
	/// only flags it as edited. A sync follows either way.
	/// </summary>
	public static void addProfile(Profile profile)
	{
		if(Profile.profileList.Contains(profile) == false){
			profile.isDeleted = false;
			Profile.profileList.Add(profile);
			save();
		}
		else{
			profile.isProfileUpdated = true;
		}
		Profile.asyncProfile();
	}
	
	/// <summary>
	/// Only profiles known to the server are kept for a deletion request; a local-only profile just
	/// disappears. Sync runs even when the profile was not in the list.
	/// </summary>
	public static void removeProfile(Profile profile)
	{
		if(Profile.profileList.Contains(profile) == true) {
			profile.isDeleted = true;
			profile.isProfileUpdated = true;
			Profile.profileList.Remove(profile);
			if(profile.isSavedToServer) {
				if(Profile.profileListDeleted == null) {
					Profile.profileListDeleted = new List<Profile>();
				}
				Profile.profileListDeleted.Add(profile);
			}
			save();
		}
		Profile.asyncProfile();
	}
	
	private static void removed(Profile profile)
	{
		if(Profile.profileListDeleted == null) {
			Profile.profileListDeleted = new List<Profile>();
		}
		if(Profile.profileListDeleted.Contains(profile) == true) {
			Profile.profileListDeleted.Remove(profile);
			save();
		}
	}
	
	public static int count {
		get {
			// Counts entries not marked deleted.
			int c = 0;
			foreach (Profile item in profileList)
			{
				if(!item.isDeleted)
				{
					++c;
				}
			}
			return c;
		}
	}
	
#region Data Save Methods
	/// <summary>
	/// Writes the whole profile list, including each profile's history and mission record, to
	/// profileFileName. Most state changes call this, so it runs often.
	/// </summary>
	public static void save() {
		using (Stream stream = File.OpenWrite(Profile.profileFileName))
		{
			BinaryFormatter formatter = new BinaryFormatter();
			if(profileList == null) {
				profileList = new List<Profile>();
			}
			formatter.Serialize(stream, profileList);
		}
	}
	
	/// <summary>
	/// An unreadable file is logged and skipped, and a missing list becomes an empty one. An empty
	/// list gets a temporary profile and index 0. A negative index becomes 0 when profiles exist,
	/// and an index past the end selects the first profile: with index 3 and two profiles,
	/// profiles[0] is chosen.
	/// </summary>
	public static List<Profile> loadSave() {
		if(File.Exists(Profile.profileFileName) == true) {
			try{
				using (Stream stream = File.OpenRead(Profile.profileFileName))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					profileList = formatter.Deserialize(stream) as List<Profile>;
					
				}
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
		}
		
		if(profileList == null) {
			profileList = new List<Profile>();
		}
		
		if(profileList.Count == 0) {
			Profile tmpProfile = new Profile();
			tmpProfile.isDeleted = false;
			tmpProfile.isTempProfile = true;
			tmpProfile.profileName = string.Empty;
			Profile.addProfile(tmpProfile);
			AppConfig.userConfig.profileIndex = 0;
		}
		
		if(AppConfig.userConfig.profileIndex<0 && Profile.count > 0) {
			AppConfig.userConfig.profileIndex = 0;
		}
		
		if(AppConfig.userConfig.profileIndex>=0) {
			if(Profile.profiles.Count > AppConfig.userConfig.profileIndex) {
				Profile.selectedProfile = Profile.profiles[AppConfig.userConfig.profileIndex];
			}else{
				Profile.selectedProfile = Profile.profiles[0];
			}
		}
		return profileList;
	}
#endregion
	
#region public methods
	/// <summary>
	/// Saves every profile, then tries to upload all unsent entries, not only the new one.
	/// </summary>
	public void addHistory(ProfileHistory profileHistory) {
		if(this.profileHistoryArray==null) {
			this.profileHistoryArray = new List<ProfileHistory>();
		}
		
		this.profileHistoryArray.Add(profileHistory);
		Profile.save();
		this.uploadHistory();
	}
	
	public void uploadHistory() {
		// A profile without a server key keeps its entries unsent; they go up on a later call once
		// the key exists.
		if(this.profileHistoryArray == null || this.isSavedToServer == false) {
			return;
		}
		
		foreach (ProfileHistory history in this.profileHistoryArray) {
			if(history.isSentToServer == false) {
				history.uploadHistory(this.profileKey.ToString());
			}
		}
	}
	
	/// <summary>
	/// Uses 1 as the missionSource.
	/// </summary>
	public ProfileHistory createHistory(string missionID, string text, int playedTime, DateTime createDate) {
		return this.createHistory(missionID,text,playedTime,createDate,1);
	}

	public ProfileHistory createHistory(string missionID, string text, int playedTime, DateTime createDate, int missionSource) {
		ProfileHistory history = new ProfileHistory();
		history.missionID = missionID;
		history.missionText = text;
		history.playedTime = playedTime;
		history.competeDate = createDate;
		history.missionSource = missionSource;
		
		return history;
	}
	
	public void completeMissionLevel(string missionID, string levelText, int playedTime) {
		this.completeMissionLevel(missionID,levelText,playedTime,1);
	}

	/// <summary>
	/// Finds the first level of the book whose text matches. A Test level adds addCount diamonds
	/// and any other adds addCount stars. Play time, a history entry and the level's index as
	/// completed are then recorded together. Returns without change if the book's level info is not
	/// downloaded or no text matches.
	/// </summary>
	public void completeMissionLevel(string missionID, string levelText, int playedTime, int addCount) {
		BookInfo book = GameManager.currentManager.getBook(missionID);
		if(book.isDownloadedAdvancedInfo == false) {
			return;
		}

		for(int i=0;i<book.advancedInfo.levels.Count;++i) {
			if(book.advancedInfo.levels[i].text.Equals(levelText)) {
				int levelType = book.advancedInfo.levels[i].type;
				if(levelType == LevelType.Test) {
					this.diamand += addCount;
				}
				else {
					this.star += addCount;
				}
				this.playTime += playedTime;
				this.addHistory(this.createHistory(missionID,levelText,playedTime,DateTime.Now,addCount));
				this.missionRecordInfo.setCompletedLastLevelIndex(missionID,i);
				Profile.save();
				break;
			}
		}
	}
#endregion
}
