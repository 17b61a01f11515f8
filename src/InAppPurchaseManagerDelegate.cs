/*
 * Declares purchase and restore outcome callbacks: each purchase failure kind has its own method
 * taking a product id, and the last member returns a delegate.
 */
using UnityEngine;

public interface InAppPurchaseManagerDelegate {
	void didPurchaseSuccess(string receipt);
	void didPurchaseFail_isPurchasing(string SKU);
	void didPurchaseFail_isNotReady(string pid);
	void didPurchaseFail_isConnectionFail(string pid);
	void didPurchaseFail_isVerifyFail(string pid);
	void didRestoreSuccess(string receipt);
	void didRestoreFinish();
	void didRestoreFail(string text);
	
	InAppPurchaseManagerDelegate didPurchaseIsOwnedAndStartRestore();
}
