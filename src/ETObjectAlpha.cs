/*
 * Fades all child Images and Texts toward a target alpha. setAlpha activates the object and starts
 * the fade. Update then lerps each frame and snaps every graphic to the target once all are near 0
 * or 1, and it deactivates the object if the target was 0. The fade pauses while any child
 * ETAnimation_IdleTrigger is animating, and child ETButtonMutilTargetGraphic updates are switched
 * off during it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ETObjectAlpha : MonoBehaviour {

	private float _alpha;

	private bool isMoving;

	private float _updateSpeed = 10f;

	void setAlpha(float alpha){
		_alpha = alpha;
		gameObject.SetActive(true);
		isMoving = true;
	}

	void Update () {
		ETAnimation_IdleTrigger[] animationIdleTriggers = gameObject.GetComponentsInChildren<ETAnimation_IdleTrigger>();
		if(animationIdleTriggers.Length > 0){
			foreach(ETAnimation_IdleTrigger animationIdleTrigger in animationIdleTriggers){
				if(animationIdleTrigger.isAnimating){
					return;
				}
			}
		}

		if (isMoving) {
			ETButtonMutilTargetGraphic[] bs = gameObject.GetComponentsInChildren<ETButtonMutilTargetGraphic> ();
			foreach (ETButtonMutilTargetGraphic b in bs) {
				b.updateEnable = false;
			}

			// The lerp pass runs first, and a second pass sets exact target alphas only when the
			// first reports every graphic near an end.
			if (changeAlpha (false)) {
				changeAlpha (true);
				if (_alpha == 0) {
					gameObject.SetActive (false);
					isMoving = false;
				} else if (_alpha == 1) {
					isMoving = false;
				}
			}
		}
	}

	bool changeAlpha(bool isMatchTarget){
		bool returnValue = true;
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		foreach(Image image in images){
			Color c = image.color;
			c.a = _alpha;
			if(isMatchTarget){
				image.color = c;
			}else{
				image.color = Color.Lerp(image.color, c, Time.deltaTime * _updateSpeed);
				// Near means an alpha at most 0.0001 or at least 0.9999.
				if(image.color.a > 0.0001){
					if(image.color.a < 0.9999){
						returnValue = false;
					}
				}
			}
		}
		Text[] texts = gameObject.GetComponentsInChildren<Text>();
		foreach(Text t in texts){
			Color c = t.color;
			c.a = _alpha;
			if(isMatchTarget){
				t.color = c;
			}else{
				t.color = Color.Lerp(t.color, c, Time.deltaTime * _updateSpeed);
				if(t.color.a > 0.0001){
					if(t.color.a < 0.9999){
						returnValue = false;
					}
				}
			}
		}
		return returnValue;
	}

	public static void setAlpha(GameObject gameobject, float alpha){
		ETObjectAlpha objectAlpha = gameobject.GetComponent<ETObjectAlpha>();
		if (objectAlpha != null) {
			objectAlpha.setAlpha(alpha);
		}
	}
}
