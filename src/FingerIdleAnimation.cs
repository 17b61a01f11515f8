/*
 * Fades a child Image in after idleTime seconds without touch, shows it for about showTime
 * seconds, then fades it out and waits again. Every touch and every change to enableAnimation
 * restarts the wait.
 */
using UnityEngine;
using UnityEngine.UI;

public class FingerIdleAnimation : MonoBehaviour {

	public bool enableAnimation = true;

	private bool statusEnable;

	private float startIdleTime;
	private float idleTime;
	private float startShowTime;
	private float showTime;

	// Use this for initialization
	void Start () {
		idleTime = 3f;
		showTime = 5f;
		startIdleTime = Time.time + this.idleTime;
	}

	/// <summary>
	/// Values set before Start runs are overwritten by its defaults of 3 and 5 seconds.
	/// </summary>
	public void setTime(float iTime, float sTime){
		this.idleTime = iTime;
		this.showTime = sTime;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.statusEnable != this.enableAnimation) {
			this.statusEnable = this.enableAnimation;
			this.startIdleTime = Time.time + this.idleTime;
		}
		checkInput ();
		float alpha = 0;
		Color color = this.gameObject.GetComponentInChildren<Image>().color;
		if (this.enableAnimation == true && this.startIdleTime < Time.time) {
			alpha = 1;
			if(color.a >= 0.9f){
				if(this.startShowTime < Time.time){
					this.startIdleTime = Time.time + this.idleTime + 1f;
				}
			}else{
				// The show timer keeps restarting until alpha reaches 0.9, so showTime counts from
				// that point.
				this.startShowTime = Time.time + this.showTime;
			}
		} 
		color.a = Mathf.Lerp(color.a, alpha, Time.deltaTime * 3);
		this.gameObject.GetComponentInChildren<Image> ().color = color;
	}

	void checkInput(){
		if (Input.touchCount > 0) {
			this.startIdleTime = Time.time + this.idleTime;
		}
	}
}
