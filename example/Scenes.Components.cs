using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterComponents ()
	{
		Host.RegisterScene ("MainScene", BuildMainScene);
		Host.RegisterScene ("LevelListing", () => Canvas ("LevelListing"));
		Host.RegisterScene ("TestSound", BuildTestSound);
	}

	// ---- the prototype menu: its buttons are wired in its Start
	static void BuildMainScene ()
	{
		Wired<MainSceneManager> ("MainSceneManager", Canvas ("MainScene").transform);
	}

	// ---- the sound test panel: its buttons are wired in its Start
	static void BuildTestSound ()
	{
		Canvas canvas = Canvas ("TestSound");
		Wired<TestSoundPanel> ("TestSoundPanel", canvas.transform);
	}
}
