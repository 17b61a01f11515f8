/*
 * Declares callbacks keyed by an int request code: success passes result and header dictionaries,
 * failure passes headers, and update passes a float progress.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ConnectionDelegate {
	void didConnectionSuccess(int requestCode, Dictionary<string, object> result, Dictionary<string, string> header);
	void didConnectionFail(int requestCode, Dictionary<string, string> header);
	void didConnectionUpdate(float progress);
}
