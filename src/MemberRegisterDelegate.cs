/*
 * Declares one callback that passes whether a login exists when registration finishes.
 */
using UnityEngine;

public interface MemberRegisterDelegate {
	void didRegisterFinished(bool hasLogin);
}
