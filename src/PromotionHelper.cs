/*
 * Fetches a list of promotional book ids from the server and passes each to Purchase.
 * BooksPromotionRequest reads the Android build serial and the device model when constructed,
 * posts both, and on result code 1 splits the comma-separated resultBooks for its delegate.
 * PromotionHelper creates the request in Start. Update then asks again whenever no request is
 * running, none has succeeded and the current time is past nextTime. A failure pushes nextTime 10
 * seconds ahead.
 */
using UnityEngine;
using System.Collections.Generic;

public class BooksPromotionRequest : ConnectionDelegate{

   
    public BooksPromotionRequestDelegate _delegate;
    private static int Get_Books_Promotion;
    private static string Device_Token_Uploaded_Flag = "Get_Books_Promotion_Flag";
    private string serial;
    private string model;

    public interface BooksPromotionRequestDelegate{
        void didGetBooksPromotionFinished(
            BooksPromotionRequest request,string[] books
            );
        void didGetBooksPromotionFail(
            BooksPromotionRequest request
            );
    }

    public BooksPromotionRequest(BooksPromotionRequestDelegate newDelegate){
        
        _delegate = newDelegate;
        AndroidJavaObject jinfo = new AndroidJavaObject ("android.os.Build");
        serial = jinfo.GetStatic<string>("SERIAL");;

        model = SystemInfo.deviceModel;
    }

    public void doGetBooksPromotion(){
        Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add ("SERIAL",serial);
		data.Add ("MODEL",model);

        Debug.Log("doGetBooksPromotion2:" + serial + ":" + model);
        Connection.POST (Get_Books_Promotion, this, "GetBooksPromotion.asp",data);
        Debug.Log("doGetBooksPromotion3");
    }

    public void didConnectionSuccess(int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
	{
        Debug.Log("doGetBooksPromotion:didConnectionSuccess:"+requestCode);
        Dictionary<string, object> rObject = result["result"] as Dictionary<string, object>;
		int code = int.Parse (rObject ["code"].ToString());
		// Any other code calls neither delegate method.
		if (code == 1) {
			string booksStr = rObject["resultBooks"].ToString();
			string[] books = booksStr.Split(',');
            _delegate.didGetBooksPromotionFinished(this, books);
		}
	}

    public void didConnectionFail(int requestCode, Dictionary<string, string> header)
	{
        _delegate.didGetBooksPromotionFail(this);
	}

    public void didConnectionUpdate(float progress)
	{
        // nothing
	}

}

public class PromotionHelper : MonoBehaviour, BooksPromotionRequest.BooksPromotionRequestDelegate
{
    
    public bool isGettingPromotionData;
    public bool isGotPromotion;
    /// <summary>
    /// Starts at 0, so the first request is sent as soon as Update sees Time.time above it.
    /// </summary>
    public float nextTime;
    private BooksPromotionRequest mRequest;
    
    // Use this for initialization
    void Start () {
        mRequest = new BooksPromotionRequest(this);
    }

    public void doGetPromotion(){
        isGettingPromotionData = true;

        mRequest.doGetBooksPromotion();
    }
    
    public void didGetBooksPromotionFinished(BooksPromotionRequest request, string[] books){
        isGotPromotion = true;
        isGettingPromotionData = false;
        foreach (string s in books){
            // Empty pieces from the split, such as after a trailing comma in "a,b,", are skipped.
            if(s.Length == 0) {
                continue;
            }
            Purchase.sharedPurchase().addPromotionBooks(s);
        }
    }
    public void didGetBooksPromotionFail(BooksPromotionRequest request){
        nextTime = Time.time + 10f;
        isGettingPromotionData = false;
    }

    // Update is called once per frame
    void Update () {
        // Polling stops for good after one success and pauses while a request is in flight.
        if (isGotPromotion || isGettingPromotionData){
            return;
        }
        if (Time.time > nextTime){
            Debug.Log("StartDO");
            doGetPromotion();
        }
    }
    
}
