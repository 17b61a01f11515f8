using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. Starts the server stand-in, builds the launch scene as the editor would and runs
/// frames until Home has started, then prints what happened.
/// Usage: Example [data folder]   (default: out/data under the current folder; a second run on it skips the unpack)
/// </summary>
public static class Program
{
	public static int Main (string[] args)
	{
		string data = Path.GetFullPath (args.Length > 0 ? args [0] : Path.Combine ("out", "data"));
		Directory.CreateDirectory (data);
		bool unpacked = Directory.Exists (Path.Combine (data, "Resource", "AppData"));
		using (var server = Scenes.StartServer (Path.Combine (data, "..", "server"))) {
			Scenes.Launch (data);
			bool home = Host.RunUntil (() => Host.ActiveScene == "Home" && UnityEngine.Object.FindObjectOfType<HomeControl> () != null && AppManager.sharedManager._canvasSplash == null, 60);
			Console.WriteLine ();
			Console.WriteLine ("content: " + (unpacked ? "already unpacked, skipped" : "unpacked Assets.zip into " + FileManager.AddAppStoragePath ("Resource/")));
			Console.WriteLine ("device GUID: " + AppConfig.device.GUID);
			Console.WriteLine ("update check answered: " + System.Linq.Enumerable.Any (server.Requests, r => r.Endpoint.StartsWith ("CheckUpdate")));
			Console.WriteLine ("products loaded: " + InAppPurchaseManager.sharedManager.productList.Count);
			int lang = Profile.selectedProfile == null ? -1 : Profile.selectedProfile.profileConfig.textLang;
			Console.WriteLine ("profile text language: " + (lang == ProfileConfig.TextLanguage_HongKong ? "Hong Kong" : lang == ProfileConfig.TextLanguage_Taiwan ? "Taiwan" : lang == ProfileConfig.TextLanguage_China ? "China" : "-"));
			Console.WriteLine ("scene: " + Host.ActiveScene + (home ? " (HomeControl started)" : " (Home not reached)"));
			return home && Host.Errors.Count == 0 ? 0 : 1;
		}
	}
}
