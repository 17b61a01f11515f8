using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Server;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the app as the example does, on a fresh data folder and a fresh server stand-in, with the app's static state
/// as a new process has it.
/// </summary>
public sealed class App : IDisposable
{
	static Dictionary<FieldInfo, object> initial;
	public readonly string Data;
	public readonly ServerStandIn Server;

	public App (bool launch = true)
	{
		RestoreStatics ();
		UnityEngine.Android.IABManager.Reset ();
		Data = Path.Combine (Path.GetTempPath (), "app-tests", Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (Data);
		Server = Scenes.StartServer (Path.Combine (Data, "server"));
		if (launch) Launch ();
	}

	/// <summary>Runs the launch to Home, as the example does.</summary>
	public void Launch ()
	{
		Scenes.Launch (Path.Combine (Data, "data"));
		Assert.True (Until (() => Host.ActiveScene == "Home" && AppManager.sharedManager._canvasSplash == null, 60), "Home not reached");
	}

	/// <summary>Runs the launch again on the same data folder, as a second start of the app.</summary>
	public void Relaunch ()
	{
		RestoreStatics ();
		AppConfig.App_ServerIP = Server.Address;
		Launch ();
	}

	/// <summary>Answers the open parental gate with the three numbers it asks for, or a wrong first one.</summary>
	public static void AnswerGate (bool right)
	{
		Assert.True (Until (() => Find<PersonalController> () != null, 5), "gate not opened");
		PersonalController gate = Find<PersonalController> ();
		var numbers = (List<int>)typeof (PersonalController).GetField ("_randomTargetNumber", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (gate);
		Button[] pads = { gate.btnPad0, gate.btnPad1, gate.btnPad2, gate.btnPad3, gate.btnPad4, gate.btnPad5, gate.btnPad6, gate.btnPad7, gate.btnPad8, gate.btnPad9 };
		foreach (int n in right ? numbers : new List<int> { numbers [0] == 2 ? 3 : 2, 1, 1 }) Scenes.Click (pads [n % 10]);
		Assert.True (Until (() => Find<PersonalController> () == null, 5), "gate not closed");
	}

	/// <summary>Taps Home's Manage profile button and waits for the profile scene.</summary>
	public static ProfileController OpenProfiles ()
	{
		Scenes.Click (Find<HomeControl> ()._btnManageProfile);
		for (int i = 0; i < 3; i++) Host.Step ();
		ProfileController list = Find<ProfileController> ();
		Assert.NotNull (list);
		return list;
	}

	/// <summary>Start game from Home; on a first run the temporary profile is named on the profile form first.</summary>
	public static void ToGameMenu (string name = "Amy")
	{
		Scenes.Click (Find<HomeControl> ()._btnStartGame);
		Assert.True (Until (() => Host.ActiveScene == "GameMenu" || Find<ProfileController> () != null, 5));
		if (Host.ActiveScene != "GameMenu") {
			ProfileSettings form = Find<ProfileController> ()._profileSettingControl;
			form._tfName.text = name;
			Scenes.Click (form._btnConfirm);
		}
		Assert.True (Until (() => Host.ActiveScene == "GameMenu", 5), "GameMenu not reached");
	}

	/// <summary>Loads the menu as Home's start button does.</summary>
	public static GameMenu Menu ()
	{
		SceneManager.LoadScene ("GameMenu");
		Assert.True (Until (() => Host.ActiveScene == "GameMenu" && Find<GameMenu> () != null));
		Until (() => false, 0.1f);
		return Find<GameMenu> ();
	}

	public static MissionSelection Selection ()
	{
		Scenes.Click (Menu ()._btnMission);
		Assert.True (Until (() => Find<MissionSelection> () != null && Find<MissionSelection> ()._cells.Count > 0));
		Until (() => false, 0.1f);
		return Find<MissionSelection> ();
	}

	/// <summary>Picks the book of this cell and waits until its map takes taps (after the first visit's scroll).</summary>
	public static MissionMap Map (int bookCell)
	{
		Scenes.Click (Selection ()._cells [bookCell].GetComponent<MissionExample> ()._btnSelf);
		Assert.True (Until (() => Host.ActiveScene == "MissionMap" && Find<MissionMap> () != null));
		MissionMap map = Find<MissionMap> ();
		Assert.True (Until (() => map._scrollRect.GetComponent<CanvasGroup> ().blocksRaycasts));
		return map;
	}

	public static GameObject Cell (MissionMap map, int level)
	{
		return map._gmLevelPanel.transform.Cast<Transform> ().Select (t => t.gameObject).Single (g => g.name.StartsWith (level + "Cell"));
	}

	/// <summary>Taps level n's cell on the map of the book in this cell and waits for the level's scene.</summary>
	public static void OpenLevel (int bookCell, int level, string scene)
	{
		Scenes.Click (Cell (Map (bookCell), level).GetComponent<Button> ());
		Assert.True (Until (() => Host.ActiveScene == scene), scene + " not opened from the map");
	}

	/// <summary>Buys through the store stand-in, told by this test to answer paid; the purchase is kept as the store screen keeps it.</summary>
	public static void Buy (string sku)
	{
		UnityEngine.Android.IABManager.PaidProducts.Add (sku);
		var buyer = new Buyer ();
		InAppPurchaseManager.purchase (buyer, sku);
		Assert.True (Until (() => buyer.receipt != null));
		Purchase.sharedPurchase ().addPurchasedBook (sku);
	}
	class Buyer : InAppPurchaseManagerDelegate
	{
		public string receipt;
		public void didPurchaseSuccess (string receipt) { this.receipt = receipt; }
		public void didPurchaseFail_isPurchasing (string SKU) { }
		public void didPurchaseFail_isNotReady (string pid) { }
		public void didPurchaseFail_isConnectionFail (string pid) { }
		public void didPurchaseFail_isVerifyFail (string pid) { }
		public void didRestoreSuccess (string receipt) { }
		public void didRestoreFinish () { }
		public void didRestoreFail (string text) { }
		public InAppPurchaseManagerDelegate didPurchaseIsOwnedAndStartRestore () { return this; }
	}

	/// <summary>The scene a job goes on to has been loaded.</summary>
	public static void AssertLoaded (string scene)
	{
		Assert.True (Until (() => Host.ActiveScene == scene), scene + " not loaded");
	}

	public static bool Until (Func<bool> condition, float seconds = 30) { return Host.RunUntil (condition, seconds); }

	public static T Find<T> () where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T> (); }

	/// <summary>Static fields of the app's scripts back to what they were before the first launch.</summary>
	static void RestoreStatics ()
	{
		Assembly scripts = typeof (AppManager).Assembly;
		var fields = scripts.GetTypes ().Where (t => !t.IsGenericTypeDefinition)
			.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where (f => !f.IsLiteral && !f.IsInitOnly);
		if (initial == null) {
			initial = new Dictionary<FieldInfo, object> ();
			foreach (FieldInfo f in fields) initial [f] = Copy (f.GetValue (null));
		}
		foreach (var pair in initial) pair.Key.SetValue (null, Copy (pair.Value));
	}
	static object Copy (object value)
	{
		if (value is IList list && value.GetType ().IsGenericType) return Activator.CreateInstance (value.GetType (), list);
		if (value is IDictionary dict && value.GetType ().IsGenericType) return Activator.CreateInstance (value.GetType (), dict);
		return value;
	}

	public void Dispose ()
	{
		Server.Dispose ();
		try { Directory.Delete (Data, true); } catch (IOException) { }
	}
}
