using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CampaignSamsungController : MonoBehaviour {
	public Button _btnConfirm;
	// Use this for initialization
	void Start () {
		_btnConfirm.onClick.AddListener(()=> {
			onClicked();
		});
	}
	void onClicked(){
		Debug.Log ("GG");
		// Closes the scene that CampaignHelper.showScene loaded additively.
		SceneManager.UnloadScene ("CampaignSamsung");
	}
	// Update is called once per frame
	void Update () {
		
	}
}
