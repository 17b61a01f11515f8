/*
 * The main menu screen. On start it re-enables score updates in the draw and test games, records
 * Menu with Device.logHistory, and wires four buttons to scene loads or the purchase view. It also
 * sets their localized labels, fills the navigation bar with the profile name and score, and calls
 * doCheckUpdate_Daily. A finished update check shows its result, and a finished download reloads
 * GameManager's words and books.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameMenu : CheckUpdateMonoBehaviour, AlertControllerDelegate, NavigationBarDelegate{

	private string ALERT_Purchase_Not_Ready = "ALERT_Purchase_Not_Ready";

	public NavigationBar _navigationBar;
	public Button _btnMission;
	public Button _btnVocabulary;
	public Button _btnReport;
	public Button _btnPurchase;
	public Text _txtMission;
	public Text _txtVocabulary;
	public Text _txtReport;
	public Text _txtPurchase;
	
	public override void didCheckUpdateFinished(){
		doUpdateResult ();
	}
	public override void didDownloadUpdateFinished(){
		//也要UPDATE DATA
		GameManager.currentManager.reload ();
	}

	// Use this for initialization
	void Start () {
		// Both flags are static, so clearing them here affects the game screens opened later.
		GamePlay_DrawController.DisableUpdateScore = false;
		GamePlay_TestController.DisableUpdateScore = false;

		Device.logHistory ("Menu");

		_btnMission.onClick.AddListener (() => { 
			missionButtonClicked();
		});
		_btnVocabulary.onClick.AddListener (() => { 
			vocabularyButtonClicked();
		});
		_btnReport.onClick.AddListener (() => {
			reportButtonClicked();
		});
		_btnPurchase.onClick.AddListener (() => { 
			purchaseButtonClicked();
		});

		ETMethod.setButtonText (_btnMission, TextLocalized.getText ("STRING_Game_Menu_Mission"));
		ETMethod.setButtonText (_btnVocabulary, TextLocalized.getText ("STRING_Game_Menu_Vocabulary"));
		ETMethod.setButtonText (_btnReport, TextLocalized.getText ("STRING_Game_Menu_Report"));
		ETMethod.setButtonText (_btnPurchase, TextLocalized.getText ("STRING_Game_Menu_Purchase"));
		
		_navigationBar._delegate = this;
		_navigationBar.enableTitle (true);
		// Profile.selectedProfile must be set before this scene starts, or this line throws.
		_navigationBar.setTitle(Profile.selectedProfile.profileName, 80);
		_navigationBar.enableScore (true);
		_navigationBar.reloadScore ();

		doCheckUpdate_Daily ();
	}

	//buttons
	void missionButtonClicked(){
		SceneManager.LoadScene ("MissionSelection");
	}
	
	void vocabularyButtonClicked(){
		SceneManager.LoadScene ("Vocabulary");
	}
	
	void reportButtonClicked(){
		SceneManager.LoadScene ("Report");
	}
	
	void purchaseButtonClicked(){
		PurchaseXML.showPurhaseView ();
	}

	public void didNavigationIndexClicked(int index){
		// Any navigation bar index returns to Home.
		SceneManager.LoadScene ("Home");
	}

	public void didSelectButton(AlertController alert, int index){
		// Alert button handling is left to the base class.
		base.didSelectButton (alert, index);
	}
	
}
