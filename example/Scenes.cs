using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Server;

/// <summary>
/// The builders of every scene the code loads, standing in for the engine's scene files: each makes the scene's named
/// objects and components and sets the fields that the editor would set; the rest is wired with blank objects.
/// </summary>
public static partial class Scenes
{
	public static string Root { get { return AppContext.BaseDirectory; } }

	/// <summary>Starts the server stand-in on this machine and points the app at it.</summary>
	public static ServerStandIn StartServer (string contentFolder)
	{
		Directory.CreateDirectory (contentFolder);
		var server = new ServerStandIn (contentFolder);
		server.Start ();
		AppConfig.App_ServerIP = server.Address;
		return server;
	}

	/// <summary>Sets the data folders, registers every scene and loads the launch scene.</summary>
	public static void Launch (string dataFolder)
	{
		Setup (dataFolder);
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Launch");
	}

	public static void Setup (string dataFolder)
	{
		Host.ResourcesPath = Path.Combine (Root, "Resources");
		Host.StreamingAssetsPath = Path.Combine (Root, "StreamingAssets");
		Host.DataPath = Root;
		Host.Reset (dataFolder);
		Host.RegisterScene ("Launch", BuildLaunch);
		Host.RegisterScene ("Home", BuildHome);
		Host.RegisterScene ("PersonalControl", BuildPersonalControl);
		Host.RegisterScene ("AlertControl", BuildAlertControl);
		RegisterProfiles ();
		RegisterRegister ();
		RegisterMissions ();
		RegisterDraw ();
		RegisterTest ();
		RegisterBooks ();
		RegisterPurchase ();
		RegisterComponents ();
	}

