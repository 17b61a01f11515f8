/*
 * Routes HTTP calls through one WWWConnection component per request, all attached to a single
 * shared manager object. GET, POST and DownloadFile each add a component, give it the delegate,
 * URL and request code, and start it. GET appends device, version and language parameters to the
 * query, while POST adds them as form fields. The component waits with a timeout, then reports
 * either parsed JSON (or raw bytes for downloads) or a failure to the delegate, and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Connection : MonoBehaviour {
	public static GameObject _connectionManager;
	private static string OBJECTTAG="_ConnectionManager";
	/// <summary>
	/// Finds or creates the _ConnectionManager object once and caches it. A new one is parented
	/// under AppManager, which must exist, or the .transform access throws.
	/// </summary>
	public static GameObject sharedConnectionManagerObject(){
		if (_connectionManager == null) {
			GameObject _gameObject=GameObject.Find(OBJECTTAG);
			if(_gameObject==null){
				_connectionManager = new GameObject ();
				_connectionManager.name=OBJECTTAG;
				_connectionManager.transform.SetParent(GameObject.Find("AppManager").transform);
			}else{
				_connectionManager=_gameObject;
			}
		}
		return _connectionManager;
	}

	/// <summary>
	/// The url must already carry a query string, because the fields are appended with "&amp;". The
	/// values are URL-escaped.
	/// </summary>
	public static string addUserMemberInfo(string url){
		if (AppConfig.userConfig.hasRegistered) {
			return string.Format(url+"&"+"Email={0}&"+"Password={1}",WWW.EscapeURL(AppConfig.userConfig.registerEmail),WWW.EscapeURL(AppConfig.userConfig.registerPassword));
		} 
		return url;
	}
	/// <summary>
	/// Adds to the caller's dictionary in place and returns the same instance. Dictionary.Add
	/// throws if the keys are already present.
	/// </summary>
	public static Dictionary<string, string> addUserMemberInfo(Dictionary<string, string>dict){
		if (AppConfig.userConfig != null && AppConfig.userConfig.hasRegistered) {
			dict.Add("Email", AppConfig.userConfig.registerEmail);
			dict.Add("Password", AppConfig.userConfig.registerPassword);
		}
		return dict;
	}

	public static void GET(int requestCode, ConnectionDelegate _delegate,string url){
		GET(requestCode, _delegate, url, false);
	}
	/// <summary>
	/// Parameters are joined with "&amp;", so "A.aspx?x=1" becomes
	/// "A.aspx?x=1&amp;DeviceUID=…&amp;AppVersion=…&amp;AppTextLanguage=…" before the server prefix
	/// is added. Unlike POST, no reachability check runs first.
	/// </summary>
	public static void GET(int requestCode, ConnectionDelegate _delegate,string url,bool addRegisterMemberInfo){
		WWWConnection conn= sharedConnectionManagerObject().AddComponent<WWWConnection>();
		conn._delegate=_delegate;
		url+=string.Format("&DeviceUID={0}",SystemInfo.deviceUniqueIdentifier);
		url+=string.Format("&AppVersion={0}",AppConfig.App_CurrentVersion);
		url+=string.Format("&AppTextLanguage={0}",Application.systemLanguage);
		conn.url=Connection.addServerIP(addRegisterMemberInfo ? Connection.addUserMemberInfo(url) : url);
		conn.requestCode=requestCode;
		conn.GET();
	}
	public static void POST(int requestCode, ConnectionDelegate _delegate,string url, Dictionary<string, string> postValue){
		POST(requestCode, _delegate, url, postValue, false);
	}
	/// <summary>
	/// Changes postValue in place. Adding the three device keys throws ArgumentException if the
	/// dictionary already holds any of them, so each call needs a fresh dictionary.
	/// </summary>
	public static void POST(int requestCode, ConnectionDelegate _delegate,string url, Dictionary<string, string> postValue,bool addRegisterMemberInfo){
		WWWConnection conn= sharedConnectionManagerObject().AddComponent<WWWConnection>();
		conn._delegate=_delegate;
		conn.url=Connection.addServerIP(url);
		postValue.Add("DeviceUID",SystemInfo.deviceUniqueIdentifier);
		postValue.Add("AppVersion",AppConfig.App_CurrentVersion);
		postValue.Add ("AppTextLanguage",Application.systemLanguage.ToString());
		conn.postValue=addRegisterMemberInfo ? Connection.addUserMemberInfo(postValue) : postValue;
		conn.requestCode=requestCode;
		conn.POST();
	}

	/// <summary>
	/// isFile makes the component report progress every frame and return raw bytes instead of
	/// parsed JSON.
	/// </summary>
	public static void DownloadFile(int requestCode, ConnectionDelegate _delegate,string url){
		WWWConnection conn= sharedConnectionManagerObject().AddComponent<WWWConnection>();
		conn._delegate=_delegate;
		conn.url=Connection.addServerIP(url);
		conn.requestCode=requestCode;
		conn.isFile=true;
		conn.GET();
	}
	public static string addServerIP(string url){
		return "http://"+AppConfig.App_ServerIP+"/"+url;
	}
	void Start () {
		DontDestroyOnLoad (this.transform.gameObject);
	}
	#region Tool
	public static string ConvertDateTime(System.DateTime dt){
		return dt.ToString (AppConfig.App_DateTimeFormat);
	}
	#endregion
}

class WWWConnection : MonoBehaviour{

	public ConnectionDelegate _delegate=null;
	public string url;
	public Dictionary<string, string> postValue;
	public int requestCode;
	public bool isFile=false;

	/// <summary>
	/// In seconds. A negative value turns off the timeout check in WaitForRequest.
	/// </summary>
	public static float ConnectionTimeOut=5;
	private WWW www;
	// Update is called once per frame
	void Update () {
		if (isFile == true) {
			_delegate.didConnectionUpdate (www.progress);
		}
	}
	#region GET
	public WWW GET(){
		www=new WWW(this.url);
		StartCoroutine(WaitForRequest(www));
		return www;
	}
	#endregion
	#region POST
	public WWW POST(){
		// With no network, the failure is reported to the delegate synchronously, and the
		// component is destroyed before null is returned.
		if (isConnected ()) {
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> pair in postValue) {
				if (postValue != null && postValue.ToString ().Length > 0) {
					form.AddField (pair.Key, pair.Value);
				}
			}
			www = new WWW (this.url, form);
			StartCoroutine (WaitForRequest (www));
			return www;
		} else {
			Debug.Log ("Post:No Connection");
			Dictionary<string, string> error=new Dictionary<string, string>();
			error.Add("Error","No Network Connection");
			_delegate.didConnectionFail (requestCode, error);
			Destroy(this);
			return null;
		}

	}
	#endregion
	#region public
	private IEnumerator WaitForRequest(WWW www)
	{
		// The deadline is measured from when waiting starts. On expiry, the delegate gets
		// didConnectionFail, the request is disposed and the coroutine ends without a success
		// call.
		float timeOutTime = Time.time + ConnectionTimeOut;
		if (www.error == null) {
			while (!www.isDone && www.progress<1) {    
				yield return 0;
				if(Time.time > timeOutTime && ConnectionTimeOut>=0){
					Dictionary<string, string> errDict=new Dictionary<string, string>();
					errDict.Add("error:","Application Connection Timeout.");
					_delegate.didConnectionFail (requestCode,errDict);
					www.Dispose();
					Destroy(this);
					yield break;
				}
			}
		}
		yield return www;

		if (www.error == null && www.text.Length>0) {
			if (isFile == true) {
				Debug.Log("www:f:"+www.text);
				// The file name is the last '/' segment of the URL, so ".../Book/a.png" gives
				// "a.png".
				string[] fileName = www.url.Split ('/');
				Dictionary<string, object> result = new Dictionary<string, object> ();
				result.Add ("File", www.bytes);
				result.Add ("FileName", fileName [fileName.Length - 1]);
				_delegate.didConnectionSuccess (requestCode, result, www.responseHeaders);
			} else {
				Debug.Log ("www:i:" + www.text);
				// The cast uses "as", so a JSON reply that is not an object reaches the delegate
				// as null.
				_delegate.didConnectionSuccess (requestCode, Json.Deserialize(www.text) as Dictionary<string, object>, www.responseHeaders);
			}
		} else {
			Debug.Log("www:e:"+www.text);
			Dictionary<string, string> errDict=new Dictionary<string, string>();
			errDict.Add("Error",www.error);
			_delegate.didConnectionFail (requestCode, errDict);
		}
		www.Dispose();
		Destroy(this);

	}

	#endregion
	#region check connection
	/// <summary>
	/// Only checks that some network route is reachable, not that the server answers.
	/// </summary>
	public static bool isConnected(){
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}
	#endregion
}
