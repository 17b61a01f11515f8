using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RegisterTests
{
	const string Email = "kid@example.com";

	// ---- the user's steps

	/// <summary>Home's register button, then the register screen once it has started.</summary>
	static RegisterController OpenRegister ()
	{
		Scenes.Click (App.Find<HomeControl> ()._btnRegister.GetComponentInChildren<Button> ());
		return RegisterScreen ();
	}

	/// <summary>The register screen once it has started.</summary>
	static RegisterController RegisterScreen ()
	{
		// The controller can be found before it has started, so a filled-in title is taken as the
		// sign that its fields are ready to type into.
		Assert.True (App.Until (() => App.Find<RegisterController> () != null && App.Find<RegisterController> ()._txtTitle.text.Length > 0));
		return App.Find<RegisterController> ();
	}

	/// <summary>On the register screen (from Home unless given): types the e-mail, taps Register, opens the e-mail link,
	/// waits for the status poll, leaves the success alert a while (the poll goes on) and taps OK.</summary>
	static void Register (App app, RegisterController screen = null)
	{
		screen = screen ?? OpenRegister ();
		screen._ifEmail.text = Email;
		Scenes.Click (screen._btnRegister);
		// The link is opened only after exactly one register request has gone out and its untagged
		// one-button alert is showing.
		Assert.True (App.Until (() => app.Server.RequestsTo ("MemberRegister.asp").Count == 1 && Alert ("") is AlertController a && a._panOneButton.activeSelf));
		app.Server.VerifyMember (Email);
		// The status poll gets up to ten seconds to see the verified member.
		Assert.True (App.Until (() => Alert ("RegisterSuccess") != null, 10));
		// The success alert stays open for six seconds while the status poll keeps running. The
		// first job counts on this for its two or more status requests.
		Host.RunFor (6);
		Scenes.Click (Alert ("RegisterSuccess")._btnCancel1);
		Assert.True (App.Until (() => App.Find<RegisterController> () == null));
	}

	/// <summary>The open alert with this tag (alerts are found by their names, as the app does).</summary>
	static AlertController Alert (string tag)
	{
		// Alert-49 down to Alert-0 are tried, so the highest-numbered open alert with the tag
		// wins. An alert numbered above 49 is never found.
		for (int i = 49; i >= 0; i--) {
			AlertController alert = AlertController.getAlert ("Alert-" + i);
			// An alert whose UI is gone no longer counts as open.
			if (alert != null && alert._myUI != null && alert.tag == tag) return alert;
		}
		return null;
	}

	/// <summary>Names the profile on the profile form and taps Confirm.</summary>
	static void Confirm (ProfileSettings form, string name)
	{
		form._tfName.text = name;
		Scenes.Click (form._btnConfirm);
	}

	/// <summary>A named profile added through Profile.addProfile, as ProfileController does on confirm.</summary>
	static Profile AddProfile (string name)
	{
		Profile profile = new Profile ();
		profile.profileName = name;
		Profile.addProfile (profile);
		return profile;
	}

	/// <summary>The member's other device deletes this profile on the server.</summary>
	static void DeleteElsewhere (App app, int key)
	{
		var form = new Dictionary<string, string> { { "action", "EProfile" }, { "ProfileKey", key.ToString () }, { "IsDeleted", "1" },
			{ "Email", Email }, { "Password", app.Server.Members.Single ().AccessToken } };
		using (var client = new System.Net.Http.HttpClient ())
			Assert.True (client.PostAsync (app.Server.BaseUrl + "MemberProfile.asp", new System.Net.Http.FormUrlEncodedContent (form)).Result.IsSuccessStatusCode);
	}

	/// <summary>The server is down for a second, then back: nothing reaches it in its first half second back.</summary>
	static void ServerDownForASecond (App app, string action)
	{
		app.Server.Stop ();
		Host.RunFor (1);
		app.Server.Start ();
		// The restarted server may listen at another address, so the app is pointed at it again.
		AppConfig.App_ServerIP = app.Server.Address;
		Host.RunFor (0.5f);
		// GProfile goes to MemberProfile.asp and GHistory to MemberProfileHistory.asp. If the
		// action shows up in the first half second back, the retry came too soon.
		Assert.DoesNotContain (app.Server.RequestsTo (action == "GProfile" ? "MemberProfile.asp" : "MemberProfileHistory.asp"), r => r.Form ["action"] == action);
	}

	static UserConfig SavedUserConfig () { return Storage.loadSave<UserConfig> ("UserConfig.dat"); }

	static List<Profile> SavedProfiles ()
	{
#pragma warning disable SYSLIB0011
		using (Stream stream = File.OpenRead (Profile.profileFileName))
			return (List<Profile>)new BinaryFormatter ().Deserialize (stream);
#pragma warning restore SYSLIB0011
	}

	// ---- the jobs

	[Fact]
	public void RegisterFromHomeUntilVerified ()
	{
		using (var app = new App ()) {
			Register (app);
			Server.ServerMember member = app.Server.Members.Single ();
			Assert.True (member.IsVerified);
			// Two or more requests show the poll went on after its first answer.
			Assert.True (app.Server.RequestsTo ("MemberVerifyStatus.asp").Count >= 2);
			UserConfig saved = SavedUserConfig ();
			Assert.Equal (Email, saved.registerEmail);
			Assert.Equal (member.AccessToken, saved.registerPassword);
			Assert.True (saved.hasRegistered);
			// A registered member may create 99 profiles; an unregistered one may create 1 (see
			// UnregisteredProfilesStayOnTheDevice).
			Assert.Equal (99, AppConfig.userConfig.maxCreateProfile);
			Assert.False (App.Find<HomeControl> ()._btnRegister.activeSelf);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void RegisteredMemberRestoresProfilesAndHistories ()
	{
		using (var app = new App ()) {
			// The server's total time of 120 is expected back as the profile's play time.
			int key = app.Server.AddProfile (Email, "Amy", new ProfileConfig ().toServerString (), totalTime: 120);
			app.Server.AddHistory (key, "1", "Level1", 1, 30, new DateTime (2020, 5, 1));
			Register (app);
			// Confirm2 accepts the offer to restore; Cancel2 declines it
			// (DecliningTheRestoreOfferFetchesNothing).
			Scenes.Click (Alert (MemberRegister.ALERT_LOAD_PREVIOUS_PROFILE)._btnConfirm2);
			Assert.True (App.Until (() => Alert (MemberRegister.ALERT_LOAD_PREVIOUS_PROFILEHistory) is AlertController a && a._panOneButton.activeSelf, 10));

			Profile amy = SavedProfiles ().Single ();
			Assert.Equal (("Amy", key, 120, 1), (amy.profileName, amy.profileKey, amy.playTime, amy.star));
			Assert.False (amy.isWaitDownloadHistory);
			ProfileHistory history = amy.profileHistoryArray.Single ();
			Assert.Equal (("1", "Level1", true), (history.missionID, history.missionText, history.isSentToServer));
			Assert.False (SavedUserConfig ().hasPreviousProfile);
			// The restored history is already marked sent, so nothing is uploaded again.
			Assert.Single (app.Server.Histories);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ARestoreFromHomeWaitsOutTheServerAndEndsWithNoProfilesLeft ()
	{
		using (var app = new App ()) {
			int key = app.Server.AddProfile (Email, "Amy", new ProfileConfig ().toServerString ());
			Register (app);
			// The profile is deleted on the server and the server is stopped before the offer is
			// accepted. The first GProfile therefore fails, and the retry finds nothing to
			// restore.
			DeleteElsewhere (app, key);
			app.Server.Stop ();
			Scenes.Click (Alert (MemberRegister.ALERT_LOAD_PREVIOUS_PROFILE)._btnConfirm2);
			ServerDownForASecond (app, "GProfile");
			Assert.True (App.Until (() => Alert ("GetProfileAlertTag") is AlertController a && a._panOneButton.activeSelf, 10), "restore alert left waiting");
			Assert.DoesNotContain (Profile.profiles, p => p.profileName == "Amy");
		}
	}

	[Fact]
	public void ARestoreFromTheProfileScreenWaitsOutTheServerAndEndsWithNoProfilesLeft ()
	{
		using (var app = new App ()) {
			int key = app.Server.AddProfile (Email, "Amy", new ProfileConfig ().toServerString ());
			ProfileController list = App.OpenProfiles ();
			// Ben fills the single profile an unregistered user may have, so the add that follows
			// asks to register.
			Confirm (list._profileSettingControl, "Ben");
			Scenes.Click (list._btnAddProfile);
			Assert.True (App.Until (() => Alert (ProfileController.ALERT_REGISTER_HINT) != null));
			Scenes.Click (Alert (ProfileController.ALERT_REGISTER_HINT)._btnConfirm2);
			Register (app, RegisterScreen ());
			DeleteElsewhere (app, key);
			app.Server.Stop ();
			Scenes.Click (Alert (ProfileController.ALERT_LOAD_PREVIOUS_PROFILE)._btnConfirm2);
			ServerDownForASecond (app, "GProfile");
			Assert.True (App.Until (() => Alert ("GetProfileAlertTag") is AlertController a && a._panOneButton.activeSelf, 10), "restore alert left waiting");
			// Ben, made on the device, survives a restore that brings nothing back.
			Assert.Equal ("Ben", Profile.profiles.Single ().profileName);
		}
	}

	[Fact]
	public void HistoriesThatFailToLoadAreFetchedAgainAfterAWait ()
	{
		using (var app = new App ()) {
			int key = app.Server.AddProfile (Email, "Amy", new ProfileConfig ().toServerString ());
			app.Server.AddHistory (key, "1", "Level1", 1, 30, new DateTime (2020, 5, 1));
			Register (app);
			Scenes.Click (Alert (MemberRegister.ALERT_LOAD_PREVIOUS_PROFILE)._btnConfirm2);
			ServerDownForASecond (app, "GHistory");
			Assert.True (App.Until (() => Alert (MemberRegister.ALERT_LOAD_PREVIOUS_PROFILEHistory) is AlertController a && a._panOneButton.activeSelf, 10));
			Assert.Single (Profile.profiles.Single ().profileHistoryArray);
		}
	}

	[Fact]
	public void RegisteringFromProfileControlAllowsTheAddAndProfilesAreUploadedAndUpdated ()
	{
		using (var app = new App ()) {
			ProfileController list = App.OpenProfiles ();
			ProfileSettings form = list._profileSettingControl;
			Confirm (form, "Amy");
			Scenes.Click (list._btnAddProfile);
			Assert.True (App.Until (() => Alert (ProfileController.ALERT_REGISTER_HINT) != null));
			Scenes.Click (Alert (ProfileController.ALERT_REGISTER_HINT)._btnConfirm2);
			Register (app, RegisterScreen ());
			// After registering, the profile form is still open, so the blocked add can go ahead.
			Assert.True (form._myUI.activeSelf);
			Confirm (form, "Ben");
			// Amy was added first, so Ben is the second profile.
			Profile ben = Profile.profiles [1];
			Assert.True (App.Until (() => ben.isSavedToServer));
			Assert.Equal ("Ben", app.Server.Profiles.Single (p => p.ProfileKey == ben.profileKey).Name);

			Scenes.Click (list._btnEditProfile);
			Confirm (form, "Benny");
			Assert.True (App.Until (() => app.Server.Profiles.Single (p => p.ProfileKey == ben.profileKey).Name == "Benny"));
			Assert.Contains (SavedProfiles (), p => p.profileKey == ben.profileKey && p.isSavedToServer);
			string token = app.Server.Members.Single ().AccessToken;
			// Every profile request carries the member's e-mail and access token.
			Assert.All (app.Server.RequestsTo ("MemberProfile.asp"), r => Assert.Equal ((Email, token), (r.Form ["Email"], r.Form ["Password"])));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void FinishedLevelHistoryIsUploadedAndMarkedSent ()
	{
		using (var app = new App ()) {
			Register (app);
			Profile ben = AddProfile ("Ben");
			Assert.True (App.Until (() => ben.isSavedToServer));
			BookInfo book = GameManager.currentManager.getBook ("1");
			book.loadAdvancedInfo ();
			string level = book.advancedInfo.levels [0].text;
			ben.completeMissionLevel ("1", level, 30);
			Assert.True (App.Until (() => app.Server.Histories.Count == 1));
			Assert.Equal ((ben.profileKey, "1", level, 30), (app.Server.Histories [0].ProfileKey, app.Server.Histories [0].Mission, app.Server.Histories [0].MissionLevel, app.Server.Histories [0].PlayTime));
			Assert.True (App.Until (() => SavedProfiles ().Single (p => p.profileKey == ben.profileKey).profileHistoryArray.Single ().isSentToServer));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void EmptyEmailFieldSendsNothing ()
	{
		using (var app = new App ()) {
			RegisterController screen = OpenRegister ();
			Scenes.Click (screen._btnRegister);
			// Twelve seconds is longer than any wait used for the poll, so a late request would
			// show up here.
			Host.RunFor (12);
			Assert.Empty (app.Server.RequestsTo ("MemberVerifyStatus.asp"));
			Assert.Empty (app.Server.RequestsTo ("MemberRegister.asp"));
			Assert.Equal ("", SavedUserConfig ().registerEmail);
			Assert.Null (Alert (""));
			Assert.Empty (Host.Errors);
		}
	}

	// ---- the rules they rest on

	[Fact]
	public void UnregisteredProfilesStayOnTheDevice ()
	{
		using (var app = new App ()) {
			Profile ben = AddProfile ("Ben");
			Host.RunFor (1);
			Assert.False (ben.isSavedToServer);
			Assert.Empty (app.Server.RequestsTo ("MemberProfile.asp"));
			// An unregistered user may have only one profile.
			Assert.Equal (1, AppConfig.userConfig.maxCreateProfile);
		}
	}

	[Fact]
	public void DecliningTheRestoreOfferFetchesNothing ()
	{
		using (var app = new App ()) {
			app.Server.AddProfile (Email, "Amy", new ProfileConfig ().toServerString ());
			Register (app);
			Scenes.Click (Alert (MemberRegister.ALERT_LOAD_PREVIOUS_PROFILE)._btnCancel2);
			Host.RunFor (1);
			Assert.DoesNotContain (app.Server.RequestsTo ("MemberProfile.asp"), r => r.Form ["action"] == "GProfile");
			Assert.DoesNotContain (Profile.profiles, p => p.profileName == "Amy");
			Assert.False (SavedUserConfig ().hasPreviousProfile);
			Assert.Empty (Host.Errors);
		}
	}
}
