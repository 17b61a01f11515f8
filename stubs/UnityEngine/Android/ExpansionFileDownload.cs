// Stands in for the Android activity's download of the Google Play APK expansion file, which holds the content that
// the app unpacks from download/. The activity starts it as the app starts and reports its progress to
// AppManager.setOOBDownloaded through UnityPlayer.UnitySendMessage, "100" once the file is on the device. There is no
// store to fetch from here: the file counts as present, so the report is "100" at once.
namespace UnityEngine.Android
{
	public static class ExpansionFileDownload
	{
		public const string TargetObject = "AppManager";

		/// <summary>Called by the start, as the activity starts the download when the app starts.</summary>
		public static void Start()
		{
			UnityPlayer.UnitySendMessage(TargetObject, "setOOBDownloaded", "100");
		}
	}
}
