/*
 * Holds purchase data: a purchase history saved to disk behind a lazily loaded shared instance,
 * and a product catalogue read from an XML file chosen by the build's store. PurchaseXML keeps one
 * static instance whose list reloadInfo clears and refills, and getProductList and getAllProductID
 * build it on first use. Each PurchaseProduct groups, for one book ID, the PurchaseProductData
 * rows read from its child elements, and SKU lookups match either SKU field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

[System.Serializable]
public class PurchaseHistory{
	private List<PurchaseHistoryInfo> _purchaseHistoryList;
	private static PurchaseHistory    _shardHistory;
	
	public PurchaseHistory(){
		_purchaseHistoryList = new List<PurchaseHistoryInfo>();
	}
	private static readonly string storagePath = "PurchaseHistory.dat";
	/// <summary>
	/// Writes the whole list each time; createHistory calls it after every entry.
	/// </summary>
	public void save(){
		Storage.save (storagePath, _purchaseHistoryList);
	}
	/// <summary>
	/// A null result from storage leaves an empty list, so later calls never see null.
	/// </summary>
	public void load(){
		_purchaseHistoryList = Storage.loadSave<List<PurchaseHistoryInfo>>(storagePath);
		if (_purchaseHistoryList == null) {
			_purchaseHistoryList = new List<PurchaseHistoryInfo>();			
		}
	}
	public void createHistory(string SKU,string method,DateTime date,Dictionary<string,string> reference){
		PurchaseHistoryInfo info = new PurchaseHistoryInfo ();
		info.SKU = SKU;
		info.method = method;
		info.date = date;
		info.reference = reference;
		_purchaseHistoryList.Add (info);
		save ();
	}
	
	/// <summary>
	/// SKUs in insertion order, duplicates kept; isPurchasedSKU rebuilds this list on every call.
	/// </summary>
	public List<string> purchaseList(){
		List<string> skuList = new List<string> ();
		foreach (PurchaseHistoryInfo info in _purchaseHistoryList) {
			skuList.Add(info.SKU);			
		}
		return skuList;
	}
	public bool isPurchasedSKU(string sku){
		return purchaseList ().Contains (sku);
	}	
	/// <summary>
	/// Returns the first entry with that SKU, or null when there is none.
	/// </summary>
	public PurchaseHistoryInfo getPruchaseInfo(string sku){
		foreach (PurchaseHistoryInfo info in _purchaseHistoryList) {
			if(info.SKU.Equals(sku)){
				return info;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Created and loaded from disk on first access, then reused for the session.
	/// </summary>
	public static PurchaseHistory shardHistory{
		get{
			if (_shardHistory == null) {
				_shardHistory = new PurchaseHistory ();
				_shardHistory.load();
			}
			return _shardHistory;
		}
	}	
}

[System.Serializable]
public class PurchaseHistoryInfo{	
	public string                 SKU;
	public string                 method;
	public DateTime               date;
	public Dictionary<string,string> reference;
	
	public PurchaseHistoryInfo(){
		reference = new Dictionary<string, string>();
	}
	/// <summary>
	/// An existing key is overwritten rather than added twice.
	/// </summary>
	public void addReference(string key,string value){
		if (reference.ContainsKey(key)) {
			reference[key] = value;
		} else {
			reference.Add(key,value);
		}
	}
	/// <summary>
	/// A missing key yields an empty string rather than an exception.
	/// </summary>
	public string getReference(string key){
		if (reference.ContainsKey (key)) {
			return reference [key];
		}
		return string.Empty;
	}
	public void removeReference(string key){
		reference.Remove (key);
	}
	public override string ToString ()
	{
		return string.Format ("{0}:{1}:{2}:{3}", SKU, method, date, reference.Count);
	}
}

public class PurchaseXML {
	private static PurchaseXML         _purchaseXML;
																    
	private List<PurchaseProduct>    _productDataList;	

	private static readonly string missionDescription = "Resource/AppData/Other/DescriptionPurchase.xml";
	
	public PurchaseXML(){
		_productDataList = new List<PurchaseProduct> ();
	}
	
	public static void showPurhaseView(){
		UnityEngine.SceneManagement.SceneManager.LoadScene("Purchase");
	}
	
	/// <summary>
	/// Returns the live list, so a later reloadInfo refills it in place for callers still holding
	/// it.
	/// </summary>
	public static List<PurchaseProduct> getProductList(){
		if (_purchaseXML == null) {
			reloadInfo ();
		}
		return _purchaseXML._productDataList;
	}
	
	/// <summary>
	/// Reuses the instance and clears the list before reading, so repeated calls do not duplicate
	/// products.
	/// </summary>
	public static void reloadInfo(){
		if (_purchaseXML == null) {
			_purchaseXML = new PurchaseXML();
		}
		_purchaseXML._productDataList.Clear ();
		_purchaseXML.readInfo ();		
	}
	
	/// <summary>
	/// Distinct aSKU values in catalogue order; iSKU values are not included.
	/// </summary>
	public static List<string> getAllProductID(){
		if (_purchaseXML == null) {
			reloadInfo ();
		}
		
		List<string> list = new List<string> ();
		foreach (PurchaseProduct product in _purchaseXML._productDataList) {
			foreach(PurchaseProductData data in product.datas){
				if(!list.Contains(data.aSKU)){
					list.Add(data.aSKU);
				}
			}
		}
		return list;
	}
	
	private void readInfo(){
		string descriptionMission = missionDescription;
		if (AppConfig.AppDeviceType == AppConfig.AppDeviceTypeSamsung) {
			descriptionMission = missionDescription.Replace ("DescriptionPurchase.xml", "DescriptionPurchase_Samsung.xml");
		}
		string missionString = FileManager.currentManager.loadTextFileFromPath(FileManager.AddAppStoragePath(descriptionMission));
		
		XmlDocument XmlDoc = new XmlDocument();
		// With no resolver, external resources named in the XML are not fetched while parsing.
		XmlDoc.XmlResolver = null;
		XmlDoc.LoadXml(missionString);
				
		// Expected layout: a Purchase root whose child elements are books with an ID attribute,
		// each holding package elements with iSKU, aSKU, MissionID, Price, Tier, PriceType and
		// ShowInList children.
		XmlNodeList BookList =  XmlDoc.SelectSingleNode("Purchase").ChildNodes;
		
		foreach (XmlElement  BA in BookList)
		{
			PurchaseProduct product = new PurchaseProduct();
			product.bookID = BA.GetAttribute ("ID");
			
			foreach(XmlElement PN in BA.ChildNodes){
				string iSKU = PN.SelectSingleNode("iSKU").InnerText;
				string aSKU = PN.SelectSingleNode("aSKU").InnerText;
				string missionIDs = PN.SelectSingleNode("MissionID").InnerText;
				string price = PN.SelectSingleNode("Price").InnerText;
				string tier = PN.SelectSingleNode("Tier").InnerText;
				string priceType = PN.SelectSingleNode("PriceType").InnerText;
				string showInList = PN.SelectSingleNode("ShowInList").InnerText;
				// The MissionID text is stored in the bookIDs field.
				product.addData(new PurchaseProductData(iSKU,aSKU,missionIDs,price,tier,priceType,showInList));
			    
			}
			_productDataList.Add(product);
		}		
	}
	
	/// <summary>
	/// Returns the first row whose aSKU or iSKU equals the SKU, or null.
	/// </summary>
	public PurchaseProductData getInfo(string sku){
		foreach (PurchaseProduct product in _productDataList) {
			foreach(PurchaseProductData data in product.datas){
				if(data.aSKU.Equals(sku)){
					return data;
				} else if(data.iSKU.Equals(sku)){
					return data;
				}
			}			
		}		
		return null;
	}
	
	/// <summary>
	/// Uses the static instance without building it, so reloadInfo or getProductList must have run
	/// first.
	/// </summary>
	public static PurchaseProductData getProductInfo(string sku){
		return _purchaseXML.getInfo (sku);
	}
	
	
	/// <summary>
	/// Picks a language-specific png under Product; if it is missing, retries as HongKong, which
	/// uses the plain name, and returns null when that is missing too. China with only sku.png
	/// present: sku_cn.png missing, then sku.png loads.
	/// </summary>
	public static Sprite getSprite(string sku,int textLanguage){
		string path;
		if (textLanguage == ProfileConfig.TextLanguage_China) {
			path = FileManager.DefaultPreviewDirectory + "/Product/" + sku + "_cn.png";	
		} else if (textLanguage == ProfileConfig.TextLanguage_Taiwan) {
			path = FileManager.DefaultPreviewDirectory + "/Product/" + sku + "_tw.png";
		} else {
			path = FileManager.DefaultPreviewDirectory + "/Product/" + sku + ".png";
		}
		
		if (FileManager.isFileExist(path)) {
			return FileManager.currentManager.loadSpriteFromPath (path);		
		} else {
			if (textLanguage == ProfileConfig.TextLanguage_HongKong) {
				return null;
			} else {
				return getSprite(sku,ProfileConfig.TextLanguage_HongKong);
			}			
		}			
	}
}
public class PurchaseProduct{
	public string bookID;
	public List<PurchaseProductData> datas;
	
	public PurchaseProduct(){
		datas = new List<PurchaseProductData> ();		
	}
	public void addData(PurchaseProductData purchaseProductData){
		datas.Add (purchaseProductData);		
	}
	
	public string ToString(){
		string result = string.Empty;
		foreach(PurchaseProductData data in datas){
			result += data.ToString () + Environment.NewLine;
		}
		return result;
	}
}
public class PurchaseProductData{
	public string iSKU;
	public string aSKU;

	/// <summary>
	/// Filled from the MissionID element.
	/// </summary>
	public string bookIDs;
	public string price;
	public string tier;
	public string priceType;
	public string showInList;
	
	public PurchaseProductData(string iSKU,string aSKU,string bookIDs ,string price,string tier,string priceType,string showInList){
		this.iSKU = iSKU;
		this.aSKU = aSKU;
		this.bookIDs = bookIDs;
		this.price = price;
		this.tier = tier;
		this.priceType = priceType;		
		this.showInList = showInList;
	}
	/// <summary>
	/// priceType and showInList are left out of this text.
	/// </summary>
	public string ToString(){
		return iSKU + ":" + aSKU + ":" + bookIDs + ":" + price + ":" + tier;
	}
}
