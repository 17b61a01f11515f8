/*
 * Uploads the device token to "DeviceToken.asp" and keeps in PlayerPrefs the last token the server
 * accepted, so the same token is not sent twice. The delegate receives true only when the reply
 * code is 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class NotificationRequest : ConnectionDelegate
{

    public interface NotificationRequestDelegate
    {
        void didRequestUploadDeviceToken(NotificationRequest request, bool complete);
    }

    private static string Device_Token_Uploaded_Flag = "Device_Token_Uploaded_Flag";
    /// <summary>
    /// Reads "No_Device_Token" when nothing is stored; every write saves PlayerPrefs at once.
    /// </summary>
    private static string Device_Token_Uploaded
    {
        get
        {
            return PlayerPrefs.GetString(Device_Token_Uploaded_Flag, "No_Device_Token");
        }
        set
        {
            PlayerPrefs.SetString(Device_Token_Uploaded_Flag, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Keeps its default 0, which is the request code for each POST.
    /// </summary>
    private static int Upload_Device_Token;
    public NotificationRequestDelegate _delegate;

    public NotificationRequest(NotificationRequestDelegate newDelegate)
    {
        this._delegate = newDelegate;
    }

    public void uploadToken()
    {
        Debug.Log("uploadToken");
        Debug.Log("Update:" + Device_Token_Uploaded + ":" + NotificationManager.DeviceToken);
        // Examples: stored "abc" with an empty current token returns without posting; stored
        // "No_Device_Token" with token "xyz" posts; an equal token does nothing. When nothing is
        // posted, the delegate is not called.
        if (Device_Token_Uploaded.Equals(NotificationManager.DeviceToken) == false)
        {
            if (Device_Token_Uploaded.Length > 0
            && NotificationManager.DeviceToken.Length == 0
                && !Device_Token_Uploaded.Equals("No_Device_Token"))
            {
                return;
            }
            else if (Device_Token_Uploaded.Equals(NotificationManager.DeviceToken) == false)
            {
                Dictionary<string, string> post = new Dictionary<string, string>();
                post.Add("DeviceID", SystemInfo.deviceUniqueIdentifier);
                post.Add("DeviceToken", NotificationManager.DeviceToken);
                post.Add("DeviceOS", "Android");

                Debug.Log("Post|:" + post);
                Connection.POST(Upload_Device_Token, this, "DeviceToken.asp", post);
            }
        }
    }

    public void didConnectionSuccess( int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
    {
        Dictionary<string, object> dict = result["result"] as Dictionary<string, object>;
        // A reply without "result" or a numeric "code" throws here.
        int code = int.Parse(dict["code"].ToString());
        Debug.Log("Code:"+code);
        
        // The delegate is told before the accepted token is saved.
        _delegate.didRequestUploadDeviceToken(this, ( code == 1 ));

        if(code== 1 ){
            Device_Token_Uploaded = NotificationManager.DeviceToken;
        }               

    }
    public void didConnectionFail( int requestCode, Dictionary<string, string> header)
    {
        _delegate.didRequestUploadDeviceToken(this, false);
    }

    public void didConnectionUpdate(float progress)
    {
        
    }
}
