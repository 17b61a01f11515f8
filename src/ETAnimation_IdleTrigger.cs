/*
 * Plays idle animations from a pool of animators. Once the selected animator reaches the stop
 * state, it is disabled and a timer starts. After idleTime seconds, a random animator is enabled
 * and cross-faded to the start state.
 */
using UnityEngine;

public class ETAnimation_IdleTrigger : MonoBehaviour {

	public bool enable;

	public string startName = "start";
	public string stopName = "stop";

	public int idleTime;

	public Animator[] animators;

	public Animator selectedAnimator;

	private float startTime;

	private bool waitIdle;

	// Use this for initialization
	void Start () {
		foreach (Animator animator in animators) {
			if(animator.GetCurrentAnimatorStateInfo(0).IsName(stopName)){
				animator.enabled = false;
			}
		}
		// At least one animator is needed, or indexing element zero throws.
		this.selectedAnimator = animators [0];
	}
	
	// Update is called once per frame
	void Update () {
		if(this.enable){
			if(this.selectedAnimator.GetCurrentAnimatorStateInfo(0).IsName(stopName) ||
			   this.selectedAnimator.GetCurrentAnimatorStateInfo(0).IsName(string.Empty)){
			if(this.waitIdle == false){
					this.selectedAnimator.enabled = false;
					this.waitIdle = true;
					this.startTime = Time.time;
					this.selectedAnimator.CrossFade(stopName, 0);
				}else{
					if(Time.time - this.startTime > this.idleTime){
						int rnd = Random.Range(0, this.animators.Length);
						this.selectedAnimator = this.animators[rnd];
						this.selectedAnimator.enabled = true;
						this.waitIdle = false;
						this.selectedAnimator.CrossFade(startName, 0);
					}
				}
			}
		}
		checkInput ();
	}

	void checkInput(){
		if (Input.touchCount > 0) {
			// A touch clears waitIdle, so the next stopped frame disables the animator again and
			// restarts the idle timer.
			this.waitIdle = false;
		}
	}

	public bool isAnimating{
		get{
			return this.selectedAnimator.enabled;
		}
	}
}
