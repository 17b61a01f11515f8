/*
 * Builds the book list from a language-specific description XML and falls back to the HK file when
 * that one is missing. Each Item under the Ready, Preparing or ComingSoon groups is split into an
 * ID and a name and given a status. A Ready book is marked NoFileData when both its data bundle
 * and its zip are missing. Lookups by ID or by index read this list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public partial class GameManager : MonoBehaviour {
	private List<BookInfo> perviewBookList;

	public void loadBooks(){
		// CommonXML
		this.perviewBookList = new List<BookInfo>();

		string xmlPath = FileManager.DefaultPreviewDirectory+"DescriptionBook_"+GameManager.loadDataLang+".xml";
		if (!FileManager.isFileExist(xmlPath)) {
			xmlPath = FileManager.DefaultPreviewDirectory+"DescriptionBook_HK.xml";
		}
		string bookXMLString = FileManager.currentManager.loadTextFileFromPath(xmlPath);
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml (bookXMLString);
		XmlNodeList booksRoot = xmlDoc.SelectSingleNode ("Books").ChildNodes;
		foreach (XmlElement bookTagName in booksRoot) {
			foreach(XmlElement itemNode in bookTagName.ChildNodes){
				if(itemNode.Name.Equals("Item")){
					// 设定数值
					string[] items = itemNode.InnerText.Split(new char[]{ '-' });
					string bookID = items[0];
					string bookName = items[1];
					BookInfo.BookStatus bookStatus;
					if(bookTagName.Name.Equals("Ready")){
						bookStatus = BookInfo.BookStatus.Ready;
						if(!isBooksDataExist(bookID)){
							bookStatus = BookInfo.BookStatus.NoFileData;
						}
					}else if(bookTagName.Name.Equals("Preparing")){
						bookStatus = BookInfo.BookStatus.Preparing;
					}else if(bookTagName.Name.Equals("ComingSoon")){
						bookStatus = BookInfo.BookStatus.ComingSoon;
					}else{
						// Items under any other group name are skipped.
						continue;
					}
					this.perviewBookList.Add(new BookInfo(bookID, bookName, bookStatus));
				}
			}
		}
	}
	
	public bool isBooksDataExist(string bookID){
		string dataPath = FileManager.DefaultBooksDirectory + bookID + "/iAnimation.unity3d";
		if (FileManager.isFileExist(dataPath)) {
			return true;
		}
		string downloadDataPath = "";
		// Google Play builds look for the zip under download/Books in app storage, and other
		// builds look under StreamingAssets/Books.
		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeGooglePlay) {
			downloadDataPath = FileManager.AddAppStoragePath("download") + "/Books/" + bookID + ".zip";
		} else {
			downloadDataPath = Application.streamingAssetsPath + "/Books/" + bookID + ".zip";
		}
		if (FileManager.isFileExist(downloadDataPath)) {
			return true;
		}
		return false;
	}

	public BookInfo getBook(string bookID){
		foreach (BookInfo bookInfo in this.perviewBookList) {
			if(bookInfo.bookID.Equals(bookID)){
				return bookInfo;
			}
		}
		return null;
	}
	
	public BookInfo getBook(int index){
		// Throws when index is outside the list.
		return this.perviewBookList [index];
	}
	
	public int getBookIndex(BookInfo bookInfo){
		return this.perviewBookList.IndexOf (bookInfo);
	}

	public int getBookIndex(string bookID){
		// An unknown ID makes getBook return null, so IndexOf returns -1.
		return this.getBookIndex (this.getBook (bookID));
	}
	
	public List<BookInfo> getBookList(){
		return this.perviewBookList;
	}
	
	public int getBookCount(){
		return this.perviewBookList.Count;
	}
}
