/*
 * Swaps a button's normal image for its highlighted one while pressed and back on release; Start
 * hides the highlighted image first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ETButtonPressedDownEffect : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
	public Button targetButton;
	public Image imageView;
	public Image imageView_Highlighted;
	
	// 按下去
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		// This explicit interface implementation is reached only through IPointerDownHandler, the
		// way the event system calls it.
		imageView.gameObject.SetActive(false);
		imageView_Highlighted.gameObject.SetActive(true);
	}
	
	// 初始喚時
	void Start()
	{
		imageView_Highlighted.gameObject.SetActive(false);
	}
	
	// 放開後
	public void OnPointerUp(PointerEventData eventData)
	{
		imageView.gameObject.SetActive(true);
		imageView_Highlighted.gameObject.SetActive(false);
	}
}
