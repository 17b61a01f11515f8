using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests
{
	/// <summary>
	/// Store SKUs of books 1 and 2; BuyBook2 buys Book2.
	/// </summary>
	const string Book1 = "com.example.vocabapp.book1", Book2 = "com.example.vocabapp.book2";

	/// <summary>Opens the store from Home as GameMenu does and waits for its list.</summary>
	static PurchaseController OpenStore ()
	{
		PurchaseXML.showPurhaseView ();
		return StoreListed ();
	}
	static PurchaseController StoreListed ()
	{
		Assert.True (App.Until (() => App.Find<PurchaseCell> () != null), "store list not shown");
		Host.Step ();
		return App.Find<PurchaseController> ();
	}

	/// <summary>The hint of the alert on screen.</summary>
	static string AlertHint ()
	{
		AlertController alert = App.Find<AlertController> ();
		return alert == null ? null : alert._txtHint.text;
	}

	/// <summary>Opens book 2's package view from its cell and taps its buy button, then answers the gate.</summary>
	static Purchase_Package_Content_View BuyBook2 ()
	{
		// Cells are named by the book's index, not by list position. Book 2 stays "1PurchaseCell"
		// even when book 1 is owned and not listed.
		Scenes.Click (GameObject.Find ("1PurchaseCell").GetComponent<PurchaseCell> ()._btnSelf);
		Assert.True (App.Until (() => App.Find<Purchase_Package_Content_View> () != null), "package view not shown");
		Host.Step ();
		Purchase_Package_Content_View card = App.Find<Purchase_Package_Content_View> ();
		Scenes.Click (card._btnPurchase);
		App.AnswerGate (true);
		return card;
	}

	static bool Owned (string bookID) { return GameManager.currentManager.getBook (bookID).isPurchased; }

	/// <summary>PurchaseHistory.dat read back as a new start reads it.</summary>
	static PurchaseHistory Saved ()
	{
		// A fresh instance read from the file, so the checks test what was saved, not what is held
		// in memory.
		var saved = new PurchaseHistory ();
		saved.load ();
		return saved;
	}

	[Fact]
	public void BuyUnpaidShowsTheFailureAlertAndOwnsNothing ()
	{
		using (var app = new App ()) {
			OpenStore ();
			BuyBook2 ();
			Assert.True (App.Until (() => AlertHint () == TextLocalized.getText ("STRING_Purchase_Alert_Hint_Purchase_Fail_ConnectionFail")), "failure alert not shown");
			Assert.False (Owned ("2"));
			Assert.Empty (Saved ().purchaseList ());
			// An unpaid purchase sends no receipt to the server.
			Assert.Empty (app.Server.ReceiptChecks);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StoreWaitsForEveryProductThenListsEachUnownedBookWithPrices ()
	{
		using (var app = new App ()) {
			// The store price for book 2 only; book 1 keeps the price shown as 38.00.
			IABManager.Prices [Book2] = "15.00";
			// The store asks the billing plug-in for the catalogue again and lists nothing until it has every product.
			PurchaseXML.showPurhaseView ();
			Host.Step ();
			// The catalogue is not complete yet, so no cell is listed.
			Assert.False (InAppPurchaseManager.sharedManager.isLoadedAllProduct ());
			Assert.Null (GameObject.Find ("0PurchaseCell"));
			PurchaseController store = StoreListed ();
			Assert.True (InAppPurchaseManager.sharedManager.isLoadedAllProduct ());
			Assert.Null (App.Find<AlertController> ());
			Assert.NotNull (GameObject.Find ("1PurchaseCell"));
			// There are only two books, so no third cell exists.
			Assert.Null (GameObject.Find ("2PurchaseCell"));

			Scenes.Click (GameObject.Find ("0PurchaseCell").GetComponent<PurchaseCell> ()._btnSelf);
			Assert.True (App.Until (() => App.Find<Purchase_Package_Content_View> () != null));
			Assert.Equal ("HKD $ 38.00", App.Find<Purchase_Package_Content_View> ()._txtOneBookPrice.text);
			Scenes.Click (store.purchasePackageView._btnClose);
			Host.Step ();
			// A store price under the tier price shows both.
			Scenes.Click (GameObject.Find ("1PurchaseCell").GetComponent<PurchaseCell> ()._btnSelf);
			Host.Step ();
			Purchase_Package_Content_View card = App.Find<Purchase_Package_Content_View> ();
			Assert.Equal (Book2, card.mainProductSKU);
			Assert.Equal ("HKD $ 15.00", card._txtMoreBookOriginPrice.text);
			Assert.Equal ("HKD $ 23.00", card._txtMoreBookDiscountPrice.text);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void BuyPaidIsVerifiedRecordedSavedAndOffersTheMap ()
	{
		using (var app = new App ()) {
			PurchaseController store = OpenStore ();
			IABManager.PaidProducts.Add (Book2);
			// Only with this set does the fake server verify receipts; without it a paid purchase
			// owns nothing, as the next test shows.
			app.Server.VerifyReceipts = true;
			BuyBook2 ();
			Assert.True (App.Until (() => store._gmPurchaseComplete.activeInHierarchy), "complete panel not shown");
			var check = app.Server.ReceiptChecks.Single ();
			Assert.Equal ("PaymentVerify_GooglePlay.aspx", check.Endpoint);
			Assert.True (check.Verified);
			// The SKU goes to the server in the productid field.
			Assert.Equal (Book2, app.Server.RequestsTo ("PaymentVerify_GooglePlay.aspx").Single ().Form ["productid"]);
			Assert.True (Owned ("2"));
			Assert.False (Owned ("1"));
			// Only the bought book is saved and owned.
			Assert.Equal (new [] { Book2 }, Saved ().purchaseList ());
			Assert.Null (GameObject.Find ("1PurchaseCell"));
			Assert.NotNull (GameObject.Find ("0PurchaseCell"));

			// The map of the book bought opens with its first level unlocked.
			Scenes.Click (store._btnPurchaseCompleteComfirm);
			Assert.True (App.Until (() => Host.ActiveScene == "MissionMap" && App.Find<MissionMap> () != null));
			Assert.Equal ("2", GameManager.currentManager.selectedBook.bookID);
			MissionMap map = App.Find<MissionMap> ();
			// Level cells appear after the map itself, so they are searched only once more than
			// one child exists.
			Assert.True (App.Until (() => map._gmLevelPanel.transform.childCount > 1));
			GameObject level1 = map._gmLevelPanel.transform.Cast<Transform> ().Select (t => t.gameObject).Single (g => g.name.StartsWith ("1Cell"));
			Assert.Equal ("1Cell_nextPlay", level1.name);
			Assert.Null (level1.transform.Find ("ImgLock"));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void PaidReceiptTheServerDoesNotVerifyOwnsNothing ()
	{
		using (var app = new App ()) {
			OpenStore ();
			IABManager.PaidProducts.Add (Book2);
			BuyBook2 ();
			// The check must finish and no alert must remain before ownership is read.
			Assert.True (App.Until (() => app.Server.ReceiptChecks.Count == 1 && App.Find<AlertController> () == null));
			Assert.False (app.Server.ReceiptChecks [0].Verified);
			Assert.False (Owned ("2"));
			Assert.Empty (Saved ().purchaseList ());
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void RestoreFindsNothingUnlessTheStoreHasReceipts ()
	{
		using (var app = new App ()) {
			PurchaseController store = OpenStore ();
			Scenes.Click (store._btnRestorePurchse);
			// Restore first asks for confirmation, and the second confirm button starts it.
			Assert.True (App.Until (() => AlertHint () == TextLocalized.getText ("STRING_Purchase_Alert_Hint_Restore")));
			Host.Step ();
			Scenes.Click (App.Find<AlertController> ()._btnConfirm2);
			Assert.True (App.Until (() => store._gmPurchaseComplete.activeInHierarchy), "restore did not finish");
			// The store holds no receipts, so nothing reaches the server.
			Assert.Empty (app.Server.ReceiptChecks);
			Assert.False (Owned ("2"));

			// The account owns book 2: restore gives its receipt, the server verifies it.
			IABManager.PaidProducts.Add (Book2);
			app.Server.VerifyReceipts = true;
			// The complete panel is closed before restoring again.
			Scenes.Click (store._btnPurchaseCompleteCancel);
			Scenes.Click (store._btnRestorePurchse);
			Assert.True (App.Until (() => AlertHint () == TextLocalized.getText ("STRING_Purchase_Alert_Hint_Restore")));
			Host.Step ();
			Scenes.Click (App.Find<AlertController> ()._btnConfirm2);
			Assert.True (App.Until (() => store._gmPurchaseComplete.activeInHierarchy), "restore did not finish");
			Assert.True (app.Server.ReceiptChecks.Single ().Verified);
			Assert.True (Owned ("2"));
			Assert.Equal (new [] { Book2 }, Saved ().purchaseList ());
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void ASecondRestoreUnpacksTheBooksOfEveryReceipt ()
	{
		using (var app = new App ()) {
			PurchaseController store = OpenStore ();
			IABManager.PaidProducts.Add (Book2);
			app.Server.VerifyReceipts = true;
			Scenes.Click (store._btnRestorePurchse);
			Assert.True (App.Until (() => AlertHint () == TextLocalized.getText ("STRING_Purchase_Alert_Hint_Restore")));
			Host.Step ();
			Scenes.Click (App.Find<AlertController> ()._btnConfirm2);
			Assert.True (App.Until (() => store._gmPurchaseComplete.activeInHierarchy), "restore did not finish");

			// Both books' content is gone and the store now holds both receipts.
			IABManager.PaidProducts.Add (Book1);
			foreach (string id in new[] { "1", "2" }) {
				Directory.Delete (FileManager.DefaultBooksDirectory + id, true);
				string zip = FileManager.AddAppStoragePath ("download") + "/Books/" + id + ".zip";
				Directory.CreateDirectory (Path.GetDirectoryName (zip));
				// Each zip holds one stub entry under the book's id; the reload below makes the
				// books see their folders missing.
				using (ZipArchive archive = ZipFile.Open (zip, ZipArchiveMode.Create))
					using (var w = new StreamWriter (archive.CreateEntry (id + "/iAnimation.unity3d").Open ())) w.Write ("bundle");
			}
			GameManager.currentManager.reload ();
			Scenes.Click (store._btnPurchaseCompleteCancel);
			Scenes.Click (store._btnRestorePurchse);
			Assert.True (App.Until (() => AlertHint () == TextLocalized.getText ("STRING_Purchase_Alert_Hint_Restore")));
			Host.Step ();
			Scenes.Click (App.Find<AlertController> ()._btnConfirm2);
			// The downloader's action button appears once both zips are unpacked.
			Assert.True (App.Until (() => store.downloader._btnActionButton.gameObject.activeInHierarchy), "download not finished");
			Assert.True (File.Exists (FileManager.DefaultBooksDirectory + "1/iAnimation.unity3d"));
			Assert.True (File.Exists (FileManager.DefaultBooksDirectory + "2/iAnimation.unity3d"));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void PromotionGrantsTheBooksTheServerNamesForThisDevice ()
	{
		using (var app = new App (false)) {
			// Only the entry for this device's SERIAL is granted; the other serial's book must
			// stay unowned.
			app.Server.AddPromotionBooks ("ANOTHER-SERIAL", "1");
			app.Server.AddPromotionBooks (Build.SERIAL, "2");
			app.Launch ();
			Assert.True (App.Until (() => Owned ("2")), "promotion not granted");
			var ask = app.Server.RequestsTo ("GetBooksPromotion.asp").Single ();
			Assert.Equal (Build.SERIAL, ask.Form ["SERIAL"]);
			Assert.Equal (SystemInfo.deviceModel, ask.Form ["MODEL"]);
			Assert.False (Owned ("1"));
			// The grant is saved with the promotion method.
			Assert.Equal (Purchase.Method_Promotion, Saved ().getPruchaseInfo (Book2).method);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void SamsungCampaignShowsItsSceneInBookSelectionAndGrantsItsBooks ()
	{
		using (var app = new App (false)) {
			AppConfig.AppDeviceType = AppConfig.AppDeviceTypeSamsung;
			app.Server.AddCampaignBooks (SystemInfo.deviceModel, "2");
			app.Launch ();
			Assert.True (App.Until (() => PlayerPrefs.GetString (CampaignHelper.GetCampaignFinishedFlag) == "TRUE"), "campaign not found");
			// At launch the campaign query is sent with REAL "0"; it grants nothing, as shown
			// below.
			Assert.Equal ("0", app.Server.RequestsTo ("GetCampaign5.asp").Single ().Form ["REAL"]);
			// The store was asked once to restore (nothing found), and the flag keeps it from asking again.
			Assert.True (App.Until (() => PlayerPrefs.GetString ("GetRestoreFinishedFlag") == "TRUE"));
			Assert.Empty (app.Server.ReceiptChecks);
			Assert.False (Owned ("2"));

			App.ToGameMenu ();
			Host.Step ();
			Scenes.Click (App.Find<GameMenu> ()._btnMission);
			Assert.True (App.Until (() => App.Find<CampaignSamsungController> () != null), "campaign scene not shown");
			var claim = app.Server.RequestsTo ("GetCampaign5.asp").Last ().Form;
			// Entering book selection claims with REAL "1", grants book 2 and resets the finished
			// flag to "FALSE".
			Assert.Equal ("1", claim ["REAL"]);
			Assert.Equal (Build.SERIAL, claim ["SERIAL"]);
			Assert.Equal ("", claim ["PUID"]);
			Assert.True (Owned ("2"));
			Assert.False (Owned ("1"));
			Assert.Equal ("FALSE", PlayerPrefs.GetString (CampaignHelper.GetCampaignFinishedFlag));

			Host.Step ();
			Scenes.Click (App.Find<CampaignSamsungController> ()._btnConfirm);
			Assert.True (App.Until (() => App.Find<CampaignSamsungController> () == null));
			Assert.Equal ("MissionSelection", Host.ActiveScene);
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void SamsungFirstStartRestoresWhatTheStoreHoldsOnce ()
	{
		using (var app = new App (false)) {
			AppConfig.AppDeviceType = AppConfig.AppDeviceTypeSamsung;
			IABManager.PaidProducts.Add (Book1);
			app.Server.VerifyReceipts = true;
			app.Launch ();
			Assert.True (App.Until (() => Owned ("1")), "restore not recorded");
			// This device type verifies at the Android endpoint rather than the GooglePlay one.
			Assert.Equal ("PaymentVerify_Android.aspx", app.Server.ReceiptChecks.Single ().Endpoint);
			Assert.Equal (Purchase.Method_Restore, Saved ().getPruchaseInfo (Book1).method);
			Assert.False (Owned ("2"));
			// The store lists only the book not owned; its catalogue load does not restore again.
			OpenStore ();
			Assert.Null (GameObject.Find ("0PurchaseCell"));
			Assert.NotNull (GameObject.Find ("1PurchaseCell"));
			// Still the one check from launch.
			Assert.Single (app.Server.ReceiptChecks);
			Assert.Empty (Host.Errors);
		}
	}
}
