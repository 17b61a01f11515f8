using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DrawTests
{
	// ---- the way in, as MissionMap.loadGame (or VocabularyController) does it

	static GamePlay_DrawController Open (string bookID, string text, string comeFrom = null)
	{
		// The level is picked by its text. Single throws if the book has no level with that text,
		// or more than one.
		BookInfo book = GameManager.currentManager.getBook (bookID);
		book.loadAdvancedInfo ();
		GameManager.currentManager.selectedBook = book;
		GameManager.currentManager.selectedBookLevel = book.advancedInfo.levels.Single (l => l.text == text);
		GamePlay_DrawController.ComeFromViewName = comeFrom;
		LoadingManager.sharedManager.loadLevel ("GamePlay_Draw");
		Assert.True (App.Until (() => Host.ActiveScene == "GamePlay_Draw"), "GamePlay_Draw not opened");
		return App.Find<GamePlay_DrawController> ();
	}

	/// <summary>Waits until the word is up for tracing: the current stroke's outline dots laid out.</summary>
	static DrawPanel ReadyToTrace ()
	{
		DrawContentCell cell = App.Find<DrawContentCell> ();
		// Tracing needs the panel created, normal drawing enabled and at least one outline dot
		// laid out. The wait is limited to 60.
		Assert.True (App.Until (() => cell.drawPanel != null && cell.canNormalDraw && Dots (cell.drawPanel).Length > 0, 60), "tracing not ready");
		return cell.drawPanel;
	}

	static BoxCollider2D[] Dots (DrawPanel panel) { return panel.outlinePanel.GetComponentsInChildren<BoxCollider2D> (); }

	/// <summary>The word's strokes from its shipped Outline.xml, in outline coordinates.</summary>
	static List<Vector2[]> Outline (string text)
	{
		// Each Node holds "x,y" as integers, for example "120,340" becomes (120, 340).
		string path = FileManager.DefaultWordsDirectory + GameManager.currentManager.wordDict [text] + "/Outline.xml";
		return XDocument.Load (path).Root.Elements ("Stroke").Select (s => s.Elements ("Node").Select (n => {
			string[] v = n.Value.Split (',');
			return new Vector2 (int.Parse (v [0]), int.Parse (v [1]));
		}).ToArray ()).ToList ();
	}

	// ---- a finger on DrawPanel, and the engine's trigger events for its pen

	readonly HashSet<Collider2D> touching = new HashSet<Collider2D> ();

	/// <summary>A finger put down on the first point and drawn through the others (outline coordinates), an event every 10 units.</summary>
	void Trace (DrawPanel panel, params Vector2[] points)
	{
		Transform outline = panel.outlinePanel.transform;
		var e = new PointerEventData (EventSystem.current) { pointerId = 0, position = outline.TransformPoint (points [0]) };
		panel.OnPointerDown (e);
		Triggers (panel);
		for (int i = 1; i < points.Length; i++) {
			// One drag event for every 10 units, rounded up. A distance of 25 gives 3 steps, at
			// 1/3, 2/3 and the end point. A repeated point has distance 0, so it gives no step and
			// no event.
			int steps = (int)Math.Ceiling (Vector2.Distance (points [i - 1], points [i]) / 10);
			for (int s = 1; s <= steps; s++) {
				e.position = outline.TransformPoint (Vector2.Lerp (points [i - 1], points [i], (float)s / steps));
				panel.OnDrag (e);
				Triggers (panel);
			}
		}
		panel.OnPointerUp (e);
		Triggers (panel);
		// One more frame lets the panel handle the release before the test checks it.
		Host.Step ();
	}

	/// <summary>What the engine's 2D physics reports to the pen ("MyPan"): it enters each outline dot it now overlaps and leaves those it left.</summary>
	void Triggers (DrawPanel panel)
	{
		GameObject pen = panel.transform.Find ("MyPan").gameObject;
		// A dot counts as under the pen within 25 world units of its centre.
		List<BoxCollider2D> now = Dots (panel).Where (d => Vector2.Distance (d.transform.position, pen.transform.position) < 25).ToList ();
		foreach (BoxCollider2D d in now)
			if (touching.Add (d)) pen.SendMessage ("OnTriggerEnter2D", d);
		// The set is copied before removing from it, because a HashSet throws if it is changed
		// while being enumerated. A dot destroyed by the panel is dropped without an exit message.
		foreach (Collider2D d in touching.Where (d => !now.Contains (d)).ToList ()) {
			touching.Remove (d);
			if (d) pen.SendMessage ("OnTriggerExit2D", d);
		}
	}

	// ---- the example pages and their tiles

	/// <summary>Next to the example page; waits until its tiles have been scattered and its demo is over.</summary>
	static ExampleContentCell NextExample (GamePlay_DrawController game, int index)
	{
		Scenes.Click (game._btnNext);
		ExampleContentCell cell = GameObject.Find (index + "_ExampleContent").GetComponent<ExampleContentCell> ();
		// The page is ready only when its animation is complete, the demo is gone or hidden, and
		// every tile is active and has stopped moving on its own.
		Assert.True (App.Until (() => cell.isCompleteAnimation && (!cell.drawDemo || !cell.drawDemo.gameObject.activeSelf)
			&& Helpers (cell).All (h => h.gameObject.activeInHierarchy && !h.isEnableAutoMove), 60), "example not ready");
		return cell;
	}

	/// <summary>
	/// The true argument includes inactive tiles.
	/// </summary>
	static StringDragDropHelper[] Helpers (ExampleContentCell cell) { return cell._helperPanel.GetComponentsInChildren<StringDragDropHelper> (true); }

	static StringDragDropTarget Target (ExampleContentCell cell, int i) { return cell._targetPanel.transform.Find (i + "_Target").GetComponent<StringDragDropTarget> (); }

	/// <summary>
	/// The part of the tile's name before the first '_' is its target index. For example, "1_..."
	/// maps to "1_Target".
	/// </summary>
	static StringDragDropTarget TargetOf (ExampleContentCell cell, StringDragDropHelper helper) { return Target (cell, int.Parse (helper.name.Split ('_') [0])); }

	/// <summary>A tile dragged with the finger and let go at a world position, in the engine's event order.</summary>
	static void Drag (StringDragDropHelper helper, Vector3 to)
	{
		// The events are sent in the order down, drag, up, end drag. The tile is moved in a single
		// drag event straight to the drop point.
		var e = new PointerEventData (EventSystem.current) { pointerId = 0, position = helper.transform.position };
		helper.OnPointerDown (e);
		e.position = to;
		helper.OnDrag (e);
		helper.OnPointerUp (e);
		helper.OnEndDrag (e);
	}

	static void Solve (ExampleContentCell cell)
	{
		foreach (StringDragDropHelper helper in Helpers (cell)) Drag (helper, TargetOf (cell, helper).transform.position);
	}

	static bool Shown (UnityEngine.UI.Button button) { return button.gameObject.activeSelf; }

	// ---- jobs

	[Fact]
	public void OpeningALevelShowsTheWordSpeaksItAndPlaysItsStrokes ()
	{
		using (var app = new App ()) {
			GameManager.currentManager.getBook ("1").loadAdvancedInfo ();
			// Level "一" is marked complete before level "二" is opened.
			Profile.selectedProfile.completeMissionLevel ("1", "一", 10);
			Open ("1", "二");
			DrawContentCell cell = App.Find<DrawContentCell> ();
			var heard = new List<string> ();
			// Word clips are recorded as they appear on any AudioSource while waiting, because a
			// clip can be replaced before the animation starts.
			Assert.True (App.Until (() => {
				foreach (AudioSource s in AudioManager.currentManager ().GetComponents<AudioSource> ())
					if (s.clip != null && s.clip.name.Contains ("/Words/") && !heard.Contains (s.clip.name)) heard.Add (s.clip.name);
				return cell.animatorDraw != null && cell.animatorDraw.GetCurrentAnimatorStateInfo (0).IsName ("draw");
			}), "the stroke animation did not play");
			// Seven is the length of "/Words/", so the names are compared from the word folder on.
			Assert.Equal (new[] { "4e8c/Audio_HK.mp3", "4e8c/Audio_0_HK.mp3" }, heard.Select (n => n.Substring (n.IndexOf ("/Words/") + 7)));
			Assert.Equal ("ji6", cell._txtPhonetic.text);
			Assert.Null (GameObject.Find ("wordCanvas"));
			Assert.Same (cell._drawPanel.transform, GameObject.Find ("wordPanel").transform.parent);
			Assert.False (LoadingManager.sharedManager._isLoadingLevel);
			Assert.False (LoadingManager.sharedManager._canvas.enabled);
			ReadyToTrace ();
			Assert.True (Shown (App.Find<GamePlay_DrawController> ()._btnNext));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void TracingEachStrokeOverItsOutlineFinishesTheWord ()
	{
		using (var app = new App ()) {
			GameManager.currentManager.getBook ("1").loadAdvancedInfo ();
			Profile.selectedProfile.completeMissionLevel ("1", "一", 10);
			GamePlay_DrawController game = Open ("1", "二");
			DrawPanel panel = ReadyToTrace ();
			List<Vector2[]> strokes = Outline ("二");
			Trace (panel, strokes [0]);
			// After the first stroke, the dots on the panel are the second stroke's outline
			// points, in order.
			Assert.Equal (strokes [1].Select (p => (Vector2)p), Dots (panel).Select (d => (Vector2)((RectTransform)d.transform).anchoredPosition));
			Assert.False (Shown (game._btnNext));
			Trace (panel, strokes [1]);
			Assert.Empty (Dots (panel));
			Assert.True (Shown (game._btnNext));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ExamplePuzzleIsSolvedByDraggingTheTilesOntoTheirTargets ()
	{
		using (var app = new App ()) {
			GamePlay_DrawController game = Open ("1", "一");
			DrawPanel panel = ReadyToTrace ();
			Trace (panel, Outline ("一") [0]);
			ExampleContentCell cell = NextExample (game, 0);
			Assert.Equal (new[] { "一", "人" }, Helpers (cell).Select (h => h.text));
			// Every tile must start away from its target, or solving would prove nothing.
			Assert.All (Helpers (cell), h => Assert.NotEqual ((Vector2)TargetOf (cell, h).transform.position, (Vector2)h.transform.position));
			Solve (cell);
			Assert.True (App.Until (() => Shown (game._btnNext)), "example not finished");
			Assert.All (Helpers (cell), h => Assert.Same (h, TargetOf (cell, h)._helper));
			// Resetting a solved page must keep each tile on its target.
			cell.resetPosition ();
			Assert.All (Helpers (cell), h => Assert.Same (h, TargetOf (cell, h)._helper));
			Assert.True (cell._imgBackground.color.a > 1);
			Assert.NotNull (cell._imgBackground.sprite);
			Assert.False (Shown (game._btnFinish));
			// a placed tile dragged while locked, then tapped once Replay has reset the page
			StringDragDropHelper one = Helpers (cell) [0];
			// Dragging a placed tile while the page is locked must not move it.
			Drag (one, Target (cell, 1).transform.position);
			cell.resetGameClicked ();
			var tap = new PointerEventData (EventSystem.current) { pointerId = 0, position = one.transform.position };
			one.OnPointerDown (tap);
			one.OnPointerUp (tap);
			// The expected result is false: the tile must not be lifted at any point within 0.5
			// after the tap.
			Assert.False (App.Until (() => one._adjustPanel.transform.localScale.x > 1.1f, 0.5f), "the tapped tile stays lifted");
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void FinishRecordsTheLevelAndReturnsToTheMap ()
	{
		using (var app = new App ()) {
			App.OpenLevel (0, 1, "GamePlay_Draw");
			GamePlay_DrawController game = App.Find<GamePlay_DrawController> ();
			Trace (ReadyToTrace (), Outline ("一") [0]);
			Solve (NextExample (game, 0));
			Assert.True (App.Until (() => Shown (game._btnNext)));
			Solve (NextExample (game, 1));
			Assert.True (App.Until (() => Shown (game._btnFinish) && Shown (game._btnReplay)), "last example not finished");
			Assert.False (Shown (game._btnNext));
			int stars = Profile.selectedProfile.star;
			Assert.Empty (Host.Errors);
			Scenes.Click (game._btnFinish);
			Assert.Equal (1, Profile.selectedProfile.missionRecordInfo.completedLevel ("1"));
			Assert.Equal (stars + 1, Profile.selectedProfile.star);
			Assert.Equal ("一", Profile.selectedProfile.profileHistoryArray.Last ().missionText);
			Assert.Equal (0, MissionMap.finishedLevel);
			Assert.True (App.Until (() => Host.ActiveScene == "MissionMap"), "not back on the map");
		}
	}

	/// <summary>Book 2 bought alone, book 1 left on its free trial: book 2's first word is played from its map to Finish.</summary>
	[Fact]
	public void ABookBoughtAlonePlaysItsFirstLevelFromTheMapToFinish ()
	{
		using (var app = new App ()) {
			App.Buy (GameManager.currentManager.getBook ("2").basicInfo.aSKU);
			App.OpenLevel (1, 1, "GamePlay_Draw");
			GamePlay_DrawController game = App.Find<GamePlay_DrawController> ();
			DrawPanel panel = ReadyToTrace ();
			foreach (Vector2[] stroke in Outline ("口")) Trace (panel, stroke);
			Solve (NextExample (game, 0));
			Assert.True (App.Until (() => Shown (game._btnNext)));
			Solve (NextExample (game, 1));
			Assert.True (App.Until (() => Shown (game._btnFinish)), "last example not finished");
			Scenes.Click (game._btnFinish);
			Assert.Equal (1, Profile.selectedProfile.missionRecordInfo.completedLevel ("2"));
			Assert.True (App.Until (() => Host.ActiveScene == "MissionMap"), "not back on the map");
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AWordOfAnotherUnboughtBookSendsTheUserHome ()
	{
		using (var app = new App ()) {
			BookInfo book = GameManager.currentManager.getBook ("1");
			book.loadAdvancedInfo ();
			Assert.False (GameManager.currentManager.getBook ("2").isPurchased);
			GameManager.currentManager.selectedBook = book;
			GameManager.currentManager.selectedBookLevel = new BookLevelInfo { text = "月" };
			GamePlay_DrawController.ComeFromViewName = "Vocabulary";
			LoadingManager.sharedManager.loadLevel ("GamePlay_Draw");
			Assert.True (App.Until (() => Host.ActiveScene == "GamePlay_Draw"));
			Assert.True (App.Until (() => Host.ActiveScene == "Home"), "the word of book 2 was shown");
			Assert.Empty (Host.Errors);
		}
	}

	// ---- the rules they rest on

	[Fact]
	public void AWrongStrokeFailsAndRaisesTheHint ()
	{
		using (var app = new App ()) {
			Open ("1", "一");
			DrawPanel panel = ReadyToTrace ();
			Vector2[] stroke = Outline ("一") [0];
			// The stroke is traced from end to start, which counts as wrong.
			Trace (panel, stroke.Reverse ().ToArray ());
			Assert.Equal (1f, GameObject.Find ("hint_point_1_a").GetComponent<UnityEngine.UI.Image> ().color.a);
			Assert.Equal (1f, GameObject.Find ("hint_point_1_b").GetComponent<UnityEngine.UI.Image> ().color.a);
			Assert.True (App.Until (() => GameObject.Find ("Line_0") == null), "the wrong stroke stays");
			// This stroke starts and ends on the right dots but detours 200 units up from the
			// third point.
			Trace (panel, stroke [0], stroke [2], stroke [2] + new Vector2 (0, 200), stroke [stroke.Length - 1]);
			Assert.True (panel.hintAnimator.GetCurrentAnimatorStateInfo (0).IsName ("hint_1"));
			// A failed stroke leaves all of the stroke's dots in place.
			Assert.Equal (stroke.Length, Dots (panel).Length);
			Assert.False (Shown (App.Find<GamePlay_DrawController> ()._btnNext));
			Assert.True (App.Until (() => GameObject.Find ("Line_0") == null));
			Trace (panel, stroke);
			Assert.Empty (Dots (panel));
			Assert.True (Shown (App.Find<GamePlay_DrawController> ()._btnNext));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void TheOutlineLoadsAgainAndAStrokeBegunOnItsFirstDotCountsThoughTheFingerAlsoTouchesAnotherCollider ()
	{
		using (var app = new App ()) {
			Open ("1", "一");
			DrawPanel panel = ReadyToTrace ();
			// The outline is loaded again on a panel that already has one.
			panel.loadDrawOutlinePosition ("一");
			Vector2[] stroke = Outline ("一") [0];
			// An extra collider is placed on the first dot, so the finger touches two colliders at
			// the start.
			GameObject stray = new GameObject ("Stray");
			stray.transform.SetParent (panel.outlinePanel.transform);
			stray.AddComponent<RectTransform> ().anchoredPosition = stroke [0];
			stray.AddComponent<BoxCollider2D> ();
			Trace (panel, stroke);
			Assert.Empty (Dots (panel));
			Assert.True (Shown (App.Find<GamePlay_DrawController> ()._btnNext));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ThePenTrailIsDroppedByAResetAndClearedWithoutAPenSprite ()
	{
		using (var app = new App ()) {
			var brush = new GameObject ("Brush");
			brush.AddComponent<RectTransform> ();
			var mask = new GameObject ("Mask");
			MyPanUI trail = new GameObject ("Trail").AddComponent<MyPanUI> ();
			trail.listenObject = new List<GameObject> { brush };
			trail.masks = new List<GameObject> { mask };
			trail.spriteScale = 1;
			// A frame before the first move, so the trail sees the start position.
			Host.Step ();
			brush.transform.position = new Vector3 (100, 0, 0);
			Host.Step ();
			Assert.Single (mask.GetComponentsInChildren<DrawDot> ());
			// The trail is reset, which must remove the dot already drawn.
			trail.initPosition ();
			Host.Step ();
			Assert.Empty (mask.GetComponentsInChildren<DrawDot> ());
			// A move after the reset must draw again.
			brush.transform.position = new Vector3 (200, 0, 0);
			Host.Step ();
			Assert.Single (mask.GetComponentsInChildren<DrawDot> ());
			trail.clearAll ();
			Host.Step ();
			Assert.Empty (mask.GetComponentsInChildren<DrawDot> ());
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AnExamplePageWhoseClipIsMissingIsAskedForOnceAndGoesOn ()
	{
		using (var app = new App ()) {
			// Only the clip of the first example page is removed.
			System.IO.File.Delete (FileManager.DefaultBooksDirectory + "1/Example/1/0/Audio_HK.mp3");
			GamePlay_DrawController game = Open ("1", "一");
			Trace (ReadyToTrace (), Outline ("一") [0]);
			Scenes.Click (game._btnNext);
			ExampleContentCell cell = GameObject.Find ("0_ExampleContent").GetComponent<ExampleContentCell> ();
			int asked = 0;
			bool speaking = false;
			Assert.True (App.Until (() => {
				// Counts each time "StartAudio" appears rather than each frame it is present, so a
				// clip asked for twice shows as 2.
				bool now = AudioManager.currentManager ().soundDict.ContainsKey ("StartAudio");
				if (now && !speaking) asked++;
				speaking = now;
				return cell.isCompleteAnimation;
			}, 10), "the page did not go on");
			Assert.Equal (1, asked);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AWrongDropSlidesTheTileBack ()
	{
		using (var app = new App ()) {
			GamePlay_DrawController game = Open ("1", "一");
			Trace (ReadyToTrace (), Outline ("一") [0]);
			ExampleContentCell cell = NextExample (game, 0);
			StringDragDropHelper person = Helpers (cell).Single (h => h.text == "人");
			Vector2 start = ((RectTransform)person.transform).anchoredPosition;
			Drag (person, Target (cell, 0).transform.position);
			Assert.Null (Target (cell, 0)._helper);
			Assert.True (App.Until (() => person.enableDrag && !person.isEnableAutoMove), "the tile did not come back");
			// The tile must come back to within 3 units of where it started.
			Assert.True (Vector2.Distance (start, ((RectTransform)person.transform).anchoredPosition) < 3);
			Assert.All (cell._targetPanel.GetComponentsInChildren<StringDragDropTarget> (), t => Assert.Null (t._helper));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void WithAutoDrawOffTheLevelGoesStraightToTracing ()
	{
		using (var app = new App ()) {
			// Auto draw is turned off before opening, so the stroke animation must never play.
			Profile.selectedProfile.profileConfig.autoDraw = ProfileConfig.AutoDraw_Close;
			Open ("1", "一");
			DrawContentCell cell = App.Find<DrawContentCell> ();
			bool drawn = false;
			Assert.True (App.Until (() => {
				drawn |= cell.animatorDraw != null && cell.animatorDraw.GetCurrentAnimatorStateInfo (0).IsName ("draw");
				return cell.drawPanel != null && Dots (cell.drawPanel).Length > 0;
			}), "tracing not ready");
			Assert.False (drawn);
			Assert.Null (cell.myPanUI);
			Assert.False (cell._btnAuto.gameObject.activeSelf);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void LeavingALevelOpenedFromVocabularyGoesBackThereAndRecordsNothing ()
	{
		using (var app = new App ()) {
			GamePlay_DrawController game = Open ("1", "一", "Vocabulary");
			ReadyToTrace ();
			Scenes.Click (game._navigationBar._btnLeftTop);
			// A value of -1 means no level of the book is recorded as completed.
			Assert.Equal (-1, Profile.selectedProfile.missionRecordInfo.completedLevel ("1"));
			Assert.Equal (0, Profile.selectedProfile.star);
			Assert.True (App.Until (() => Host.ActiveScene == "Vocabulary"), "not back in Vocabulary");
		}
	}
}
