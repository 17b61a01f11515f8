using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

public class UpdateTests
{
	/// <summary>Puts a zip of the given files (name, source file or text) in the server's content folder.</summary>
	static void Zip (App app, string entry, params (string name, string from)[] files)
	{
		ZipAt (Path.Combine (app.Server.ContentFolder, entry), false, files);
	}

	/// <summary>A zip at this path; streamed, each entry's sizes follow its data (as a zip written to a pipe has them); a name ending in '/' is a folder entry.</summary>
	static void ZipAt (string zip, bool streamed, params (string name, string from)[] files)
	{
		Directory.CreateDirectory (Path.GetDirectoryName (zip));
		// ZipArchive cannot seek back on this stream, so it writes each entry's sizes after its
		// data.
		MemoryStream bytes = streamed ? new Unseekable () : new MemoryStream ();
		// The central directory is written when the archive is disposed, so the bytes are taken
		// only after the using block.
		using (ZipArchive archive = new ZipArchive (bytes, ZipArchiveMode.Create, true))
			foreach (var f in files) {
				ZipArchiveEntry e = archive.CreateEntry (f.name);
				if (!f.name.EndsWith ("/"))
					using (var w = new StreamWriter (e.Open ())) w.Write (File.Exists (f.from) ? File.ReadAllText (f.from) : f.from);
			}
		File.WriteAllBytes (zip, bytes.ToArray ());
	}
	class Unseekable : MemoryStream { public override bool CanSeek { get { return false; } } }

	/// <summary>A version 1111 beyond the unpacked content: the word 水, a book 5 with the words of book 2, and its root.</summary>
	static void NewContent (App app)
	{
		string word = FileManager.DefaultWordsDirectory + "4e00";
		Zip (app, "1111/Words/6c34.zip", Directory.GetFiles (word).Select (f => ("6c34/" + Path.GetFileName (f), f)).ToArray ());
		string book = FileManager.DefaultPreviewDirectory + "2";
		var preview = Directory.GetFiles (book).Where (f => f.EndsWith (".xml")).Select (f => ("5/" + Path.GetFileName (f), f)).ToList ();
		// Book 5's item is put right after book 2's in the book list.
		preview.Add (("DescriptionBook_HK.xml", File.ReadAllText (FileManager.DefaultPreviewDirectory + "DescriptionBook_HK.xml").Replace ("<Item>2-山與月</Item>", "<Item>2-山與月</Item><Item>5-水</Item>")));
		Zip (app, "1111/Previews/preview5.zip", preview.ToArray ());
		Zip (app, "1111/Books/5.zip", ("5/iAnimation.unity3d", "bundle"));
		Zip (app, "1111/Roots/1111.zip", ("AppData/Other/update.txt", "1111"));
	}

