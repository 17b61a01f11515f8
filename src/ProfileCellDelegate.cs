/*
 * Declares one callback that passes the int index of a selected profile.
 */
using UnityEngine;

public interface ProfileCellDelegate {
	void didSelectProfile(int index);
}
