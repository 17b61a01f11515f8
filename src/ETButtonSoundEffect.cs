/*
 * Plays the PointerDownType sound when the attached Button is clicked, and does nothing if there
 * is no Button. Each play gets a new tag from a counter shared by all instances.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ETButtonSoundEffect : MonoBehaviour {

	public string PointerDownType;
	public string PointUpType;

	private static int staticTag = 0;

	// Use this for initialization
	void Start () {
		Button button = this.gameObject.GetComponent<Button>();
		if(button == null){
			return;
		}
		button.onClick.AddListener(() => {
			AudioManager.SoundEffect.playSoundEffect(
				AudioManager.SoundEffect.convertTypeName(this.PointerDownType), false, 
				"ETButtonSoundEffect" + staticTag);
			staticTag++;
		});
	}
}
