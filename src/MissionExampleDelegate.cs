/*
 * Declares one callback that passes the BookInfo that was selected.
 */
using UnityEngine;

public interface MissionExampleDelegate {
	void didMissionExampleSelected(BookInfo m);
}
