// Stands in for the app's Java Wi-Fi plug-in (a class ending in ".wifi.ETWifiInfo"): GetMacAddress answers
// AppManager.setMacAddress with the device's Wi-Fi MAC address.
namespace UnityEngine.Android
{
	[JavaClass(".wifi.ETWifiInfo")]
	public class ETWifiInfo
	{
		public const string TargetObject = "AppManager";

		/// <summary>The MAC address answered; a locally administered one, as newer Android versions give every app.</summary>
		public static string MacAddress = "02:00:00:00:00:00";

		private static ETWifiInfo shared;

		public static ETWifiInfo instance(object activity)
		{
			if (shared == null)
			{
				shared = new ETWifiInfo();
			}
			return shared;
		}

		public void GetMacAddress()
		{
			UnityPlayer.UnitySendMessage(TargetObject, "setMacAddress", MacAddress);
		}
	}
}
