using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	/// <summary>
	/// Reads a private instance field of AppConfig.device by reflection. If the field is renamed,
	/// GetField returns null and the GetValue call throws NullReferenceException.
	/// </summary>
	static System.Collections.IList Queue (string field)
	{
		return (System.Collections.IList)typeof (Device).GetField (field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue (AppConfig.device);
	}

	[Fact]
	public void ANewDeviceGetsItsGuidAndAChangedSystemRenewsIt ()
	{
		using (var app = new App ()) {
			// The GUID and its version are captured before the relaunch, so a renewal shows up as
			// a changed GUIDVersion.
			string guid = AppConfig.device.GUID, version = AppConfig.device.GUIDVersion;
			Assert.Equal (guid, app.Server.Devices [SystemInfo.deviceUniqueIdentifier].GUID);
			string os = SystemInfo.operatingSystem;
			// The reported operating system is changed to make the relaunch look like a changed
			// system. It is restored in the finally block so later tests see the real value.
			SystemInfo.operatingSystem = "Android OS 11 / API-30";
			try {
				app.Relaunch ();
				Assert.True (App.Until (() => AppConfig.device.GUIDReady && AppConfig.device.GUIDVersion != version), "GUID not renewed");
				Assert.Equal ("Android OS 11 / API-30", AppConfig.device.deviceVersion);
				// There are two Device.asp requests: one from the first launch and one renewal
				// after the relaunch.
				Assert.Equal (2, app.Server.RequestsTo ("Device.asp").Count);
			} finally { SystemInfo.operatingSystem = os; }
		}
	}

	[Fact]
	public void PageHistoriesAreUploadedWithTheirSpansAndLeaveTheQueue ()
	{
		using (var app = new App ()) {
			App.ToGameMenu ();
			Device.logHistory ("CloseApp");
			Assert.True (App.Until (() => app.Server.DeviceHistories.Any (h => h ["PageNext"] == "CloseApp")));
			var pages = app.Server.DeviceHistories.Select (h => h ["PageStart"] + ">" + h ["PageNext"]);
			Assert.Equal (new[] { "Home>Profile_Editing", "Profile_Editing>Profile_Setting", "Profile_Setting>Menu", "Menu>CloseApp" }, pages);
			Assert.All (app.Server.DeviceHistories, h => {
				Assert.Equal (AppConfig.device.GUID, h ["GUID"]);
				var format = System.Globalization.CultureInfo.InvariantCulture;
				Assert.True (System.DateTime.ParseExact (h ["TimeEnter"], AppConfig.App_DateTimeFormat, format) <= System.DateTime.ParseExact (h ["TimeExit"], AppConfig.App_DateTimeFormat, format));
			});
			// This is a bounded wait whose result is not asserted. The assertion after the
			// relaunch is the one that counts.
			App.Until (() => Queue ("historyArray").Count == 0, 2);
			app.Relaunch ();
			Assert.Empty (Queue ("historyArray"));
		}
	}

	[Fact]
	public void ActionsAreUploadedOnceTheGuidIsKnown ()
	{
		using (var app = new App ()) {
			Device.logAction ("Open", "Book", "2");
			Assert.True (App.Until (() => app.Server.DeviceActions.Count == 1));
			Assert.Equal (AppConfig.device.GUID, app.Server.DeviceActions [0] ["GUID"]);
		}
	}

	[Fact]
	public void AnActionInFlightWhenTheAppStopsIsSentOnTheNextStart ()
	{
		using (var app = new App ()) {
			Device.logAction ("Open", "Book", "2");
			Device.logHistory ("CloseApp");
			app.Relaunch ();
			Assert.True (App.Until (() => Queue ("actionArray").Count == 0), "action left in the queue");
		}
	}

	[Fact]
	public void TheStoreCurrencyIsPostedOnce ()
	{
		using (var app = new App ()) {
			Assert.True (App.Until (() => !AppManager.sharedManager.isWaittingToUploadCurrency));
			Assert.Equal ("HKD", app.Server.Currencies [SystemInfo.deviceUniqueIdentifier]);
			AppConfig.device.postCurrency ("TWD");
			Assert.True (App.Until (() => app.Server.Currencies [SystemInfo.deviceUniqueIdentifier] == "TWD"), "a later currency dropped");
			int posts = app.Server.RequestsTo ("DeviceCurrency.asp").Count;
			app.Relaunch ();
			// A relaunch must not post the currency again, so the request count stays the same.
			Assert.Equal (posts, app.Server.RequestsTo ("DeviceCurrency.asp").Count);
		}
	}

	[Fact]
	public void ThePushTokenIsPostedOnce ()
	{
		using (var app = new App ()) {
			Assert.True (App.Until (() => app.Server.DeviceTokens.Count == 1));
			string token = app.Server.DeviceTokens [SystemInfo.deviceUniqueIdentifier];
			Assert.Equal (UnityEngine.Android.PlayServiceManager.Token, token);
			Assert.Equal ("Android", app.Server.RequestsTo ("DeviceToken.asp") [0].Form ["DeviceOS"]);
			app.Relaunch ();
			// The condition never holds, so this is a fixed pause. It gives the relaunch time to
			// post a second token if it were going to.
			App.Until (() => false, 2);
			Assert.Single (app.Server.RequestsTo ("DeviceToken.asp"));
		}
	}

	[Fact]
	public void LogsAndTheCurrencyQueuedWhileTheServerIsDownAreSentOnTheNextStart ()
	{
		using (var app = new App (false)) {
			app.Server.Stop ();
			app.Launch ();
			// Fixed pause that lets the posts fail while the server is down.
			App.Until (() => false, 6);
			app.Server.Start ();
			app.Relaunch ();
			Assert.True (App.Until (() => !AppManager.sharedManager.isWaittingToUploadCurrency), "currency not posted after a failed post");
			Assert.Equal ("HKD", app.Server.Currencies [SystemInfo.deviceUniqueIdentifier]);
			// The server goes down again so the logs below are queued rather than sent.
			app.Server.Stop ();
			app.Relaunch ();
			App.ToGameMenu ();
			Device.logHistory ("CloseApp");
			Device.logAction ("Open", "Book", "2");
			App.Until (() => false, 6);
			app.Server.Start ();
			app.Relaunch ();
			Assert.True (App.Until (() => app.Server.DeviceHistories.Any (h => h ["PageNext"] == "CloseApp") && app.Server.DeviceActions.Count == 1), "queued logs not sent");
			Assert.True (App.Until (() => Queue ("historyArray").Count == 0 && Queue ("actionArray").Count == 0), "sent logs left in the queue");
		}
	}
}
