using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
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