	// ---- helpers
	static GameObject UI (string name, Transform parent = null)
	{
		var go = new GameObject (name);
		go.AddComponent<RectTransform> ();
		if (parent != null) go.transform.SetParent (parent, false);
		return go;
	}
	static T Make<T> (string name, Transform parent = null) where T : Component
	{
		return UI (name, parent).AddComponent<T> ();
	}
	/// <summary>A component on its own object, its unset fields wired as the editor would.</summary>
	static T Wired<T> (string name, Transform parent = null) where T : Component
	{
		T c = Make<T> (name, parent);
		Host.Wire (c);
		return c;
	}
	static Canvas Canvas (string name)
	{
		Canvas canvas = Make<Canvas> (name);
		canvas.gameObject.AddComponent<CanvasScaler> ();
		canvas.gameObject.AddComponent<GraphicRaycaster> ();
		return canvas;
	}
	static Button Button (string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
	{
		Button b = Make<Button> (name, parent);
		Make<Text> ("Text", b.transform);
		b.targetGraphic = b.gameObject.AddComponent<Image> ();
		if (onClick != null) b.onClick.AddListener (onClick);
		return b;
	}
	static void Under (Component parent, params Component[] children)
	{
		foreach (Component c in children) c.transform.SetParent (parent.transform, false);
	}

	/// <summary>A tap on a button as a user makes it: only an active, interactable button clicks.</summary>
	public static void Click (Button button)
	{
		button.OnPointerClick (new PointerEventData (EventSystem.current));
	}

	// ---- Launch: AppManager with the managers that start inactive, the splash and the downloader
	static void BuildLaunch ()
	{
		GameObject eventSystem = UI ("EventSystem");
		eventSystem.AddComponent<EventSystem> ();
		Canvas splash = Canvas ("CanvasSplash");
		Make<Image> ("Splash", splash.transform);

		var app = new GameObject ("AppManager");
		AppManager manager = app.AddComponent<AppManager> ();
		app.AddComponent<AppConsloe> ();
		GameObject others = UI ("OtherComponents", app.transform);
		others.SetActive (false);
		Make<FileManager> ("FileManager", others.transform);
		Make<GameManager> ("GameManager", others.transform);
		Make<AppConfig> ("AppConfig", others.transform);
		Make<AudioManager> ("AudioManager", others.transform);
		LoadingManager loading = Wired<LoadingManager> ("LoadingManager", others.transform);
		loading._canvas.gameObject.SetActive (false);
		InAppPurchaseManager purchase = Make<InAppPurchaseManager> ("InAppPurchaseManager", others.transform);
		purchase.mCampaignHelper = Make<CampaignHelper> ("CampaignHelper", others.transform);
		Make<PromotionHelper> ("PromotionHelper", others.transform);
		Make<NotificationManager> ("NotificationManager", others.transform);
		GameObject language = UI ("AppLanguageManager", others.transform);
		language.AddComponent<AppLanguageManager> ();
		language.AddComponent<TextLocalized> ();

		Canvas downloaderCanvas = Canvas ("DataDownloader");
		downloaderCanvas.transform.SetParent (app.transform, false);
		AppFileDownloader downloader = Wired<AppFileDownloader> ("AppFileDownloader", downloaderCanvas.transform);
		downloader.gameObject.SetActive (false);

		manager._eventSystem = eventSystem;
		manager._canvasSplash = splash;
		manager._otherComponentObject = others;
		manager._dataDownloader = downloader;
		manager._systemFont = new Font ();
	}

	// ---- Home
	static void BuildHome ()
	{
		Canvas canvas = Canvas ("Home");
		HomeControl home = canvas.gameObject.AddComponent<HomeControl> ();
		home._gAnimator = Make<Animator> ("HomeGraphic", canvas.transform);
		home._gAnimator.gameObject.AddComponent<CanvasGroup> ().alpha = 0;
		Host.Wire (home);
		Make<Image> ("Finger", home._gmFingerAnimation.transform);
		root_banner_info_controller about = home._gmCompleteBlock_About;
		about._animator.gameObject.AddComponent<CanvasGroup> ();
		about.gameObject.SetActive (false);
		home._gameObjectCSPage.SetActive (false);
		Button ("BtnRegister", home._btnRegister.transform, home.showRegister);
		Button ("BtnWebsite", home._gameObjectCSPage.transform, home.visitWebSite);
		Button ("BtnPrivacy", home._gameObjectCSPage.transform, home.visitWebSite_Privacy);
		Button ("BtnSupport", home._gameObjectCSPage.transform, home.sendSupportEmail);
		Button ("BtnClose", home._gameObjectCSPage.transform, () => home.showCSPage (false));
	}

	// ---- the parental gate (additive)
	static void BuildPersonalControl ()
	{
		Canvas canvas = Canvas ("PersonalControl");
		PersonalController gate = canvas.gameObject.AddComponent<PersonalController> ();
		canvas.gameObject.name = "PersonalController";
		gate._self = canvas.gameObject;
		gate._txtList = new List<Text> ();
		for (int i = 0; i < 3; i++) gate._txtList.Add (Make<Text> ("TxtNumber" + i, canvas.transform));
		Host.Wire (gate);
		Button[] pads = { gate.btnPad0, gate.btnPad1, gate.btnPad2, gate.btnPad3, gate.btnPad4, gate.btnPad5, gate.btnPad6, gate.btnPad7, gate.btnPad8, gate.btnPad9 };
		for (int i = 0; i < pads.Length; i++) {
			int n = i == 0 ? 10 : i;
			pads [i].onClick.AddListener (() => gate.onButtonPadClicked (n));
		}
	}

	// ---- an alert (additive, one scene a alert)
	static void BuildAlertControl ()
	{
		Canvas canvas = Canvas ("AlertControl");
		AlertController alert = canvas.gameObject.AddComponent<AlertController> ();
		alert._myCanvas = canvas;
		alert._myUI = canvas.gameObject;
		alert._mainPanel = UI ("MainPanel", canvas.transform);
		alert._panOneButton = UI ("PanOneButton", alert._mainPanel.transform);
		alert._panTwoButton = UI ("PanTwoButton", alert._mainPanel.transform);
		alert._txtTitle = Make<Text> ("TxtTitle", alert._mainPanel.transform);
		alert._txtHint = Make<Text> ("TxtHint", alert._mainPanel.transform);
		alert._btnCancel1 = Button ("BtnCancel1", alert._panOneButton.transform);
		alert._txtCancel1 = alert._btnCancel1.GetComponentInChildren<Text> ();
		alert._btnCancel2 = Button ("BtnCancel2", alert._panTwoButton.transform);
		alert._txtCancel2 = alert._btnCancel2.GetComponentInChildren<Text> ();
		alert._btnConfirm2 = Button ("BtnConfirm2", alert._panTwoButton.transform);
		alert._txtConfirm2 = alert._btnConfirm2.GetComponentInChildren<Text> ();
	}
}
