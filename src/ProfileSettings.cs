/*
 * Editing panel for one profile: a name field plus eight button-selection groups, each mapped to
 * one ProfileConfig field. The list screen opens it through createNewProfile or editProfile, which
 * fill the groups and show the UI. Start also opens it by itself when there are no profiles or
 * only a single temporary one. Confirm cuts the name, copies the selections into the edited or a
 * new Profile and hands it to the delegate. Delete and cancel go through confirmation alerts
 * routed by tag in didSelectButton. isEdit records whether any group changed since the panel
 * opened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;


public class ProfileSettings : MonoBehaviour, AlertControllerDelegate, ETButtonSelectionGroupDelegate
{
	/// <summary>
	/// When set, a successful confirm also asks the delegate to leave for the menu.
	/// </summary>
	public static bool SaveAndGoMenu = false;
	private ProfileSettingsDelegate _delegate;

	public GameObject _myUI;
    
	public Button _btnCross;
	public Text _txtTitle;
	public InputField _tfName;
	public Text _txtPlaceHolder;

    public Text _txtSettingTextLang;
    public ETButtonSelectionGroup _groupTextLang;

    public Text _txtSettingSpeakLang;
    public Button _btnHK;
    public Button _btnCN;
    public ETButtonSelectionGroup _groupSpeakLang;

    public Text _txtDualLang;
    public Button _btnDualOpen;
    public Button _btnDualClose;
    public ETButtonSelectionGroup _groupDualLang;

    public Text _txtAutoDraw;
    public Button _btnAutoDrawOpen;
    public Button _btnAutoDrawClose;
    public ETButtonSelectionGroup _groupAutoDraw;

    public Text _txtTranning;
    public Button _btnTranningOpen;
    public Button _btnTranningClose;
    public ETButtonSelectionGroup _groupTranning;

    public Text _txtBorder;    
    public Button _btn8Path;
    public Button _btn9Path;
    public Button _btnNoPath;
    public ETButtonSelectionGroup _groupPath;

    public Text _txtDrawSpeed;
    public Button _btnDrawSpeedSlow;
    public Button _btnDrawSpeedNormal;
    public Button _btnDrawSpeedFast;
	public GameObject _gmDrawSpeedDim;
    public ETButtonSelectionGroup _groupDrawSpeed;

    public Text _txtWriteSide;
    public Button _btnWriteSideLeft;
    public Button _btnWriteSideRight;
	public GameObject _gmWriteSideDim;
    public ETButtonSelectionGroup _groupWriteSide;



	public Button _btnDelete;
	public Button _btnCancel;
	public Button _btnConfirm;

	private Profile _editingProfile;
	private bool isEdit;

	/// <summary>
	/// Tags that let didSelectButton tell the delete confirmation from the cancel confirmation.
	/// </summary>
	private string AlertTag_Comfirm_Delete = "AlertTag_Comfirm_Delete";
	private string AlertTag_Comfirm_Cancel = "AlertTag_Comfirm_Cancel";

	/// <summary>
	/// Bounds and padding for the name field's width, used in Update.
	/// </summary>
	float inputFieldMinWidth = 450;
	float inputFieldMaxnWidth = 1330;
	float inputFieldSpaceWidth = 60;

    public void setDelegate(ProfileSettingsDelegate _delegate)
    {
        this._delegate = _delegate;
    }

	// Use this for initialization
	void Start()
    {
        Device.logHistory("Profile_Setting");
		_btnDelete.onClick.AddListener (delegate {onDeleteButtonClicked(); } );
		_btnCancel.onClick.AddListener (delegate {onCancelButtonClicked(); } );
		_btnCross.onClick.AddListener (delegate {onCancelButtonClicked(); } );
		_btnConfirm.onClick.AddListener (delegate {onConfirmButtonClicked(); } );

        _groupTextLang.setDelegate(this);
        _groupAutoDraw.setDelegate(this);
        _groupDualLang.setDelegate(this);
        _groupPath.setDelegate(this);
        _groupSpeakLang.setDelegate(this);
        _groupTranning.setDelegate(this);
        _groupDrawSpeed.setDelegate(this);
        _groupWriteSide.setDelegate(this);

		showUI (false);

		if (Profile.profiles.Count == 0) {
			createNewProfile(null);
		} else if(Profile.profiles.Count == 1 && Profile.profiles[0].isTempProfile) {
			editProfile(Profile.profiles[0],0);
		}
	}

	void Update()
    {
		// Width is the text's preferred width plus 60, clamped to 450–1330. Example: text 200 wide
		// gives 260, raised to 450; text 1000 wide gives 1060, kept.
		float width = _tfName.textComponent.preferredWidth + inputFieldSpaceWidth;
		if(width < inputFieldMinWidth) {
			width = inputFieldMinWidth;
		} else if(width > inputFieldMaxnWidth) {
			width = inputFieldMaxnWidth;
		}
		RectTransform inputSize = _tfName.GetComponent<RectTransform>();
		inputSize.sizeDelta = new Vector2(width, inputSize.sizeDelta.y);
	}

	public void onDeleteButtonClicked()
    {
		// With nothing being edited and no group changed, delete just closes the panel. A new
		// profile with changed groups still gets the alert, but confirming then only closes, since
		// there is no profile to delete.
		if (!isEdit && _editingProfile == null) {
			showUI(false);
			return;
		}

		string profileName = _editingProfile == null?TextLocalized.getText("Profile_New_User"):_editingProfile.profileName;
		string head = TextLocalized.getText ("STRING_ProfileSetting_Message_Delete");
		string msg = string.Format(head,profileName);
		
		AlertController.showAlert(this, AlertTag_Comfirm_Delete, TextLocalized.getText("STRING_ProfileSetting_Hint"),msg, 
		                          false, false,TextLocalized.getText("STRING_ProfileSetting_Cancel"), TextLocalized.getText("STRING_ProfileSetting_Delete"));
	}

	public void onCancelButtonClicked() {
		// For an existing profile, a changed name or any group change counts as modified. For a
		// new profile, only a non-empty name counts. Unmodified panels close without an alert and
		// without telling the delegate.
		bool hasModified = isEdit;

		if (_editingProfile != null) {
			hasModified = !_editingProfile.profileName.Equals(_tfName.text) || (isEdit);
		} else {
			hasModified = _tfName.text.Length > 0;
		}

		if (!hasModified) {
			showUI(false);
			return;
		}
		
		string profileName = _editingProfile == null?TextLocalized.getText("Profile_New_User"):_editingProfile.profileName;
		string head = TextLocalized.getText ("STRING_ProfileSetting_Message_Cancel");
		string msg = string.Format(head,profileName);
		
		AlertController.showAlert(this, AlertTag_Comfirm_Cancel, TextLocalized.getText("STRING_ProfileSetting_Hint"),msg, 
		                          false, false,TextLocalized.getText("STRING_ProfileSetting_Cancel"), TextLocalized.getText("STRING_ProfileSetting_Confirm"));
	}

	public void onConfirmButtonClicked() {
		string nameString = _tfName.text;
		nameString = nameString.Trim ();

		// Characters above code 255 count 2 and the rest count 1. The loop stops at the character
		// that pushes the count past 16, and the Substring excludes that character. Example: nine
		// wide characters reach 16 after eight, the ninth makes 18, so eight are kept. Seventeen
		// ASCII characters keep 16.
		int length = 0;

		int i = 0;
		for (; i < nameString.Length; i ++)
		{
			string sub = nameString.Substring(i,1);
			Char character = Char.Parse(sub);

			int charCode = character;
			AppConsloe.log ("InputString("+sub+"):"+charCode, false);
			if (charCode > 255) {
				length += 2;
			} else {
				length += 1;
			}
			if (length > 16) {
				break;
			}
		}

		// The cut is applied to the trimmed name.
		nameString = nameString.Substring (0, i);

	   // A name that is empty after trimming gets an information alert. Its tag matches neither
	   // branch of didSelectButton.
	   if (nameString.Length > 0) {
			// With no profile being edited, as after createNewProfile, a fresh Profile is built
			// here.
			if (_editingProfile == null) {
				_editingProfile = new Profile();
			}
			_editingProfile.profileName = nameString;
			_editingProfile.profileConfig.textLang = _groupTextLang.getIndexSelected();
			_editingProfile.profileConfig.speakLang = _groupSpeakLang.getIndexSelected();
            _editingProfile.profileConfig.dualLang = _groupDualLang.getIndexSelected();
            _editingProfile.profileConfig.tranning = _groupTranning.getIndexSelected();
            _editingProfile.profileConfig.autoDraw = _groupAutoDraw.getIndexSelected();
            _editingProfile.profileConfig.border = _groupPath.getIndexSelected();
            _editingProfile.profileConfig.drawSpeed = _groupDrawSpeed.getIndexSelected();
            _editingProfile.profileConfig.writeSide = _groupWriteSide.getIndexSelected();

            // The delegate must be called before showUI(false), because showUI clears
            // _editingProfile.
            _delegate.didProfileSettingConfirm(_editingProfile);
            showUI(false);

			if(SaveAndGoMenu) {
				_delegate.didProfileSettingSavedAndGoMenuAction();
			}
        } else {
            AlertController.showAlert(this, "ABC",TextLocalized.getText("STRING_ProfileSetting_Hint"), TextLocalized.getText("STRING_ProfileSetting_Message_UnknownName"),
                                      false, false, TextLocalized.getText("STRING_ProfileSetting_Confirm"), string.Empty);
		}
	}

	public void didSelectButton(AlertController alert, int index)
	{
		// The delete branch tells the delegate only when an existing profile is open. The cancel
		// branch does the same, and either way the panel closes on confirm.
		if (alert.tag.Equals(AlertTag_Comfirm_Delete)) {
			if (index == AlertController.Confirm)
			{
				if (_editingProfile != null)
				{
					_delegate.didProfileSettingDelete(_editingProfile);
				}
				showUI(false);
			}
		}
		else if (alert.tag.Equals(AlertTag_Comfirm_Cancel)){
			if (index == AlertController.Confirm)
			{
				if (_editingProfile != null)
				{
					_delegate.didProfileSettingCancel(_editingProfile);
				}
				showUI(false);
			}
		}
	}

    /// <summary>
    /// Shows the panel, which clears _editingProfile so confirm builds a new Profile. Delete is
    /// disabled. Settings come from defaults or are copied from refProfileInfo; its name is not
    /// copied and the field starts empty and focused.
    /// </summary>
    public void createNewProfile(Profile refProfileInfo)
    {
		showUI (true);
        _btnDelete.interactable = false;
        _btnDelete.GetComponentInChildren<Text>().color = _btnDelete.colors.disabledColor;
		if (refProfileInfo == null) {
			_groupTextLang.setIndexSelected (ProfileConfig.TextLanguage_HongKong);
			_groupSpeakLang.setIndexSelected (ProfileConfig.SpeakLanguage_Cantonese);
            _groupDualLang.setIndexSelected(ProfileConfig.DaulLanguage_Open);
            _groupTranning.setIndexSelected(ProfileConfig.Tranning_Open);
			_groupAutoDraw.setIndexSelected(ProfileConfig.AutoDraw_Open);
            _groupPath.setIndexSelected(ProfileConfig.Border_8Path);
            // New profiles start from the same defaults as a new ProfileConfig.
            _groupDrawSpeed.setIndexSelected(ProfileConfig.DrawSpeed_Normal);
            _groupWriteSide.setIndexSelected(ProfileConfig.Write_Side_Right);
        } else {
			_groupTextLang.setIndexSelected (refProfileInfo.profileConfig.textLang);
			_groupSpeakLang.setIndexSelected (refProfileInfo.profileConfig.speakLang);
            _groupDualLang.setIndexSelected(refProfileInfo.profileConfig.dualLang);
            _groupTranning.setIndexSelected(refProfileInfo.profileConfig.tranning);
            _groupAutoDraw.setIndexSelected(refProfileInfo.profileConfig.autoDraw);
            _groupPath.setIndexSelected(refProfileInfo.profileConfig.border);
            _groupDrawSpeed.setIndexSelected(refProfileInfo.profileConfig.drawSpeed);
            _groupWriteSide.setIndexSelected(refProfileInfo.profileConfig.writeSide);
        }

		// Draw speed is dimmed while auto-draw is closed, and write side is dimmed while training
		// is closed.
		_gmDrawSpeedDim.SetActive(_groupAutoDraw.getIndexSelected() == ProfileConfig.AutoDraw_Close);

		_gmWriteSideDim.SetActive(_groupTranning.getIndexSelected() == ProfileConfig.Tranning_Close);

		_tfName.text = string.Empty;
		// Reset after the groups are filled, so any change reported while filling them does not
		// count as an edit.
		isEdit = false;

		_tfName.Select ();
		_tfName.ActivateInputField ();
	}

    /// <summary>
    /// Delete is allowed only when more than one profile exists. A temporary profile's name is not
    /// shown; the field is cleared and focused instead.
    /// </summary>
    public void editProfile(Profile editProfile, int profileIndex)
    {
		showUI (true);
        _btnDelete.interactable = Profile.profiles.Count > 1;
        if (!_btnDelete.interactable)
        {
            _btnDelete.GetComponentInChildren<Text>().color = _btnDelete.colors.disabledColor;
        } else
        {
            _btnDelete.GetComponentInChildren<Text>().color = Color.white;
        }

		_groupTextLang.setIndexSelected (editProfile.profileConfig.textLang);
		_groupSpeakLang.setIndexSelected (editProfile.profileConfig.speakLang);
        _groupDualLang.setIndexSelected(editProfile.profileConfig.dualLang);
        _groupTranning.setIndexSelected(editProfile.profileConfig.tranning);
		_groupAutoDraw.setIndexSelected (editProfile.profileConfig.autoDraw);
        _groupPath.setIndexSelected(editProfile.profileConfig.border);
        _groupDrawSpeed.setIndexSelected(editProfile.profileConfig.drawSpeed);
		_groupWriteSide.setIndexSelected (editProfile.profileConfig.writeSide);
		
		if(!editProfile.isTempProfile){
			_tfName.text = editProfile.profileName;
		} else {
			_tfName.text = string.Empty;
			_tfName.Select();
			_tfName.ActivateInputField();
		}

		_gmDrawSpeedDim.SetActive(_groupAutoDraw.getIndexSelected() == ProfileConfig.AutoDraw_Close);

		_gmWriteSideDim.SetActive(_groupTranning.getIndexSelected() == ProfileConfig.Tranning_Close);

		// Must follow showUI(true), which sets _editingProfile to null; assigning it earlier would
		// lose the profile being edited.
		_editingProfile = editProfile;
		isEdit = false;
    }

    /// <summary>
    /// Enabling focuses the name field. Both showing and hiding clear _editingProfile, so callers
    /// set it afterwards.
    /// </summary>
    public void showUI(bool enable)
    {
		if (enable) {
			EventSystem.current.SetSelectedGameObject (_tfName.gameObject);
			_tfName.Select();
			_tfName.OnPointerClick(new PointerEventData(EventSystem.current));
		}
		_editingProfile = null;
		_myUI.SetActive (enable);
    }

    /// <summary>
    /// Any group change marks the panel as edited and refreshes the dim overlays.
    /// </summary>
    public void didButtonSelectionGroupChange(int index)
    {
        isEdit = true;

		_gmDrawSpeedDim.SetActive(_groupAutoDraw.getIndexSelected() == ProfileConfig.AutoDraw_Close);

		_gmWriteSideDim.SetActive(_groupTranning.getIndexSelected() == ProfileConfig.Tranning_Close);
    }
}
