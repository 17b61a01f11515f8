using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TestLevelTests
{
	/// <summary>
	/// The four tile words of Quiz-1-4. Every page of that quiz offers all four.
	/// </summary>
	static readonly string[] QuizWords = { "一", "二", "三", "人" };

	/// <summary>Opens a level of a book as the map does: the book and level selected, then MissionMap.loadGame.</summary>
	static GamePlay_TestController Open (string bookID, string levelText, GamePlay_TestController previous = null)
	{
		BookInfo book = GameManager.currentManager.getBook (bookID);
		GameManager.currentManager.selectedBook = book;
		book.loadAdvancedInfo ();
		GameManager.currentManager.selectedBookLevel = book.advancedInfo.levels.Single (l => l.text == levelText);
		// The object is inactive, so MissionMap's own Awake and Start never run; only loadGame is
		// used.
		var map = new GameObject ("MissionMap");
		map.SetActive (false);
		map.AddComponent<MissionMap> ().loadGame ();
		Object.Destroy (map);
		return Opened (previous);
	}
	/// <summary>Opens level n of book 1 with a tap on its cell on the map.</summary>
	static GamePlay_TestController FromMap (int level)
	{
		App.OpenLevel (0, level, "GamePlay_Test");
		return Opened ();
	}
	/// <summary>Taps a quiz slot of book 1's page in Vocabulary.</summary>
	static GamePlay_TestController FromVocabulary (int slot)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Vocabulary");
		Assert.True (App.Until (() => GameObject.Find ("0_Vocabulary") != null));
		Scenes.Click (GameObject.Find ("0_Vocabulary").GetComponent<VocabularyCell> ()._btnQuizList [slot]);
		return Opened ();
	}
	/// <summary>Opens a quiz over these levels of book 1, as a level named "Quiz-a-b" opens one.</summary>
	static GamePlay_TestController Over (GamePlay_TestController previous, params int[] levels)
	{
		BookInfo book = GameManager.currentManager.getBook ("1");
		book.loadAdvancedInfo ();
		GameManager.currentManager.selectedBook = book;
		GameManager.currentManager.selectedBookLevel = book.advancedInfo.levels [5];
		// Each entry pairs book 1 with one level number.
		GameManager.currentManager.selectedTestList = levels.Select (i => new KeyValuePair<string, int> ("1", i)).ToList ();
		LoadingManager.sharedManager.loadLevel ("GamePlay_Test");
		return Opened (previous);
	}
	static GamePlay_TestController Opened (GamePlay_TestController previous = null)
	{
		GamePlay_TestController test = null;
		// After a reload the old controller can still be found, so the wait is for a different one
		// that has finished loading.
		Assert.True (App.Until (() => (test = App.Find<GamePlay_TestController> ()) != null && test != previous && test.LevelManagerLoadFlag), "test not opened");
		return test;
	}

	/// <summary>Page n once its first reading has ended and it takes touches.</summary>
	static TestContentCell Page (int n)
	{
		TestContentCell cell = GameObject.Find (n + "_ExampleContent").GetComponent<TestContentCell> ();
		// A page counts as ready once its CanvasGroup takes touches.
		Assert.True (App.Until (() => cell.GetComponent<CanvasGroup> () != null && cell.GetComponent<CanvasGroup> ().blocksRaycasts), "page " + n + " not ready");
		return cell;
	}
	/// <summary>
	/// The gap is the only target with no tile on it. Single throws if a page has none or two.
	/// </summary>
	static StringDragDropTarget Gap (TestContentCell cell) { return cell._targetPanel.GetComponentsInChildren<StringDragDropTarget> ().Single (t => t._helper == null); }
	static StringDragDropHelper[] Tiles (TestContentCell cell) { return cell._choosePanel.GetComponentsInChildren<StringDragDropHelper> (); }
	static StringDragDropHelper Tile (TestContentCell cell, bool right)
	{
		string answer = Gap (cell).text;
		// enableDrag leaves out a tile that has already been placed.
		return Tiles (cell).First (t => (t.text == answer) == right && t.enableDrag);
	}

	static PointerEventData Pointer (Vector3 at) { return new PointerEventData (EventSystem.current) { position = at }; }
	/// <summary>A finger drags the tile onto the point and lets go, through the handlers the engine calls.</summary>
	static void Drag (StringDragDropHelper tile, Vector3 to)
	{
		Vector3 from = tile.transform.position;
		// Down, two moves with a frame after each, then up and end drag, in the order the engine
		// calls these handlers.
		tile.OnPointerDown (Pointer (from));
		Host.Step ();
		tile.OnDrag (Pointer ((from + to) / 2));
		Host.Step ();
		tile.OnDrag (Pointer (to));
		Host.Step ();
		tile.OnPointerUp (Pointer (to));
		tile.OnEndDrag (Pointer (to));
		Host.Step ();
	}
	/// <summary>Drops a wrong tile on the gap and waits until it has slid back.</summary>
	static void Miss (TestContentCell cell)
	{
		StringDragDropHelper wrong = Tile (cell, false);
		Drag (wrong, Gap (cell).transform.position);
		// A wrong tile counts as back once its auto move has stopped, within five seconds.
		Assert.True (App.Until (() => !wrong.isEnableAutoMove, 5), "wrong tile not back");
	}
	/// <summary>Drops the right tile on the gap of page n and waits for the alert.</summary>
	static void Answer (GamePlay_TestController test, int n)
	{
		TestContentCell cell = Page (n);
		Drag (Tile (cell, true), Gap (cell).transform.position);
		Assert.True (App.Until (() => test._gm_Alert.activeInHierarchy, 5), "page " + n + " not completed");
	}
	/// <summary>Answers every page, missing first on page 0 as often as told.</summary>
	static void PlayToEnd (GamePlay_TestController test, int pages, int misses)
	{
		for (int n = 0; n < pages; n++) {
			// Misses happen only on page 0, so each miss uses up one heart before the first right
			// answer.
			for (int m = 0; n == 0 && m < misses; m++) Miss (Page (n));
			Answer (test, n);
			// After the last page the finish alert shows instead, so there is no Right button to
			// tap.
			if (n < pages - 1) Scenes.Click (test._btn_Alert_Right);
		}
		Assert.True (test._gm_Alert_Finish.activeInHierarchy);
	}
	static string LoadingLevel ()
	{
		// The private field is read by name. If it is renamed, GetField returns null and this
		// throws.
		return (string)typeof (LoadingManager).GetField ("_loadingLevelName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (LoadingManager.sharedManager);
	}
	static bool HeartUsed (int i)
	{
		// A heart counts as used while layer 0 of its animator is in the life_used state.
		return GameObject.Find ("Life_" + i).GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("life_used");
	}

	[Fact]
	public void OpeningAQuizBuildsQuestionsFromTheExamplesWithFiveHeartsAndSpeaksTheFirst ()
	{
		using (var app = new App ()) {
			GamePlay_TestController test = Open ("1", "Quiz-1-4");
			Assert.NotNull (GameObject.Find ("4_ExampleContent"));
			Assert.Null (GameObject.Find ("5_ExampleContent"));
			BookInfo book = GameManager.currentManager.selectedBook;
			// Quiz-1-4 covers levels 1 to 4, so level 0 is skipped.
			var examples = book.advancedInfo.levels.Skip (1).Take (4).SelectMany (l => l.examples).ToList ();
			for (int n = 0; n < 5; n++) {
				TestContentCell cell = GameObject.Find (n + "_ExampleContent").GetComponent<TestContentCell> ();
				string word = string.Concat (cell._targetPanel.GetComponentsInChildren<StringDragDropTarget> ().Select (t => t.text));
				Assert.Contains (word, examples);
				string answer = Gap (cell).text;
				Assert.Contains (answer, QuizWords);
				var tiles = Tiles (cell).Select (t => t.text).ToList ();
				Assert.Equal (4, tiles.Distinct ().Count ());
				Assert.Equal (QuizWords.OrderBy (w => w), tiles.OrderBy (w => w));
			}
			// Life_0 to Life_5 are looked up, so a sixth heart would also be counted.
			Assert.Equal (5, Enumerable.Range (0, 6).Count (i => GameObject.Find ("Life_" + i) != null));
			Assert.True (App.Until (() => AudioManager.currentManager ().soundDict.ContainsKey ("First"), 5), "first question not spoken");
			// Only the first page speaks on opening; page 1 speaks once it is reached.
			Assert.False (GameObject.Find ("1_ExampleContent").GetComponent<TestContentCell> ().isPlayedAudioFirst);
			Page (0);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AWrongTileCostsAHeartAndSlidesBackTheRightOneFillsTheGapAndMovesOn ()
	{
		using (var app = new App ()) {
			GamePlay_TestController test = Open ("1", "Quiz-1-4");
			TestContentCell cell = Page (0);
			StringDragDropHelper wrong = Tile (cell, false);
			Vector3 start = wrong.transform.localPosition;
			Miss (cell);
			Assert.True (HeartUsed (0));
			Assert.False (HeartUsed (1));
			// Back within three units of where it started.
			Assert.InRange (wrong.transform.localPosition.x - start.x, -3, 3);
			Assert.InRange (wrong.transform.localPosition.y - start.y, -3, 3);
			Assert.Null (Gap (cell)._helper);
			// the hint panel comes up under the gap, with the speak buttons
			Assert.True (App.Until (() => cell._gmActionPanel.GetComponent<CanvasGroup> ().alpha > 0.5f, 2), "hint not shown");
			Scenes.Click (cell._btnSpeakCantonese);
			Assert.True (App.Until (() => AudioManager.currentManager ().soundDict.ContainsKey ("Test"), 2), "not spoken");
			// The Cantonese reading plays at 0.6 volume and the Putonghua reading at full volume.
			Assert.Equal (0.6f, AudioManager.currentManager ().soundDict ["Test"].volume);
			// The first reading must end before the second button is tapped, so the Test key seen
			// next is new.
			Assert.True (App.Until (() => !AudioManager.currentManager ().soundDict.ContainsKey ("Test"), 3));
			Scenes.Click (cell._btnSpeakPutonghua);
			Assert.True (App.Until (() => AudioManager.currentManager ().soundDict.ContainsKey ("Test"), 2), "not spoken");
			Assert.Equal (1f, AudioManager.currentManager ().soundDict ["Test"].volume);

			StringDragDropTarget gap = Gap (cell);
			StringDragDropHelper right = Tile (cell, true);
			Answer (test, 0);
			Assert.Same (right, gap._helper);
			Assert.Equal (gap.transform.localPosition, right.transform.localPosition);
			Assert.True (test._gm_Alert_Right.activeSelf);
			Assert.False (test._gm_Alert_Finish.activeSelf);
			Scenes.Click (test._btn_Alert_Right);
			Assert.False (test._gm_Alert.activeSelf);
			TestContentCell next = Page (1);
			Assert.True (next.isPlayedAudioFirst);
			// One page on, the panel sits at about -2048, i.e. one page width of 2048 to the left.
			Assert.InRange (test._scrollabelPanel.GetComponent<RectTransform> ().anchoredPosition.x, -2049, -2047);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AQuizScoresTheHeartsLeftAsStarsRecordsTheLevelAndOpensTheMap ()
	{
		using (var app = new App ()) {
			Profile profile = Profile.selectedProfile;
			GameManager.currentManager.getBook ("1").loadAdvancedInfo ();
			profile.completeMissionLevel ("1", "人", 10);
			// Stars and diamonds are read after the earlier level is finished, so only the quiz's
			// gain is measured.
			int stars = profile.star, diamonds = profile.diamand;
			GamePlay_TestController test = FromMap (5);
			// Two misses out of five hearts leave three: 3 stars, quiz record 3, and history
			// source 3.
			PlayToEnd (test, 5, 2);
			Scenes.Click (test._btn_Alert_Finish);
			Assert.Equal ("MissionMap", LoadingLevel ());
			Assert.Equal (4, MissionMap.finishedLevel);
			Assert.Equal (stars + 3, profile.star);
			Assert.Equal (diamonds, profile.diamand);
			Assert.Equal (3, profile.missionRecordInfo.getQuizFinisedID ("1", "Quiz-1-4"));
			Assert.Equal (5, profile.missionRecordInfo.completedLevel ("1"));
			ProfileHistory history = profile.profileHistoryArray.Last ();
			Assert.Equal ("1", history.missionID);
			Assert.Equal ("Quiz-1-4", history.missionText);
			Assert.Equal (3, history.missionSource);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ATestScoresADiamondWhateverTheHeartsAndIsKeptInTheSavedProfile ()
	{
		using (var app = new App ()) {
			BookInfo book = GameManager.currentManager.getBook ("1");
			App.Buy (book.basicInfo.aSKU);
			book.loadAdvancedInfo ();
			Profile.selectedProfile.completeMissionLevel ("1", "中", 10);
			int stars = Profile.selectedProfile.star, diamonds = Profile.selectedProfile.diamand;
			GamePlay_TestController test = FromMap (10);
			Assert.NotNull (GameObject.Find ("9_ExampleContent"));
			// One miss over ten pages still gives exactly one diamond and no stars.
			PlayToEnd (test, 10, 1);
			Scenes.Click (test._btn_Alert_Finish);
			Assert.Equal ("MissionMap", LoadingLevel ());
			// The relaunch makes the checks read the profile as saved, not as held in memory.
			app.Relaunch ();
			Profile profile = Profile.selectedProfile;
			Assert.Equal (diamonds + 1, profile.diamand);
			Assert.Equal (stars, profile.star);
			Assert.Equal (10, profile.missionRecordInfo.completedLevel ("1"));
			Assert.Contains (profile.profileHistoryArray, h => h.missionID == "1" && h.missionText == "Test-1-9");
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AFreeQuizSlotFromVocabularyIsPlayedToItsEndKeepsItsScoreUnderItsNameAndReturnsToVocabulary ()
	{
		using (var app = new App ()) {
			int stars = Profile.selectedProfile.star;
			GamePlay_TestController test = FromVocabulary (1);
			Assert.Equal ("Quiz-6-9", GamePlay_TestController.NonLevelFileDataName);
			Assert.Equal (TextLocalized.getText ("STRING_Vocabulary_Title"), test._navigationBar._indexString [0]);
			// One miss leaves four hearts, and 4 is recorded under Quiz-6-9. A free quiz adds no
			// stars.
			PlayToEnd (test, 5, 1);
			Scenes.Click (test._btn_Alert_Finish);
			Assert.Equal ("Vocabulary", LoadingLevel ());
			Assert.Equal (4, Profile.selectedProfile.missionRecordInfo.getQuizFinisedID ("1", "Quiz-6-9"));
			Assert.Equal (stars, Profile.selectedProfile.star);
			Assert.False (GamePlay_TestController.NonLevelFileData);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void TryAgainAfterLosingEveryHeartInAFreeQuizGivesTheSameQuiz ()
	{
		using (var app = new App ()) {
			GamePlay_TestController test = FromVocabulary (2);
			TestContentCell cell = Page (0);
			// Five misses on page 0 use up every heart.
			for (int m = 0; m < 5; m++) Miss (cell);
			Scenes.Click (test._btn_Alert_Fail_Try);
			test = Opened (test);
			Assert.True (GamePlay_TestController.NonLevelFileData);
			Assert.Equal ("Quiz-6-9", GamePlay_TestController.NonLevelFileDataName);
			// The retried quiz draws its answer from the same free quiz's words.
			Assert.Contains (Gap (Page (0)).text, new[] { "大", "小", "十", "中" });
			PlayToEnd (test, 5, 0);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void LosingEveryHeartOffersTryAgainWhichReloadsAndExitWhichOpensTheMap ()
	{
		using (var app = new App ()) {
			GamePlay_TestController test = Open ("1", "Quiz-1-4");
			TestContentCell cell = Page (0);
			// The fail alert must not appear before the fifth miss.
			for (int m = 0; m < 4; m++) Miss (cell);
			Assert.False (test._gm_Alert_Fail.activeInHierarchy);
			Miss (cell);
			Assert.True (test._gm_Alert_Fail.activeInHierarchy);
			Assert.Equal (5, Enumerable.Range (0, 5).Count (HeartUsed));
			Scenes.Click (test._btn_Alert_Fail_Try);
			Assert.Equal ("GamePlay_Test", LoadingLevel ());
			test = Opened (test);
			// The reload brings all five hearts back.
			Assert.Equal (0, Enumerable.Range (0, 5).Count (HeartUsed));
			cell = Page (0);
			for (int m = 0; m < 5; m++) Miss (cell);
			Scenes.Click (test._btn_Alert_Fail_Cancel);
			Assert.Equal ("MissionMap", LoadingLevel ());
			Assert.Equal (0, Profile.selectedProfile.missionRecordInfo.getQuizFinisedID ("1", "Quiz-1-4"));
			// Leaving after a loss records nothing; the history stays null, not empty.
			Assert.Null (Profile.selectedProfile.profileHistoryArray);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void AQuizOverTwoWordsOffersTheOtherAsTheOnlyWrongTileAndOneWithNoSingleWordShowsNoPage ()
	{
		using (var app = new App ()) {
			GamePlay_TestController test = Over (null, 1, 2);
			// With only two words on a page, the one wrong tile is the other word.
			Assert.Equal (new[] { "一", "二" }, Tiles (Page (0)).Select (t => t.text).OrderBy (w => w));
			Answer (test, 0);
			// Level 5 has no single word to build a page from. A second of running then shows that
			// an empty quiz raises no errors.
			Over (test, 5);
			Assert.Null (GameObject.Find ("0_ExampleContent"));
			Host.RunFor (1);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void APageLoadedAgainKeepsOneSetOfBorders ()
	{
		using (var app = new App ()) {
			Open ("1", "Quiz-1-4");
			TestContentCell cell = Page (0);
			StringDragDropTarget[] targets = cell._targetPanel.GetComponentsInChildren<StringDragDropTarget> ();
			// The content is the target words joined, then the gap's index, then the tile
			// characters, separated by '|'. For three targets with the gap second, it reads
			// "…|1|大小十".
			string content = string.Concat (targets.Select (t => t.text)) + "|" + System.Array.IndexOf (targets, Gap (cell)) + "|大小十";
			int borders = cell._targetPanel.transform.Cast<Transform> ().Count (t => t.name.EndsWith ("Border"));
			cell.setExampleContentCell (content);
			Assert.Equal (borders, cell._targetPanel.transform.Cast<Transform> ().Count (t => t.name.EndsWith ("Border")));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void TheDemoRunsOnTheFirstTestOnly ()
	{
		using (var app = new App ()) {
			GamePlay_TestController first = Open ("1", "Quiz-1-4");
			TestDemo demo = GameObject.Find ("0_ExampleContent").GetComponent<TestContentCell> ().testDemo;
			Page (0);
			Assert.True (demo.gameObject.activeSelf);
			Assert.Equal (3, demo.GetComponentsInChildren<Transform> ().Count (t => t.name.EndsWith ("_Demo")));
			// The demo ends by setting the testDemo key, and later opens check it to skip the
			// demo.
			Assert.True (App.Until (() => PlayerPrefs.HasKey ("testDemo"), 10), "demo not ended");
			Assert.False (demo.gameObject.activeSelf);

			Open ("1", "Quiz-1-4", first);
			TestContentCell cell = Page (0);
			Host.RunFor (1);
			Assert.False (cell.testDemo.gameObject.activeSelf);
			Assert.Empty (Host.Errors);
		}
	}
}
