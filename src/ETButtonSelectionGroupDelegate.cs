/*
 * Declares one callback that passes the new int index after a selection-group change.
 */
using UnityEngine;

public interface ETButtonSelectionGroupDelegate {
	void didButtonSelectionGroupChange(int index);
}
