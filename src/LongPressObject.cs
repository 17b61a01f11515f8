using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

/// <summary>
/// Reveals the console button after holding for time seconds; releasing early hides it when the
/// timer ends.
/// </summary>
public class LongPressObject : MonoBehaviour , IPointerDownHandler , IPointerUpHandler {

	public float time = 0;
	private bool enable = false;

	IEnumerator showButtonOnTime (float waitSeconds) {
		yield return new WaitForSeconds(waitSeconds);
		// Reads enable when the wait ends, so a press that has already been released passes false.
		AppConsloe.showButton (enable);
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		enable = true;
		// A new press starts its own timer, so an earlier press's timer is stopped.
		StopAllCoroutines ();
		StartCoroutine (showButtonOnTime (time));
	}
	public void OnPointerUp (PointerEventData eventData)
	{
		enable = false;
	}



}
