/*
 * Base behaviour whose LoadLevel loads a scene on its first call only and ignores every later
 * call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppMonoBehaviour : MonoBehaviour
{
	private bool isStartLoadLevel;

	public void LoadLevel(string levelName)
	{
		if (!isStartLoadLevel)
		{
			isStartLoadLevel = true;
			SceneManager.LoadScene(levelName);
		}
	}
}
