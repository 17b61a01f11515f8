/*
 * Shows every object in _gameObjectArray once a press is held for _pressedTime seconds, while
 * PersonalController.isLongPressedCheatEnable is set; releasing first cancels it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ETButtonLongPressed : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
	public Button _btnTarget;
	public float _pressedTime;
	public GameObject[] _gameObjectArray;
	
	float finishTime;
	bool isDown;

	void Update()
	{
		if( isDown && PersonalController.isLongPressedCheatEnable ) 
		{
			if( Time.time > finishTime )
			{
				// Clearing isDown makes the activation happen once per press.
				isDown = false;
				foreach (GameObject go in _gameObjectArray) 
				{
					go.SetActive(true);
				}
			}
		}
	}
	
	public void OnPointerDown (PointerEventData eventData)
	{
		finishTime = Time.time + _pressedTime;
		isDown = true;
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		isDown = false;
	}
}
