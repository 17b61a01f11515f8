using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine stand-in alone with every scene registered, and objects made as the scene builders make them.</summary>
static class Parts
{
	public static App Engine ()
	{
		var app = new App (false);
		// Scenes are registered from the app's own data folder.
		Scenes.Setup (Path.Combine (app.Data, "data"));
		return app;
	}
	public static T Make<T> (string name, Transform parent = null) where T : Component
	{
		var go = new GameObject (name);
		go.AddComponent<RectTransform> ();
		// Passing false keeps the local layout the object was made with.
		if (parent != null) go.transform.SetParent (parent, false);
		return go.AddComponent<T> ();
	}
	public static T Wired<T> (string name, Transform parent = null) where T : Component
	{
		T c = Make<T> (name, parent);
		Host.Wire (c);
		return c;
	}
	public static Button Button (string name, Transform parent = null)
	{
		Button b = Make<Button> (name, parent);
		Make<Text> ("Text", b.transform);
		// The button tints its own Image, which the selection and tint tests check.
		b.targetGraphic = b.gameObject.AddComponent<Image> ();
		return b;
	}
	public static PointerEventData Pointer (float x = 0, float y = 0)
	{
		return new PointerEventData (EventSystem.current) { position = new Vector2 (x, y) };
	}
	/// <summary>Input.touchCount held for the given game time, then released.</summary>
	public static void Touch (float seconds)
	{
		Input.touchCount = 1;
		// The finally resets the touch count even when RunFor throws, so later steps see no touch.
		try { Host.RunFor (seconds); } finally { Input.touchCount = 0; }
	}
}

/// <summary>What the components tell their delegates.</summary>
class Told : ETButtonSelectionGroupDelegate, DragDropObjectDelegate, NavigationBarDelegate
{
	/// <summary>
	/// Events are kept in the order the components report them.
	/// </summary>
	public List<string> Events = new List<string> ();
	public void didButtonSelectionGroupChange (int index) { Events.Add ("selected " + index); }
	public void didDragDropObjectMovingStart (GameObject go) { Events.Add ("start " + go.name); }
	public void didDragDropObjectMovingComplete (GameObject go) { Events.Add ("complete " + go.name); }
	public void didNavigationIndexClicked (int index) { Events.Add ("index " + index); }
}

