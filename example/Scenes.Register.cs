using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterRegister ()
	{
		Host.RegisterScene ("RegisterControl", BuildRegisterControl);
	}

	// ---- member registration (additive): found by ControllerLoader as "RegisterControl"; closing destroys the whole screen
	static void BuildRegisterControl ()
	{
		Canvas canvas = Canvas ("RegisterControl");
		RegisterController register = canvas.gameObject.AddComponent<RegisterController> ();
		register._myUI = canvas.gameObject;
		Host.Wire (register);
	}
}
