/*
 * Tints every child Image except the button's own toward the pressed color times its original
 * color while the pointer is pressed and over the button, and eases them back on release or exit.
 * Pointer events set targetColor; Update moves 20% of the way each frame and stops once released
 * and settled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ETButtonMutilTargetGraphic : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
	// 這個功能可作用於 Button POL_Tab
	Button _button;
	Image _image;
	Dictionary<Image,Color> originColor;
	Color targetColor;
	
	public bool enable;
	public bool updateEnable;

	// Use this for initialization
	void Start () 
	{
		updateEnable = false;

		_button = this.gameObject.GetComponent<Button>();
		_image = this.gameObject.GetComponent<Image>();

		targetColor = _button.colors.normalColor;
		originColor = new Dictionary<Image, Color>();
	}
	
	Color getOriginColor( Image image )
	{
		// A child's color is cached on first use with alpha forced to 1; the recursive call then
		// returns the cached value.
		if(originColor.ContainsKey(image))
			return originColor[image];

		Color c = image.color;
		c.a = 1;
		originColor.Add(image, c);
		return getOriginColor(image);
	}

	void Update()
	{
		if(!updateEnable) return;

		bool allIsFinish = true;
		foreach (Image image in this.gameObject.GetComponentsInChildren<Image>()) 
		{
			// Any image still short of its target keeps the tween running.
			if(image != _image)
			{
				Color originColor = getOriginColor(image);
				Color newTargetColor;
				// The normal color restores the original exactly; any other target multiplies
				// channels, e.g. pressed gray 0.8 on a red (1,0.2,0.2) child gives
				// (0.8,0.16,0.16).
				if( targetColor == _button.colors.normalColor )
					newTargetColor = originColor;
				else
					newTargetColor = targetColor * originColor;

				image.color = Color.Lerp(image.color, newTargetColor, 0.2f);

				if( image.color != newTargetColor ) allIsFinish = false;
			}
		}

		// After release, once every child reaches its target, updates stop and colors snap to the
		// cached originals.
		if( allIsFinish && !enable )
		{
			updateEnable = false;
			foreach (Image image in this.gameObject.GetComponentsInChildren<Image>()) 
			{
				if(image != _image)
				{
					image.color = getOriginColor(image);
				}
			}
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		updateEnable = true;
		if (_button != null) 
		{
			enable = true;
			OnPointerEnter(eventData);
		}
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		if (_button != null) 
		{
			OnPointerExit(eventData);
			enable = false;
		}
	}

	public void OnPointerExit (PointerEventData eventData){
		if( enable ) targetColor = _button.colors.normalColor;
	}

	public void OnPointerEnter (PointerEventData eventData){
		if( enable ) targetColor = _button.colors.pressedColor;
	}
}
