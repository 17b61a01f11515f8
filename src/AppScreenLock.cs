/*
 * The lock is the active state of whichever GameObject ran Start last; Start registers it and
 * unlocks.
 */
using UnityEngine;
using UnityEngine.UI;
public class AppScreenLock : MonoBehaviour
{
	private static GameObject _AppScreenLockObject;

	public static bool locked
	{
		get
		{
			return _AppScreenLockObject.activeSelf;
		}
		set
		{
			_AppScreenLockObject.SetActive (value);
		}
	}

	void Start()
	{
		_AppScreenLockObject = this.gameObject;
		locked = false;
	}
}
