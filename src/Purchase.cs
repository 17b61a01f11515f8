using System;
using System.Collections.Generic;

/// <summary>
/// What the user owns: the SKUs kept in PurchaseHistory, whether bought, restored or given by a
/// promotion. A book counts as owned when either of its SKUs is kept.
/// </summary>
public class Purchase {
	public static readonly string Method_Purchase  = "Purchase";
	public static readonly string Method_Restore   = "Restore";
	public static readonly string Method_Promotion = "Promotion";

	private static Purchase _sharedPurchase;
	private bool            _hasOldPurchaseData;

	public static Purchase sharedPurchase(){
		if (_sharedPurchase == null) {
			_sharedPurchase = new Purchase ();
		}
		return _sharedPurchase;
	}

	/// <summary>
	/// Bought or restored SKUs already saved when the history is first read are the old data;
	/// promotions are left out, since the store cannot restore them.
	/// </summary>
	public Purchase(){
		foreach (string sku in PurchaseHistory.shardHistory.purchaseList ()) {
			if (!PurchaseHistory.shardHistory.getPruchaseInfo (sku).method.Equals (Method_Promotion)) {
				_hasOldPurchaseData = true;
			}
		}
	}

	public static bool hasOldPurchaseData(){
		return sharedPurchase ()._hasOldPurchaseData;
	}

	public bool isPurchased(string sku){
		return PurchaseHistory.shardHistory.isPurchasedSKU (sku);
	}

	public void addPurchasedBook(string sku){
		addHistory (sku, Method_Purchase);
	}

	public void addRestoreBooks(string productIDs){
		foreach (string sku in productIDs.Split ('|')) {
			addHistory (sku, Method_Restore);
		}
	}

	/// <summary>
	/// Promotions give book IDs; each known book is kept under both of its SKUs.
	/// </summary>
	public void addPromotionBooks(string bookIDs){
		foreach (string bookID in bookIDs.Split (',')) {
			BookInfo book = GameManager.currentManager.getBook (bookID);
			if (book == null) {
				continue;
			}
			addHistory (book.basicInfo.iSKU, Method_Promotion);
			addHistory (book.basicInfo.aSKU, Method_Promotion);
		}
	}

	/// <summary>
	/// Every owned SKU, '|'-separated like the server's product_id.
	/// </summary>
	public string getPurchasedString(){
		return string.Join ("|", PurchaseHistory.shardHistory.purchaseList ().ToArray ());
	}

	/// <summary>
	/// Empty and already owned SKUs are not written again.
	/// </summary>
	private void addHistory(string sku,string method){
		if (string.IsNullOrEmpty (sku) || isPurchased (sku)) {
			return;
		}
		PurchaseHistory.shardHistory.createHistory (sku, method, DateTime.Now, new Dictionary<string, string> ());
	}
}
