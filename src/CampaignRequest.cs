/*
 * Sends the campaign request and turns the server's JSON reply into calls on its
 * CampaignRequestDelegate. doGetCampaign posts the device serial, model and unique identifier with
 * a REAL flag, and in real mode also the purchased-product string. With code 1, a mode of 0
 * reports whether a campaign exists, and any other mode reports first-time status plus the book
 * list. Any other code, or a connection failure, calls getCampaignFail.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignRequest : ConnectionDelegate {
	public static int CampaignRequestType_GetCampign=1;
	public static int Campaign_No_Valid_Device=1;
	public static int Campaign_Waitting=0;
	public static int Campaign_Get_Free_Books=2;
	public CampaignRequestDelegate _delegate=null;
	public CampaignRequest(CampaignRequestDelegate newDelegate){
		_delegate=newDelegate;
	}
	public interface CampaignRequestDelegate{
		void getCampaignRequestFinished(bool isNewCampaign,string books);
		void getCampaignRequestFinished_HasNewCampaign(bool newCampaign);
		void getCampaignFail();
	}
		
	public void doGetCampaign(bool isRealMode){
		
		Dictionary<string, string> dict=new Dictionary<string, string>();
		dict.Add ("SERIAL",getSerial ());
		dict.Add ("MODEL",SystemInfo.deviceModel);
		dict.Add ("UID", SystemInfo.deviceUniqueIdentifier);
		dict.Add ("REAL", isRealMode? "1" : "0");
		if (isRealMode) {
			dict.Add ("PUID",Purchase.sharedPurchase().getPurchasedString());
		}
		Connection.POST (CampaignRequestType_GetCampign, this, "GetCampaign5.asp" , dict);

	}
	/// <summary>
	/// Reads the static SERIAL field of android.os.Build through Unity's Java bridge. The using
	/// block releases the Java object reference.
	/// </summary>
	public string getSerial(){
		string serial = string.Empty;
		using (AndroidJavaObject build = new AndroidJavaObject("android.os.Build")) {
			serial = build.GetStatic<string>("SERIAL");
		}
		return serial;
	}
	#region ConnectionDelegate implementation
	public void didConnectionSuccess (int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
	{
		Dictionary<string, object> jsonResult=result ["result"] as Dictionary<string, object>;
		int resultCode = int.Parse (jsonResult ["code"].ToString ());
		if (resultCode == 1) {
			//success
			int resultMode = int.Parse (jsonResult ["mode"].ToString ());
			Debug.Log ("resultMode:" + resultMode);
			// The server's mode field chooses the callback, not the isRealMode value this object
			// sent.
			if (resultMode == 0) { //Check Server
				int resultHasCampaign = int.Parse (jsonResult ["resultHasCampaign"].ToString ());
				Debug.Log ("resultMode:" + resultHasCampaign);
				_delegate.getCampaignRequestFinished_HasNewCampaign (resultHasCampaign==1);

			} else {
				int resultIsFirstGet = int.Parse (jsonResult ["resultIsFirstGet"].ToString ());
				// resultBooks is passed through as raw comma-separated text.
				_delegate.getCampaignRequestFinished (resultIsFirstGet==1, jsonResult ["resultBooks"].ToString ());
			}
		} else {
			_delegate.getCampaignFail ();
		}

	}
	public void didConnectionFail (int requestCode, Dictionary<string, string> header)
	{
		_delegate.getCampaignFail ();
	}
	public void didConnectionUpdate(float progress){
		
	}
	#endregion
}