	[Fact]
	public void TheLaunchDownloadsAndUnpacksNewContent ()
	{
		using (var app = new App ()) {
			NewContent (app);
			app.Relaunch ();
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			Assert.True (App.Until (() => downloader._btnActionButton.gameObject.activeInHierarchy), "download not finished");
			Assert.Equal ("100%", downloader._txtProgressWhite.text);
			// Four archives: the word, the preview, the book and the root.
			Assert.Equal (4, Directory.GetFiles (FileManager.AddAppStoragePath ("Downloads/")).Length);
			Scenes.Click (downloader._btnActionButton);
			Assert.False (downloader.gameObject.activeSelf);
			Assert.Equal (1111, AppConfig.userConfig.dataVersion);
			GameManager.currentManager.reload ();
			Assert.True (GameManager.currentManager.isWordExist ("水"));
			// Book 5 follows book 2 in the list, so it sits at index 2.
			Assert.Equal ("5", GameManager.currentManager.getBook (2).bookID);
			Assert.True (File.Exists (FileManager.DefaultBooksDirectory + "5/iAnimation.unity3d"));

			app.Relaunch ();
			// The third check comes from the second relaunch and reports the new version.
			Assert.Equal ("1111", app.Server.RequestsTo ("CheckUpdate_GooglePlay.asp") [2].Form ["DataVersion"]);
			Assert.False (downloader.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AnArchiveWhoseSaveFailsIsFetchedAgain ()
	{
		using (var app = new App ()) {
			NewContent (app);
			// A folder in the way of the first archive's file fails its save until it is gone.
			string blocked = FileManager.AddAppStoragePath ("Downloads/5.zip");
			Directory.CreateDirectory (blocked);
			app.Relaunch ();
			Assert.True (App.Until (() => app.Server.RequestsTo ("1111/Books/5.zip").Count >= 2), "not fetched again");
			Directory.Delete (blocked);
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			Assert.True (App.Until (() => downloader._btnActionButton.gameObject.activeInHierarchy), "download not finished");
			Assert.Equal (4, Directory.GetFiles (FileManager.AddAppStoragePath ("Downloads/")).Length);
		}
	}

	[Fact]
	public void AnOptionalUpdateOpensTheLinkOrCarriesOn ()
	{
		// An app that is not launched yet lets the server's answer be set before the first check.
		using (var app = new App (false)) {
			app.Server.CanUpdate = "9.0";
			app.Server.Config ["ForceUpdateLink"] = "market://details?id=standin";
			app.Launch ();
			Assert.Equal ("market://details?id=standin", PlayerPrefs.GetString ("ForceUpdateLink"));
			Assert.True (App.Until (() => App.Find<AlertController> () != null));
			AlertController alert = App.Find<AlertController> ();
			Assert.Equal ("AlertForceUpdate2", alert.tag);
			Scenes.Click (alert._btnConfirm2);
			Assert.Contains ("market://details?id=standin", Host.OpenedURLs);
			Scenes.Click (alert._btnCancel2);
			Assert.True (App.Until (() => App.Find<AlertController> () == null));
			Assert.True (App.Until (() => App.Find<HomeControl> ()._btnStartGame.onClick != null && App.Find<HomeControl> ()._gAnimator.GetComponent<CanvasGroup> ().alpha == 1));
		}
	}

	[Fact]
	public void ABookWhoseContentIsMissingIsUnpackedFromItsZip ()
	{
		using (var app = new App ()) {
			Directory.Delete (FileManager.DefaultBooksDirectory + "2", true);
			GameManager.currentManager.reload ();
			// Book 2 sits at index 1. With its folder gone, its advanced info is not found.
			Assert.False (GameManager.currentManager.getBook (1).isDownloadedAdvancedInfo);
			string zip = FileManager.AddAppStoragePath ("download") + "/Books/2.zip";
			Directory.CreateDirectory (Path.GetDirectoryName (zip));
			using (ZipArchive archive = ZipFile.Open (zip, ZipArchiveMode.Create))
				using (var w = new StreamWriter (archive.CreateEntry ("2/iAnimation.unity3d").Open ())) w.Write ("bundle");
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			downloader.gameObject.SetActive (true);
			downloader.setDownloadBookID ("2");
			Assert.True (App.Until (() => downloader._btnActionButton.gameObject.activeInHierarchy));
			Assert.True (File.Exists (FileManager.DefaultBooksDirectory + "2/iAnimation.unity3d"));
		}
	}

	[Fact]
	public void LocalZipsFillTheBarAThirdEachAndUnpackFolderAndStreamedEntries ()
	{
		using (var app = new App ()) {
			string word = FileManager.DefaultWordsDirectory + "738b", local = FileManager.AddAppStoragePath ("download");
			ZipAt (local + "/Words/738b.zip", false, Directory.GetFiles (word).Select (f => ("738b/" + Path.GetFileName (f), f)).ToArray ());
			// A streamed zip with an explicit folder entry comes before the file inside that
			// folder.
			ZipAt (local + "/Books/1.zip", true, ("1/", ""), ("1/iAnimation.unity3d", "bundle"));
			ZipAt (local + "/Books/2.zip", false, ("2/iAnimation.unity3d", "bundle"));
			Directory.Delete (word, true);
			Directory.Delete (FileManager.DefaultBooksDirectory + "2", true);
			GameManager.currentManager.reload ();
			AppFileDownloader downloader = AppManager.sharedManager._dataDownloader;
			downloader.gameObject.SetActive (true);
			downloader.setDownloadBookID ("1|2");
			var bar = new List<(string text, bool last)> ();
			// Each frame's bar text is recorded together with whether the word's folder is back
			// yet.
			Assert.True (App.Until (() => { bar.Add ((downloader._txtProgressWhite.text, Directory.Exists (word))); return downloader._btnActionButton.gameObject.activeInHierarchy; }));
			// Books 1 and 2 and the word 王: the bar is full only once the last of the three unpacks.
			Assert.Contains (bar, b => b.text == "100%");
			Assert.All (bar.Where (b => b.text == "100%"), b => Assert.True (b.last));
			Assert.Equal ("bundle", File.ReadAllText (FileManager.DefaultBooksDirectory + "1/iAnimation.unity3d"));
			Assert.True (File.Exists (word + "/Config.xml"));
			// The launch's update check is over: this is a download's hint.
			Assert.Equal (TextLocalized.getText ("Downloader_Finished"), downloader._txtHint.text);
		}
	}
}
