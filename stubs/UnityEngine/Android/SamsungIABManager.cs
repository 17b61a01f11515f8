// Stands in for the Java billing plug-in com.samsung.android.sdk.iap.lib.unity.IABManager (the Samsung store):
// the same answers as IABManager, sharing its store settings (Locale, Currency, prices, Paid, PaidProducts, Owned).
namespace UnityEngine.Android
{
	[JavaClass("com.samsung.android.sdk.iap.lib.unity.IABManager")]
	public class SamsungIABManager : IABManager
	{
		private static SamsungIABManager shared;

		public static new SamsungIABManager instance(object activity)
		{
			if (shared == null)
			{
				shared = new SamsungIABManager();
			}
			return shared;
		}
	}
}
