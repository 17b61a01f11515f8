/*
 * Holds one book's metadata and loads its files from disk through FileManager. The constructor
 * reads the Word XML into a BasicInfo right away. The Levels XML is parsed into AdvancedInfo only
 * when loadAdvancedInfo is called, and that call also fills the example dictionary that
 * getExampleClip and getExampleStorySprite depend on. The XML loaders and the sprite getters try a
 * language-specific file first and then fall back to a default file. The purchase, completion and
 * missing-word checks read shared state from Purchase, Profile and GameManager, not from the
 * book's files.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class BookInfo 
{
	#region Enum
	public enum BookStatus
	{
		Ready,
		Preparing,
		ComingSoon,
    NoFileData,
	}
	#endregion
	#region Get Set
	public string bookID { get{ return _bookID; } }
	public string bookName { get{ return _bookName; } }
	public BookStatus status { get{ return _status; } }
	public BasicInfo basicInfo { get{ return _basicInfo; } }
	public AdvancedInfo advancedInfo{ get { return _advancedInfo;} }
	/// <summary>
	/// Checks for a directory named after the book ID under the books directory. This is separate
	/// from the private _isDownloadedAdvancedInfo flag, which loadAdvancedInfo sets from the Levels
	/// file in the preview directory.
	/// </summary>
	public bool isDownloadedAdvancedInfo{ get { 
			string path = FileManager.DefaultBooksDirectory + _bookID;
			return FileManager.isDirectoryExist (path); } }
	/// <summary>
	/// A book counts as complete once the profile's completed level reaches the last index of
	/// basicInfo.text. For example, with 5 text entries a completedLevel of 4 or more returns true.
	/// With an empty text list the threshold is -1. Profile.selectedProfile must be set, or this
	/// throws.
	/// </summary>
	public bool isComplete { get {
			int completedLevel = Profile.selectedProfile.missionRecordInfo.completedLevel (bookID);
			bool complete = (completedLevel >= basicInfo.text.Count - 1);
			return complete;
		} }
	/// <summary>
	/// Checks iSKU first and then aSKU, so owning either one counts as purchased.
	/// </summary>
	public bool isPurchased{ get { 
			//ALL Package
			if (Purchase.sharedPurchase().isPurchased(_basicInfo.iSKU)) {
				return true;
			}
			if (Purchase.sharedPurchase().isPurchased(_basicInfo.aSKU)) {
				return true;
			}
			return false;
		}} 
	/// <summary>
	/// A PreviousMission value of "-1" marks a book with no prerequisite, and that is what counts
	/// as a free trial here. If the Word XML has no PreviousMission element, the field is null and
	/// Equals throws NullReferenceException.
	/// </summary>
	public bool hasFreeTrial{ get { return _basicInfo.previousMission.Equals ("-1"); } }
	#endregion
	/// <summary>
	/// Walks the requirement one UTF-16 unit at a time and collects every unit that is not a key in
	/// GameManager's wordDict, keeping order and repeats. For example, requirement "ABC" with only
	/// "B" known returns "AC". An empty requirement returns an empty string.
	/// </summary>
	public string findMissionWord(){
		string missingText = string.Empty;
		for (int i = 0; i < basicInfo.requirement.Length; i++) {
			string single = basicInfo.requirement.Substring (i, 1);
			if (GameManager.currentManager.wordDict.ContainsKey (single) == false) {
				missingText += single;
			}
		}
		return missingText;
	}
	/// <summary>
	/// Static, so it applies to every book. It picks the Word_ and Levels_ file suffix, and a
	/// change only affects loads that run afterwards, because basic info is already read in each
	/// constructor.
	/// </summary>
	public static string loadDataLang = "HK";
	#region BasicData
	/// <summary>
	/// Basic info is loaded inside the constructor, so any XML or parse exception from
	/// loadBasicInfo is thrown from here. _exampleDict stays empty until loadAdvancedInfo runs.
	/// </summary>
	public BookInfo(string newBookID,string newBookName,BookStatus newStatus)
	{
		_bookID = newBookID;
		_status = newStatus;
		_bookName = newBookName;
		_basicInfo = new BasicInfo ();
		loadBasicInfo();
		_advancedInfo = new AdvancedInfo ();
		_exampleDict = new Dictionary<string, string> ();
	}
		
	/// <summary>
	/// Tries Word_&lt;loadDataLang&gt;.xml and falls back to Word_HK.xml when it is absent; with
	/// the default "HK" both paths are the same. Children of the BookWordInfo root are matched by
	/// name, unknown ones are ignored, and a repeated element overwrites the earlier value.
	/// </summary>
	public void loadBasicInfo(){
		string path = FileManager.DefaultPreviewDirectory + _bookID + "/Word_" + loadDataLang + ".xml";
		if (FileManager.isFileExist (path) == false) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Word_HK.xml";
		}
		string xml = FileManager.currentManager.loadTextFileFromPath (path);
		XmlDocument doc = new XmlDocument ();
		doc.LoadXml (xml);
		XmlNodeList parentList = doc.SelectSingleNode ("BookWordInfo").ChildNodes;
		// The foreach casts every child to XmlElement, so a comment or text node directly under
		// the root throws InvalidCastException.
		foreach (XmlElement parentNode in parentList) {
			if (parentNode.Name.Equals ("Text")) {
				// Text is pipe-separated: "a|b|c" gives three entries, and an empty element gives
				// a list holding one empty string.
				string[] textArry = parentNode.InnerText.Split ('|');
				_basicInfo.text = new List<string> (textArry);
			} else if (parentNode.Name.Equals ("Requirement")) {
				_basicInfo.requirement = parentNode.InnerText;
			} else if (parentNode.Name.Equals ("iSKU")) {
				_basicInfo.iSKU = parentNode.InnerText;
			} else if (parentNode.Name.Equals ("aSKU")) {
				_basicInfo.aSKU = parentNode.InnerText;
			} else if (parentNode.Name.Equals ("PreviousMission")) {
				_basicInfo.previousMission = parentNode.InnerText;
			} else if (parentNode.Name.Equals ("Version")) {
				// int.Parse throws FormatException if Version is not an integer.
				_basicInfo.version = int.Parse (parentNode.InnerText);
			}
		}
	}
	#endregion

	#region Text Sprite
	public Sprite getBookMiniMapSprite(){
		string path = FileManager.DefaultPreviewDirectory + _bookID + "/MiniMap.png";
		if (FileManager.isFileExist (path)) {
			return FileManager.currentManager.loadSpriteFromPath (path);
		}
		return null;
	}
	/// <summary>
	/// Uses the _cn or _tw image for those two language codes and the unsuffixed image for any
	/// other code. If that file is missing, the method retries once with TextLanguage_HongKong. The
	/// retry cannot recurse again, so it returns null if that file is missing too.
	/// </summary>
	public Sprite getPurchaseSprite(int textLanguage){
		string path;
		if (textLanguage == ProfileConfig.TextLanguage_China) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Purchase_cn.png";
		} else if (textLanguage == ProfileConfig.TextLanguage_Taiwan) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Purchase_tw.png";
		} else {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Purchase.png";
		}
		if (FileManager.isFileExist (path)) {
			return FileManager.currentManager.loadSpriteFromPath (path);
		} else if(textLanguage != ProfileConfig.TextLanguage_HongKong){
			return getPurchaseSprite (ProfileConfig.TextLanguage_HongKong);
		}
		return null;
	}
	/// <summary>
	/// Same lookup and single fallback as getPurchaseSprite, for the Vocabulary images.
	/// </summary>
	public Sprite getVocabularySprite(int textLanguage){
		string path;
		if (textLanguage == ProfileConfig.TextLanguage_China) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Vocabulary_cn.png";
		} else if (textLanguage == ProfileConfig.TextLanguage_Taiwan) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Vocabulary_tw.png";
		} else {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Vocabulary.png";
		}
		if (FileManager.isFileExist (path)) {
			return FileManager.currentManager.loadSpriteFromPath (path);
		} else if(textLanguage != ProfileConfig.TextLanguage_HongKong){
			return getVocabularySprite (ProfileConfig.TextLanguage_HongKong);
		}
		return null;
	}
	/// <summary>
	/// Same lookup and single fallback as getPurchaseSprite, for the Report images.
	/// </summary>
	public Sprite getReportSprite(int textLanguage){
		string path;
		if (textLanguage == ProfileConfig.TextLanguage_China) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Report_cn.png";
		} else if (textLanguage == ProfileConfig.TextLanguage_Taiwan) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Report_tw.png";
		} else {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Report.png";
		}
		if (FileManager.isFileExist (path)) {
			return FileManager.currentManager.loadSpriteFromPath (path);
		} else if(textLanguage != ProfileConfig.TextLanguage_HongKong){
			return getReportSprite (ProfileConfig.TextLanguage_HongKong);
		}
		return null;
	}
	#endregion
	#region Advanced Data
	/// <summary>
	/// isLoadedAdvancedInfo is set only after a full parse. A missing Levels file therefore leaves
	/// it false, and a later call tries again. Without this guard, repeated calls would append
	/// duplicate curves, levels and stories to the lists.
	/// </summary>
	public void loadAdvancedInfo(){
		if (isLoadedAdvancedInfo) {
			return;
		}
		#region Check File Exist
		string path = FileManager.DefaultPreviewDirectory + _bookID + "/Levels_"+loadDataLang+".xml";
		if (FileManager.isFileExist (path) == false) {
			path = FileManager.DefaultPreviewDirectory + _bookID + "/Levels_HK.xml";
		}
		// When neither Levels file exists, nothing is parsed and the AdvancedInfo lists stay
		// empty.
		_isDownloadedAdvancedInfo = FileManager.isFileExist (path);
		#endregion
		if (_isDownloadedAdvancedInfo) {
			string xml = FileManager.currentManager.loadTextFileFromPath (path);
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (xml);

			XmlNodeList parentList = doc.SelectSingleNode ("LevelInfo").ChildNodes;
			foreach (XmlElement parentNode in parentList) {
				if (parentNode.Name.Equals ("Curve1")) {
					foreach (XmlElement childNode in parentNode.ChildNodes) {
						_advancedInfo.curves1.Add (childNode.InnerText);
					}
				} else if (parentNode.Name.Equals ("Level")) {
					// Each child of Level becomes one BookLevelInfo, filled from its named
					// sub-elements. Type and Style go through int.Parse and throw on non-numeric
					// text.
					foreach (XmlElement childNode in parentNode.ChildNodes) {
						BookLevelInfo _levelInfo = new BookLevelInfo ();
						foreach (XmlElement setInnerNode in childNode.ChildNodes) {
							if (setInnerNode.Name.Equals ("Index")) {
								_levelInfo.index = setInnerNode.InnerText;
							} else if (setInnerNode.Name.Equals ("Type")) {
								_levelInfo.type = int.Parse (setInnerNode.InnerText);
							} else if (setInnerNode.Name.Equals ("Style")) {
								_levelInfo.style = int.Parse (setInnerNode.InnerText);
							} else if (setInnerNode.Name.Equals ("Text")) {
								_levelInfo.text = setInnerNode.InnerText;
							} else if (setInnerNode.Name.Equals ("SameText")) {
								_levelInfo.sametext = setInnerNode.InnerText;
							} else if (setInnerNode.Name.Equals ("Example")) {
								foreach (XmlElement exampleNode in setInnerNode.ChildNodes) {
									_levelInfo.examples.Add (exampleNode.InnerText);
								}
							} else if (setInnerNode.Name.Equals ("Position")) {
								_levelInfo.position = setInnerNode.InnerText;
							}
						}
						// Maps each example word to "<level index>/<position in examples>", the
						// folder name that the example getters use. For example, level "3" with
						// examples [cat, dog] maps dog to "3/1". IndexOf returns the first match,
						// so a word repeated within a level gets its first position. Existing keys
						// are skipped, so the earliest level that lists a word keeps it.
						foreach (string exampleWord in _levelInfo.examples) {
							string key = exampleWord;
							string value = string.Format ("{0}/{1}", _levelInfo.index, _levelInfo.examples.IndexOf (exampleWord));
							if (!_exampleDict.ContainsKey (key)) {
								_exampleDict.Add (key, value);
							}
						}
						_advancedInfo.levels.Add (_levelInfo);
					}
				} else if (parentNode.Name.Equals ("Story")) {
					foreach (XmlElement childNode in parentNode.ChildNodes) {
						_advancedInfo.storys.Add (childNode.InnerText);
					}
				} else if (parentNode.Name.Equals ("Version")) {
					_advancedInfo.version = parentNode.InnerText;
				}
			}
			isLoadedAdvancedInfo = true;
		}
	}
	/// <summary>
	/// Loads FullMap_0.png, FullMap_1.png and so on in order, stopping at the first missing index
	/// or after index 98, so it returns at most 99 sprites. If FullMap_0 is missing, the list is
	/// empty.
	/// </summary>
	public List<Sprite> getFullMap(){
		List<Sprite> result = new List<Sprite> ();
		for (int i = 0; i < 99; i++) {
			string path = FileManager.DefaultPreviewDirectory + _bookID + "/FullMap_" + i + ".png";
			if (FileManager.isFileExist (path) == true) {
				result.Add (FileManager.currentManager.loadSpriteFromPath (path));
			} else {
				break;
			}
		}
		return result;
	}
	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException unless loadAdvancedInfo has run and
	/// listed this example. The language is upper-cased for the file name, so "hk" reads
	/// Audio_HK.mp3. The file comes from the books directory, not the preview directory.
	/// </summary>
	public void getExampleClip(FileManager.AudioDelegate audioDelegate,string tag, string example,string lang){
		lang = lang.ToUpper ();
		string value = _exampleDict [example];
		string path = FileManager.DefaultBooksDirectory + _bookID + "/Example/"+value+"/Audio_"+lang+".mp3";
		FileManager.currentManager.loadAudioClipFromPath (audioDelegate, tag, path);
	}
	/// <summary>
	/// Has the same key requirement as getExampleClip and reads Story_Full.png from the example's
	/// folder.
	/// </summary>
	public Sprite getExampleStorySprite(string example){
		string value = _exampleDict [example];
		string path = FileManager.DefaultBooksDirectory + _bookID + "/Example/"+value+"/Story_Full.png";
		return FileManager.currentManager.loadSpriteFromPath (path);
	}
	#endregion
	/// <summary>
	/// Gives the same per-character result as findMissionWord, but reads the requirement from the
	/// book that GameManager.getBook returns for this ID rather than from this instance.
	/// </summary>
	public string getMissingText(){
		string missingText = string.Empty;
		string requirement = GameManager.currentManager.getBook (bookID).basicInfo.requirement;
		for (int i = 0; i < requirement.Length; i++) {
			string single = requirement.Substring (i, 1);
			if (GameManager.currentManager.wordDict.ContainsKey (single) == false) {
				missingText += single;
			}
		}
		return missingText;
	}
	#region Runing Animaion
	/// <summary>
	/// The returned scene name is built from the ID alone, so book "12" gives
	/// "RunningAnimation_Book_12" whatever happens with the load started through
	/// sceneLoaderDelegate.
	/// </summary>
	public string getRunningAnimation(FileManager.SceneLoaderDelegate sceneLoaderDelegate)
	{
		string path = FileManager.DefaultBooksDirectory + _bookID + "/iAnimation.unity3d";
		FileManager.currentManager.loadSceneFromPath(sceneLoaderDelegate, path);
		return "RunningAnimation_Book_" + _bookID;
	}
	/// <summary>
	/// Builds the same path that getRunningAnimation loaded from.
	/// </summary>
	public void unloadRunningAnimation()
	{
		string path = FileManager.DefaultBooksDirectory + _bookID + "/iAnimation.unity3d";
		FileManager.currentManager.unloadSceneFromPath(path);
	}
	#endregion
	#region Private
	/// <summary>
	/// Public and writable. Setting it back to false lets loadAdvancedInfo parse again, and the new
	/// entries are appended to the existing lists.
	/// </summary>
	public bool isLoadedAdvancedInfo = false;
	string _bookID = null;
	string _bookName = null;
	BookStatus _status;
	BasicInfo _basicInfo;
	AdvancedInfo _advancedInfo;
	bool _isDownloadedAdvancedInfo = false;
	Dictionary<string, string> _exampleDict;
	#endregion
}
public class BasicInfo
{
	#region Get Set
	/// <summary>
	/// Resolves the PreviousMission ID through GameManager; "-1" means no prerequisite and returns
	/// null.
	/// </summary>
	public BookInfo getPreviousMission{ get { 
			if (previousMission.Equals ("-1")) {
				return null;
			}
			return GameManager.currentManager.getBook (previousMission);
		} }
	#endregion
	#region Public
	public int version;
	public List<string> text;
	public string requirement;
	public string iSKU;
	public string aSKU;
	public string previousMission;
	public BasicInfo(){
		text = new List<string> ();
	}
	#endregion
}
public class AdvancedInfo
{
	#region Public
	public List<string> curves1;
	public List<BookLevelInfo> levels;
	public List<string> storys;
	/// <summary>
	/// Kept as raw text, unlike BasicInfo.version, which is parsed to an int.
	/// </summary>
	public string version;
	#endregion
	public AdvancedInfo(){
		curves1 = new List<string> ();
		levels = new List<BookLevelInfo> ();
		storys = new List<string> ();
	}
}
public class BookLevelInfo
{
	#region Public
	public string index;
	public int type;
	public int style;
	public string text;
	public List<string> examples;
	public string position;
	public string sametext;
	#endregion
	#region Get Set
	/// <summary>
	/// Parses position as "x,y", so "1.5,2" gives (1.5, 2). Extra components are ignored, fewer
	/// than two throw IndexOutOfRangeException, and float.Parse follows the current culture's
	/// decimal separator.
	/// </summary>
	public Vector2 positionVector2{ get { 
			Vector2 result = Vector2.one;
			string[] localPosition = position.Split (',');
			result.x = float.Parse (localPosition [0]);
			result.y = float.Parse (localPosition [1]);
			return result;
		} }
	#endregion
	public BookLevelInfo(){
		examples = new List<string> ();
	}
}
public class LevelType{
	public static readonly int None = -1;
	public static readonly int Test = 1;
	public static readonly int Quiz = 2;
	/// <summary>
	/// Has no initializer, so its value is 0.
	/// </summary>
	public static readonly int Learning;
}
public class LevelStyle{
	public static readonly int None = -1;
	public static readonly int DBall = 1;
	public static readonly int Diamond = 2;
	/// <summary>
	/// Has no initializer, so its value is 0.
	/// </summary>
	public static readonly int Star;
}
