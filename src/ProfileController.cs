/*
 * Runs the profile-list screen. Start wires the buttons, makes itself the delegate of the
 * ProfileSettings panel and builds one cell per entry of Profile.profiles through reloadTable.
 * Every confirm or delete from the settings panel rebuilds that table. The chosen row lives in
 * AppConfig.userConfig.profileIndex and is saved on each tap. Adding past maxCreateProfile while
 * unregistered leads through an alert to registration, then optionally to downloading earlier
 * profiles. That download's progress alert is tracked by key in alertViewDownloadProfile and
 * finished either by the connection callbacks or by Update. Back, cross and tick all report the
 * index to the delegate and destroy the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ProfileController : MonoBehaviour, AlertControllerDelegate,ConnectionDelegate, ProfileSettingsDelegate, ProfileCellDelegate, RegisterControllerDelegate
{
    /// <summary>
    /// Alert tags; didSelectButton and Update compare alert.tag against these to decide what an
    /// answer means.
    /// </summary>
    public static readonly string ALERT_REGISTER_HINT = "RegisterationHint";
	public static readonly string ALERT_LOAD_PREVIOUS_PROFILE = "LoadPreviousProfile";

	public static readonly string ALERT_LOAD_PREVIOUS_PROFILEHistory = "LoadPreviousProfileHistory";

    public GameObject _myUI;

    public Button _btnBack;
    public Button _btnCross;
    public Text _lblTitle;

    public Button _btnAddProfile;
    public Button _btnEditProfile;
    public Button _btnTick;

    public GameObject _goScrollablePanel;
	public ScrollRect _scrollableRect;
    public GameObject _defaultCell;

    public List<GameObject> _cells;

    public ProfileSettings _profileSettingControl;

    private ProfileControlDelegate _delegate;

    /// <summary>
    /// Key of the progress alert for the earlier-profile download. It is non-empty only while that
    /// download is being followed, and reset to empty once the alert is turned into a completion
    /// message.
    /// </summary>
    private string alertViewDownloadProfile = string.Empty;
    /// <summary>
    /// Delay before a failed profile request is sent again.
    /// </summary>
    private static float waitForRetrySecond = 5f;

    /// <summary>
    /// Saving in the settings panel with its go-to-menu option leaves this screen exactly as the
    /// back button does.
    /// </summary>
    void ProfileSettingsDelegate.didProfileSettingSavedAndGoMenuAction ()
    {
        onBackButtonClicked();
    }

    public void setDelegate(ProfileControlDelegate _delegate)
    {
        this._delegate = _delegate;
    }

    // Use this for initialization
    void Start()
    {
        Device.logHistory("Profile_Editing");
        _cells = new List<GameObject>();
        
        _btnAddProfile.onClick.AddListener(delegate {
            this.onAddButtonClicked ();
        });
        _btnEditProfile.onClick.AddListener(delegate {
            onEditButtonClicked();
        });
        _btnBack.onClick.AddListener(delegate {
            onBackButtonClicked();
        });

        _btnCross.onClick.AddListener(delegate {
            onBackButtonClicked();
        });

        _btnTick.onClick.AddListener(delegate {
            onBackButtonClicked();
        });
        _lblTitle.text = TextLocalized.getText("STRING_User");

        _profileSettingControl.setDelegate(this);

        reloadTable();
    }

    /// <summary>
    /// Each frame while a download key is set, this waits until no profile still has
    /// isWaitDownloadHistory. It then turns the history-tagged alert into a one-button completion
    /// alert and clears the key so this runs once. If the alert is missing or has another tag, the
    /// key stays and the check repeats next frame.
    /// </summary>
    void Update(){
		if (alertViewDownloadProfile != null && alertViewDownloadProfile.Length > 0) {
			foreach(Profile p in Profile.profiles){
				if(p.isWaitDownloadHistory){
					return;
				}
			}
			AlertController alert = AlertController.getAlert(alertViewDownloadProfile);
			if(alert != null && alert.tag == ALERT_LOAD_PREVIOUS_PROFILEHistory){
				alert.setHint(TextLocalized.getText("STRING_Profile_Complete_Hint"));
				alert.setOneButton(TextLocalized.getText("STRING_Profile_Complete"));
				alert.hiddenButton(false);
				alert.setIsConnection(false);
				alert.setDelegate(this);
				alertViewDownloadProfile = string.Empty;
			}
		}
	}

    public void destroyMe()
    {
        Object.Destroy(_myUI);
    }

    /// <summary>
    /// IndexOf gives a cell's list position, which matches its profile index because reloadTable
    /// adds cells in profile order. The enable flag is true only with exactly one profile, keeping
    /// that single row clickable so didSelectProfile can open its editor.
    /// </summary>
    void selectProfileIndex(int index)
    {
        foreach (GameObject cell in _cells)
        {
            int cellIndex = _cells.IndexOf(cell);
            ProfileCell profileCell = cell.GetComponent<ProfileCell>();
            profileCell.setSelected(cellIndex == index,Profile.count == 1);
        }
    }

    /// <summary>
    /// Rebuilds every cell from scratch. The content height is 100 per profile and cells are placed
    /// top-down from +height/2 in steps of 100. Example with 3 profiles: height 300, cells at y
    /// 150, 50 and -50.
    /// </summary>
    void reloadTable()
    {
        foreach (GameObject cell in _cells)
        {
            Object.Destroy(cell);
        }
        _cells.Clear();


        float cellHeight = 100;

        float totalHeight = 0;

        for (int i = 0; i < Profile.profiles.Count; i ++){
            totalHeight += cellHeight;
        }

        RectTransform tableSize = _goScrollablePanel.GetComponent<RectTransform>();
        Vector2 delta = tableSize.sizeDelta;
        delta.y = totalHeight;
        tableSize.sizeDelta = delta;

        //found first top position
        float firstPositionY = totalHeight / 2.0f;

        for (int i = 0; i < Profile.profiles.Count; i++)
        {
            Profile profile = Profile.profiles[i];

            GameObject cell = Object.Instantiate(_defaultCell);
            RectTransform cellRect = cell.GetComponent<RectTransform>();
            cellRect.SetParent(_goScrollablePanel.transform);
            cellRect.localScale = Vector3.one;
            cellRect.anchoredPosition = new Vector3(0, firstPositionY, 0);
            cellRect.sizeDelta = new Vector2(0, cellRect.sizeDelta.y);

            cell.name = i+"";

            ProfileCell profileCell = cell.GetComponent<ProfileCell>();
            profileCell.setDelegate(this);
            profileCell.setProfileName(profile.profileName);
            profileCell.setIndex(i);
            _cells.Add(cell);

            firstPositionY -= cellHeight;
        }
        // With no saved selection (negative index), no row is highlighted and the list is not
        // scrolled.
        if (AppConfig.userConfig.profileIndex >= 0)
        {
            selectProfileIndex(AppConfig.userConfig.profileIndex);

            // Scrolls so the selected row sits about 250 above the top of a 500-high window,
            // clamped to [-half, half-500]. Example with 10 profiles (total 1000, half 500): index
            // 5 at y 0 gives leftTop -250, which is kept. Index 0 at y 500 gives -750, clamped to
            // -500. Index 9 at y -400 gives 150, clamped to 0.
            if(totalHeight > 500){
				float halfList = totalHeight * 0.5f;

                float now = -_cells[AppConfig.userConfig.profileIndex].GetComponent<RectTransform>().anchoredPosition.y;
				float leftTop = now - 250f;

				if(leftTop < -halfList){
					now = -halfList;
				} else if(leftTop >= halfList - 500){
					now = halfList - 500;
				} else {
					now = leftTop;
				}
                

                Vector2 delta1 = tableSize.anchoredPosition;
				delta1.y = now;
                tableSize.anchoredPosition = delta1;
            }
            // Scrolling is switched on only when the content is taller than the scroll view's
            // size.
            Vector2 rect = ETMethod.getNatSize(_scrollableRect.gameObject.GetComponent<RectTransform>());
            _scrollableRect.enabled = rect.y < totalHeight;
		}
        
        
        RectTransform editRect = _btnEditProfile.GetComponent<RectTransform>();
        RectTransform addRect = _btnAddProfile.GetComponent<RectTransform>();
        RectTransform tickRect = _btnTick.GetComponent<RectTransform>();
        // Lays out the bottom buttons. With zero or one profile, edit is hidden and add and tick
        // sit at ±75. A single temporary profile also disables add. With more profiles the three
        // buttons sit at -150, 0 and 150, with edit taking add's y.
        if (Profile.count <= 1)
        {
            addRect.anchoredPosition = new Vector2(-75, addRect.anchoredPosition.y);
            tickRect.anchoredPosition = new Vector2(75, tickRect.anchoredPosition.y);
            editRect.gameObject.SetActive(false);
            if (Profile.count == 1)
            {
                Profile profile = Profile.profiles[0];
                _btnAddProfile.interactable = !profile.isTempProfile;
            }
        }
        else
        {
            editRect.anchoredPosition = new Vector2(-150, addRect.anchoredPosition.y);
            addRect.anchoredPosition = new Vector2(0, addRect.anchoredPosition.y);
            tickRect.anchoredPosition = new Vector2(150, tickRect.anchoredPosition.y);
            editRect.gameObject.SetActive(true);
            _btnAddProfile.interactable = true;
        }
    }

    /// <summary>
    /// Opens the editor on the currently selected profile.
    /// </summary>
    void onEditButtonClicked()
    {
        _profileSettingControl.editProfile(Profile.profiles[AppConfig.userConfig.profileIndex], AppConfig.userConfig.profileIndex);
    }

    /// <summary>
    /// The delegate is told the index before the UI is destroyed.
    /// </summary>
    void onBackButtonClicked()
    {
        if (_delegate != null)
        {
            _delegate.didSelectedProfile(AppConfig.userConfig.profileIndex);
        }
        destroyMe();
    }

    /// <summary>
    /// With an empty list, the new profile starts from default settings. When registered or under
    /// maxCreateProfile, it copies the last profile's settings. Otherwise the registration alert is
    /// shown. Example: maxCreateProfile 3, three profiles, unregistered gives the alert.
    /// </summary>
    void onAddButtonClicked()
    {
        int profileSize = Profile.profiles.Count;
        if (profileSize == 0)
        {
            _profileSettingControl.createNewProfile(null);
        }
        else if (AppConfig.userConfig.hasRegistered || profileSize < AppConfig.userConfig.maxCreateProfile)
        {
            _profileSettingControl.createNewProfile(Profile.profiles[profileSize - 1]);
        }
        else
        {
            AlertController.showAlert(this, ALERT_REGISTER_HINT, TextLocalized.getText("STRING_Must_Register_Hint"), TextLocalized.getText("STRING_Must_Register_To_Create_More_Profile"), false,false, TextLocalized.getText("STRING_Must_Register_Cancel"), TextLocalized.getText("STRING_Must_Register_Confirm"));
        }
    }

    /// <summary>
    /// The index is saved on every tap. With exactly one profile, tapping its row goes straight
    /// into editing it.
    /// </summary>
    public void didSelectProfile(int index)
    {
        AppConfig.userConfig.profileIndex = index;
        if (AppConfig.userConfig.profileIndex >= 0)
        {
            selectProfileIndex(AppConfig.userConfig.profileIndex);
        }
        AppConfig.saveData();

        if (Profile.count == 1)
        {
            _profileSettingControl.editProfile(Profile.profiles[AppConfig.userConfig.profileIndex], AppConfig.userConfig.profileIndex);
        }
    }

    /// <summary>
    /// Keeps the selection in range after removal. Example: 3 profiles with index 2, delete one,
    /// and the index becomes 1. Emptying the list makes it -1, which reloadTable treats as no
    /// selection.
    /// </summary>
    public void didProfileSettingDelete(Profile profile)
    {
        Profile.removeProfile(profile);

        if (AppConfig.userConfig.profileIndex >= Profile.profiles.Count)
        {
            AppConfig.userConfig.profileIndex = Profile.profiles.Count - 1;
        }
        reloadTable();
    }

    /// <summary>
    /// Cancelling in the settings panel closes this whole screen only when a single profile exists.
    /// </summary>
    public void didProfileSettingCancel(Profile profile)
    {
        if (Profile.count == 1)
        {
            destroyMe();
        }
    }

    /// <summary>
    /// A profile not yet in the list becomes selected by taking the count before adding as the
    /// index. An edited existing profile keeps the current index.
    /// </summary>
    public void didProfileSettingConfirm(Profile profile)
    {
        if (!Profile.profiles.Contains(profile))
        {
            AppConfig.userConfig.profileIndex = Profile.profiles.Count;
        }

        Profile.addProfile(profile);
        Profile.save();
        reloadTable();
    }

    /// <summary>
    /// For the register hint, confirm starts the registration screen. For the previous-profile
    /// question, confirm starts the download and keeps the returned alert key. For the
    /// history-complete alert, any button rebuilds the table so downloaded profiles appear.
    /// </summary>
    public void didSelectButton(AlertController alert, int index)
    {
        if (alert.tag == ALERT_REGISTER_HINT)
        {
            if (index == AlertController.Confirm)
            {
                StartCoroutine(ControllerLoader.loadRegisterationController(this));
            }
        }
        else if (alert.tag == ALERT_LOAD_PREVIOUS_PROFILE)
        {
			if (index == AlertController.Confirm) {
				alertViewDownloadProfile = Profile.loadPreviousProfile(this,string.Empty);
			}
        }
		else if (alert.tag == ALERT_LOAD_PREVIOUS_PROFILEHistory)
		{
			reloadTable();
		}
    }

    /// <summary>
    /// Runs only if registration succeeded. If earlier profiles exist, the flag is cleared and
    /// saved before asking, so the question is asked once. Otherwise the add is retried, which now
    /// passes the hasRegistered check.
    /// </summary>
    public void didRegisterControllerClosed(bool isShowNewProfile)
    {
        if (AppConfig.userConfig.hasRegistered)
        {
            if (AppConfig.userConfig.hasPreviousProfile)
            {
                AppConfig.userConfig.hasPreviousProfile = false;
                AppConfig.saveData();
                AlertController.showAlert(this, ALERT_LOAD_PREVIOUS_PROFILE, TextLocalized.getText("STRING_Must_Register_Hint"), TextLocalized.getText("STRING_Must_Register_Has_Previous_Profile"), false, false,TextLocalized.getText("STRING_Must_Register_Cancel"),TextLocalized.getText("STRING_Must_Register_Async"));
            }
            else
            {
                onAddButtonClicked();
            }
        }
    }

    public void didConnectionSuccess(int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
    {
        Dictionary<string, object> rObject = result["result"] as Dictionary<string, object>;
        int code = int.Parse(rObject["code"].ToString());
        // Only REQUEST_GET_PROFILE is handled; the rest are ignored. Assumes the response always
        // carries "result" and "code".
        if (requestCode == Profile.REQUEST_GET_PROFILE && code == 0) {
            // hasData arrives as a value whose text must be exactly "1".
            bool hasData = rObject["hasData"].ToString().Equals("1");
            if (hasData) {
                List<object> profileData = (List<object>) rObject["profileData"];

                if( profileData != null) {
                    // When profiles were added, the progress alert is re-tagged for the history
                    // download and the history request starts. Update finishes that alert once no
                    // profile waits for history.
                    bool profileAdded = Profile.addPreviousProfile(profileData);
                    if(profileAdded){
                        AppConfig.userConfig.hasPreviousProfile = false;
                        AlertController alert = AlertController.getAlert(alertViewDownloadProfile);
                        alert.setHint(TextLocalized.getText("STRING_Profile_Downloading_ProfileHistory"));
                        alert.tag = ALERT_LOAD_PREVIOUS_PROFILEHistory;
                        Profile.loadPreviousProfilesHistory();
                    }
                }
            }
        } 
        if (requestCode == Profile.REQUEST_GET_PROFILE) {
            // Without earlier profiles to load, or on an error code, the progress alert ends here.
            AlertController pending = AlertController.getAlert(alertViewDownloadProfile);
            // The tag check skips an alert just re-tagged for history, leaving it to Update.
            if (pending != null && pending.tag != ALERT_LOAD_PREVIOUS_PROFILEHistory) {
                // Code 0 reports completion; any other code reports a connection failure on the
                // same alert.
                pending.setHint(TextLocalized.getText(code == 0 ? "STRING_Profile_Complete_Hint" : "STRING_Register_ConnectFail"));
                pending.setOneButton(TextLocalized.getText("STRING_Profile_Complete"));
                pending.hiddenButton(false);
                pending.setIsConnection(false);
                alertViewDownloadProfile = string.Empty;
            }
        }
    }

    public void didConnectionFail(int requestCode, Dictionary<string, string> header)
    {
        if (requestCode == Profile.REQUEST_GET_PROFILE)
		{
			// Any failure of the profile request retries it after a wait, reusing the same alert.
			StartCoroutine(retryPreviousProfile(waitForRetrySecond));
		}
    }

    /// <summary>
    /// After the wait, the existing alert key is passed back so the same alert is reused, and the
    /// returned key replaces the stored one.
    /// </summary>
    private IEnumerator retryPreviousProfile(float second)
    {
        yield return new WaitForSeconds(second);
        alertViewDownloadProfile = Profile.loadPreviousProfile(this,alertViewDownloadProfile);
    }

    public void didConnectionUpdate(float progress)
    {
        // nothing
    }
}
