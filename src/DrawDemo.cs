using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One-time tutorial: a finger moves a copy of "0_Helper" onto a copy of "0_Target", then the scene
/// is restored.
/// </summary>
public class DrawDemo : MonoBehaviour {
	
	private GameObject copy_Helper;
	
	private GameObject _TargetBorder;
	private GameObject _Helper;
	
	private GameObject _Finger;
	private Image _FingerImage;
	
	private BezierCurve _BezierCurve;
	
	private float _speed = 2;
	
	private string drawDemoTag = "DrawDemo";
	
	public void startDemo()
	{
		// Shown at most once per install, and only for a profile with no play time.
		if( PlayerPrefs.HasKey( drawDemoTag ) )
		{
			return;
		}
		
		if( Profile.selectedProfile.playTime > 0 ) {
			return;
		}
		
		this.gameObject.SetActive(true);
		
		// "0_Target" and "0_Helper" must exist in the scene, or Find returns null and the copies
		// throw.
		GameObject copy = GameObject.Find("0_Target");
		_TargetBorder = GameObject.Instantiate(copy);
		_TargetBorder.name += "_Demo";
		_TargetBorder.transform.SetParent(this.gameObject.transform);
		_TargetBorder.transform.localScale = Vector3.one;
		_TargetBorder.transform.position = copy.transform.position;
		
		copy_Helper = GameObject.Find("0_Helper");
		_Helper = GameObject.Instantiate(copy_Helper);
		_Helper.name += "_Demo";
		_Helper.transform.SetParent(this.gameObject.transform);
		_Helper.transform.localScale = Vector3.one;
		_Helper.transform.position = copy_Helper.transform.position;
		
		// The copy loses its animator and drag handler so only this coroutine moves it.
		Destroy(_Helper.GetComponentInChildren<Animator>());
		Destroy(_Helper.GetComponentInChildren<StringDragDropHelper>());
		foreach(Image img in _Helper.GetComponentsInChildren<Image>())
		{
			if( img.gameObject == _Helper )
				continue;
			img.color = new Color(128f/255f,0,0);
		}
		
		_Finger = new GameObject();
		_FingerImage = _Finger.AddComponent<Image>();
		_FingerImage.sprite = Resources.Load<Sprite>("Animation/button/sprite/indicator_finger_1");
		
		// Starts fully transparent; the first move fades it toward white.
		_FingerImage.color = new Color(1,1,1,0);
		
		_Finger.transform.SetParent(this.gameObject.transform);
		_Finger.transform.localScale = Vector3.one;
		_Finger.GetComponent<RectTransform>().sizeDelta = new Vector2( _FingerImage.preferredWidth, _FingerImage.preferredHeight );
		// Top-left pivot puts the fingertip at the position being tracked.
		_Finger.GetComponent<RectTransform>().pivot = new Vector2( 0, 1 );
		
		_Finger.transform.position = _Helper.transform.position;
		
		StartCoroutine(start_animation());
		
		// The real helper is hidden during the demo and shown again in endDemo.
		copy_Helper.SetActive(false);
	}
	
	private IEnumerator start_animation() {
		RectTransform rectFinger = _Finger.GetComponent<RectTransform>();
		Vector2 v2Finger = rectFinger.anchoredPosition;
		// Starts 300,400 units off the helper so the finger visibly slides in.
		v2Finger = v2Finger + new Vector2(300, 400);
		rectFinger.anchoredPosition = v2Finger;
		
		// move second
		while( (int)rectFinger.position.x != (int)_Helper.transform.position.x || (int)rectFinger.position.y != (int)_Helper.transform.position.y ) {
			Vector3 newPosition = Vector3.MoveTowards( rectFinger.position, _Helper.transform.position, 4 * _speed);
			rectFinger.position = newPosition;
			
			Color newColor = Color.Lerp( _FingerImage.color, Color.white, 0.3f);
			_FingerImage.color = newColor;
			
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.25f);
		
		//change sprite second
		_FingerImage.sprite = Resources.Load<Sprite>("Animation/button/sprite/indicator_finger_2");
		
		_Helper.transform.localEulerAngles = Vector3.zero;
		
		yield return new WaitForSeconds(0.25f);
		
		//move third
		while( (int)_Helper.transform.position.x != (int)_TargetBorder.transform.position.x || (int)_Helper.transform.position.y != (int)_TargetBorder.transform.position.y ) {
			Vector3 newPosition = Vector3.MoveTowards( _Helper.transform.position, _TargetBorder.transform.position, 4 * _speed);
			_Helper.transform.position = newPosition;
			rectFinger.position = newPosition;
			
			yield return 0;
		}
		
		_FingerImage.sprite = Resources.Load<Sprite>("Animation/button/sprite/indicator_finger_1");
		
		yield return new WaitForSeconds(1.5f);
		
		endDemo();
	}
	
	public string convertPointToString( Vector3 point )
	{
		//x,y,z
		return string.Format("{0},{1},{2}", (int)point.x, (int)point.y, (int)point.z);
	}

	public void endDemo()
	{
		// Saved first so the demo never repeats, even if the cleanup below throws.
		PlayerPrefs.SetString( drawDemoTag, "1");
		PlayerPrefs.Save();
		
		this.gameObject.SetActive(false);
		
		// The list includes this object's own transform, so this object is destroyed too; it is
		// inactive by now, so inactive objects are asked for.
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform>(true);
		foreach( Transform child in children )
		{
			GameObject.Destroy(child.gameObject);
		}
		children = null;
		copy_Helper.SetActive(true);
	}
}
