/*
 * Shows modal alerts one at a time by loading an additive scene whose AlertController reads its
 * settings from shared static state. showAlert packs the settings into a dictionary, appends it to
 * alertQueue and calls showAlertView. When no alert is pending in alertDict, showAlertView moves
 * the queue head there and loads the "AlertControl" scene. That scene's Start copies the pending
 * data, removes it from the queue, clears alertDict and calls showAlertView again, so the next
 * alert loads once this one has read its data, not once it closes. Clicks report to the delegate
 * and then destroy the alert's UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlertController : MonoBehaviour {

    /// <summary>
    /// Values passed as the button index to didSelectButton: Cancel for either cancel button,
    /// Confirm for the confirm button of the two-button layout.
    /// </summary>
    public static readonly int Cancel = 0;
    public static readonly int Confirm = 1;

    /// <summary>
    /// Alerts requested but not yet read by a loaded alert scene, oldest first; showAlert creates
    /// the list on first use.
    /// </summary>
    private static List<Dictionary<string, object>> alertQueue;


    /// <summary>
    /// The alert handed to the scene now loading. While it is non-null, showAlertView starts no
    /// other load, until Start clears it.
    /// </summary>
    private static Dictionary<string, object> alertDict;

    public GameObject _myUI;
    public GameObject _mainPanel;
    public GameObject _panOneButton;
    public GameObject _panTwoButton;
    public Canvas _myCanvas;
    public Text _txtTitle;
    public Text _txtHint;
    public Button _btnCancel1;
    public Text _txtCancel1;
    public Button _btnCancel2;
    public Text _txtCancel2;
    public Button _btnConfirm2;
    public Text _txtConfirm2;

    private string _myAlertName = string.Empty;
    private string _message = string.Empty;
    private string _title = string.Empty;
    private string _cancelName = string.Empty;
    private string _confirmName = string.Empty;

    private bool _isConnecting = false;
    private bool _isHiddenButton = false;
    private bool _manualDestory = false;

    private int _buttonCount = 1;

    /// <summary>
    /// Caller-supplied tag, copied from the queued data in Start.
    /// </summary>
    public string tag;

    /// <summary>
    /// Counter behind the unique "Alert-N" names, so the first alert is "Alert-0".
    /// </summary>
    private static int alertCounting = 0;

    private AlertControllerDelegate _delegate;

    /// <summary>
    /// Padding added to a label's preferred width, and the smallest width a button is given; see
    /// getButtonMinimumWidth.
    /// </summary>
    private float ajustButtonWidth = 70;
    private float ajustButtonMinimumWidth = 200;

    /// <summary>
    /// Returns the alert's name, which Start later gives to the alert's GameObject so getAlert can
    /// find it. Booleans are stored as "1"/"0" strings and read back by comparing with "1".
    /// </summary>
    public static string showAlert(AlertControllerDelegate _delegate, string tag, string title, string message, bool isConnection, bool isHiddenButton, string cancelButton, string confirmButton) {
        string alertName = "Alert-" + (alertCounting++);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("title", title);
        data.Add("tag", tag);
        data.Add("message", message);
        data.Add("alertName", alertName);
        data.Add("cancelName", cancelButton);
        data.Add("confirmName", confirmButton);
        data.Add("isConnection", isConnection ? "1" : "0");
        data.Add("isHiddenButton", isHiddenButton ? "1" : "0");
        data.Add("alertDelegate", _delegate);

        if (alertQueue == null) {
            alertQueue = new List<Dictionary<string, object>>();
        }

        alertQueue.Add(data);

        showAlertView();

        return alertName;
    }

    /// <summary>
    /// Finds the alert by GameObject name. Until that alert's Start has renamed its object, nothing
    /// carries the name and the lookup returns null.
    /// </summary>
    public static AlertController getAlert(string name) {

        if (GameObject.Find(name)) {
            return GameObject.Find(name).GetComponent<AlertController>();
        }

        return null;
    }

    private static void showAlertView() {

        // Returns early when nothing is queued or when a scene is already loading for alertDict;
        // in the second case that scene's Start calls back here after taking its data.
        if (alertQueue.Count == 0) {
            return;
        }

        if (alertDict != null) {
            return;
        }

        alertDict = alertQueue[0];
        // Additive, so the current scene stays loaded beneath the alert.
        SceneManager.LoadScene("AlertControl", LoadSceneMode.Additive);

    }

    public void setDelegate(AlertControllerDelegate _delegate) {
        this._delegate = _delegate;
    }

    /// <summary>
    /// The static alertDict must hold this alert's data when Start runs; showAlertView sets it just
    /// before loading the scene.
    /// </summary>
    void Start() {

        _btnCancel1.onClick.AddListener(() => {
            CancelButtonClicked();
        });

        _btnCancel2.onClick.AddListener(() => {
            CancelButtonClicked();
        });

        _btnConfirm2.onClick.AddListener(() => {
            ConfirmButtonClicked();
        });

        _myAlertName = alertDict["alertName"].ToString();
        gameObject.name = _myAlertName;
        tag = alertDict["tag"].ToString();
        _title = alertDict["title"].ToString();
        _message = alertDict["message"].ToString();
        _cancelName = alertDict["cancelName"].ToString();
        _confirmName = alertDict["confirmName"].ToString();
        _isConnecting = alertDict["isConnection"].ToString().Equals("1");
        _isHiddenButton = alertDict["isHiddenButton"].ToString().Equals("1");
        _delegate = alertDict["alertDelegate"] as AlertControllerDelegate;

        // Removing and clearing before calling showAlertView lets the next queued alert start
        // loading right away.
        alertQueue.Remove(alertDict);
        alertDict = null;

        showAlertView();

        setTitle(_title);
        setHint(_message);
        setIsConnection(_isConnecting);

        // Two buttons only when both labels are non-empty; otherwise a single button labelled with
        // the cancel name, even if that name is empty.
        if (_cancelName.Length > 0 && _confirmName.Length > 0) {
            setTwoButton(_cancelName, _confirmName);
        } else {
            setOneButton(_cancelName);
        }

        // Runs after the button setup because it activates the panel that matches _buttonCount.
        hiddenButton(_isHiddenButton);

    }

    /// <summary>
    /// For connecting alerts the hint shows the message followed by 0 to 5 dots, one more each
    /// whole second: at Time.time 7.4 the count is 7 % 6 = 1.
    /// </summary>
    void Update() {

        if (!_isConnecting) {
            return;
        }

        int time = (int)Time.time;
        _txtHint.text = _message + ".....".Substring(0, time % 6);

    }

    /// <summary>
    /// Each button width is the label's preferred width plus ajustButtonWidth, raised to at least
    /// ajustButtonMinimumWidth. A 100 wide label gives 170, raised to 200; a 180 wide label gives
    /// 250. Heights are kept.
    /// </summary>
    public void setTwoButton(string cancelName, string confirmName) {
        _buttonCount = 2;
        _cancelName = cancelName;
        _confirmName = confirmName;
        _txtConfirm2.text = confirmName;
        _txtCancel2.text = cancelName;

        _btnConfirm2.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(getButtonMinimumWidth(_txtConfirm2.preferredWidth + ajustButtonWidth), _btnConfirm2.gameObject.GetComponent<RectTransform>().sizeDelta.y);
        _btnCancel2.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(getButtonMinimumWidth(_txtCancel2.preferredWidth + ajustButtonWidth), _btnCancel2.gameObject.GetComponent<RectTransform>().sizeDelta.y);

    }
    public void setOneButton(string cancelName) {
        _buttonCount = 1;
        _cancelName = cancelName;
        _txtCancel1.text = cancelName;

        _btnCancel1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(getButtonMinimumWidth(_txtCancel1.preferredWidth + ajustButtonWidth), _btnCancel1.gameObject.GetComponent<RectTransform>().sizeDelta.y);
    }

    /// <summary>
    /// Clamps from below only; widths above the minimum are returned unchanged.
    /// </summary>
    public float getButtonMinimumWidth(float currentWidth) {
        return currentWidth < ajustButtonMinimumWidth ? ajustButtonMinimumWidth : currentWidth;
    }

    public void setTitle(string title) {
        _title = title;
        _txtTitle.text = title;
    }
    /// <summary>
    /// Resizes the main panel so its height is the hint's preferred height plus 388 (260 + 128); a
    /// 50 high hint gives 438.
    /// </summary>
    public void setHint(string hint) {
		_message = hint;
		_txtHint.text = hint;

        var rect = _mainPanel.GetComponent<RectTransform>();
        var size = rect.sizeDelta;
        size.y = _txtHint.preferredHeight + 260+128;
        rect.sizeDelta = size;
    }
    public void setIsConnection(bool isConnection) {
        _isConnecting = isConnection;
    }

    /// <summary>
    /// Hiding turns off both button panels. Showing turns on only the panel for the current
    /// _buttonCount, so this must follow setOneButton or setTwoButton.
    /// </summary>
    public void hiddenButton(bool hidden) {
        if (hidden) {
            _panOneButton.SetActive(false);
            _panTwoButton.SetActive(false);
        } else {
            _panOneButton.SetActive(_buttonCount == 1);
            _panTwoButton.SetActive(_buttonCount == 2);
        }
    }

    /// <summary>
    /// When set, the next click leaves the alert on screen and resets the flag, so it covers one
    /// click; the caller then closes the alert with hideUI.
    /// </summary>
    public void setManualDestory(bool isManualDestory) {
        _manualDestory = isManualDestory;
    }

    /// <summary>
    /// The delegate runs before the check, so it can call setManualDestory to keep this alert open.
    /// </summary>
    void ConfirmButtonClicked() {
        if (_delegate != null) {
            _delegate.didSelectButton(this, Confirm);
        }

		if (!_manualDestory) {
			hideUI();
		} else {
            _manualDestory = false;
        }
    }

    void CancelButtonClicked() {

        if (_delegate != null) {
            _delegate.didSelectButton(this, Cancel);
        }

		if (!_manualDestory) {
			hideUI();
		} else {
			_manualDestory = false;
		}
    }

    /// <summary>
    /// Destroys the _myUI object, not this component's own GameObject.
    /// </summary>
    public void hideUI() {
        Destroy(_myUI);
    }

}
