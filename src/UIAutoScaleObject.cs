/*
 * Scales a RectTransform once at start by the screen aspect ratio divided by the development
 * aspect ratio, then removes this component. For example, a 2:1 screen against a 16:9 design
 * scales by 1.125.
 */
using UnityEngine;

public class UIAutoScaleObject : MonoBehaviour {

	public static Vector2 defaultDevelopmentSize;
	public Vector2 developmentSize;

	// Use this for initialization
	void Start () {
		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform> ();
		// A zero developmentSize falls back to the shared default, and if that is also zero, no
		// scaling happens.
		if (this.developmentSize == Vector2.zero) {
			this.developmentSize = UIAutoScaleObject.defaultDevelopmentSize;
		}
		if (this.developmentSize != Vector2.zero && rectTransform != null) {
			float autoScale = ((float)Screen.width)/((float)Screen.height) / 
				(this.developmentSize.x / this.developmentSize.y); 
			rectTransform.localScale = new Vector3 (autoScale * rectTransform.localScale.x, 
			                                        autoScale * rectTransform.localScale.y, rectTransform.localScale.z);
		}
		Destroy (this);
	}
}
