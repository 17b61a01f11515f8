using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The builders of every scene the code loads, standing in for the engine's scene files: each makes the scene's named
/// objects and components and sets the fields that the editor would set; the rest is wired with blank objects.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The host's resource, streaming and data paths all hang off this folder.
	/// </summary>
	public static string Root { get { return AppContext.BaseDirectory; } }

	/// <summary>Starts the server stand-in on this machine and points the app at it.</summary>
	public static ServerStandIn StartServer (string contentFolder)
	{
		// CreateDirectory does nothing when the folder already exists, so a reused folder keeps
		// its contents.
		Directory.CreateDirectory (contentFolder);
		var server = new ServerStandIn (contentFolder);
		server.Start ();
		// The address is read after Start, so it comes from the running server.
		AppConfig.App_ServerIP = server.Address;
		return server;
	}

	/// <summary>Sets the data folders, registers every scene and loads the launch scene; the activity starts the expansion file's download.</summary>
	public static void Launch (string dataFolder)
	{
		// Scenes must be registered before LoadScene asks for "Launch".
		Setup (dataFolder);
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Launch");
		// The download starts only after the launch scene is loaded and its AppFileDownloader
		// exists.
		UnityEngine.Android.ExpansionFileDownload.Start ();
	}

	public static void Setup (string dataFolder)
	{
		// Resources and StreamingAssets sit under Root, and DataPath is Root itself.
		Host.ResourcesPath = Path.Combine (Root, "Resources");
		Host.StreamingAssetsPath = Path.Combine (Root, "StreamingAssets");
		Host.DataPath = Root;
		Host.Reset (dataFolder);
		Host.RegisterScene ("Launch", BuildLaunch);
		Host.RegisterScene ("Home", BuildHome);
		Host.RegisterScene ("PersonalControl", BuildPersonalControl);
		Host.RegisterScene ("AlertControl", BuildAlertControl);
		Host.RegisterScene ("ProfileControl", BuildProfileControl);
		Host.RegisterScene ("RegisterControl", BuildRegisterControl);
		Host.RegisterScene ("GameMenu", BuildGameMenu);
		Host.RegisterScene ("MissionSelection", BuildMissionSelection);
		Host.RegisterScene ("MissionMap", BuildMissionMap);
		Host.RegisterScene ("GamePlay_Draw", BuildGamePlayDraw);
		for (int i = 0; i < WordBooks.GetLength (0); i++) {
			string hex = WordBooks [i, 0], book = WordBooks [i, 1];
			// hex and book are declared inside the loop body, so each lambda captures its own
			// pair. If the lambdas captured i, every builder would read i after the loop ends,
			// which is 16, one past the table's last row.
			Host.RegisterScene (hex, () => BuildWord (hex, book));
		}
		foreach (string book in new[] { "1", "2" })
			Host.RegisterScene ("RunningAnimation_Book_" + book, BuildRunningAnimation);
		Host.RegisterScene ("GamePlay_Test", BuildTest);
		Host.RegisterScene ("Vocabulary", BuildVocabulary);
		Host.RegisterScene ("StoryBook", BuildStoryBook);
		Host.RegisterScene ("Report", BuildReport);
		Host.RegisterScene ("Purchase", BuildPurchase);
		Host.RegisterScene ("CampaignSamsung", BuildCampaignSamsung);
		Host.RegisterScene ("MainScene", BuildMainScene);
		// LevelListing is only a bare canvas.
		Host.RegisterScene ("LevelListing", () => Canvas ("LevelListing"));
		Host.RegisterScene ("TestSound", BuildTestSound);
	}

	// ---- helpers
	static GameObject UI (string name, Transform parent = null)
	{
		var go = new GameObject (name);
		// Adding a RectTransform replaces the object's Transform, which the sizeDelta casts
		// throughout rely on.
		go.AddComponent<RectTransform> ();
		// Passing false keeps the child's local position, rotation and scale rather than its world
		// ones.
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
		// Without a GraphicRaycaster, pointer events never reach the canvas's graphics, so no
		// button on it could be clicked.
		canvas.gameObject.AddComponent<GraphicRaycaster> ();
		return canvas;
	}
	static Button Button (string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
	{
		Button b = Make<Button> (name, parent);
		Make<Text> ("Text", b.transform);
		// The Image gives the button something that takes raycasts and that its transitions tint.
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
		// A new PointerEventData names the left button, which is the only button a Button responds
		// to.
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
		// The holder is made inactive before any manager is added under it, so none of them gets
		// Awake or Start yet. They all wake together when the object kept in _otherComponentObject
		// is activated.
		others.SetActive (false);
		Make<FileManager> ("FileManager", others.transform);
		Make<GameManager> ("GameManager", others.transform);
		Make<AppConfig> ("AppConfig", others.transform);
		Make<AudioManager> ("AudioManager", others.transform);
		LoadingManager loading = Wired<LoadingManager> ("LoadingManager", others.transform);
		// The loading screen starts hidden; its canvas was made by Wire.
		loading._canvas.gameObject.SetActive (false);
		InAppPurchaseManager purchase = Make<InAppPurchaseManager> ("InAppPurchaseManager", others.transform);
		// Make does not wire, so the purchase manager's campaign helper is assigned here.
		purchase.mCampaignHelper = Make<CampaignHelper> ("CampaignHelper", others.transform);
		Make<PromotionHelper> ("PromotionHelper", others.transform);
		Make<NotificationManager> ("NotificationManager", others.transform);
		GameObject language = UI ("AppLanguageManager", others.transform);
		// The language manager and the localised text share one object.
		language.AddComponent<AppLanguageManager> ();
		language.AddComponent<TextLocalized> ();

		Canvas downloaderCanvas = Canvas ("DataDownloader");
		downloaderCanvas.transform.SetParent (app.transform, false);
		AppFileDownloader downloader = Wired<AppFileDownloader> ("AppFileDownloader", downloaderCanvas.transform);
		// The downloader starts inactive under its canvas.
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
		// Fields set before Wire are kept, and Wire fills only the ones still unset.
		home._gAnimator = Make<Animator> ("HomeGraphic", canvas.transform);
		// With alpha 0 the home graphic starts invisible.
		home._gAnimator.gameObject.AddComponent<CanvasGroup> ().alpha = 0;
		Host.Wire (home);
		// _gmFingerAnimation exists only once Wire has run, so the finger image is added after the
		// call.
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
		// The Image gives the press area a graphic that takes raycasts, so presses on it reach
		// LongPressObject.
		Make<Image> ("ConsolePressArea", canvas.transform).gameObject.AddComponent<LongPressObject> ().time = 3;
	}

	// ---- the parental gate (additive)
	static void BuildPersonalControl ()
	{
		Canvas canvas = Canvas ("PersonalControl");
		PersonalController gate = canvas.gameObject.AddComponent<PersonalController> ();
		// The canvas object is renamed after the controller, while the scene keeps its own name.
		canvas.gameObject.name = "PersonalController";
		gate._self = canvas.gameObject;
		// The three number texts are set before Wire, so Wire keeps this list.
		gate._txtList = new List<Text> ();
		for (int i = 0; i < 3; i++) gate._txtList.Add (Make<Text> ("TxtNumber" + i, canvas.transform));
		Host.Wire (gate);
		Button[] pads = { gate.btnPad0, gate.btnPad1, gate.btnPad2, gate.btnPad3, gate.btnPad4, gate.btnPad5, gate.btnPad6, gate.btnPad7, gate.btnPad8, gate.btnPad9 };
		for (int i = 0; i < pads.Length; i++) {
			// n is a new variable on each pass, so each listener captures its own value rather
			// than the shared counter. Pad 0 sends 10 and every other pad sends its own digit, so
			// btnPad7 sends 7.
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
		// Each label is the Text child that Button made.
		alert._txtCancel1 = alert._btnCancel1.GetComponentInChildren<Text> ();
		alert._btnCancel2 = Button ("BtnCancel2", alert._panTwoButton.transform);
		alert._txtCancel2 = alert._btnCancel2.GetComponentInChildren<Text> ();
		alert._btnConfirm2 = Button ("BtnConfirm2", alert._panTwoButton.transform);
		alert._txtConfirm2 = alert._btnConfirm2.GetComponentInChildren<Text> ();
	}

	// ---- the profile list with its create/edit form (additive, from Home's Manage profile)
	static void BuildProfileControl ()
	{
		Canvas canvas = Canvas ("ProfileController");
		ProfileController list = canvas.gameObject.AddComponent<ProfileController> ();
		list._myUI = canvas.gameObject;
		list._defaultCell = Host.Asset (() => {
			ProfileCell cell = Make<ProfileCell> ("ProfileCell");
			cell._btnProfileName = Button ("BtnProfileName", cell.transform);
			// The background is the Image that Button set as the target graphic.
			cell._imgProfileBG = cell._btnProfileName.GetComponent<Image> ();
			return cell.gameObject;
		});
		// The form is built and assigned before Wire, so Wire keeps it instead of making its own.
		list._profileSettingControl = BuildProfileSettings (canvas.transform);
		Host.Wire (list);
	}

	/// <summary>The form: its own object is the panel it shows and hides; each selection group lists its buttons in
	/// the order of ProfileConfig's values.</summary>
	static ProfileSettings BuildProfileSettings (Transform parent)
	{
		ProfileSettings form = Make<ProfileSettings> ("ProfileSettings", parent);
		form._myUI = form.gameObject;
		Host.Wire (form);
		// Wire made _tfName, so its text component can only be attached after that call.
		form._tfName.textComponent = Make<Text> ("Text", form._tfName.transform);
		Transform lang = form._groupTextLang.transform;
		// Each list follows the order of ProfileConfig's values, so the button at index n stands
		// for value n and reordering a list changes what it selects. The text-language buttons are
		// made here; the other groups reuse buttons that Wire made.
		form._groupTextLang.buttonGroup = new List<Button> { Button ("BtnHongKong", lang), Button ("BtnTaiwan", lang), Button ("BtnChina", lang) };
		form._groupSpeakLang.buttonGroup = new List<Button> { form._btnHK, form._btnCN };
		form._groupDualLang.buttonGroup = new List<Button> { form._btnDualOpen, form._btnDualClose };
		form._groupAutoDraw.buttonGroup = new List<Button> { form._btnAutoDrawOpen, form._btnAutoDrawClose };
		form._groupTranning.buttonGroup = new List<Button> { form._btnTranningOpen, form._btnTranningClose };
		form._groupPath.buttonGroup = new List<Button> { form._btn8Path, form._btn9Path, form._btnNoPath };
		form._groupDrawSpeed.buttonGroup = new List<Button> { form._btnDrawSpeedSlow, form._btnDrawSpeedNormal, form._btnDrawSpeedFast };
		form._groupWriteSide.buttonGroup = new List<Button> { form._btnWriteSideRight, form._btnWriteSideLeft };
		return form;
	}

	// ---- member registration (additive): found by ControllerLoader as "RegisterControl"; closing destroys the whole screen
	static void BuildRegisterControl ()
	{
		Canvas canvas = Canvas ("RegisterControl");
		RegisterController register = canvas.gameObject.AddComponent<RegisterController> ();
		register._myUI = canvas.gameObject;
		Host.Wire (register);
	}

	// ---- the game menu: four buttons and the bar (the menu adds its listeners itself)
	static void BuildGameMenu ()
	{
		Canvas canvas = Canvas ("GameMenu");
		GameMenu menu = canvas.gameObject.AddComponent<GameMenu> ();
		Host.Wire (menu);
	}

	// ---- the book grid: a cell prefab with its overlays, laid out on the scrollable panel
	static void BuildMissionSelection ()
	{
		Canvas canvas = Canvas ("MissionSelection");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (2048, 1536);
		MissionSelection selection = canvas.gameObject.AddComponent<MissionSelection> ();
		selection._canvas = canvas.gameObject;
		selection._cells = new List<GameObject> ();
		selection._scrollRect = Make<ScrollRect> ("ScrollRect", canvas.transform);
		((RectTransform)selection._scrollRect.transform).sizeDelta = new Vector2 (2048, 1336);
		selection._scrollablePanel = UI ("ScrollablePanel", selection._scrollRect.transform);
		// Making the panel the scroll content means that scrolling moves the cells placed on it.
		selection._scrollRect.content = (RectTransform)selection._scrollablePanel.transform;
		selection._gmFinger = UI ("Finger", selection._scrollablePanel.transform);
		selection._defaultCell = Host.Asset (() => {
			MissionExample cell = Wired<MissionExample> ("MissionExample");
			((RectTransform)cell.transform).sizeDelta = new Vector2 (400, 400);
			// A Button on the completed overlay makes it clickable. All four overlays start
			// hidden.
			cell._imgComplete.AddComponent<Button> ();
			cell._imgComplete.SetActive (false);
			cell._imgLockImage.gameObject.SetActive (false);
			cell._imgComingSoon.gameObject.SetActive (false);
			cell._imgPreparing.gameObject.SetActive (false);
			return cell.gameObject;
		});
		Host.Wire (selection);
		// the downloader is the app's own, taken in Start
		UnityEngine.Object.DestroyImmediate (selection.downloader.gameObject);
		selection.downloader = null;
	}

	// ---- the level map: background, path, player, level cell prefabs, reward flights and the two blocks
	static void BuildMissionMap ()
	{
		Canvas canvas = Canvas ("MissionMap");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (1024, 768);
		MissionMap map = canvas.gameObject.AddComponent<MissionMap> ();
		map._canvas = canvas.gameObject;
		map._scrollRect = Make<ScrollRect> ("ScrollRect", canvas.transform);
		((RectTransform)map._scrollRect.transform).sizeDelta = new Vector2 (1024, 768);
		map._scrollRect.gameObject.AddComponent<CanvasGroup> ();
		map._gmScrollable = UI ("Scrollable", map._scrollRect.transform);
		map._gmScrollable.AddComponent<CanvasGroup> ();
		// Scrolling moves Scrollable, and with it the content, path and player beneath.
		map._scrollRect.content = (RectTransform)map._gmScrollable.transform;
		map._gmContent = UI ("Content", map._gmScrollable.transform);
		map._viewBackground = UI ("Background", map._gmContent.transform);
		map._gmLevelPanel = UI ("LevelPanel", map._gmContent.transform);
		map._gPlayerAnimator = Make<Animator> ("Player", map._gmContent.transform);
		map._gPlayer = map._gPlayerAnimator.gameObject;
		map._curve = Make<BezierCurve> ("Curve", map._gmContent.transform);
		map._curve.Reset ();
		map.fingerAnimation = Make<FingerIdleAnimation> ("Finger", map._gmContent.transform);
		Make<Image> ("FingerImage", map.fingerAnimation.transform);

		// The flags are showsWord and then clickable. Only the complete and next-play cells show
		// the word, and only the next-play cell lets taps through.
		map._completeCell = LevelCell ("CompleteCell", true, true);
		map._nextPlayCell = LevelCell ("NextPlayCell", true, false);
		map._purchaseLockedCell = LevelCell ("PurchaseLockedCell", false, true, "ImgLock");
		map._diamondCell = LevelCell ("DiamondCell", false, true);
		map._dragBallCell = LevelCell ("DragBallCell", false, true);
		map._dragBallLockedCell = LevelCell ("DragBallLockedCell", false, true, "ImgLock");

		map._gmFlyingPanel = UI ("FlyingPanel", canvas.transform);
		map._flyStar = Make<FlyAnimation_Star> ("FlyStar", map._gmFlyingPanel.transform);
		map._flyStar.starObject = Make<Animator> ("Star", map._flyStar.transform).gameObject;
		map._flyStar.speed = 10;
		map._flyDiamond = Make<FlyAnimation_Diamond> ("FlyDiamond", map._gmFlyingPanel.transform);
		map._flyDiamond.starObject = Make<Animator> ("Diamond", map._flyDiamond.transform).gameObject;
		map._flyDiamond.speed = 10;
		StoryDemo demo = Make<StoryDemo> ("StoryDemo", canvas.transform);
		demo.gameObject.AddComponent<CanvasGroup> ();
		Host.Wire (demo);
		demo._flare.AddComponent<Image> ();
		demo._finger.AddComponent<CanvasGroup> ();
		// The demo is wired and given its flare and finger first, and only then hidden.
		demo.gameObject.SetActive (false);
		// The diamond flight gets the demo here because it is built outside the flight's own
		// object.
		map._flyDiamond._storyDemo = demo;
		map._flyStarball = Make<FlyAnimation_StarBall> ("FlyStarBall", map._gmFlyingPanel.transform);
		map._flyStarball.starList = new List<GameObject> ();
		for (int i = 0; i < 3; i++) {
			Animator star = Make<Animator> ("Star" + i, map._flyStarball.transform);
			star.gameObject.AddComponent<CanvasGroup> ();
			map._flyStarball.starList.Add (star.gameObject);
		}
		map._flyStarball.speed = 10;
		map._flyStarball.eachStarActiveTime = 0.1f;

		map._gmBlockPanel = UI ("BlockPanel", canvas.transform);
		map._gmCompleteMission = UI ("CompleteMission", map._gmBlockPanel.transform);
		map._gmCompleteMission.AddComponent<CanvasGroup> ();
		map._btnCompleteAndNextMission = Button ("BtnNextMission", map._gmCompleteMission.transform);
		map._btnCompleteMission = Button ("BtnClose", map._gmCompleteMission.transform);
		map._gmPurchaseMission = UI ("PurchaseMission", map._gmBlockPanel.transform);
		map._gmPurchaseMission.AddComponent<CanvasGroup> ();
		map._btnPurchaseAndNextMission = Button ("BtnPurchase", map._gmPurchaseMission.transform);
		map._btnPurchaseBack = Button ("BtnBack", map._gmPurchaseMission.transform);
		Host.Wire (map);
		// left empty in the scene: the map takes the app's downloader when it needs one
		UnityEngine.Object.DestroyImmediate (map.downloader.gameObject);
		map.downloader = null;
	}

	/// <summary>A level cell prefab: its button, animator and raycast group; a learning cell shows the level's character.</summary>
	static GameObject LevelCell (string name, bool showsWord, bool clickable, string overlay = null)
	{
		return Host.Asset (() => {
			Button button = Button (name, null);
			button.gameObject.AddComponent<Animator> ();
			// A group that blocks no raycasts lets taps pass through to whatever lies beneath it,
			// so the cell's own button never clicks. NextPlayCell therefore shows its word but
			// cannot be tapped.
			button.gameObject.AddComponent<CanvasGroup> ().blocksRaycasts = clickable;
			MissionLevelSelector selector = button.gameObject.AddComponent<MissionLevelSelector> ();
			selector._button = button;
			if (showsWord) selector._subImage = Make<Image> ("Word", button.transform);
			if (overlay != null) Make<Image> (overlay, button.transform);
			return button.gameObject;
		});
	}

	/// <summary>
	/// The words of the shipped content (Words/&lt;hex&gt;) with the one book whose levels teach them: each word's
	/// animation bundle holds a scene named after its hex.
	/// </summary>
	static readonly string[,] WordBooks = {
		{ "4e00", "1" }, { "4e8c", "1" }, { "4e09", "1" }, { "4eba", "1" }, { "5927", "1" }, { "5c0f", "1" }, { "5341", "1" }, { "4e2d", "1" },
		{ "53e3", "2" }, { "65e5", "2" }, { "5c71", "2" }, { "6728", "2" }, { "6708", "2" }, { "738b", "2" }, { "5b50", "2" }, { "624b", "2" },
	};

	// ---- GamePlay_Draw: the draw page at x = 0 and the example pages to its right, the Next/Replay/Finish buttons
	static void BuildGamePlayDraw ()
	{
		Canvas canvas = Canvas ("GamePlay_Draw");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (2048, 1536);
		GamePlay_DrawController game = canvas.gameObject.AddComponent<GamePlay_DrawController> ();
		game._canvas = canvas.gameObject;
		game._contentPanel = UI ("ContentPanel", canvas.transform);
		((RectTransform)game._contentPanel.transform).sizeDelta = Vector2.zero;
		game._scrollabelPanel = UI ("ScrollablePanel", game._contentPanel.transform);
		((RectTransform)game._scrollabelPanel.transform).sizeDelta = new Vector2 (2048, 1536);
		game._gmDrawPanel = DrawPage (game._scrollabelPanel.transform).gameObject;
		game._defaultExampleCell = Host.Asset (ExampleCell);
		game._gmAnimationPanel = UI ("AnimationStarPanel", canvas.transform);
		// This is an array holding one star prefab.
		game._gmAnimationStar = new[] { Host.Asset (() => {
			GameObject star = UI ("AnimationStar");
			star.AddComponent<Image> ();
			star.AddComponent<Animator> ();
			return star;
		}) };
		game._gmAnimationRunningPanel = UI ("AnimationRunningPanel", canvas.transform);
		game._gmCoverAnimationPanel = UI ("CoverAnimationPanel", canvas.transform);
		game.fingerIdleAnimation = Make<FingerIdleAnimation> ("FingerIdleAnimation", canvas.transform);
		game.fingerIdleAnimation.gameObject.AddComponent<Image> ();
		game._btnNext = Button ("BtnNext", canvas.transform);
		game._btnReplay = Button ("BtnReplay", canvas.transform);
		game._btnFinish = Button ("BtnFinish", canvas.transform);
		Host.Wire (game);
	}

	/// <summary>The draw page: action buttons on the left, the area that takes the word's panel on the right.</summary>
	static DrawContentCell DrawPage (Transform parent)
	{
		DrawContentCell cell = Make<DrawContentCell> ("DrawContentCell", parent);
		((RectTransform)cell.transform).sizeDelta = new Vector2 (2048, 1536);
		cell._gmLeftPanel = UI ("LeftPanel", cell.transform);
		cell._gmRightPanel = UI ("RightPanel", cell.transform);
		cell._gmActionButtonPanel = UI ("ActionButtonPanel", cell._gmLeftPanel.transform);
		cell._gmActionButtonPanel.AddComponent<CanvasGroup> ();
		cell._btnAuto = Button ("BtnAuto", cell._gmActionButtonPanel.transform);
		cell._btnNormal = Button ("BtnNormal", cell._gmActionButtonPanel.transform);
		cell._btnSpeakCantonese = Button ("BtnSpeakCantonese", cell._gmActionButtonPanel.transform);
		cell._btnSpeakPutonghua = Button ("BtnSpeakPutonghua", cell._gmActionButtonPanel.transform);
		cell._txtPhonetic = Make<Text> ("TxtPhonetic", cell._gmLeftPanel.transform);
		cell._drawPanel = UI ("DrawArea", cell._gmRightPanel.transform);
		((RectTransform)cell._drawPanel.transform).sizeDelta = new Vector2 (600, 600);
		cell._imgDraw = Make<Image> ("ImgDraw", cell._drawPanel.transform);
		cell.idleTrigger = Make<ETAnimation_IdleTrigger> ("IdleTrigger", cell.transform);
		// The idle trigger drives the four action buttons' Animators, in this order.
		cell.idleTrigger.animators = IdleAnimators (cell._btnAuto, cell._btnNormal, cell._btnSpeakCantonese, cell._btnSpeakPutonghua);
		return cell;
	}

	static Animator[] IdleAnimators (params Button[] buttons)
	{
		// Each button gets a new Animator, and the Animators are returned in the order of the
		// buttons.
		return Array.ConvertAll (buttons, b => b.gameObject.AddComponent<Animator> ());
	}

	/// <summary>An example page (prefab): the story image, the phrase's targets and draggable tiles, the speak buttons, the demo.</summary>
	static GameObject ExampleCell ()
	{
		GameObject root = UI ("ExampleContentCell");
		ExampleContentCell cell = root.AddComponent<ExampleContentCell> ();
		cell._topImagePanel = UI ("TopImagePanel", root.transform);
		cell._imgBackground = Make<Image> ("ImgBackground", cell._topImagePanel.transform);
		cell._gamePanel = UI ("GamePanel", root.transform);
		cell._targetPanel = UI ("TargetPanel", cell._gamePanel.transform);
		cell._helperPanel = UI ("HelperPanel", cell._gamePanel.transform);
		cell._btnSpeakCantonese = Button ("BtnSpeakCantonese", root.transform);
		cell._btnSpeakPutonghua = Button ("BtnSpeakPutonghua", root.transform);
		cell.idleTrigger = Make<ETAnimation_IdleTrigger> ("IdleTrigger", root.transform);
		cell.idleTrigger.animators = IdleAnimators (cell._btnSpeakCantonese, cell._btnSpeakPutonghua);
		cell.drawDemo = Make<DrawDemo> ("DrawDemo", root.transform);
		cell.drawDemo.gameObject.SetActive (false);
		cell._defaultTargetCell = Host.Asset (() => {
			GameObject go = UI ("Target");
			((RectTransform)go.transform).sizeDelta = new Vector2 (200, 200);
			StringDragDropTarget target = go.AddComponent<StringDragDropTarget> ();
			target._imgBorder = Make<Image> ("ImgBorder", go.transform);
			target._adjustPanel = Make<Image> ("AdjustPanel", go.transform).gameObject;
			target.textColor = new Color (0.8f, 0.8f, 0.8f);
			return go;
		});
		cell._defaultHelperCell = Host.Asset (() => {
			GameObject go = UI ("Helper");
			((RectTransform)go.transform).sizeDelta = new Vector2 (200, 200);
			StringDragDropHelper helper = go.AddComponent<StringDragDropHelper> ();
			helper._adjustPanel = UI ("AdjustPanel", go.transform);
			helper._imageText = Make<Image> ("ImageText", helper._adjustPanel.transform);
			return go;
		});
		return root;
	}

	// ---- a word's stroke animation (the scene in Words/<hex>/iAnimation.unity3d), loaded additively by DrawContentCell
	static void BuildWord (string hex, string bookID)
	{
		int strokes = 1;
		// The path is joined by plain concatenation, so DefaultWordsDirectory must end with a
		// separator.
		string outline = FileManager.DefaultWordsDirectory + hex + "/Outline.xml";
		if (System.IO.File.Exists (outline))
			strokes = System.Xml.Linq.XDocument.Load (outline).Root.Elements ("Stroke").Count ();
		Canvas canvas = Canvas ("wordCanvas");
		GameObject panel = UI ("wordPanel", canvas.transform);
		((RectTransform)panel.transform).sizeDelta = new Vector2 (600, 600);
		Make<Image> ("white", panel.transform);
		Make<Image> ("wordGird", panel.transform);
		Animator draw = Make<Animator> ("wordDraw", panel.transform);
		MyPanUIValue pan = draw.gameObject.AddComponent<MyPanUIValue> ();
		pan.bookID = bookID;
		pan.spriteScale = 1;
		pan.listenObject = new List<GameObject> ();
		pan.masks = new List<GameObject> ();
		GameObject hint = Make<Animator> ("wordHint", panel.transform).gameObject;
		// Stroke names start at 1. With three strokes this makes mask_1 to mask_3, each holding
		// the matching stroke_1 to stroke_3, and six hint points from hint_point_1_a to
		// hint_point_3_b.
		for (int i = 1; i <= strokes; i++) {
			GameObject mask = UI ("mask_" + i, draw.transform);
			mask.AddComponent<Mask> ();
			pan.masks.Add (mask);
			pan.listenObject.Add (Make<Image> ("stroke_" + i, mask.transform).gameObject);
			// The hint points start fully transparent.
			Make<Image> ("hint_point_" + i + "_a", hint.transform).color = new Color (1, 1, 1, 0);
			Make<Image> ("hint_point_" + i + "_b", hint.transform).color = new Color (1, 1, 1, 0);
		}
		GameObject normal = UI ("wordDrawNormal", panel.transform);
		UI ("outline", normal.transform);
		UI ("wordOther", panel.transform);
	}

	// ---- a book's running animation (the scene in Books/<id>/iAnimation.unity3d), loaded additively by GamePlay_DrawController
	static void BuildRunningAnimation ()
	{
		Canvas canvas = Canvas ("RunningAniationCanvas");
		GameObject panel = UI ("RunningAniationPanel", canvas.transform);
		GameObject runner = UI ("RunningAnimation", panel.transform);
		((RectTransform)runner.transform).sizeDelta = new Vector2 (600, 400);
		runner.AddComponent<Image> ();
		runner.AddComponent<Animator> ();
	}

	// ---- GamePlay_Test: the fill-the-gap pages, a page each question, with the hearts and the alerts
	static void BuildTest ()
	{
		Canvas canvas = Canvas ("GamePlay_Test");
		GamePlay_TestController test = canvas.gameObject.AddComponent<GamePlay_TestController> ();
		test._canvas = canvas.gameObject;
		test._canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1536);
		test._contentPanel = UI ("ContentPanel", canvas.transform);
		test._contentPanel.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		test._scrollabelPanel = UI ("ScrollabelPanel", test._contentPanel.transform);
		// The navigation bar is wired first, so the life animator is added under a bar that is
		// already complete.
		test._navigationBar = Wired<NavigationBar> ("NavigationBar", canvas.transform);
		Make<Animator> ("root_life", test._navigationBar.transform);
		test._defaultExampleCell = Host.Asset (TestCell);

		test._gm_Alert = UI ("Alert", canvas.transform);
		test._gm_Alert_Right = AlertPanel ("AlertRight", test._gm_Alert);
		test._btn_Alert_Right = Button ("BtnNext", test._gm_Alert_Right.transform);
		test._gm_Alert_Finish = AlertPanel ("AlertFinish", test._gm_Alert);
		test._btn_Alert_Finish = Button ("BtnFinish", test._gm_Alert_Finish.transform);
		test._gm_Alert_Fail = AlertPanel ("AlertFail", test._gm_Alert);
		test._btn_Alert_Fail_Try = Button ("BtnTryAgain", test._gm_Alert_Fail.transform);
		test._btn_Alert_Fail_Cancel = Button ("BtnExit", test._gm_Alert_Fail.transform);
		// The alert holder starts inactive, and each of its panels also starts at alpha 0.
		test._gm_Alert.SetActive (false);
	}
	static GameObject AlertPanel (string name, GameObject parent)
	{
		GameObject panel = UI (name, parent.transform);
		panel.AddComponent<CanvasGroup> ().alpha = 0;
		return panel;
	}

	/// <summary>The page prefab: the word row (targets) and the tiles to choose from share one origin, as drops compare local positions.</summary>
	static GameObject TestCell ()
	{
		TestContentCell cell = Make<TestContentCell> ("TestContentCell");
		cell._imgBackground = Make<Image> ("Background", cell.transform);
		cell._gamePanel = UI ("GamePanel", cell.transform);
		cell._targetPanel = UI ("TargetPanel", cell._gamePanel.transform);
		cell._helperPanel = UI ("HelperPanel", cell._gamePanel.transform);
		cell._choosePanel = UI ("ChoosePanel", cell._gamePanel.transform);
		cell._targetLocationPanel = UI ("TargetLocationPanel", cell.transform);
		cell._chooseLocationPanel = UI ("ChooseLocationPanel", cell.transform);
		// The choose row spans the full 2048 width and is 500 high.
		cell._chooseLocationPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 500);
		cell._gmActionPanel = UI ("ActionPanel", cell.transform);
		// The action panel starts at alpha 0, so its speak buttons are not visible at first.
		cell._gmActionPanel.AddComponent<CanvasGroup> ().alpha = 0;
		cell._btnSpeakCantonese = Button ("BtnSpeakCantonese", cell._gmActionPanel.transform);
		cell._btnSpeakPutonghua = Button ("BtnSpeakPutonghua", cell._gmActionPanel.transform);
		cell.idleTrigger = Make<ETAnimation_IdleTrigger> ("IdleTrigger", cell.transform);
		cell.idleTrigger.animators = new[] { cell._btnSpeakCantonese.gameObject.AddComponent<Animator> (), cell._btnSpeakPutonghua.gameObject.AddComponent<Animator> () };
		cell.testDemo = Make<TestDemo> ("TestDemo", cell.transform);
		cell.testDemo.gameObject.SetActive (false);

		StringDragDropTarget target = Make<StringDragDropTarget> ("TargetCell");
		target._imgBorder = Make<Image> ("Border", target.transform);
		target._adjustPanel = Make<Image> ("AdjustPanel", target.transform).gameObject;
		target.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 200);
		cell._defaultTargetCell = target.gameObject;
		// no Animator on the tile: the code then glides it back without the "moving_text" state
		StringDragDropHelper helper = Make<StringDragDropHelper> ("HelperCell");
		helper._adjustPanel = UI ("AdjustPanel", helper.transform);
		helper._imageText = Make<Image> ("ImageText", helper._adjustPanel.transform);
		cell._defaultHelperCell = helper.gameObject;
		cell._defaultBorderCell = Make<Image> ("BorderCell").gameObject;
		return cell.gameObject;
	}

	// ---- Vocabulary: one page a book, made from the VocabularyCell prefab
	static void BuildVocabulary ()
	{
		Canvas canvas = Canvas ("Vocabulary");
		canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1536);
		VocabularyController vocabulary = canvas.gameObject.AddComponent<VocabularyController> ();
		vocabulary._canvas = canvas.gameObject;
		ScrollRect scroll = Make<ScrollRect> ("ContentPanel", canvas.transform);
		vocabulary._contentPanel = scroll.gameObject;
		vocabulary._scrollabelPanel = UI ("ScrollabelPanel", scroll.transform);
		scroll.content = vocabulary._scrollabelPanel.GetComponent<RectTransform> ();
		vocabulary._defaultExampleCell = Host.Asset (VocabularyCellPrefab);
		Host.Wire (vocabulary);
	}

	/// <summary>A book's page: a word button for each of a book's eight words and three star-ball quiz slots on the main panel, the dim panels over it.</summary>
	static GameObject VocabularyCellPrefab ()
	{
		VocabularyCell cell = Make<VocabularyCell> ("VocabularyCell");
		cell.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1230, 1300);
		cell._gmMainContentPanel = UI ("MainContentPanel", cell.transform);
		Transform main = cell._gmMainContentPanel.transform;
		cell._imgContent = Make<Image> ("ImgContent", main);
		cell._btnTextList = new List<Button> ();
		// There is one button for each of a book's eight words, and WordBooks gives each book
		// eight.
		for (int i = 0; i < 8; i++) cell._btnTextList.Add (Button ("BtnText" + i, main));
		cell._gmStarBallPanel = UI ("StarBallPanel", main);
		cell._btnQuizList = new List<Button> ();
		cell._imgQuizLockList = new List<Image> ();
		// Quiz buttons and lock images share their indices: lock i sits on quiz i.
		for (int i = 0; i < 3; i++) {
			Button quiz = Button ("BtnQuiz" + i, cell._gmStarBallPanel.transform);
			cell._btnQuizList.Add (quiz);
			cell._imgQuizLockList.Add (Make<Image> ("ImgQuizLock", quiz.transform));
		}
		cell._btnDiamond = Button ("BtnDiamond", main);
		cell._btnBook = Button ("BtnBook", main);
		cell._gmFullDimPanel = UI ("FullDimPanel", cell.transform);
		cell._btnPurchaseLock = Button ("BtnPurchaseLock", cell._gmFullDimPanel.transform);
		cell._btnPreparingLock = Button ("BtnPreparingLock", cell._gmFullDimPanel.transform);
		cell._gmFreeTrialDimPanel = UI ("FreeTrialDimPanel", cell.transform);
		cell._btnFreeTrialLock = Button ("BtnFreeTrialLock", cell._gmFreeTrialDimPanel.transform);
		cell._gmOtherFullDimPanel = UI ("OtherFullDimPanel", cell.transform);
		cell._btnComingSoon = Button ("BtnComingSoon", cell._gmOtherFullDimPanel.transform);
		return cell.gameObject;
	}

	// ---- StoryBook: one page a story entry, made from the StoryBookCell prefab
	static void BuildStoryBook ()
	{
		Canvas canvas = Canvas ("StoryBook");
		canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1536);
		StoryBook story = canvas.gameObject.AddComponent<StoryBook> ();
		story._canvas = canvas;
		story._scrContent = Make<ScrollRect> ("ScrContent", canvas.transform);
		// The scroll area takes 1316 of the 1536 height, leaving 220 outside it.
		story._scrContent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1316);
		story._scrContent.content = UI ("Content", story._scrContent.transform).GetComponent<RectTransform> ();
		story._cellContent = Host.Asset (StoryBookCellPrefab);
		Host.Wire (story);
		// Wire made the three buttons, so they are hidden after it.
		story._btnNext.gameObject.SetActive (false);
		story._btnBack.gameObject.SetActive (false);
		story._btnFinish.gameObject.SetActive (false);
	}

	/// <summary>A page: the picture above, the sentence's character cells below, the two speak buttons.</summary>
	static GameObject StoryBookCellPrefab ()
	{
		// The helper is built as a root object of its own, not as a child of the cell.
		StringDragDropHelper helper = Wired<StringDragDropHelper> ("HelperCell");
		helper.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 200);
		StoryBookCell cell = Make<StoryBookCell> ("StoryBookCell");
		cell._helperCell = helper.gameObject;
		cell._topPanel = UI ("TopPanel", cell.transform);
		cell._topImage = Make<Image> ("TopImage", cell._topPanel.transform);
		cell._bottomPanel = UI ("BottomPanel", cell.transform);
		cell._btnSpeakCantonese = Button ("BtnSpeakCantonese", cell.transform);
		cell._btnSpeakPutonghua = Button ("BtnSpeakPutonghua", cell.transform);
		cell.idleTrigger = Make<ETAnimation_IdleTrigger> ("IdleTrigger", cell.transform);
		cell.idleTrigger.animators = new Animator[] {
			cell._btnSpeakCantonese.gameObject.AddComponent<Animator> (),
			cell._btnSpeakPutonghua.gameObject.AddComponent<Animator> ()
		};
		return cell.gameObject;
	}

	// ---- Report: the profile's summary and one row a book, made from the row prefab
	static void BuildReport ()
	{
		Canvas canvas = Canvas ("Report");
		Report_Controller report = canvas.gameObject.AddComponent<Report_Controller> ();
		report._canvas = canvas;
		report._scrContent = Make<ScrollRect> ("ScrContent", canvas.transform);
		report._scrContent.content = UI ("Content", report._scrContent.transform).GetComponent<RectTransform> ();
		Report_User_Main_Content user = Make<Report_User_Main_Content> ("UserMainContent", canvas.transform);
		user._txtName = Make<Text> ("TxtName", user.transform);
		user._txtTitle = new Text [3];
		user._txtContent = new Text [3];
		// Titles and contents are paired by index, three of each.
		for (int i = 0; i < 3; i++) {
			user._txtTitle [i] = Make<Text> ("TxtTitle" + i, user.transform);
			user._txtContent [i] = Make<Text> ("TxtContent" + i, user.transform);
		}
		report._userMainContent = user;
		report._userSubContent = Host.Asset (ReportRowPrefab);
		Host.Wire (report);
	}

	/// <summary>A book's row: its report image, a slot a character, the dim views (hidden until the code shows them).</summary>
	static Report_User_Sub_Content ReportRowPrefab ()
	{
		Report_User_Sub_Content row = Make<Report_User_Sub_Content> ("UserSubContent");
		row.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1800, 300);
		row._txtText = new Image [8];
		// There are eight slots, one for each of a book's characters.
		for (int i = 0; i < row._txtText.Length; i++) row._txtText [i] = Make<Image> ("Text" + i, row.transform);
		Host.Wire (row);
		// Wire made these four views, so they can only be hidden after the call.
		foreach (GameObject dim in new[] { row._gmDimView, row._gmDimViewLastTen, row._gmFullDim, row._gmPreparing }) dim.SetActive (false);
		return row;
	}

	// ---- Purchase: the store list, its package view and the complete panels
	static void BuildPurchase ()
	{
		Canvas canvas = Canvas ("Purchase");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (1024, 768);
		PurchaseController store = Make<PurchaseController> ("PurchaseController", canvas.transform);
		store._canvas = canvas;
		// This reads the downloader that BuildLaunch gave the app manager, so build this scene
		// only after the launch scene.
		store.downloader = AppManager.sharedManager._dataDownloader;
		store._scrollRect = Make<ScrollRect> ("ScrollView", canvas.transform);
		store._scrollablePanel = UI ("Content", store._scrollRect.transform);
		store._scrollRect.content = (RectTransform)store._scrollablePanel.transform;
		store._defaultCell = Host.Asset (() => {
			PurchaseCell cell = Wired<PurchaseCell> ("PurchaseCell");
			((RectTransform)cell.transform).sizeDelta = new Vector2 (900, 100);
			return cell.gameObject;
		});

		Purchase_Package_View package = Make<Purchase_Package_View> ("PurchasePackageView", canvas.transform);
		package._scrollView = Make<ScrollRect> ("ScrollView", package.transform);
		package._scrollView.content = (RectTransform)UI ("Content", package._scrollView.transform).transform;
		package._defaultCell = Host.Asset (() => {
			Purchase_Package_Content_View card = Wired<Purchase_Package_Content_View> ("PackageCell");
			((RectTransform)card.transform).sizeDelta = new Vector2 (600, 800);
			return card.gameObject;
		});
		package._defaultSplitCell = Host.Asset (() => UI ("PackageSplit"));
		Host.Wire (package);
		package.gameObject.SetActive (false);
		store.purchasePackageView = package;

		store._gmCompleteBlock = UI ("CompleteBlock", canvas.transform);
		store._gmPurchaseComplete = UI ("PurchaseComplete", store._gmCompleteBlock.transform);
		store._btnPurchaseCompleteComfirm = Button ("BtnGoMap", store._gmPurchaseComplete.transform);
		store._btnPurchaseCompleteCancel = Button ("BtnStay", store._gmPurchaseComplete.transform);
		store._gmRestoreComplete = UI ("RestoreComplete", store._gmCompleteBlock.transform);
		store._btnRestoreCompleteCancel = Button ("BtnGoMap", store._gmRestoreComplete.transform);
		Host.Wire (store);
		// The about block comes from Wire and is hidden only after it.
		store._gmCompleteBlock_About.gameObject.SetActive (false);
	}

	// ---- CampaignSamsung (additive): the free books notice
	static void BuildCampaignSamsung ()
	{
		Canvas canvas = Canvas ("CampaignSamsung");
		Wired<CampaignSamsungController> ("CampaignSamsungController", canvas.transform);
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
