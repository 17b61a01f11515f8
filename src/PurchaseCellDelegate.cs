/*
 * Declares one callback that passes the PurchaseProduct of a clicked cell.
 */
using UnityEngine;
using UnityEngine.UI;

public interface PurchaseCellDelegate {
	void didPurchaseCellDelegateClicked(PurchaseProduct product);
}
