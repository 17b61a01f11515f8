using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Vocabulary, StoryBook and Report, opened as GameMenu's buttons open them, once the app has reached Home with a
/// profile selected.
/// </summary>
public class BooksTests
{
	/// <summary>
	/// Tint of a word button whose level is not done yet; finished words go back to white.
	/// </summary>
	static readonly Color Tinted = new Color (1.0f, 0.9647059f, 0.5372549f);
	/// <summary>
	/// Colour of the story cell holding the character its page teaches.
	/// </summary>
	static readonly Color Learned = new Color (0.5019608f, 0, 0);
	/// <summary>
	/// Colour of a learned character in a Report row, given as 0 to 255 channel values (242, 105,
	/// 102) scaled to 0 to 1.
	/// </summary>
	static readonly Color Coloured = new Color (242 / 255f, 105 / 255f, 102 / 255f);
	/// <summary>
	/// Book 1's levels in play order. Each quiz covers the words before it, so "Quiz-1-4" selects
	/// words 1 to 4 and "Test-1-9" selects words 1 to 9.
	/// </summary>
	static readonly string[] Book1 = { "Start", "一", "二", "三", "人", "Quiz-1-4", "大", "小", "十", "中", "Test-1-9" };

	/// <summary>The profile finishes these levels, as the end of a level records them.</summary>
	static void Finish (string bookID, params string[] levels)
	{
		GameManager.currentManager.getBook (bookID).loadAdvancedInfo ();
		// The 30 is recorded with every level. Report adds these up as time: six levels give 180,
		// shown as "3分0秒".
		foreach (string level in levels) Profile.selectedProfile.completeMissionLevel (bookID, level, 30);
	}

	static void Open (string scene)
	{
		SceneManager.LoadScene (scene);
		// One step must be enough for the switch, so a scene that loads through the loading screen
		// fails here.
		Host.Step ();
		Assert.Equal (scene, Host.ActiveScene);
	}

	static VocabularyCell Page (int index) { return GameObject.Find (index + "_Vocabulary").GetComponent<VocabularyCell> (); }

