/*
 * Declares one callback that passes the clicked view and its product SKU string.
 */
using UnityEngine;
using UnityEngine.UI;

public interface Purchase_Package_Content_View_Delegate {
	void Purchase_Package_Content_View_Clicked(Purchase_Package_Content_View view, string productSKU);
}
