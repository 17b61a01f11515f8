/*
 * Coroutine that loads RegisterControl additively, waits one frame for it to appear, then passes
 * the delegate to its RegisterController.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ControllerLoader {

	public static IEnumerator loadRegisterationController(RegisterControllerDelegate _delegate){
		SceneManager.LoadScene ("RegisterControl", LoadSceneMode.Additive);
		yield return 0;
		GameObject go = GameObject.Find("RegisterControl");
		go.GetComponent<RegisterController> ().setDelegate (_delegate);
	}

}
