using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionsTests
{
	// ---- the jobs

	[Fact]
	public void GameMenuOpensEachScreenChecksForUpdatesOnceADayAndBackGoesHome ()
	{
		using (var app = new App ()) {
			// Set to yesterday in the same MM/dd/yyyy form the check compares as a string, so
			// opening the menu makes the daily check due.
			CheckUpdateMonoBehaviour.DailyCheckUpdateFlag = DateTime.Now.AddDays (-1).ToString ("MM/dd/yyyy");
			int checks = app.Server.RequestsTo ("CheckUpdate_GooglePlay.asp").Count;
			GameMenu menu = App.Menu ();
			Assert.True (App.Until (() => CheckUpdateMonoBehaviour.DailyCheckUpdateFlag == DateTime.Now.ToString ("MM/dd/yyyy")));
			// Exactly one request: the check runs once and then stamps today's date.
			Assert.Equal (checks + 1, app.Server.RequestsTo ("CheckUpdate_GooglePlay.asp").Count);

			Scenes.Click (menu._btnMission);
			Assert.True (App.Until (() => App.Find<MissionSelection> () != null));
			Scenes.Click (App.Menu ()._btnVocabulary);
			App.AssertLoaded ("Vocabulary");
			Scenes.Click (App.Menu ()._btnReport);
			App.AssertLoaded ("Report");
			Scenes.Click (App.Menu ()._btnPurchase);
			App.AssertLoaded ("Purchase");
			// Looked up again after the scene loads rather than reusing the menu found at the
			// start.
			menu = App.Menu ();
			Scenes.Click (menu._navigationBar._btnLeftTop);
			Assert.True (App.Until (() => Host.ActiveScene == "Home"));
			// Still one request after visiting every screen and returning Home, because today's
			// date is already stamped.
			Assert.Equal (checks + 1, app.Server.RequestsTo ("CheckUpdate_GooglePlay.asp").Count);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void BookSelectionShowsEachBookStateAndOpensThePickedBooksMap ()
	{
		using (var app = new App ()) {
			Book ("1").loadAdvancedInfo ();
			// Completing this level of book 1 marks the first cell complete. Each later cell is
			// locked, and the third and fourth show preparing and coming soon.
			Profile.selectedProfile.completeMissionLevel ("1", "Test-1-9", 60);
			MissionSelection selection = App.Selection ();
			MissionExample[] cells = selection._cells.Select (c => c.GetComponent<MissionExample> ()).ToArray ();
			Assert.Equal (new[] { "數數看", "山與月", "天與地", "火與水" }, cells.Select (c => c._txtTitle.text));
			Assert.Equal (new[] { true, false, false, false }, cells.Select (c => c._imgComplete.activeSelf));
			Assert.Equal (new[] { false, true, true, true }, cells.Select (c => c._imgLockImage.gameObject.activeSelf));
			Assert.Equal (new[] { false, false, true, false }, cells.Select (c => c._imgPreparing.gameObject.activeSelf));
			Assert.Equal (new[] { false, false, false, true }, cells.Select (c => c._imgComingSoon.gameObject.activeSelf));

			// Neither the coming-soon book nor the preparing one leaves this screen; at least one
			// of them raises an alert.
			Scenes.Click (cells [3]._btnSelf);
			Scenes.Click (cells [2]._btnSelf);
			Assert.True (App.Until (() => App.Find<AlertController> () != null));
			Assert.Equal ("MissionSelection", Host.ActiveScene);

			// A level not in the build loads nothing and later loads still run.
			LoadingManager.sharedManager.loadLevel ("LevelNotInTheBuild");
			Scenes.Click (cells [0]._btnSelf);
			Assert.Equal ("1", GameManager.currentManager.selectedBook.bookID);
			// The loading flag is already set when the click returns, and it clears only after the
			// map has arrived.
			Assert.True (LoadingManager.sharedManager._isLoadingLevel);
			Assert.True (App.Until (() => Host.ActiveScene == "MissionMap"));
			Assert.True (App.Until (() => !LoadingManager.sharedManager._isLoadingLevel));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void BoughtBookWithMissingContentIsUnpackedBeforeItsMapOpens ()
	{
		using (var app = new App ()) {
			App.Buy (Book ("2").basicInfo.aSKU);
			// From here book 2 is bought, but its folder is gone and only its zip is left in the
			// download area.
			TakeAwayContent ("2");
			MissionSelection selection = App.Selection ();
			// Buying unlocks the cell even while the content is missing.
			Assert.False (selection._cells [1].GetComponent<MissionExample> ()._imgLockImage.gameObject.activeSelf);
			Scenes.Click (selection._cells [1].GetComponent<MissionExample> ()._btnSelf);
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			Assert.True (downloader.gameObject.activeSelf);
			Assert.True (App.Until (() => downloader._btnActionButton.gameObject.activeSelf));
			// The content is unpacked before the action button appears, so the map opens only
			// after the user confirms.
			Assert.True (File.Exists (FileManager.DefaultBooksDirectory + "2/iAnimation.unity3d"));
			Scenes.Click (downloader._btnActionButton);
			Assert.True (App.Until (() => Host.ActiveScene == "MissionMap"));
			Assert.False (downloader.gameObject.activeSelf);
			Assert.Equal ("2", GameManager.currentManager.selectedBook.bookID);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void FinishingALevelFliesTheStarRecordsItUnlocksTheNextAndBackKeepsThePlace ()
	{
		using (var app = new App ()) {
			App.OpenLevel (0, 1, "GamePlay_Draw");
			Assert.Equal ("一", GameManager.currentManager.selectedBookLevel.text);
			// Stay level starts at 0 and is 1 after the finish, checked below after going back.
			Assert.Equal (0, Profile.selectedProfile.missionRecordInfo.stayLevel ("1"));

			MissionMap map = FinishLevel ();
			// The counter first shows the old total and reaches the new one only when the flying
			// star lands.
			Assert.Equal ("Number_0", StarDigits (map));
			Assert.True (App.Until (() => StarDigits (map) == "Number_1"));
			// The next cell takes clicks only once its unlock runs; the state check below expects
			// "star_unlock".
			Assert.True (App.Until (() => App.Cell (map, 2).GetComponent<CanvasGroup> ().blocksRaycasts));
			Assert.True (App.Cell (map, 2).GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("star_unlock"));
			Assert.Equal (1, Profile.selectedProfile.missionRecordInfo.completedLevel ("1"));
			Assert.Equal (1, Profile.selectedProfile.star);
			Assert.Contains (Profile.selectedProfile.profileHistoryArray, h => h.missionID == "1" && h.missionText == "一");
			Assert.True (App.Until (() => map._scrollRect.GetComponent<CanvasGroup> ().blocksRaycasts));
			// The player rests at the end point of the curve for stay level 1.
			Assert.Equal ((Vector2)Curve ("1", 1).GetPoint (1), ((RectTransform)map._gPlayer.transform).anchoredPosition);

			Scenes.Click (map._navigationBar._btnLeftTop);
			Assert.True (App.Until (() => Host.ActiveScene == "MissionSelection"));
			Assert.Equal (1, Profile.selectedProfile.missionRecordInfo.stayLevel ("1"));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void FinishedBookOffersTheNextBookWhichIsUnpackedBeforeItsMapOpens ()
	{
		using (var app = new App ()) {
			App.Buy (Book ("1").basicInfo.aSKU);
			App.Buy (Book ("2").basicInfo.aSKU);
			TakeAwayContent ("2");
			Book ("1").loadAdvancedInfo ();
			// Marking this level complete leaves the book's test level as the last one; finishing
			// that level completes the book.
			Profile.selectedProfile.completeMissionLevel ("1", "中", 60);
			App.OpenLevel (0, 10, "GamePlay_Test");
			// The test level holds entries 1 to 9 in order.
			Assert.Equal (new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, GameManager.currentManager.selectedTestList.Select (t => t.Value));

			MissionMap map = FinishLevel ();
			// A longer wait, because the completion panel follows the star and diamond flights.
			Assert.True (App.Until (() => map._gmCompleteMission.activeSelf, 60));
			Assert.True (Profile.selectedProfile.profileConfig.storyBookDemo);
			// Finishing a book turns on the story demo and grants one diamond.
			Assert.Equal (1, Profile.selectedProfile.diamand);
			Scenes.Click (map._btnCompleteAndNextMission);
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			Assert.True (App.Until (() => downloader._btnActionButton.gameObject.activeSelf));
			Scenes.Click (downloader._btnActionButton);
			// A different MissionMap instance, so the next book's map was really loaded and not
			// the finished one kept.
			Assert.True (App.Until (() => App.Find<MissionMap> () != null && App.Find<MissionMap> () != map));
			Assert.Equal ("2", GameManager.currentManager.selectedBook.bookID);
			Assert.True (Directory.Exists (FileManager.DefaultBooksDirectory + "2"));
			Assert.Empty (Host.Errors);
		}
	}

	// ---- the rules they rest on

	[Fact]
	public void TrialBookPlaysItsFirstLevelsAndOffersPurchaseBeyond ()
	{
		using (var app = new App ()) {
			Book ("1").loadAdvancedInfo ();
			// Levels 1 to 6 are completed by their texts; index 0 is skipped.
			for (int i = 1; i <= 6; i++) Profile.selectedProfile.completeMissionLevel ("1", Book ("1").advancedInfo.levels [i].text, 60);
			MissionMap map = App.Map (0);
			Assert.All (map._viewBackground.transform.Cast<Transform> (), t => Assert.Equal (Vector3.one, t.localScale));
			Assert.NotEmpty (map._viewBackground.transform.Cast<Transform> ());
			// Cell 6 is unlocked and plays, but cell 7 opens the purchase panel instead.
			Assert.Null (App.Cell (map, 6).transform.Find ("ImgLock"));
			Scenes.Click (App.Cell (map, 7).GetComponent<Button> ());
			Assert.True (map._gmPurchaseMission.activeSelf);
			Scenes.Click (map._btnPurchaseBack);
			Scenes.Click (App.Cell (map, 6).GetComponent<Button> ());
			Assert.False (map._gmPurchaseMission.activeSelf);
			Assert.Equal ("大", GameManager.currentManager.selectedBookLevel.text);
			Scenes.Click (App.Cell (map, 7).GetComponent<Button> ());
			Scenes.Click (map._btnPurchaseAndNextMission);
			App.AssertLoaded ("Purchase");
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void UnboughtBookLocksEveryLevelAndBoughtOnePlaysUpToOnePastTheLastCompleted ()
	{
		using (var app = new App ()) {
			MissionMap map = App.Map (1);
			// Nothing is bought, so even the first cell is locked and a click offers the purchase.
			Assert.NotNull (App.Cell (map, 1).transform.Find ("ImgLock"));
			Assert.NotNull (App.Cell (map, 5).transform.Find ("ImgLock"));
			Scenes.Click (App.Cell (map, 1).GetComponent<Button> ());
			Assert.True (map._gmPurchaseMission.activeSelf);
			Scenes.Click (map._btnPurchaseBack);
			Assert.False (map._gmPurchaseMission.activeSelf);

			App.Buy (Book ("2").basicInfo.aSKU);
			map = App.Map (1);
			Assert.Null (App.Cell (map, 1).transform.Find ("ImgLock"));
			// Cell names carry the index and the state: after buying, cell 1 is next to play and
			// cell 2 stays locked.
			Assert.Equal ("1Cell_nextPlay", App.Cell (map, 1).name);
			Assert.Equal ("2Cell_levelLocked", App.Cell (map, 2).name);
			Assert.False (App.Cell (map, 2).GetComponent<CanvasGroup> ().blocksRaycasts);
			// Invoked directly because the CanvasGroup blocks raycasts. Even then, no panel opens
			// and no level is selected.
			App.Cell (map, 2).GetComponent<Button> ().onClick.Invoke ();
			// Only lets time pass; the condition never holds.
			App.Until (() => false, 1);
			Assert.False (map._gmPurchaseMission.activeSelf);
			Assert.Null (GameManager.currentManager.selectedBookLevel);
			Assert.Equal ("MissionMap", Host.ActiveScene);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void BookSelectionScrollsOnlyWhenItsBooksOverflowTheView ()
	{
		using (var app = new App ()) {
			MissionSelection selection = App.Selection ();
			Assert.False (selection._scrollRect.enabled);
			((RectTransform)selection._scrollRect.transform).sizeDelta = new Vector2 (2048, 600);
			// reloadTable is private, so it is called through reflection after the resize to
			// recompute whether scrolling is on.
			typeof (MissionSelection).GetMethod ("reloadTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke (selection, null);
			Assert.True (selection._scrollRect.enabled);
			Assert.Empty (Host.Errors);
		}
	}

	/// <summary>Declining to go on walks back to the first unfinished book, and stops at one whose previous book is not in the list.</summary>
	[Fact]
	public void DecliningTheNextBookStopsAtABookWhosePreviousIsMissing ()
	{
		using (var app = new App ()) {
			MissionSelection selection = App.Selection ();
			// "9" names no book in the list, so walking back from book 2 has nowhere to go.
			Book ("2").basicInfo.previousMission = "9";
			GameManager.currentManager.selectedBook = Book ("2");
			var alert = new GameObject ("Alert").AddComponent<AlertController> ();
			alert.tag = "ContinueNextMission";
			// Run on a task with a 5000 ms limit, so an endless walk fails the test instead of
			// hanging it.
			Assert.True (Task.Run (() => selection.didSelectButton (alert, AlertController.Cancel)).Wait (5000), "the walk back never ends");
			Assert.Equal ("2", GameManager.currentManager.selectedBook.bookID);
			Assert.True (LoadingManager.sharedManager._isLoadingLevel);
		}
	}

	[Fact]
	public void AStarOrADiamondFlownAgainFollowsItsNewPath ()
	{
		using (var app = new App ()) {
			App.OpenLevel (0, 1, "GamePlay_Draw");
			MissionMap map = FinishLevel ();
			Assert.True (App.Until (() => map._scrollRect.GetComponent<CanvasGroup> ().blocksRaycasts));
			// With the delegates cleared, the flights' ends reach no handler; only their positions
			// are checked.
			map._flyStar._delegate = map._flyDiamond._delegate = null;
			// Two targets in turn: the second flight must follow its new path, not end at the
			// first target.
			foreach (Vector3 to in new[] { new Vector3 (100, 200, 0), new Vector3 (300, 400, 0) }) {
				GameObject end = new GameObject ("End");
				end.transform.SetParent (map._gmFlyingPanel.transform);
				end.transform.position = to;
				map._flyStar.startAnimation (App.Cell (map, 2), end);
				map._flyDiamond.startAnimation (App.Cell (map, 3), end);
				Assert.True (App.Until (() => map._flyStar.starObject.transform.position == to && map._flyDiamond.starObject.transform.position == to, 10), "not flown to " + to);
			}
		}
	}

	// ---- helpers

	static BookInfo Book (string id) { return GameManager.currentManager.getBook (id); }

	static BezierCurve Curve (string book, int stay)
	{
		var curve = new BezierCurve ();
		// curves1 is indexed by stay level.
		curve.setCurve (Book (book).advancedInfo.curves1 [stay]);
		return curve;
	}

	static string StarDigits (MissionMap map)
	{
		// The counter's digits are the names of its child objects joined by commas, for example
		// "Number_1" for a single digit.
		return string.Join (",", map._navigationBar.getStarObj.transform.parent.Find ("_panelStarCounter").Cast<Transform> ().Select (t => t.name));
	}

	/// <summary>Ends the level with its controller's completion call (the play itself is the level's own issue) and waits for the map.</summary>
	static MissionMap FinishLevel ()
	{
		// The gameplay controller exists only after the level has finished loading.
		Assert.True (App.Until (() => !LoadingManager.sharedManager._isLoadingLevel));
		GamePlay_DrawController draw = App.Find<GamePlay_DrawController> ();
		// Draw levels end through exitGamePlay(true). Any other level is taken to be a test level
		// and is ended through its finish alert button.
		if (draw != null) draw.exitGamePlay (true);
		else App.Find<GamePlay_TestController> ()._btn_Alert_Finish.onClick.Invoke ();
		Assert.True (App.Until (() => Host.ActiveScene == "MissionMap" && App.Find<MissionMap> () != null));
		return App.Find<MissionMap> ();
	}

	/// <summary>A book unpacked at install but not on this device: its folder gone, its archive in the expansion download.</summary>
	static void TakeAwayContent (string id)
	{
		string zip = FileManager.AddAppStoragePath ("download") + "/Books/" + id + ".zip";
		// A fresh folder named from a GUID, so repeated runs never collide.
		string folder = Path.Combine (Path.GetTempPath (), "app-tests", Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (Path.GetDirectoryName (zip));
		Directory.CreateDirectory (folder);
		// Moved rather than copied, so the book folder is really gone.
		Directory.Move (FileManager.DefaultBooksDirectory + id, Path.Combine (folder, id));
		// The zip is built from the parent folder, so its entries keep the id prefix, for example
		// "2/iAnimation.unity3d".
		ZipFile.CreateFromDirectory (folder, zip);
		Directory.Delete (folder, true);
	}
}
