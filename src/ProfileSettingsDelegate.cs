/*
 * Declares callbacks that pass a Profile on delete, cancel or confirm, plus one for saving and
 * going to the menu.
 */
using UnityEngine;

public interface ProfileSettingsDelegate {
	void didProfileSettingDelete(Profile profileInfo);
	void didProfileSettingCancel(Profile profileInfo);
	void didProfileSettingConfirm(Profile profileInfo);
	void didProfileSettingSavedAndGoMenuAction();
}
