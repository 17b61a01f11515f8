/*
 * Keeps per-mission progress for one profile: the highest completed level index, the level the
 * player stays on, and the stars earned per quiz. Each is a string-keyed dictionary held in the
 * StorageData slot named by its tag. Every reader and writer first swaps a null dictionary for an
 * empty one, so callers need no setup. Completed and stay levels round-trip through a
 * "mission,completed,stay|..." string that Profile sends to the server. When no completed level is
 * stored, it is rebuilt from the selected profile's history and the mission book's level list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class MissionRecordInfo : StorageData
{
	private static readonly int TAG_StayLevelDict = 1;
	private static readonly int TAG_CompleteLevelDict = 0;
	private static readonly int TAG_QuizFinishedDict = 3;
	
	public MissionRecordInfo () {
	}
	
	public Dictionary<string,int> completeLevelDict {
		get {
			return this.getData<Dictionary<string,int>>(MissionRecordInfo.TAG_CompleteLevelDict);
		}
		set {
			this.setData(MissionRecordInfo.TAG_CompleteLevelDict,value);
		}
	}

	public Dictionary<string,int> stayLevelDict {
		get {
			return this.getData<Dictionary<string,int>>(MissionRecordInfo.TAG_StayLevelDict);
		}
		set {
			this.setData(MissionRecordInfo.TAG_StayLevelDict,value);
		}
	}
	
	public Dictionary<string,int> quizFinishedDict {
		get {
			return this.getData<Dictionary<string,int>>(MissionRecordInfo.TAG_QuizFinishedDict);
		}
		set {
			this.setData(MissionRecordInfo.TAG_QuizFinishedDict,value);
		}
	}
	
	/// <summary>
	/// Only raises the stored index: with 2 saved, a call with 1 leaves 2 and a call with 4 stores
	/// 4.
	/// </summary>
	public void setCompletedLastLevelIndex(string missionID, int level) {
		if(completeLevelDict == null) {
			completeLevelDict = new Dictionary<string, int>();
		}
	
		if(completeLevelDict.ContainsKey(missionID)) {
			int saved = completeLevelDict[missionID];
			if(saved<level) {
				completeLevelDict[missionID] = level;
			}
		}
		else {
			completeLevelDict.Add(missionID, level);
		}
	}
	
	/// <summary>
	/// Returns -1 when nothing is known. On a miss it maps each level text of the book to its
	/// position, scans the selected profile's history for entries of this mission, and keeps and
	/// caches the largest position found. For example, levels A, B, C and history texts B and A
	/// give 1. Duplicate level texts make the Add throw.
	/// </summary>
	public int completedLevel(string missionID) {
		if(completeLevelDict == null) {
			completeLevelDict = new Dictionary<string, int>();
		}
		
		if(completeLevelDict.ContainsKey(missionID)) {
			return completeLevelDict[missionID];
		}
		else {
			if(GameManager.currentManager.getBook(missionID).isDownloadedAdvancedInfo && Profile.selectedProfile.profileHistoryArray != null) {
				Dictionary<string, int> levelNameDict = new Dictionary<string, int>();
				int levelIndex = 0;
				foreach (BookLevelInfo levelInfo in GameManager.currentManager.getBook(missionID).advancedInfo.levels) {
					levelNameDict.Add(levelInfo.text,levelIndex++);
				}
				// -1 seeds the maximum search and is removed again below, so a mission with no
				// matching history is not cached.
				completeLevelDict.Add(missionID, -1);
				foreach (ProfileHistory profileHistory in Profile.selectedProfile.profileHistoryArray) {
					if(profileHistory.missionID.Equals(missionID)) {
						if(levelNameDict.ContainsKey(profileHistory.missionText)) {
							int currentCompletedLevel = levelNameDict[profileHistory.missionText];
							if(currentCompletedLevel > completeLevelDict[missionID]) {
								completeLevelDict[missionID] = currentCompletedLevel;
							}
						}
					}
				}
				if(completeLevelDict[missionID] == -1) {
					completeLevelDict.Remove(missionID);
					return -1;
				}
				else {
					return completeLevelDict[missionID];
				}
			}
			else {
				return -1;
			}
		}
	}
	
	public void setStay(string missionID, int level) {
		if(stayLevelDict == null) {
			stayLevelDict = new Dictionary<string, int>();
		}
		
		if(stayLevelDict.ContainsKey(missionID)) {
			stayLevelDict[missionID] = level;
		}
		else {
			stayLevelDict.Add(missionID, level);
		}
	}
	
	public int stayLevel(string missionID) {
		if(stayLevelDict == null) {
			stayLevelDict = new Dictionary<string, int>();
		}
		
		if(stayLevelDict.ContainsKey(missionID)) {
			return stayLevelDict[missionID];
		}
		return -1;
	}
	
	public override string ToString() {
		if(completeLevelDict == null) {
			completeLevelDict = new Dictionary<string, int>();
		}
		
		string str = string.Empty;
		foreach(KeyValuePair<string,int> keyValue in completeLevelDict) {
			if(str.Length>0) {
				str += "|";
			}
			// Produces e.g. "M1,3,2|M2,0,-1"; the stay part is -1 for a mission with no stay
			// entry.
			str += keyValue.Key + "," + keyValue.Value + "," + this.stayLevel(keyValue.Key);
		}
		return str;
	}
	
	/// <summary>
	/// Reverses ToString. An entry with only two fields uses its completed level as its stay level,
	/// and entries with fewer fields are skipped. A non-numeric field makes int.Parse throw, and an
	/// empty string yields an empty record.
	/// </summary>
	public static MissionRecordInfo ToMissionRecrodInfo(string str) {
		MissionRecordInfo info = new MissionRecordInfo();
		string[] values = str.Split('|');
		foreach (string subString in values) {
			string[] keyValue = subString.Split(',');
			if(keyValue.Length>1) {
				string key = keyValue[0];
				int value = int.Parse(keyValue[1]);
				int stayLevel = keyValue.Length > 2 ? int.Parse(keyValue[2]) : int.Parse(keyValue[1]);
				info.setCompletedLastLevelIndex(key,value);
				info.setStay(key,stayLevel);
			}
		}
		return info;
	}
	
	public void completeQuizWithBookID(string bookID, string quizName, int finishedStar) {
		if(this.quizFinishedDict == null) {
			this.quizFinishedDict = new Dictionary<string, int>();
		}
		
		// Book and quiz name are joined with "|", so B1 and Q2 give "B1|Q2"; a repeat overwrites
		// the star count, and every profile is saved afterwards.
		string key = bookID + "|" + quizName;
		if(this.quizFinishedDict.ContainsKey(key)) {
			this.quizFinishedDict[key] = finishedStar;
		}
		else {
			this.quizFinishedDict.Add(key, finishedStar);
		}
		Profile.save();
	}
	
	public int getQuizFinisedID(string bookID, string quizName) {
		if(this.quizFinishedDict == null) {
			this.quizFinishedDict = new Dictionary<string, int>();
		}
		
		string key = bookID + "|" + quizName;
		if(this.quizFinishedDict.ContainsKey(key)) {
			return this.quizFinishedDict[key];
		}
		// 0 stands for a quiz with no recorded result.
		return 0;
	}
}
