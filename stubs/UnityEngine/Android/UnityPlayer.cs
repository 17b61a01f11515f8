// Stands in for the Java class com.unity3d.player.UnityPlayer: the current activity that plug-ins are
// created with, and UnitySendMessage, by which plug-ins answer a named GameObject on a later frame.
using System;

namespace UnityEngine.Android
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		/// <summary>The activity handed to the plug-ins' instance(activity); the stand-ins only pass it along.</summary>
		public static object currentActivity = new object();

		/// <summary>
		/// Delivers message to methodName on every component of the active GameObject named gameObjectName,
		/// at the start of the next frame, as the Android player does.
		/// </summary>
		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			Host.Enqueue(() =>
			{
				GameObject go = GameObject.Find(gameObjectName);
				if (go == null)
				{
					Debug.Log("UnitySendMessage: object " + gameObjectName + " not found");
					return;
				}
				go.SendMessage(methodName, message);
			});
		}
	}
}
