using UnityEngine;

/* 
 * Auto-scales the attached object to the specified canvas width
 * It scales up all images, buttons and text elements, which are under this object.
 */
public class ETAutoScale : MonoBehaviour {
	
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
		
		// シーンで指定したキャンバスの大きさかから自動拡縮を計算している
		float newScaleSize = canvasRect.sizeDelta.x / ETMethod.getNatSize(myRect).x;
		// The scale is written again only when the ratio changes.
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
