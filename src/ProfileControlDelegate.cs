/*
 * Declares one callback that passes the int index of the selected profile.
 */
using UnityEngine;

public interface ProfileControlDelegate {
	void didSelectedProfile(int index);
}
