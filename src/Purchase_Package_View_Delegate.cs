/*
 * Declares two SKU-keyed callbacks: one when a product is missing, one to purchase with a message.
 */
using UnityEngine;
using UnityEngine.UI;

public interface Purchase_Package_View_Delegate {
	void Purchase_Package_View_ProductNotFound(string purchase_SKU_ID);
	void Purchase_Package_View_ProductDoPurchase(string purchase_SKU_ID, string message);
}
