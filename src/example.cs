using UnityEngine;

/* 
 * Auto-scales the attached object to the specified canvas width
 * It scales up all images, buttons and text elements, which are under this object.
 */
public class example : MonoBehaviour {

	public GameObject _canvas;
	
	bool isFixed = false;
	float scaleSize;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update() {
		// scale element to fit canvas.width
		RectTransform myRect = gameObject.GetComponent<RectTransform>();
		RectTransform canvasRect = _canvas.GetComponent<RectTransform>();

		// Compares the sizeDelta widths, so a canvas 1080 wide over an element 540 wide gives a
		// scale of 2; the height is scaled the same.
		float newScaleSize = canvasRect.sizeDelta.x / myRect.sizeDelta.x;
		if( newScaleSize != scaleSize ) isFixed = false;
		if( !isFixed )
			setNewScale(newScaleSize);
	}

	void setNewScale( float newScaleSize )
	{
		scaleSize = newScaleSize;
		RectTransform myRect = gameObject.GetComponent<RectTransform>();
		myRect.localScale = new Vector3( scaleSize, scaleSize, myRect.localScale.z );
		isFixed = true;
	}
}
