/*
 * Gets an Android push device token through a Java plugin and sends it to the server with
 * NotificationRequest, retrying on failure. FixedUpdate starts setup once, which creates the
 * plugin and asks it for the token. didReceiveAndroidDeviceToken stores the token and starts
 * ListenDeviceToken, which uploads once the token is non-empty. The plugin object and the token
 * are static, so every instance shares them. The badge is set to -1 in Start, after setup and on
 * resume.
 */
using System.Collections;
using UnityEngine;
using AssemblyCSharp;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour, NotificationRequest.NotificationRequestDelegate
{
    public static AndroidJavaObject _gcmManager;
	public static string _androidDeviceToken;
	private static float waitForRetrySecond = 30f;
    public bool isRun=false;

    void didReceiveAndroidDeviceToken (string token) {
		_androidDeviceToken = token;

        StartCoroutine(ListenDeviceToken());

        Debug.Log("Got Android Device Token:" + token);

    }


    public void FixedUpdate()
    {
        // isRun limits setup to the first physics step. It is public, so clearing it runs setup
        // again, which skips plugin creation while _gcmManager exists.
        if (isRun == false)
        {
            isRun = true;
            StartCoroutine(initNotificationAsync());
        }
    }

    private IEnumerator initNotificationAsync() {
		
		AndroidJavaObject playerActivityContext = null;
		
		// Because _gcmManager is static, the plugin is created once per process. The instance call
		// must return non-null, or the GetDeviceToken call below throws.
		if(_gcmManager == null) {
			using(var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				playerActivityContext = actClass.GetStatic<AndroidJavaObject> ("currentActivity");
			}
			
			using(var pluginClass = new AndroidJavaClass("com.EvnoLin.LearnChineseWordss.framework.gcm.Unity.PlayServiceManager")) {
				if(pluginClass != null) {				
					_gcmManager = pluginClass.CallStatic<AndroidJavaObject>("instance",playerActivityContext);					
				}
			}
			_gcmManager.Call ("GetDeviceToken");
			// Start ran before the manager existed, so the badge is cleared here.
			NotificationManager.setBadge(-1);
		}
		
		// All work happens before this single yield, so the coroutine ends on the next frame.
		yield return 0;
	}

	public static void Register ()
	{
	}
		
	// Getter for Device Token
	public static string DeviceToken {
		get { 
			return _androidDeviceToken;
		}
	}

    public static void setBadge(int badge) {
		
		// Does nothing until the plugin exists.
		if(_gcmManager!=null) {
			_gcmManager.Call("setBadge",badge);
		}
	}

    public static NotificationManager currentManager
    {
        get
        {
            // Looks up the object named exactly "NotificationManager" on every access; the result
            // is null when it is absent or lacks the component.
            GameObject managerObject = GameObject.Find("NotificationManager");
            if (managerObject == null)
            {
                return null;
            }

            return managerObject.GetComponent<NotificationManager>();
            
        }
    }


	void Start ()
	{
		NotificationManager.Register ();

        NotificationManager.setBadge(-1);

        _nRequest = new NotificationRequest(this);
    }
    private NotificationRequest _nRequest;
    private int ii = 0;

    private void sendDeviceTokenToServer()
    {
        Debug.Log("sendDeviceTokenToServer:" + _nRequest);

        if (_nRequest == null)
        {
            _nRequest = new NotificationRequest(this);
        }
        _nRequest.uploadToken();
    }

    /// <summary>
    /// An empty token means a 10-second wait and then a fresh copy of this coroutine, so checks
    /// repeat until a token appears. DeviceToken must not be null here, since its Length is read.
    /// ii only numbers the checks in the log.
    /// </summary>
    private System.Collections.IEnumerator ListenDeviceToken()
    {
        Debug.Log("ii:" + ii++ + ":" + DeviceToken);
        if (DeviceToken.Length > 0) {
            Debug.Log("NotificationManager.DeviceToken.Length > 0)");
            sendDeviceTokenToServer();
        }
        else
        {
            Debug.Log("Waitting");
            yield return new WaitForSeconds(10);
            StartCoroutine ( ListenDeviceToken () );
        }
    }

    public void didRequestUploadDeviceToken(NotificationRequest request, bool complete)
    {
        if (complete == false)
        {
            // Each failed upload schedules another after 30 seconds, with no limit.
            StartCoroutine(iRetryWithSecond(waitForRetrySecond));
        }
    }

    private IEnumerator iRetryWithSecond(float second)
    {
        yield return new WaitForSeconds(second);
        _nRequest.uploadToken();
    }



    //It will call when the application is suspended/quited. 
    void OnApplicationPause(bool pauseStatus)
    {

        if (pauseStatus == true)
        {
            //The application is being suspended
        }
        else
        {
            //The application is being re-started
            NotificationManager.setBadge(-1);
        }
    }
}
