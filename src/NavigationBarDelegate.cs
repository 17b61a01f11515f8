/*
 * Declares one callback that passes the int index clicked on a navigation bar.
 */
using UnityEngine;

public interface NavigationBarDelegate {
	void didNavigationIndexClicked(int index);
}
