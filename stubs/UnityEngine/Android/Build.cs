// Stands in for the Java class android.os.Build: the device's hardware serial number.
namespace UnityEngine.Android
{
	[JavaClass("android.os.Build")]
	public class Build
	{
		/// <summary>The device serial; the host may set it.</summary>
		public static string SERIAL = "STANDIN0001";
	}
}
