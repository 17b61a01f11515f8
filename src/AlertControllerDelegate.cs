/*
 * Declares one callback that passes an AlertController and the int index selected on it.
 */
using UnityEngine;
using UnityEngine.UI;

public interface AlertControllerDelegate {
	void didSelectButton(AlertController alert, int index);
}
