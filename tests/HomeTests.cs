using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
	static HomeControl Home { get { return App.Find<HomeControl> (); } }

	[Fact]
	public void HomeStartsWithItsTextsMusicAndTheAboutBannerOnce ()
	{
		using (var app = new App ()) {
			Assert.Equal (TextLocalized.getText ("STRING_Home_Start"), Home._btnStartGame.GetComponentInChildren<Text> ().text);
			Assert.Equal (Profile.selectedProfile.profileName, Home._btnManageProfile.GetComponentInChildren<Text> ().text);
			Assert.True (AudioManager.BackgroundMusic.isDefualtBackgroundMusicPlaying ());
			root_banner_info_controller about = Home._gmCompleteBlock_About;
			Assert.True (App.Until (() => about.gameObject.activeSelf), "about banner not shown");
			// Three Next taps with a short pause before each, then Finish.
			for (int i = 0; i < 3; i++) { App.Until (() => false, 0.1f); Scenes.Click (about._btnNext); }
			Scenes.Click (about._btnFinish);
			// The saved tag is what keeps the banner from showing again.
			Assert.Equal ("1", PlayerPrefs.GetString ("AboutGameTag"));

			// With registration details set, the reloaded Home must hide its register button.
			AppConfig.userConfig.registerEmail = "parent@example.org";
			AppConfig.userConfig.registerPassword = "token";
			SceneManager.LoadScene ("Home");
			// The condition never holds, so this is a fixed pause that lets the reloaded Home
			// finish starting.
			App.Until (() => false, 3);
			Assert.False (Home._btnRegister.activeSelf);
			Assert.False (Home._gmCompleteBlock_About.gameObject.activeSelf);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AForcedUpdateFromTheLaunchIsShownOnHomeAndOpensTheStore ()
	{
		using (var app = new App (false)) {
			app.Server.ForceUpdate = "9.0";
			app.Launch ();
			Assert.True (App.Until (() => App.Find<AlertController> () != null), "no update alert");
			AlertController alert = App.Find<AlertController> ();
			Assert.Equal ("AlertForceUpdate1", alert.tag);
			Scenes.Click (alert._btnCancel1);
			Assert.NotEmpty (Host.OpenedURLs);
		}
	}

	[Fact]
	public void StartGameOpensTheGameMenu ()
	{
		using (var app = new App ()) {
			App.ToGameMenu ();
			SceneManager.LoadScene ("Home");
			Assert.True (App.Until (() => Home != null));
			Scenes.Click (Home._btnStartGame);
			Assert.True (App.Until (() => Host.ActiveScene == "GameMenu"));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void HomeWithNoProfileSelectedStillTakesItsButtons ()
	{
		using (var app = new App ()) {
			App.ToGameMenu ();
			// No profile is selected, so Home has to start without one.
			Profile.selectedProfile = null;
			SceneManager.LoadScene ("Home");
			Assert.True (App.Until (() => Home != null));
			// An extra frame lets Home finish its start before the click.
			Host.Step ();
			Scenes.Click (Home._btnManageProfile);
			Assert.True (App.Until (() => App.Find<ProfileController> () != null, 5));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void MuteMusicTogglesAndSavesTheSetting ()
	{
		using (var app = new App ()) {
			Scenes.Click (Home._btnMuteMusic);
			Assert.Equal (UserConfig.BackgroundMusic_Mute_YES, AppConfig.userConfig.backgroundMusic);
			App.Until (() => false, 0.1f);
			Assert.False (AudioManager.BackgroundMusic.isDefualtBackgroundMusicPlaying ());
			Assert.Equal ("Animation/home/sprite/btn_soundMute", Home._btnMuteMusic.GetComponent<Image> ().sprite.name);
			Scenes.Click (Home._btnMuteMusic);
			Assert.Equal (UserConfig.BackgroundMusic_Mute_NO, AppConfig.userConfig.backgroundMusic);
			Assert.True (AudioManager.BackgroundMusic.isDefualtBackgroundMusicPlaying ());
			app.Relaunch ();
			Assert.Equal (UserConfig.BackgroundMusic_Mute_NO, AppConfig.userConfig.backgroundMusic);
		}
	}

	[Fact]
	public void ManageProfileOpensTheProfileScreen ()
	{
		using (var app = new App ()) {
			Scenes.Click (Home._btnManageProfile);
			Assert.True (App.Until (() => App.Find<ProfileController> () != null));
		}
	}

	[Fact]
	public void TheParentsGateOpensTheCustomerPageOnlyForTheRightNumbers ()
	{
		using (var app = new App ()) {
			Scenes.Click (Home._btnParentsCorner);
			// A wrong answer must leave the page closed.
			App.AnswerGate (false);
			Assert.False (Home._gameObjectCSPage.activeSelf);

			Scenes.Click (Home._btnParentsCorner);
			App.AnswerGate (true);
			Assert.True (Home._gameObjectCSPage.activeSelf);
			foreach (Button b in Home._gameObjectCSPage.GetComponentsInChildren<Button> ()) Scenes.Click (b);
			// Each button opens one URL, and the third one is a mail link.
			Assert.Equal (3, Host.OpenedURLs.Count);
			Assert.StartsWith ("mailto:", Host.OpenedURLs [2]);
			Assert.False (Home._gameObjectCSPage.activeSelf);
		}
	}

	[Fact]
	public void TheOldPurchasePromptIsAskedOnceAndItsAnswerKept ()
	{
		using (var app = new App ()) {
			// A purchase is recorded for book 1, so the relaunched Home finds an old purchase.
			Purchase.sharedPurchase ().addPurchasedBook (GameManager.currentManager.getBook (1).basicInfo.aSKU);
			app.Relaunch ();
			Assert.True (App.Until (() => App.Find<AlertController> () != null), "no old purchase prompt");
			Scenes.Click (App.Find<AlertController> ()._btnCancel2);
			Assert.Equal ("NO", PlayerPrefs.GetString (HomeControl.ALERT_Has_Old_Purchase));
			// After the prompt is dismissed, Home must still take input.
			Scenes.Click (Home._btnMuteMusic);
			Assert.Equal (UserConfig.BackgroundMusic_Mute_YES, AppConfig.userConfig.backgroundMusic);

			// With the saved answer removed, the prompt is asked again.
			PlayerPrefs.DeleteKey (HomeControl.ALERT_Has_Old_Purchase);
			app.Relaunch ();
			Assert.True (App.Until (() => App.Find<AlertController> () != null), "no old purchase prompt");
			Scenes.Click (App.Find<AlertController> ()._btnConfirm2);
			Assert.Equal ("YES", PlayerPrefs.GetString (HomeControl.ALERT_Has_Old_Purchase));
			Assert.True (App.Until (() => Host.LoadedScenes.Contains ("Purchase")));
		}
	}
}