/// <summary>Screen components, the debug console and the two test scenes, each driven through its own handlers.</summary>
public class ComponentsTests
{
	public class Buttons
	{
		[Fact]
		public void PressedDownEffectShowsTheHighlightedImageWhilePressed ()
		{
			using (Parts.Engine ()) {
				var effect = Parts.Wired<ETButtonPressedDownEffect> ("BtnNext");
				Host.Step ();
				Assert.False (effect.imageView_Highlighted.gameObject.activeSelf);
				((IPointerDownHandler)effect).OnPointerDown (Parts.Pointer ());
				Assert.False (effect.imageView.gameObject.activeSelf);
				Assert.True (effect.imageView_Highlighted.gameObject.activeSelf);
				effect.OnPointerUp (Parts.Pointer ());
				Assert.True (effect.imageView.gameObject.activeSelf);
				Assert.False (effect.imageView_Highlighted.gameObject.activeSelf);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void MultiTargetGraphicTintsItsImagesOnPressEnterAndExit ()
		{
			using (Parts.Engine ()) {
				Button button = Parts.Button ("BtnTab");
				var tint = button.gameObject.AddComponent<ETButtonMutilTargetGraphic> ();
				Image icon = Parts.Make<Image> ("Icon", button.transform);
				icon.color = new Color (1, 0.5f, 0);
				Host.Step ();
				tint.OnPointerDown (Parts.Pointer ());
				Host.RunFor (1);
				// A press multiplies each child image by 0.8: (1, 0.5, 0) becomes (0.8, 0.4, 0).
				// The button's own image stays white.
				Assert.Equal (0.8f, icon.color.r, 3);
				Assert.Equal (0.4f, icon.color.g, 3);
				Assert.Equal (Color.white, button.GetComponent<Image> ().color);
				// Leaving the button while pressed restores the colour, and entering again
				// re-applies the tint.
				tint.OnPointerExit (Parts.Pointer ());
				Host.RunFor (1);
				Assert.Equal (1f, icon.color.r, 3);
				tint.OnPointerEnter (Parts.Pointer ());
				Host.RunFor (1);
				Assert.Equal (0.8f, icon.color.r, 3);
				tint.OnPointerUp (Parts.Pointer ());
				// After release, the tint eases back within 10 seconds and then turns its update
				// off.
				Assert.True (App.Until (() => !tint.updateEnable, 10), "tint not finished");
				Assert.Equal (new Color (1, 0.5f, 0), icon.color);
				Assert.False (tint.updateEnable);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void SoundEffectPlaysItsSoundOnEveryTap ()
		{
			using (Parts.Engine ()) {
				AudioManager audio = Parts.Make<AudioManager> ("AudioManager");
				Button button = Parts.Button ("BtnOk");
				button.gameObject.AddComponent<ETButtonSoundEffect> ().PointerDownType = "OnClick";
				Host.Step ();
				Scenes.Click (button);
				Scenes.Click (button);
				// Each tap adds its own sound entry, and both are removed once played, within 1.5
				// seconds.
				Assert.Equal (2, audio.soundDict.Count);
				Assert.All (audio.soundDict.Values, s => {
					Assert.Equal ("Audio/Effect/ButtonClick", s.clip.name);
					Assert.True (s.isPlaying);
				});
				Host.RunFor (1.5f);
				Assert.Empty (audio.soundDict);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void LongPressShowsItsObjectsAfterThePressedTimeWhileTheCheatAllows ()
		{
			using (Parts.Engine ()) {
				var press = Parts.Wired<ETButtonLongPressed> ("BtnLogo");
				press._pressedTime = 2;
				GameObject hidden = Parts.Make<Image> ("Cheat", press.transform).gameObject;
				hidden.SetActive (false);
				press._gameObjectArray = new[] { hidden };
				Host.Step ();
				press.OnPointerDown (Parts.Pointer ());
				Host.RunFor (1);
				press.OnPointerUp (Parts.Pointer ());
				// The object stays hidden even 2 seconds after a 1-second press, so releasing
				// stops the count.
				Host.RunFor (2);
				Assert.False (hidden.activeSelf);
				press.OnPointerDown (Parts.Pointer ());
				// 2.1 seconds is past the 2-second pressed time.
				Host.RunFor (2.1f);
				Assert.True (hidden.activeSelf);

				hidden.SetActive (false);
				// With the flag off, even a 3-second press shows nothing.
				PersonalController.isLongPressedCheatEnable = false;
				press.OnPointerDown (Parts.Pointer ());
				Host.RunFor (3);
				Assert.False (hidden.activeSelf);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void SelectionGroupSelectsOneButtonAndTellsItsDelegate ()
		{
			using (Parts.Engine ()) {
				var group = Parts.Make<ETButtonSelectionGroup> ("Tabs");
				group.buttonGroup = new List<Button> ();
				for (int i = 0; i < 3; i++) {
					Button b = Parts.Button ("Tab" + i, group.transform);
					Parts.Make<Image> ("Icon", b.transform);
					Host.Wire (b.gameObject.AddComponent<ETButtonSelection> ());
					group.buttonGroup.Add (b);
				}
				var told = new Told ();
				group.setDelegate (told);
				Host.Step ();
				Scenes.Click (group.buttonGroup [1]);
				Assert.Equal (1, group.getIndexSelected ());
				foreach (Button b in group.buttonGroup) {
					bool on = b == group.buttonGroup [1];
					ETButtonSelection selection = b.GetComponent<ETButtonSelection> ();
					Assert.Same (on ? selection.image_Selected : selection.image_Normal, b.GetComponent<Image> ().sprite);
					Assert.Equal (on ? Color.black : Color.white, b.GetComponentInChildren<Text> ().color);
					Assert.Equal (on ? Color.black : Color.white, b.transform.Find ("Icon").GetComponent<Image> ().color);
				}
				// Index 3 is past the three buttons. No event is told for it, and the selection
				// changes only at index 0.
				group.setIndexSelected (3);
				group.setIndexSelected (0);
				Assert.Equal (new[] { "selected 1", "selected 0" }, told.Events);
				Assert.Same (group.buttonGroup [1].GetComponent<ETButtonSelection> ().image_Normal, group.buttonGroup [1].GetComponent<Image> ().sprite);
				Assert.Empty (Host.Errors);
			}
		}
	}

	public class Scaling
	{
		[Fact]
		public void AutoScaleAndExampleFitTheirObjectToTheCanvasWidth ()
		{
			using (Parts.Engine ()) {
				var canvas = (RectTransform)Parts.Make<Canvas> ("Canvas").transform;
				canvas.sizeDelta = new Vector2 (2048, 1536);
				var auto = Parts.Make<ETAutoScale> ("Panel", canvas);
				auto._canvas = canvas.gameObject;
				((RectTransform)auto.transform).sizeDelta = new Vector2 (1024, 768);
				var board = Parts.Make<example> ("Board", canvas);
				board._canvas = canvas.gameObject;
				((RectTransform)board.transform).sizeDelta = new Vector2 (512, 384);
				Host.Step ();
				// A canvas 2048 wide over a 1024-wide panel gives 2; the 512-wide board gets 4,
				// with z left at 1.
				Assert.Equal (2, auto.transform.localScale.x);
				Assert.Equal (2, auto.transform.localScale.y);
				Assert.Equal (4, board.transform.localScale.x);
				Assert.Equal (1, board.transform.localScale.z);
				// The scale follows the canvas on every step: halving the canvas gives 1 and 2.
				canvas.sizeDelta = new Vector2 (1024, 768);
				Host.Step ();
				Assert.Equal (1, auto.transform.localScale.y);
				Assert.Equal (2, board.transform.localScale.y);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void UIAutoScaleObjectScalesByScreenAspectOnceAndRemovesItself ()
		{
			using (Parts.Engine ()) {
				var wide = Parts.Make<UIAutoScaleObject> ("Wide");
				wide.developmentSize = new Vector2 (1920, 1080);
				// The wide object's own size was set first, so this default reaches only Square.
				UIAutoScaleObject.defaultDevelopmentSize = new Vector2 (1024, 1024);
				var square = Parts.Make<UIAutoScaleObject> ("Square");
				Transform wideObject = wide.transform;
				Host.Step ();
				Assert.Equal (0.75f, wideObject.localScale.x, 4);
				Assert.Equal (0.75f, wideObject.localScale.y, 4);
				Assert.Equal (4 / 3f, square.transform.localScale.x, 4);
				Assert.Equal (1, wideObject.localScale.z);
				// The component destroys itself after scaling, and the scale stays as set on later
				// steps.
				Assert.False (wide);
				Host.Step ();
				Assert.Equal (0.75f, wideObject.localScale.x, 4);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void PositionConverterKeepsTheRectInPlaceUnderNewAnchorsAndPivot ()
		{
			using (Parts.Engine ()) {
				RectTransform parent = Parts.Make<RectTransform> ("Panel");
				parent.sizeDelta = new Vector2 (1000, 800);
				RectTransform rect = Parts.Make<RectTransform> ("Cell", parent);
				rect.sizeDelta = new Vector2 (100, 50);
				rect.anchoredPosition = new Vector2 (10, 20);
				// The parent is 1000 × 800 and the cell 100 × 50 at (10, 20) from the centre.
				// Top-left gives 10 + 500 − 50 = 460 and 20 − 400 + 25 = −355.
				Assert.Equal (new Vector2 (460, -355), ETPositionConverter.convertPosition (rect, ETPositionConverter.PositionType.TopLeft, ETPositionConverter.PositionType.TopLeft));
				// Bottom-right gives 10 − 500 + 50 = −440 and 20 + 400 − 25 = 395.
				Assert.Equal (new Vector2 (-440, 395), ETPositionConverter.convertPosition (rect, ETPositionConverter.PositionType.BottomRight, ETPositionConverter.PositionType.BottomRight));
				Assert.Equal (new Vector2 (10, 20), ETPositionConverter.convertPosition (rect, ETPositionConverter.PositionType.None, ETPositionConverter.PositionType.None));
				// Converting only computes a position; the rect itself is not moved.
				Assert.Equal (new Vector2 (10, 20), rect.anchoredPosition);

				RectTransform stretched = Parts.Make<RectTransform> ("Stretched", parent);
				stretched.anchorMin = Vector2.zero;
				stretched.anchorMax = Vector2.one;
				stretched.sizeDelta = Vector2.zero;
				rect.SetParent (stretched, false);
				// A parent stretched over the panel with zero size delta gives the same result.
				Assert.Equal (new Vector2 (460, -355), ETPositionConverter.convertPosition (rect, ETPositionConverter.PositionType.TopLeft, ETPositionConverter.PositionType.TopLeft));
			}
		}
	}

	public class MotionAndIdleHints
	{
		[Fact]
		public void ObjectAlphaFadesOutAndHidesThenFadesBackIn ()
		{
			using (Parts.Engine ()) {
				var hint = Parts.Make<ETObjectAlpha> ("Hint");
				Image image = Parts.Make<Image> ("Image", hint.transform);
				Text text = Parts.Make<Text> ("Text", hint.transform);
				Host.Step ();
				ETObjectAlpha.setAlpha (hint.gameObject, 0);
				Host.RunFor (0.1f);
				// After 0.1 seconds the fade is under way, not yet finished.
				Assert.InRange (image.color.a, 0.01f, 0.99f);
				Assert.True (App.Until (() => !hint.gameObject.activeSelf, 3), "not hidden");
				Assert.Equal (0, image.color.a);
				Assert.Equal (0, text.color.a);
				ETObjectAlpha.setAlpha (hint.gameObject, 1);
				// Fading in activates the object at once, before the alpha rises.
				Assert.True (hint.gameObject.activeSelf);
				Assert.True (App.Until (() => image.color.a == 1 && text.color.a == 1, 3), "not shown");
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void FingerIdleAnimationShowsAfterTheIdleTimeAndHidesOnTouch ()
		{
			using (Parts.Engine ()) {
				var finger = Parts.Make<FingerIdleAnimation> ("Finger");
				Image image = Parts.Make<Image> ("Image", finger.transform);
				Host.RunFor (2.5f);
				// After 2.5 seconds of idle the finger is still hidden; it shows within the next 2
				// seconds.
				Assert.True (image.color.a < 0.1f);
				Assert.True (App.Until (() => image.color.a >= 0.9f, 2), "not shown after idle");
				Parts.Touch (1);
				// A 1-second touch fades it below 0.2.
				Assert.True (image.color.a < 0.2f);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void IdleTriggerStartsAnAnimatorAfterTheIdleTimeButNotWhileTouched ()
		{
			using (Parts.Engine ()) {
				var idle = Parts.Make<ETAnimation_IdleTrigger> ("Cell");
				idle.enable = true;
				idle.idleTime = 1;
				Animator animator = Parts.Make<Animator> ("Character", idle.transform);
				idle.animators = new[] { animator };
				Host.Step ();
				Assert.False (idle.isAnimating);
				Assert.True (animator.GetCurrentAnimatorStateInfo (0).IsName ("stop"));
				// Touching for 2 seconds, longer than the 1-second idle time, keeps the animator
				// stopped.
				Parts.Touch (2);
				Assert.False (idle.isAnimating);
				// Once the touch is released, the animation starts within 1.2 seconds.
				Assert.True (App.Until (() => idle.isAnimating, 1.2f), "idle animation not started");
				Assert.True (animator.GetCurrentAnimatorStateInfo (0).IsName ("start"));
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void AnimatorEventCrossFadesTheNamedAnimatorByMessage ()
		{
			using (Parts.Engine ()) {
				Animator rabbit = Parts.Make<Animator> ("Rabbit");
				var events = Parts.Make<AnimatorEvent> ("Events");
				events.SendMessage ("setAnimator", "Rabbit");
				// An unknown animator name leaves Rabbit selected.
				events.SendMessage ("setAnimator", "Nobody");
				events.SendMessage ("CrossFade", "jump");
				Assert.True (rabbit.GetCurrentAnimatorStateInfo (0).IsName ("jump"));
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void DragDropObjectFollowsTheDragAndTellsItsDelegate ()
		{
			using (Parts.Engine ()) {
				var piece = Parts.Make<DragDropObject> ("Piece");
				var told = new Told ();
				piece._delegate = told;
				piece.OnDrag (Parts.Pointer (100, 200));
				piece.OnDrag (Parts.Pointer (150, 250));
				Assert.Equal (new Vector3 (150, 250, 0), piece.transform.position);
				// Start is told once for the whole drag, not on every move.
				Assert.Equal (new[] { "start Piece" }, told.Events);
				piece.OnEndDrag (Parts.Pointer (150, 250));
				Assert.Equal (new[] { "start Piece", "complete Piece" }, told.Events);
			}
		}

		[Fact]
		public void NavigationPanelPressesTheBarsBackButtonOnAndroidBack ()
		{
			using (Parts.Engine ()) {
				var bar = Parts.Wired<NavigationBar> ("NavigationBar");
				var told = new Told ();
				bar._delegate = told;
				Host.Step ();
				bar.SendMessage ("didAndroidClickedBackButton", "");
				// Android back presses the back button, told as index -1. With _isBackToExitApp
				// set, it asks to quit instead.
				Assert.Equal (new[] { "index -1" }, told.Events);
				bar._isBackToExitApp = true;
				bar.SendMessage ("didAndroidClickedBackButton", "");
				Assert.True (Host.QuitRequested);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void NavigationBarTitleGivenWithItsSizeFirstIsMadeWithThatSize ()
		{
			using (Parts.Engine ()) {
				var bar = Parts.Wired<NavigationBar> ("NavigationBar");
				Host.Step ();
				bar.setTitle ("Amy", 80);
				Text title = GameObject.Find ("TextTitle").GetComponent<Text> ();
				Assert.Equal ("Amy", title.text);
				Assert.Equal (80, title.fontSize);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void AppScreenLockShowsAndHidesItsObject ()
		{
			using (Parts.Engine ()) {
				var screenLock = Parts.Make<AppScreenLock> ("ScreenLock");
				Host.Step ();
				Assert.False (screenLock.gameObject.activeSelf);
				AppScreenLock.locked = true;
				// Setting the static flag shows or hides the object at once, with no step needed.
				Assert.True (screenLock.gameObject.activeSelf);
				Assert.True (AppScreenLock.locked);
				AppScreenLock.locked = false;
				Assert.False (screenLock.gameObject.activeSelf);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void LoadLevelLoadsOnlyTheFirstLevelAsked ()
		{
			using (Parts.Engine ()) {
				var screen = Parts.Make<AppMonoBehaviour> ("Screen");
				screen.LoadLevel ("MainScene");
				screen.LoadLevel ("LevelListing");
				Host.RunFor (0.1f);
				Assert.Equal ("MainScene", Host.ActiveScene);
				// The second request is ignored; only the first scene is loaded.
				Assert.Equal (new[] { "MainScene" }, Host.LoadedScenes);
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void SaveDataListKeepsDataByKeyThroughASave ()
		{
			using (var app = Parts.Engine ()) {
				FileManager._AppStoragePath = app.Data;
				var list = new ETSaveDataList ();
				list.addData (1, "Mary");
				list.addData (2, 3);
				// A key already added throws.
				Assert.Throws<ArgumentException> (() => list.addData (1, "Tom"));
				Storage.save ("list.dat", list);
				ETSaveDataList read = Storage.loadSave<ETSaveDataList> ("list.dat");
				Assert.Equal ("Mary", read.getData<string> (1));
				Assert.Equal (3, read.getData<int> (2));
				// A key never added gives null.
				Assert.Null (read.getData<string> (9));
			}
		}
	}

	public class DebugConsole
	{
		[Fact]
		public void ConsoleIsRevealedByALongPressLogsListsFilesMovesAndHides ()
		{
			using (var app = new App ()) {
				GameObject manager = AppManager.sharedManager.gameObject;
				Transform canvas = manager.transform.Find ("AppConsloe_Canvas");
				GameObject toggle = canvas.Find ("AppConsloe_Button").gameObject;
				GameObject main = canvas.Find ("AppConsloe_MainPanel").gameObject;
				Text text = main.GetComponentsInChildren<Text> (true).First (t => t.name == "AppConsloe_Text");
				Assert.False (toggle.activeSelf);
				var logo = App.Find<LongPressObject> ();
				logo.OnPointerDown (Parts.Pointer ());
				// A press held 3.1 seconds reveals the console button.
				Host.RunFor (3.1f);
				logo.OnPointerUp (Parts.Pointer ());
				Assert.True (toggle.activeSelf);

				Scenes.Click (toggle.GetComponent<Button> ());
				Assert.True (main.activeSelf);
				AppConsloe.log ("hello", false);
				// The console starts with its ready line, and each log adds one line.
				Assert.Equal ("Conslos Ready" + Environment.NewLine + "hello" + Environment.NewLine, text.text);
				manager.SendMessage ("printData");
				Assert.Contains (Path.Combine (Application.persistentDataPath, "PlayerPrefs.json"), text.text.Split (Environment.NewLine));
				Assert.Contains (Path.Combine (Application.persistentDataPath, "Resource", "Save", "UserConfig.dat"), text.text.Split (Environment.NewLine));

				var drag = toggle.GetComponent<DragDropObject> ();
				drag.OnDrag (Parts.Pointer (300, 400));
				// A click during a drag does not toggle the panel, and the button stays where it
				// was dropped.
				Scenes.Click (toggle.GetComponent<Button> ());
				drag.OnEndDrag (Parts.Pointer (300, 400));
				Assert.Equal (new Vector3 (300, 400, 0), toggle.transform.position);
				Assert.True (main.activeSelf);
				Scenes.Click (toggle.GetComponent<Button> ());
				Assert.False (main.activeSelf);

				logo.OnPointerDown (Parts.Pointer ());
				logo.OnPointerUp (Parts.Pointer ());
				// A tap followed by 3.1 seconds hides the console button again.
				Host.RunFor (3.1f);
				Assert.False (toggle.activeSelf);
				Assert.Empty (Host.Errors);
			}
		}
	}

	public class TestScenes
	{
		[Fact]
		public void MainSceneButtonsLogStartLoadsLevelListingAndTheSplashFades ()
		{
			using (Parts.Engine ()) {
				UnityEngine.SceneManagement.SceneManager.LoadScene ("MainScene");
				Host.Step ();
				MainSceneManager main = App.Find<MainSceneManager> ();
				var log = new StringWriter ();
				TextWriter stdout = Console.Out;
				Console.SetOut (log);
				try {
					foreach (Button b in new[] { main._btnMoreGame, main._btnHome, main._btnRegister, main._btnNameBox }) Scenes.Click (b);
				} finally { Console.SetOut (stdout); }
				Assert.Equal (new[] { "onMoreGameButtonClicked", "onHomeButtonClicked", "onRegisterButtonClicked", "onNameBoxButtonClicked" },
					log.ToString ().Split (Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));

				// At 2.9 seconds of game time the splash is still fully opaque. It is gone within
				// the next half second, last drawn at alpha 0.2.
				Host.RunFor (2.9f - Time.time);
				Assert.True (main._splashImage.gameObject.activeSelf);
				Assert.Equal (1, main._splashImage.color.a);
				Assert.True (App.Until (() => !main._splashImage.gameObject.activeSelf, 0.5f), "splash not gone");
				Assert.Equal (0.2f, main._splashImage.color.a, 3);

				Scenes.Click (main._btnStart);
				Assert.True (App.Until (() => Host.ActiveScene == "LevelListing", 1));
				Assert.Null (App.Find<MainSceneManager> ());
				Assert.Empty (Host.Errors);
			}
		}

		[Fact]
		public void TestSoundPanelPlaysMusicsAndVoicesAndStepsTheirVolumes ()
		{
			using (var app = new App ()) {
				UnityEngine.SceneManagement.SceneManager.LoadScene ("TestSound");
				Host.Step ();
				TestSoundPanel panel = App.Find<TestSoundPanel> ();
				AudioManager audio = AudioManager.currentManager ();
				Assert.Equal ("Volume: 1", panel._txtBGVolunm.text);

				Scenes.Click (panel._btnBG2);
				Assert.Equal ("Audio/Background/BeHappy", audio.soundDict ["BackgroundMusic"].clip.name);
				Scenes.Click (panel._btnBG1);
				Assert.Equal ("Audio/Background/Happiness", audio.soundDict ["BackgroundMusic"].clip.name);
				// Happiness, played by BG1, is the default background music.
				Assert.True (AudioManager.BackgroundMusic.isDefualtBackgroundMusicPlaying ());
				Scenes.Click (panel._btnDisBG);
				// Each step changes the volume by 0.1.
				Assert.Equal ("Volume: 0.9", panel._txtBGVolunm.text);
				Assert.Equal (0.9f, audio.soundDict ["BackgroundMusic"].volume, 4);
				Scenes.Click (panel._btnAddBG);
				Scenes.Click (panel._btnAddBG);
				// 0.9 plus two steps would be 1.1, but the shown volume stops at 1.
				Assert.Equal ("Volume: 1", panel._txtBGVolunm.text);

				Scenes.Click (panel._btnVO1);
				Assert.Equal ("Audio/Background/test1", audio.soundDict ["VOV"].clip.name);
				Scenes.Click (panel._btnVO2);
				Assert.Equal ("Audio/Background/test2", audio.soundDict ["VOV"].clip.name);
				Assert.True (audio.isPlaying ("VOV"));
				Scenes.Click (panel._btnDisVO);
				Assert.Equal ("Volume: 0.9", panel._txtVOVolunm.text);
				Assert.Equal (0.9f, audio.soundDict ["VOV"].volume, 4);
				Assert.Empty (Host.Errors);
			}
		}
	}
}
