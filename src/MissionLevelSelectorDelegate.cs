/*
 * Declares one callback that passes the clicked MissionLevelSelector and its BookLevelInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public interface MissionLevelSelectorDelegate {
	void didETDelegateButtonClicked(MissionLevelSelector button, BookLevelInfo level);
}
