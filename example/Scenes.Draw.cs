using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The words of the shipped content (Words/&lt;hex&gt;) with the book whose levels teach them (or, for a word no level
	/// teaches, the book whose Requirement lists it): each word's animation bundle holds a scene named after its hex.
	/// </summary>
	static readonly string[,] WordBooks = {
		{ "4e00", "1" }, { "4e8c", "1" }, { "4e09", "1" }, { "4eba", "1" }, { "5927", "1" },
		{ "53e3", "2" }, { "65e5", "2" }, { "5c71", "2" }, { "6728", "2" }, { "6708", "2" }, { "5c0f", "2" },
	};

	static void RegisterDraw ()
	{
		Host.RegisterScene ("GamePlay_Draw", BuildGamePlayDraw);
		for (int i = 0; i < WordBooks.GetLength (0); i++) {
			string hex = WordBooks [i, 0], book = WordBooks [i, 1];
			Host.RegisterScene (hex, () => BuildWord (hex, book));
		}
		foreach (string book in new[] { "1", "2" })
			Host.RegisterScene ("RunningAnimation_Book_" + book, BuildRunningAnimation);
	}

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
		cell.idleTrigger.animators = IdleAnimators (cell._btnAuto, cell._btnNormal, cell._btnSpeakCantonese, cell._btnSpeakPutonghua);
		return cell;
	}

	static Animator[] IdleAnimators (params Button[] buttons)
	{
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
		for (int i = 1; i <= strokes; i++) {
			GameObject mask = UI ("mask_" + i, draw.transform);
			mask.AddComponent<Mask> ();
			pan.masks.Add (mask);
			pan.listenObject.Add (Make<Image> ("stroke_" + i, mask.transform).gameObject);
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
}
