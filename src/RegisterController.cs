/*
 * Runs the email registration screen. It stores the entered email, sends register and status
 * requests through Connection, and shows the replies in one alert. While the screen is up, Update
 * polls the status endpoint every Refresh_Status seconds in the background; the register button
 * runs the same check in the foreground. A successful status reply stores the returned access
 * token and tags the alert, so dismissing it closes the screen. The flags isLoadingStatus,
 * isBackgroundLoadingStatus and isStopBackgroundRefresh are shared by Update, the button handlers
 * and the connection callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RegisterController : MonoBehaviour, AlertControllerDelegate,ConnectionDelegate {

	public GameObject _myUI;
	public InputField _ifEmail;
	public Text _txtTitle;
	public Text _txtHint;
    public Text _txtInputBoxPlaceHolder;
    public Button _btnRegister;
    public Button _btnHasRegistered;
    public Button _btnRegisterLater;

	/// <summary>
	/// The request codes let the callbacks tell the two requests apart. The status code is static
	/// and grows with each register click, so a reply tagged with an older status code matches
	/// neither branch.
	/// </summary>
	private static int REQUEST_MEMBER_REGISTER = 1;
    private static int REQUEST_MEMBER_REGISTER_STATUS = 100;
    static int Refresh_Status = 5; // 5秒刷新一次，检查注册状态

	private bool isLoadingStatus;
    private bool isBackgroundLoadingStatus;
    private bool isStopBackgroundRefresh;
    private float isLoadingTime;

	public string alertView;

    public RegisterControllerDelegate _delegate;
    public void setDelegate(RegisterControllerDelegate _delegate)
    {
        this._delegate = _delegate;
    }

	private void Start(){
		_ifEmail.text = AppConfig.userConfig.registerEmail;
        _ifEmail.characterLimit = 99;
        _ifEmail.ActivateInputField();

        _txtTitle.text = TextLocalized.getText("STRING_Register_Title");
        _txtHint.text = TextLocalized.getText("STRING_Register_Hint");
        _txtInputBoxPlaceHolder.text = TextLocalized.getText("STRING_Register_PlaceHolder");
        ETMethod.setButtonText(_btnRegister, TextLocalized.getText("STRING_Register_Register"));
        ETMethod.setButtonText(_btnHasRegistered, TextLocalized.getText("STRING_Register_HasRegistered"));
        ETMethod.setButtonText(_btnRegisterLater, TextLocalized.getText("STRING_Register_RegisterLater"));

		_btnRegister.onClick.AddListener(() => {
			buttonRegisterClicked(); 
		});
        _btnHasRegistered.onClick.AddListener(() => {
            buttonHasRegisteredClicked(); 
		});
        _btnRegisterLater.onClick.AddListener(() => {
            buttonRegisterLaterClicked();
		});

        // Backdating the last-check time by Refresh_Status lets the first background check run
        // almost at once instead of after five seconds.
        isLoadingTime = Time.time - Refresh_Status;
	}

    private void Update()
    {
        // Polling waits while a status request is in flight. After a background check returns code
        // 3, it stops until a register reply clears the flag.
        if (isStopBackgroundRefresh || isLoadingStatus)
        {
            return;
        }

        if (AppConfig.userConfig.registerEmail != null && Time.time - isLoadingTime > Refresh_Status)
        {
            isLoadingTime = Time.time;
            isBackgroundLoadingStatus = true;
            checkStatus();
        }
    }
	private void buttonRegisterClicked()
	{
		if(_ifEmail.text.Length > 0)
		{
			// The field text becomes the register email and the stored token is cleared before the
			// foreground check.
			AppConfig.userConfig.registerEmail = _ifEmail.text;
			AppConfig.userConfig.registerPassword = string.Empty;
			AppConfig.saveData();
		}
		else
		{
			// checkStatus sends nothing for an empty field, so no connecting alert is shown.
			return;
		}

		alertView = AlertController.showAlert(this, string.Empty, TextLocalized.getText("STRING_Register_ConnectingTitle"), TextLocalized.getText("STRING_Register_Connecting"), true, true,TextLocalized.getText("STRING_ProfileSetting_Confirm"),string.Empty);

        REQUEST_MEMBER_REGISTER_STATUS++;
		// Marking the check as foreground lets a code 3 reply trigger registration and lets error
		// replies update the alert.
		isBackgroundLoadingStatus = false;

		checkStatus();
	}

    private void buttonHasRegisteredClicked()
	{
		if(_ifEmail.text.Length > 0)
		{
			AppConfig.userConfig.registerEmail = _ifEmail.text;
			AppConfig.userConfig.registerPassword = string.Empty;
			AppConfig.saveData();
		}

		alertView = AlertController.showAlert(this, string.Empty, TextLocalized.getText("STRING_Register_ConnectingTitle"), TextLocalized.getText("STRING_Register_SendEmailConfirmation"), true, true,TextLocalized.getText("STRING_Register_SendEmailConfirmation_Confirm"),string.Empty);

		// The register request is posted even when the field is empty, using the email stored in
		// the config.
		registerMember();
	}

    private void buttonRegisterLaterClicked()
    {
        hideUI();
    }

    private void checkStatus()
    {
		// Nothing is sent while the field is empty. The request carries the email saved in the
		// config, not the field text, plus the device identifier.
		if(_ifEmail.text.Length > 0)
		{
			isLoadingTime = Time.time;
            isLoadingStatus = true;

			Dictionary<string,string> dic = new Dictionary<string, string>();
			dic.Add("Email",AppConfig.userConfig.registerEmail);
			dic.Add("DeviceID",SystemInfo.deviceUniqueIdentifier);
            Connection.POST(REQUEST_MEMBER_REGISTER_STATUS, this, "MemberVerifyStatus.asp",dic);
		}
	}

	private void registerMember()
	{
		Dictionary<string,string> dic = new Dictionary<string, string>();
        dic.Add("Email",AppConfig.userConfig.registerEmail);
        dic.Add("DeviceID",SystemInfo.deviceUniqueIdentifier);
        Connection.POST(REQUEST_MEMBER_REGISTER, this, "MemberRegister.asp",dic);
	}

	public void didConnectionSuccess(int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
    {
        // The reply must hold a result object with code and message. The other fields are read
        // only for a status reply with code 0.
        Dictionary<string, object> resultDic = result["result"] as Dictionary<string, object>;
        int code = int.Parse(resultDic["code"].ToString());
        string message = resultDic["message"].ToString();

        if (requestCode == REQUEST_MEMBER_REGISTER)
        {
            // A register reply clears the stop flag, so background polling resumes.
            isStopBackgroundRefresh = false;
            if (alertView != null)
            {
                AlertController.getAlert(alertView).setHint(message);
                AlertController.getAlert(alertView).hiddenButton(false);
                AlertController.getAlert(alertView).setIsConnection(false);
            }
        }
        else if (requestCode == REQUEST_MEMBER_REGISTER_STATUS)
        {
            isLoadingStatus = false;
            if (code == 0)
            {//验证帐号
                // The access token is kept as registerPassword, and a hasProfileData value of "1"
                // sets hasPreviousProfile.
                string accessToken = (string)resultDic["accessToken"];
				bool hasProfileData = resultDic["hasProfileData"].ToString().Equals("1");
				AppConfig.userConfig.hasPreviousProfile = hasProfileData;

                AppConfig.userConfig.registerPassword = accessToken;
                AppConfig.saveData();

                if (alertView != null)
                {
                    // didSelectButton checks the RegisterSuccess tag to close the screen. When no
                    // alert is open, as after a background check, a new alert with that tag is
                    // opened.
                    AlertController.getAlert(alertView).tag = "RegisterSuccess";
                    AlertController.getAlert(alertView).setHint(message);
                    AlertController.getAlert(alertView).hiddenButton(false);
                    AlertController.getAlert(alertView).setIsConnection(false);
                }
                else
                {
                    alertView = AlertController.showAlert(this, "RegisterSuccess", TextLocalized.getText("STRING_Register_ConnectingTitle"), message, false, false, TextLocalized.getText("STRING_Register_ConnectingConfirm"), string.Empty);
                }
            }
            else if (code == 3)
            {//超时，帐号重新验证
                // Code 3 from a foreground check sends a fresh register request. From a background
                // check, it pauses background polling instead.
                if (!isBackgroundLoadingStatus)
                {
                    // 需要重新註冊
                    registerMember();
                }
                else
                {
                    isStopBackgroundRefresh = true;
                }
            }
            else
            {
                // Other codes update the alert only for a foreground check, so background polling
                // stays silent.
                if (!isBackgroundLoadingStatus && alertView != null)
                {
                    AlertController.getAlert(alertView).setHint(message);
                    AlertController.getAlert(alertView).hiddenButton(false);
                    AlertController.getAlert(alertView).setIsConnection(false);
                }
            }
        }
    }

	public void didConnectionFail(int requestCode, Dictionary<string, string> header)
    {
        if (requestCode == REQUEST_MEMBER_REGISTER)
        {
            
        }
        else if (requestCode == REQUEST_MEMBER_REGISTER_STATUS)
        {
            // Clearing the in-flight flag lets Update poll again after a failed status request.
            isLoadingStatus = false;
        }

        // A failure of either request shows the localized connection-failure hint on the open
        // alert and shows its button again.
        if (AlertController.getAlert(alertView) != null)
        {
            AlertController.getAlert(alertView).setHint(TextLocalized.getText("STRING_Register_ConnectFail"));
            AlertController.getAlert(alertView).hiddenButton(false);
            AlertController.getAlert(alertView).setIsConnection(false);
        }
    }

	public void didConnectionUpdate(float progress)
    {
    }

	public void hideUI()
	{
		if(_delegate != null)
		{
			// The delegate is told before the UI object is destroyed.
			_delegate.didRegisterControllerClosed(true);
		}
		Destroy(_myUI);
	}

	public void didSelectButton (AlertController alert, int index)
	{
		// Forgetting the alert means later results open a new alert instead of updating one that
		// was dismissed.
		alertView = null;

		if(alert.tag.Equals("RegisterSuccess"))
		{
			hideUI();
		}
	}
}
