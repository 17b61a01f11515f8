using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfilesTests
{
	/// <summary>
	/// Three frames by default, enough for the steps these tests wait on.
	/// </summary>
	static void Frames (int n = 3) { for (int i = 0; i < n; i++) Host.Step (); }

	/// <summary>The alert on screen, once it has read its texts.</summary>
	static AlertController OpenAlert ()
	{
		AlertController alert = null;
		// A non-null tag marks an alert that has read its texts; the wait is short.
		Assert.True (App.Until (() => (alert = App.Find<AlertController> ()) != null && alert.tag != null, 2), "no alert");
		return alert;
	}

	/// <summary>Profiles saved before: the temporary one named, the others added.</summary>
	static void Saved (params string[] names)
	{
		// Slot 0 already holds the temporary profile, so it is renamed, not added.
		Profile.profiles [0].profileName = names [0];
		foreach (string name in names.Skip (1)) Profile.addProfile (new Profile { profileName = name });
		Profile.save ();
	}

	/// <summary>A member signed in on this device, as the registration leaves it.</summary>
	static void SignedIn ()
	{
		// Without these fields a second add is refused and sends the user to registration, as a
		// later test shows.
		AppConfig.userConfig.registerEmail = "parent@example.com";
		AppConfig.userConfig.registerPassword = "token";
		AppConfig.saveData ();
	}

	static string Label (Button button) { return button.GetComponentInChildren<Text> ().text; }

	[Fact]
	public void ListsSavedProfilesAndSelectingOneShowsItOnHome ()
	{
		using (var app = new App ()) {
			Saved ("Amy", "Ben", "Cat");
			ProfileController list = App.OpenProfiles ();
			// Cells follow the order in which the profiles were saved.
			Assert.Equal (new[] { "Amy", "Ben", "Cat" }, list._cells.Select (c => Label (c.GetComponent<ProfileCell> ()._btnProfileName)));

			Scenes.Click (list._cells [1].GetComponent<ProfileCell> ()._btnProfileName);
			Scenes.Click (list._btnTick);
			Frames ();
			Assert.Null (App.Find<ProfileController> ());
			Assert.Equal ("Ben", Label (App.Find<HomeControl> ()._btnManageProfile));
			// Reloaded from disk, so the checks below prove that the selection was saved and not
			// only held in memory.
			AppConfig.currentAppConfig.load ();
			Profile.loadSave ();
			Assert.Equal (1, AppConfig.userConfig.profileIndex);
			Assert.Equal ("Ben", Profile.selectedProfile.profileName);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AddsAProfileWithItsSettingsSavedToDataFile ()
	{
		using (var app = new App ()) {
			SignedIn ();
			ProfileController list = App.OpenProfiles ();
			ProfileSettings form = list._profileSettingControl;
			Assert.True (form._myUI.activeSelf);
			form._tfName.text = "Amy";
			Scenes.Click (form._btnConfirm);
			Frames ();

			Scenes.Click (list._btnAddProfile);
			// Adding clears the name left over from the previous form.
			Assert.Equal ("", form._tfName.text);
			form._tfName.text = "Ben";
			Scenes.Click (form._groupTextLang.buttonGroup [ProfileConfig.TextLanguage_China]);
			Scenes.Click (form._btnCN);
			Scenes.Click (form._btnDualClose);
			Scenes.Click (form._btnDrawSpeedFast);
			Scenes.Click (form._btnAutoDrawClose);
			Scenes.Click (form._btnWriteSideLeft);
			Scenes.Click (form._btnTranningClose);
			Scenes.Click (form._btnNoPath);
			Scenes.Click (form._btnConfirm);
			Frames ();

			Assert.Equal (2, list._cells.Count);
			// The new profile becomes the selected one.
			Assert.Equal (1, AppConfig.userConfig.profileIndex);
			Profile ben = Profile.loadSave () [1];
			ProfileConfig c = ben.profileConfig;
			Assert.Equal ("Ben", ben.profileName);
			// Each setting is compared in this order: textLang, speakLang, dualLang, autoDraw,
			// tranning, border, drawSpeed, writeSide.
			Assert.Equal (new[] { 2, 1, 1, 1, 1, 2, 2, 1 }, new[] { c.textLang, c.speakLang, c.dualLang, c.autoDraw, c.tranning, c.border, c.drawSpeed, c.writeSide });
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void SecondAddOfAnUnregisteredUserOpensRegisterControl ()
	{
		using (var app = new App ()) {
			ProfileController list = App.OpenProfiles ();
			ProfileSettings form = list._profileSettingControl;
			form._tfName.text = "Amy";
			Scenes.Click (form._btnConfirm);
			Frames ();

			Scenes.Click (list._btnAddProfile);
			// An unregistered user gets an alert instead of the form, and no second profile is
			// saved.
			Assert.False (form._myUI.activeSelf);
			AlertController alert = OpenAlert ();
			Assert.Equal ("註冊後可以建立更多用戶。", alert._txtHint.text);
			Scenes.Click (alert._btnConfirm2);
			Frames ();
			Assert.Single (Profile.loadSave ());
			Assert.Contains ("RegisterControl", Host.LoadedScenes);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void EditsAProfileAsksBeforeDiscardingAndDeletes ()
	{
		using (var app = new App ()) {
			Saved ("Amy", "Ben");
			ProfileController list = App.OpenProfiles ();
			ProfileSettings form = list._profileSettingControl;
			Scenes.Click (list._btnEditProfile);
			Assert.Equal ("Amy", form._tfName.text);
			form._tfName.text = "Amelia";
			Scenes.Click (form._btnTranningClose);
			Scenes.Click (form._btnConfirm);
			Frames ();
			Profile saved = Profile.loadSave () [0];
			Assert.Equal ("Amelia", saved.profileName);
			Assert.Equal (ProfileConfig.Tranning_Close, saved.profileConfig.tranning);

			Scenes.Click (list._btnEditProfile);
			form._tfName.text = "Amy";
			Scenes.Click (form._btnCancel);
			AlertController alert = OpenAlert ();
			// The alert names the saved name, "Amelia", not the "Amy" typed over it.
			Assert.Equal ("要放棄「Amelia」的修改嗎？", alert._txtHint.text);
			Scenes.Click (alert._btnConfirm2);
			Frames ();
			Assert.False (form._myUI.activeSelf);
			// Discarding leaves the profile in memory as it was last saved.
			Assert.Equal ("Amelia", Profile.profiles [0].profileName);

			Scenes.Click (list._btnEditProfile);
			Scenes.Click (form._btnDelete);
			alert = OpenAlert ();
			Assert.Equal ("要刪除「Amelia」嗎？", alert._txtHint.text);
			Scenes.Click (alert._btnConfirm2);
			Frames ();
			// Deleting removes both the cell and the saved entry.
			Assert.Single (list._cells);
			Assert.Equal (new[] { "Ben" }, Profile.loadSave ().Select (p => p.profileName));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ChineseTextLanguageLoadsTheCnStringsAndBooks ()
	{
		using (var app = new App ()) {
			ProfileController list = App.OpenProfiles ();
			ProfileSettings form = list._profileSettingControl;
			form._tfName.text = "Amy";
			Scenes.Click (form._groupTextLang.buttonGroup [ProfileConfig.TextLanguage_China]);
			Scenes.Click (form._btnConfirm);
			Scenes.Click (list._btnTick);
			Frames ();
			Assert.Equal ("用户", TextLocalized.getText ("STRING_User"));
			// Books are read again only on reload, which is needed to pick up the CN data.
			GameManager.currentManager.reload ();
			Assert.Equal ("CN", GameManager.loadDataLang);
			Assert.Equal ("数数看", GameManager.currentManager.getBook (0).bookName);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void SaveAndGoToTheMenu ()
	{
		using (var app = new App ()) {
			// Starting with only the temporary profile opens the profile form first; saving it
			// then goes on to GameMenu.
			Scenes.Click (App.Find<HomeControl> ()._btnStartGame);
			Frames ();
			ProfileSettings form = App.Find<ProfileController> ()._profileSettingControl;
			form._tfName.text = "Amy";
			Scenes.Click (form._btnConfirm);
			Frames ();
			Assert.Equal ("Amy", Profile.loadSave () [0].profileName);
			Assert.Equal ("GameMenu", Host.ActiveScene);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void EmptyNameIsRefusedWithItsAlert ()
	{
		using (var app = new App ()) {
			ProfileSettings form = App.OpenProfiles ()._profileSettingControl;
			Scenes.Click (form._btnConfirm);
			Assert.Equal ("請輸入名字。", OpenAlert ()._txtHint.text);
			Assert.True (form._myUI.activeSelf);
			// A refused name leaves the profile temporary.
			Assert.True (Profile.loadSave () [0].isTempProfile);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void UpdateLangRestylesEveryRegisteredControl ()
	{
		using (var app = new App ()) {
			var text = new GameObject ("Title").AddComponent<AppLanguageTextControl> ();
			text.textLocalizedString = "STRING_User";
			var image = new GameObject ("Logo").AddComponent<AppLanguageImageControl> ();
			image.imageFileName = "Data/Logo";
			var animator = new GameObject ("Intro").AddComponent<AppLanguageAnimatorControl> ();
			animator.animatorFileName = "Animation/Intro";
			Host.Wire (text); Host.Wire (image); Host.Wire (animator);
			Frames ();

			AppLanguageManager.updateLang (ProfileConfig.TextLanguage_China);
			Assert.Equal ("用户", text._text.text);
			// Images and animators get a language suffix on their file names, here _cn and later
			// _tw.
			Assert.Equal ("Data/Logo_cn", image._image.sprite.name);
			Assert.Equal ("Animation/Intro_cn", animator._animator.runtimeAnimatorController.name);
			AppLanguageManager.updateLang (ProfileConfig.TextLanguage_Taiwan);
			Assert.Equal ("用戶", text._text.text);
			Assert.Equal ("Data/Logo_tw", image._image.sprite.name);

			// With no selected profile, a control wired now must still be restyled by the next
			// updateLang.
			Profile.selectedProfile = null;
			var early = new GameObject ("Intro").AddComponent<AppLanguageAnimatorControl> ();
			early.animatorFileName = "Animation/Intro";
			Host.Wire (early);
			Frames ();
			AppLanguageManager.updateLang (ProfileConfig.TextLanguage_China);
			Assert.Equal ("Animation/Intro_cn", early._animator.runtimeAnimatorController.name);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void CancelWithoutChangesClosesWithoutAsking ()
	{
		using (var app = new App ()) {
			Saved ("Amy", "Ben");
			ProfileController list = App.OpenProfiles ();
			ProfileSettings form = list._profileSettingControl;
			Scenes.Click (list._btnEditProfile);
			Scenes.Click (form._btnCancel);
			Frames ();
			Assert.False (form._myUI.activeSelf);
			// Nothing changed, so the form closes without asking.
			Assert.Null (App.Find<AlertController> ());
		}
	}

	[Fact]
	public void NameIsCutToSixteenWithWideCharactersCountingTwo ()
	{
		using (var app = new App ()) {
			ProfileSettings form = App.OpenProfiles ()._profileSettingControl;
			// Nine wide characters count as 18, over the limit of 16, so eight are kept.
			form._tfName.text = "一二三四五六七八九";
			Scenes.Click (form._btnConfirm);
			Assert.Equal ("一二三四五六七八", Profile.profiles [0].profileName);
		}
	}

	[Fact]
	public void ServerStringRoundTripKeepsEverySettingAndTheStoryDemo ()
	{
		var config = new ProfileConfig { textLang = 2, speakLang = 1, dualLang = 1, autoDraw = 1, tranning = 1, border = 2, drawSpeed = 0, writeSide = 1, storyBookDemo = true };
		ProfileConfig back = ProfileConfig.fromString (config.toServerString ());
		// Compared as strings, so every field is checked in one assertion; drawSpeed 0 must
		// survive as well.
		Assert.Equal (config.toServerString (), back.toServerString ());
		Assert.True (back.storyBookDemo);
	}
}
