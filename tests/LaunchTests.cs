using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTests
{
	[Fact]
	public void FirstLaunchUnpacksContentGetsGuidAndReachesHome ()
	{
		using (var app = new App ()) {
			Assert.True (Directory.Exists (FileManager.DefaultBooksDirectory));
			Assert.NotEmpty (AppConfig.device.GUID);
			Assert.Equal (app.Server.Devices.Values.Single ().GUID, AppConfig.device.GUID);
			Assert.Contains (AppConfig.device.GUID, File.ReadAllText (Path.Combine (Application.persistentDataPath, "Resource/Save/UserConfig.dat")));
			Assert.Equal (ProfileConfig.TextLanguage_HongKong, Profile.selectedProfile.profileConfig.textLang);
			Assert.NotNull (App.Find<HomeControl> ());
			Assert.False (AppManager.sharedManager._dataDownloader.gameObject.activeSelf);
			Assert.False (Directory.Exists (FileManager.AddAppStoragePath ("Downloads/")));
			Assert.Empty (Host.Errors);
		}
	}

	[Fact]
	public void StorageSavesTextEncodedAndReadsItBack ()
	{
		// Built without launching, so the host and the storage path are pointed at the test's own
		// data folder before anything is saved.
		using (var app = new App (false)) {
			Host.Reset (app.Data);
			FileManager._AppStoragePath = app.Data;
			Storage.saveTextFile ("note.txt", "認字 text");
			Assert.Equal ("認字 text", Storage.loadTextFile ("note.txt"));
			// The file on disk must not contain the plain text, so the round trip above passes
			// only through the encoding.
			Assert.DoesNotContain ("text", File.ReadAllText (Directory.GetFiles (app.Data, "note.txt", SearchOption.AllDirectories).Single ()));
		}
	}
}