	static void AssertLoadingAsked (string scene)
	{
		LoadingManager loading = LoadingManager.sharedManager;
		Assert.True (loading._isLoadingLevel);
		// The private field is read so the test can check which scene was requested without
		// waiting for the loading screen to finish.
		Assert.Equal (scene, typeof (LoadingManager).GetField ("_loadingLevelName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (loading));
	}

	/// <summary>
	/// Every selected entry must belong to book "1"; only the word numbers are returned, in order.
	/// </summary>
	static List<int> TestList () { return GameManager.currentManager.selectedTestList.Select (t => { Assert.Equal ("1", t.Key); return t.Value; }).ToList (); }

	// ---- issue 10: Vocabulary

	/// <summary>Each book shows a page, tinted by the levels done, whose word buttons open every word of the book.</summary>
	[Fact]
	public void VocabularyShowsAPageABookTintedByTheLevelsDone ()
	{
		using (var app = new App ()) {
			App.Buy (GameManager.currentManager.getBook ("2").basicInfo.aSKU);
			Finish ("1", "Start", "一", "二");
			Open ("Vocabulary");
			// One page per book, four in all, whatever their purchase status.
			Assert.Equal (4, App.Find<VocabularyController> ()._scrollabelPanel.transform.childCount);
			VocabularyCell book1 = Page (0);
			Assert.NotNull (book1._imgContent.sprite);
			Color t = Tinted;
			// Only 一 and 二 are done, so only the first two buttons are white.
			Assert.Equal (new[] { Color.white, Color.white, t, t, t, t, t, t }, book1._btnTextList.Select (b => b.targetGraphic.color));
			// The diamond test and the story stay closed until the whole book is done.
			Assert.False (book1._btnDiamond.interactable);
			Assert.False (book1._btnBook.gameObject.activeSelf);
			// Book 2 was bought above, so its page opens words too.
			foreach (int page in new[] { 0, 1 }) {
				var opened = new List<string> ();
				foreach (Button word in Page (page)._btnTextList) {
					Scenes.Click (word);
					opened.Add (GameManager.currentManager.selectedBookLevel.text);
				}
				// The buttons open the book's one-character entries in text order; longer entries
				// get no button.
				Assert.Equal (GameManager.currentManager.getBook (page).basicInfo.text.Where (w => w.Length == 1), opened);
			}
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void VocabularyWordOpensItsLevelInGamePlayDrawAndComesBack ()
	{
		using (var app = new App ()) {
			Finish ("1", "Start", "一", "二");
			Open ("Vocabulary");
			Scenes.Click (Page (0)._btnTextList [1]);
			Assert.Equal ("1", GameManager.currentManager.selectedBook.bookID);
			Assert.Equal ("二", GameManager.currentManager.selectedBookLevel.text);
			// Score updates stay on for a level already done. The test below shows a level not yet
			// done opens with them off.
			Assert.False (GamePlay_DrawController.DisableUpdateScore);
			Assert.Equal ("Vocabulary", GamePlay_DrawController.ComeFromViewName);
			Assert.Empty (Host.Errors);
			App.AssertLoaded ("GamePlay_Draw");

			Open (GamePlay_DrawController.ComeFromViewName);
			// Coming back through ComeFromViewName must reset the scroll to the start.
			Assert.Equal (Vector2.zero, App.Find<VocabularyController> ()._scrollabelPanel.GetComponent<RectTransform> ().anchoredPosition);
		}
	}

	[Fact]
	public void VocabularyQuizTestDiamondAndStoryOpenTheirScenes ()
	{
		using (var app = new App ()) {
			Finish ("1", Book1);
			Open ("Vocabulary");
			// With every level done, no word is tinted.
			Assert.All (Page (0)._btnTextList, b => Assert.Equal (Color.white, b.targetGraphic.color));
			Scenes.Click (Page (0)._btnQuizList [0]);
			Assert.Equal ("Quiz-1-4", GameManager.currentManager.selectedBookLevel.text);
			Assert.Equal (new[] { 1, 2, 3, 4 }, TestList ());
			Assert.Equal ("Vocabulary", GamePlay_TestController.ComeFromViewName);
			App.AssertLoaded ("GamePlay_Test");

			Open ("Vocabulary");
			Scenes.Click (Page (0)._btnDiamond);
			Assert.Equal ("Test-1-9", GameManager.currentManager.selectedBookLevel.text);
			Assert.Equal (new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, TestList ());
			App.AssertLoaded ("GamePlay_Test");

			Open ("Vocabulary");
			Scenes.Click (Page (0)._btnBook);
			// StoryBook loads through the loading screen, so the test waits instead of stepping
			// once.
			Assert.True (App.Until (() => Host.ActiveScene == "StoryBook"));
			Assert.Equal ("1", StoryBook.MissionID);
			Assert.Equal ("Vocabulary", StoryBook.ComeFromView);
		}
	}

	[Fact]
	public void VocabularyLockedBooksShowTheirPanelsAndALockedOneOpensPurchase ()
	{
		using (var app = new App ()) {
			Open ("Vocabulary");
			// Page order follows book order: free trial, purchase lock, preparing, coming soon.
			VocabularyCell trial = Page (0), locked = Page (1), preparing = Page (2), comingSoon = Page (3);
			Assert.Equal (VocabularyCell.Status_FreeTrial, trial.status);
			Assert.True (trial._btnFreeTrialLock.gameObject.activeInHierarchy);
			Assert.False (trial._gmFullDimPanel.activeSelf);
			Assert.Equal (VocabularyCell.Status_PurchaseLock, locked.status);
			Assert.True (locked._btnPurchaseLock.gameObject.activeInHierarchy);
			Assert.False (locked._btnPreparingLock.gameObject.activeSelf);
			Assert.Equal (VocabularyCell.Status_Preparing, preparing.status);
			Assert.True (preparing._btnPreparingLock.gameObject.activeInHierarchy);
			Assert.False (preparing._btnPurchaseLock.gameObject.activeSelf);
			Assert.Equal (VocabularyCell.Status_ComingSoon, comingSoon.status);
			Assert.False (comingSoon._gmMainContentPanel.activeSelf);
			Assert.True (comingSoon._btnComingSoon.gameObject.activeInHierarchy);

			Scenes.Click (preparing._btnPreparingLock);
			Scenes.Click (comingSoon._btnComingSoon);
			// Half a second of game time passes, so a scene change from either button would have
			// happened by now.
			App.Until (() => false, 0.5f);
			Assert.Equal ("Vocabulary", Host.ActiveScene);
			Assert.Empty (Host.Errors);
			Scenes.Click (locked._btnPurchaseLock);
			App.AssertLoaded ("Purchase");
		}
	}

	[Fact]
	public void VocabularyBackGoesToGameMenu ()
	{
		using (var app = new App ()) {
			Open ("Vocabulary");
			Scenes.Click (App.Find<VocabularyController> ()._navigationBar._btnLeftTop);
			App.AssertLoaded ("GameMenu");
		}
	}

	[Fact]
	public void VocabularyWordNotDoneYetOpensWithoutScore ()
	{
		using (var app = new App ()) {
			Finish ("1", "Start", "一");
			Open ("Vocabulary");
			Scenes.Click (Page (0)._btnTextList [1]);
			Assert.Equal ("二", GameManager.currentManager.selectedBookLevel.text);
			Assert.True (GamePlay_DrawController.DisableUpdateScore);
		}
	}

	/// <summary>The slots after the book's last quiz open a free quiz on the words after it, with no level file.</summary>
	[Fact]
	public void VocabularyEveryQuizSlotOpensAQuizWithoutScoreBeyondTheLevelsDone ()
	{
		using (var app = new App ()) {
			Open ("Vocabulary");
			for (int slot = 1; slot < 3; slot++) {
				// The book is cleared so the assertion shows that each click set it again.
				GameManager.currentManager.selectedBook = null;
				Scenes.Click (Page (0)._btnQuizList [slot]);
				Assert.Equal ("1", GameManager.currentManager.selectedBook.bookID);
				Assert.Null (GameManager.currentManager.selectedBookLevel);
				Assert.True (GamePlay_TestController.NonLevelFileData);
				// Both slots give the same free quiz, on words 6 to 9.
				Assert.Equal ("Quiz-6-9", GamePlay_TestController.NonLevelFileDataName);
				Assert.Equal (new[] { 6, 7, 8, 9 }, TestList ());
				Assert.True (GamePlay_TestController.DisableUpdateScore);
			}
			// The scene is only requested here; the loading screen is never run to completion.
			AssertLoadingAsked ("GamePlay_Test");
			Assert.Empty (Host.Errors);
		}
	}

	// ---- issue 11: StoryBook

	/// <summary>Book 1 done, its story opened from Vocabulary; returns once the first page is shown.</summary>
	static StoryBook OpenStory ()
	{
		Finish ("1", Book1);
		Open ("Vocabulary");
		Scenes.Click (Page (0)._btnBook);
		// StoryCell_4 is the last of book 1's five pages. Waiting for it and for loading to end
		// means the layout is complete.
		Assert.True (App.Until (() => Host.ActiveScene == "StoryBook" && GameObject.Find ("StoryCell_4") != null && !LoadingManager.sharedManager._isLoadingLevel));
		return App.Find<StoryBook> ();
	}

	static StoryBookCell Story (int page) { return GameObject.Find ("StoryCell_" + page).GetComponent<StoryBookCell> (); }

	/// <summary>Waits for the page to be read aloud under the tag StoryBook waits for; gives the clip read.</summary>
	static AudioSource Reading (string tag = "StoryBookCall")
	{
		AudioManager audio = AudioManager.currentManager ();
		// Waits up to 3 seconds of game time for the clip to appear.
		Assert.True (App.Until (() => audio.soundDict.ContainsKey (tag), 3), "nothing read under " + tag);
		return audio.soundDict [tag];
	}

	[Fact]
	public void StoryBookShowsAPageAStoryEntryWithTheLearnedCharacterHighlighted ()
	{
		using (var app = new App ()) {
			OpenStory ();
			Assert.Null (GameObject.Find ("StoryCell_5"));
			StoryBookCell page = Story (1);
			StringDragDropHelper[] cells = page._bottomPanel.GetComponentsInChildren<StringDragDropHelper> ();
			Assert.Equal ("一二三", string.Concat (cells.Select (c => c.text)));
			Assert.Equal (new[] { Color.black, Learned, Color.black }, cells.Select (c => c.color));
			// Three cells centred on 0, 200 apart.
			Assert.Equal (new[] { -200f, 0, 200 }, cells.Select (c => c.GetComponent<RectTransform> ().anchoredPosition.x));
			Assert.NotNull (page._topImage.sprite);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StoryBookReadsThePageAloudWhenShownAndTheSpeakButtonsReadIt ()
	{
		using (var app = new App ()) {
			StoryBook story = OpenStory ();
			AudioSource read = Reading ();
			// The profile's default reads in Cantonese, from entry 1, variant 0.
			Assert.EndsWith ("Books/1/Example/1/0/Audio_HK.mp3", read.clip.name);
			Assert.False (story._btnNext.gameObject.activeSelf);
			// Next stays hidden until the page has finished reading.
			Assert.True (App.Until (() => story._btnNext.gameObject.activeSelf));

			Scenes.Click (Story (0)._btnSpeakPutonghua);
			Assert.EndsWith ("Example/1/0/Audio_CN.mp3", Reading ("GamePlay").clip.name);
			// The Putonghua clip must end before the next click, so the "GamePlay" entry read next
			// is the Cantonese one.
			Assert.True (App.Until (() => !AudioManager.currentManager ().soundDict.ContainsKey ("GamePlay")));
			Scenes.Click (Story (0)._btnSpeakCantonese);
			read = Reading ("GamePlay");
			Assert.EndsWith ("Example/1/0/Audio_HK.mp3", read.clip.name);
			// A speak button plays at 0.6; the page read on showing plays at 1.
			Assert.Equal (0.6f, read.volume);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StoryBookNextBackAndFinishReadEveryPageAndLeaveToWhereItWasOpened ()
	{
		using (var app = new App ()) {
			StoryBook story = OpenStory ();
			RectTransform content = story._scrContent.content;
			var read = new List<string> ();
			for (int page = 0; page < 5; page++) {
				read.Add (Path.GetDirectoryName (Reading ().clip.name).Split ("Example/") [1]);
				Button next = page < 4 ? story._btnNext : story._btnFinish;
				// Each click waits for its button, since Next and Finish appear only after the
				// reading ends.
				Assert.True (App.Until (() => next.gameObject.activeSelf));
				Assert.Equal (page > 0, story._btnBack.gameObject.activeSelf);
				// Pages are 2048 wide with a 300 gap, so page 2 sits at -4696.
				Assert.Equal (-page * (2048 + 300f), content.anchoredPosition.x);
				if (page == 1) {
					Scenes.Click (story._btnBack);
					Assert.True (App.Until (() => content.anchoredPosition.x == 0 && story._btnNext.gameObject.activeSelf));
					Assert.False (story._btnBack.gameObject.activeSelf);
					Scenes.Click (story._btnNext);
					Assert.True (App.Until (() => story._btnNext.gameObject.activeSelf));
				}
				if (page < 4) Scenes.Click (next);
			}
			// The entry and variant of each page's clip, in the order read; Back and Next on page
			// 1 do not add a repeat.
			Assert.Equal (new[] { "1/0", "2/1", "3/1", "4/0", "6/0" }, read);
			Assert.False (story._btnNext.gameObject.activeSelf);
			Scenes.Click (story._btnFinish);
			Assert.True (App.Until (() => Host.ActiveScene == "Vocabulary"));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StoryBookGoesOnPastAPageWhoseClipIsMissing ()
	{
		using (var app = new App ()) {
			// This removes the clip of the second page (entry 2, variant 1).
			File.Delete (FileManager.DefaultBooksDirectory + "1/Example/2/1/Audio_HK.mp3");
			StoryBook story = OpenStory ();
			Assert.True (App.Until (() => story._btnNext.gameObject.activeSelf));
			Scenes.Click (story._btnNext);
			// Next hides while the page without a clip is shown, then must come back.
			Assert.True (App.Until (() => !story._btnNext.gameObject.activeSelf));
			Assert.True (App.Until (() => story._btnNext.gameObject.activeSelf && story._btnBack.gameObject.activeSelf), "stuck on the page without its clip");
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StoryBookLaysASentenceWithACommaAndASentenceToldTwiceEachOnItsOwnPage ()
	{
		using (var app = new App ()) {
			string levels = FileManager.DefaultPreviewDirectory + "1/Levels_HK.xml";
			// A comma is put into entry 一人, and entry 1-0 is added again after 6-0, giving a sixth
			// page.
			File.WriteAllText (levels, File.ReadAllText (levels).Replace ("<Item>一人</Item>", "<Item>一,人</Item>").Replace ("<Item>6-0</Item>", "<Item>6-0</Item><Item>1-0</Item>"));
			OpenStory ();
			Assert.True (App.Until (() => GameObject.Find ("StoryCell_5") != null && !LoadingManager.sharedManager._isLoadingLevel), "the sixth page not laid out");
			foreach (int page in new[] { 0, 5 }) {
				StringDragDropHelper[] cells = Story (page)._bottomPanel.GetComponentsInChildren<StringDragDropHelper> ();
				Assert.Equal ("一,人", string.Concat (cells.Select (c => c.text)));
				Assert.Equal (new[] { Learned, Color.black, Color.black }, cells.Select (c => c.color));
				// Page 5 sits at 5 × 2348 = 11740.
				Assert.Equal (page * (2048 + 300f), Story (page).GetComponent<RectTransform> ().anchoredPosition.x);
			}
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StoryBookReadsInPutonghuaForAPutonghuaProfile ()
	{
		using (var app = new App ()) {
			Profile.selectedProfile.profileConfig.speakLang = ProfileConfig.SpeakLanguage_Putonghua;
			OpenStory ();
			AudioSource read = Reading ();
			Assert.EndsWith ("Example/1/0/Audio_CN.mp3", read.clip.name);
			Assert.Equal (1f, read.volume);
		}
	}

	[Fact]
	public void StoryBookLaysALineBreakOutAsANewCentredLine ()
	{
		using (var app = new App ()) {
			OpenStory ();
			StoryBookCell page = Story (0);
			BookInfo book2 = GameManager.currentManager.getBook ("2");
			book2.loadAdvancedInfo ();
			GameManager.currentManager.selectedBook = book2;
			// The "|" starts a new line. Each line of two cells is centred at ±100, and the second
			// line sits 200 lower.
			page.initWithText ("大山|小木", "山");
			Host.Step ();
			StringDragDropHelper[] cells = page._bottomPanel.GetComponentsInChildren<StringDragDropHelper> ();
			Assert.Equal ("大山小木", string.Concat (cells.Select (c => c.text)));
			Assert.Equal (new[] { new Vector2 (-100, 0), new Vector2 (100, 0), new Vector2 (-100, -200), new Vector2 (100, -200) },
				cells.Select (c => c.GetComponent<RectTransform> ().anchoredPosition));
			Assert.Equal (Learned, cells [1].color);
			Vector2 top = page._topPanel.GetComponent<RectTransform> ().sizeDelta, bottom = page._bottomPanel.GetComponent<RectTransform> ().anchoredPosition;
			// Laying the same text out twice must not grow the top panel or move the bottom one.
			page.initWithText ("大山|小木", "山");
			Assert.Equal (top, page._topPanel.GetComponent<RectTransform> ().sizeDelta);
			Assert.Equal (bottom, page._bottomPanel.GetComponent<RectTransform> ().anchoredPosition);
		}
	}

	// ---- issue 12: Report

	[Fact]
	public void ReportShowsARowABookWithItsImageDimmedWhenUnbought ()
	{
		using (var app = new App ()) {
			Open ("Report");
			Report_Controller report = App.Find<Report_Controller> ();
			// Report has a row for books 1 to 3 only; the coming-soon book gets none.
			Assert.Equal (new[] { "1", "2", "3" }, report._subContents.Keys);
			Assert.All (report._subContents.Values, row => Assert.NotNull (row._imgBackground.sprite));
			Report_User_Sub_Content trial = report._subContents ["1"], locked = report._subContents ["2"], preparing = report._subContents ["3"];
			// The trial book dims only its last ten characters; an unbought book dims the whole
			// row.
			Assert.True (trial._gmDimViewLastTen.activeSelf);
			Assert.False (trial._gmDimView.activeSelf);
			Assert.True (locked._gmDimView.activeSelf);
			Assert.False (locked._gmDimViewLastTen.activeSelf);
			Assert.True (preparing._gmPreparing.activeSelf);
			Assert.True (preparing._gmFullDim.activeSelf);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ReportColoursEachBooksLearnedCharactersAndCountsThem ()
	{
		using (var app = new App ()) {
			Finish ("1", "Start", "一", "二", "Quiz-1-4");
			Finish ("2", "Start", "口");
			Open ("Report");
			Report_Controller report = App.Find<Report_Controller> ();
			Color w = Color.white;
			// Finishing Quiz-1-4 colours nothing beyond the words done.
			Assert.Equal (new[] { Coloured, Coloured, w, w, w, w, w, w }, report._subContents ["1"]._txtText.Select (i => i.color));
			Assert.Equal (new[] { Coloured, w, w, w, w, w, w, w }, report._subContents ["2"]._txtText.Select (i => i.color));
			Assert.All (report._subContents ["3"]._txtText, i => Assert.Equal (Color.white, i.color));
			// Three characters are counted: 一 and 二 from book 1, and 口 from book 2.
			Assert.Equal ("3個字", report._userMainContent._txtContent [2].text);
			Assert.Equal ("3分0秒", report._userMainContent._txtContent [1].text);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ReportBackGoesToGameMenu ()
	{
		using (var app = new App ()) {
			Open ("Report");
			Scenes.Click (App.Find<Report_Controller> ()._navigationBar._btnLeftTop);
			App.AssertLoaded ("GameMenu");
		}
	}

	[Fact]
	public void ReportColoursACharacterInEveryBookHoldingItAndCountsItOnce ()
	{
		using (var app = new App ()) {
			string words = Path.Combine (FileManager.DefaultPreviewDirectory, "2", "Word_HK.xml");
			// Book 2 is given 人 in place of 山. The reload makes the changed file take effect
			// before the level is finished.
			File.WriteAllText (words, File.ReadAllText (words).Replace ("|山|", "|人|"));
			GameManager.currentManager.reload ();
			Finish ("1", "人");
			Open ("Report");
			Report_Controller report = App.Find<Report_Controller> ();
			Assert.Equal (Coloured, report._subContents ["1"]._txtText [3].color);
			Assert.Equal (Coloured, report._subContents ["2"]._txtText [2].color);
			// 人 is coloured in both books but counted only once.
			Assert.Equal ("1個字", report._userMainContent._txtContent [2].text);
			Assert.Empty (Host.Errors);
		}
	}
}
