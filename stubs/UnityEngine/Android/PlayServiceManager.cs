// Stands in for the app's Java push plug-in (a class ending in ".gcm.Unity.PlayServiceManager"): GetDeviceToken
// answers NotificationManager.didReceiveAndroidDeviceToken with a push token; setBadge records the badge.
using System;

namespace UnityEngine.Android
{
	[JavaClass(".gcm.Unity.PlayServiceManager")]
	public class PlayServiceManager
	{
		public const string TargetObject = "NotificationManager";

		/// <summary>The token answered; made from a new Guid on the first request unless the host set one.</summary>
		public static string Token;

		/// <summary>The last badge number set by the app (null until setBadge is called).</summary>
		public static int? Badge;

		private static PlayServiceManager shared;

		public static PlayServiceManager instance(object activity)
		{
			if (shared == null)
			{
				shared = new PlayServiceManager();
			}
			return shared;
		}

		public void GetDeviceToken()
		{
			if (string.IsNullOrEmpty(Token))
			{
				Token = Guid.NewGuid().ToString("N");
			}
			UnityPlayer.UnitySendMessage(TargetObject, "didReceiveAndroidDeviceToken", Token);
		}

		public void setBadge(int badge)
		{
			Badge = badge;
		}
	}
}
