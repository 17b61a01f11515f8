/*
 * Declares two parameterless callbacks, one for access and one for decline.
 */
using UnityEngine;

public interface PersonalControllerDelegate {
	void didPersonalControlAccess();
	void didPersonalControlDecline();
}
