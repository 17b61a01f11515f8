/*
 * Central game state, found through the scene object named GameManager. It picks the data language
 * from the selected profile, resets the selection, and rebuilds the word and book lists. Each word
 * comes from a folder name in the words directory, decoded from hex into the word text. The
 * word-to-folder map then builds the paths to each word's audio, drawing background, animation
 * bundle and phonetic XML.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public partial class GameManager : MonoBehaviour {

	public static string loadDataLang = "HK";
	
	public BookInfo selectedBook;
	public BookLevelInfo selectedBookLevel;
	public List<KeyValuePair<string, int>> selectedTestList;
	public bool selectedTestIsChooseAll;

	private Dictionary<string, string> wordDictionary;

	/// <summary>
	/// Gets the current manager.
	/// </summary>
	/// <value>The current manager.</value>
	public static GameManager currentManager{
		get{
			// The object is looked up by name on every access, so each call costs a scene search
			// and returns null when no such object exists.
			GameObject gameManagerGameObject = GameObject.Find("GameManager");
			if(gameManagerGameObject == null){ return null; }
			return gameManagerGameObject.GetComponent<GameManager>();
		}
	}

	// Use this for initialization
	void Start () {
		this.reload ();
	}

	public void reload(){
		// With no selected profile, or any language other than China or Taiwan, the language is
		// HK.
		string lang = "HK";
		
		if (Profile.selectedProfile != null) {
			if(Profile.selectedProfile.profileConfig.textLang == ProfileConfig.TextLanguage_China){
				lang = "CN";
			}else if(Profile.selectedProfile.profileConfig.textLang == ProfileConfig.TextLanguage_Taiwan){
				lang = "TW";
			}else{
				lang = "HK";
			}
		}
		GameManager.loadDataLang = lang;
		// BookInfo keeps its own language field, so both are set here before the lists reload.
		BookInfo.loadDataLang = lang;
		
		this.selectedBook = null;
		this.selectedBookLevel = null;
		this.selectedTestList = new List<KeyValuePair<string, int>> ();

		// Words load before books, and each replaces its list outright.
		this.loadWords ();
		this.loadBooks ();
	}

	public Dictionary<string, string> wordDict{
		get{
			return this.wordDictionary;
		}
	}

	public void reloadWords(){
		this.loadWords ();
	}

	private void loadWords(){
		// Load All Words
		this.wordDictionary = new Dictionary<string, string>();
		List<string> wordFolders = FileManager.listDirectory(FileManager.DefaultWordsDirectory, false, true, true);
		for (int i = 0; i < wordFolders.Count; i++) {
			string[] pathParts = wordFolders[i].Split(new char[]{'/'});
			// The last path segment is the folder name, and its decoded text becomes the key, so
			// two folders that decode to the same text make Add throw.
			string word_id = pathParts[pathParts.Length-1];
			string word_text = FileManager.ConvertHexToString(word_id);
			this.wordDictionary.Add(word_text, word_id);
		}
	}

	public bool isWordExist(string word){
		return this.wordDictionary.ContainsKey(word);
	}
	
	public List<string> findWords(List<string> words, bool findExist){
		List<string> returnWords = new List<string>();
		for (int i = 0; i < words.Count; i++) {
			string word = words[i];
			bool exist = this.isWordExist(word);
			if((findExist && exist) || (!findExist && !exist)){
				returnWords.Add(word);
			}
		}
		return returnWords;
	}

	public Sprite getWordSprite(string word, int size){
		// Preview images are named by the word re-encoded to hex, not by its dictionary entry.
		string picturePath = FileManager.DefaultPreviewDirectory + "/Words/" + 
			FileManager.ConvertStringToHex (word) + ".png";
		if(FileManager.isFileExist(picturePath)){
			return FileManager.currentManager.loadSpriteFromPath(picturePath);
		}
		return null;
	}

	public void getWordClipDemo(FileManager.AudioDelegate audioDelegate, string tag, string word, string lang){
		lang = lang.ToUpper();
		// A word missing from wordDictionary makes the indexer throw, so callers can check
		// isWordExist first.
		string audioPath = FileManager.DefaultWordsDirectory + this.wordDictionary[word] + "/Audio_"+lang+".mp3";
		FileManager.currentManager.loadAudioClipFromPath(audioDelegate, tag, audioPath);
		
		// After the main clip, the numbered clips Audio_0, Audio_1 and onward load in order until
		// the first missing number, with at most 99 of them.
		for (int i = 0; i < 99; i++) {
			audioPath = FileManager.DefaultWordsDirectory + this.wordDictionary[word] + "/Audio_" + i + "_"+lang+".mp3";
			if(FileManager.isFileExist(audioPath)){
				FileManager.currentManager.loadAudioClipFromPath(audioDelegate, tag, audioPath);
			}else{
				break;
			}
		}
	}

	public void getWordClip(FileManager.AudioDelegate audioDelegate, string tag, string word, string lang){
		lang = lang.ToUpper();
		string audioPath = FileManager.DefaultWordsDirectory + this.wordDictionary[word] + "/Audio_"+lang+".mp3";
		FileManager.currentManager.loadAudioClipFromPath(audioDelegate, tag, audioPath);
	}

	public Sprite getDrawBG(string word){
		string picturePath = FileManager.DefaultWordsDirectory + this.wordDictionary[word] + "/DrawBG.png";
		if(FileManager.isFileExist(picturePath)){
			return FileManager.currentManager.loadSpriteFromPath(picturePath);
		}
		return null;
	}

	public void getWordAnimationScene(FileManager.SceneLoaderDelegate sceneLoaderDelegate, string wordHex){
		string path = FileManager.DefaultWordsDirectory + wordHex+"/iAnimation.unity3d";
		FileManager.currentManager.loadSceneFromPath(sceneLoaderDelegate, path);
	}
	
	public void unloadWordAnimationScene(string wordHex){
		string path = FileManager.DefaultWordsDirectory + wordHex+"/iAnimation.unity3d";
		FileManager.currentManager.unloadSceneFromPath(path);
	}

	public string findTextPhonetic(string text, string language){
		// Check if exist
		if (!this.isWordExist(text)) {
			return string.Empty;
		}
		string textID = GameManager.currentManager.wordDict[text];
		string xmlPath = FileManager.DefaultWordsDirectory+textID+"/Phonetic.xml";
		if(!FileManager.isFileExist(xmlPath)){
			return string.Empty;
		}
		
		string phoneticXMLString = FileManager.currentManager.loadTextFileFromPath(xmlPath);
		XmlDocument xmlDoc = new XmlDocument ();
		// A null XmlResolver stops external entities and DTDs from being fetched while parsing.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml (phoneticXMLString);
		// Each child of the Phonetic root is named by a language code, and the first name equal to
		// language, case included, supplies the text.
		XmlNodeList nodeList = xmlDoc.SelectSingleNode ("Phonetic").ChildNodes;
		foreach (XmlElement node in nodeList) {
			if(language.Equals(node.Name)){
				return node.InnerText;
			}
		}
		return string.Empty;
	}
}
