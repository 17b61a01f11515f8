/*
 * A single row in the profile list. It shows a profile name on a button and remembers its list
 * position. When clicked, it reports that position to its delegate. It swaps its background sprite
 * and the button's enabled state to show whether it is the selected row.
 */
using UnityEngine;

public class ProfileCell : MonoBehaviour
{
    private ProfileCellDelegate _delegate;

    public ProfileController _profileController;
    public UnityEngine.UI.Button _btnProfileName;
    public UnityEngine.UI.Image _imgProfileBG;

    private int _index;

    public void setDelegate(ProfileCellDelegate _delegate)
    {
        this._delegate = _delegate;
    }

    public void setProfileName(string name)
    {
        ETMethod.setButtonText(_btnProfileName, name);
    }

    public void setIndex(int index)
    {
        _index = index;
    }

    // Use this for initialization
    void Start()
    {
        _btnProfileName.onClick.AddListener(delegate {
            didSelectedProfileClicked(); });
    }

    /// <summary>
    /// A click with no delegate set does nothing; the index sent is whatever setIndex last stored.
    /// </summary>
    private void didSelectedProfileClicked()
    {
        if (_delegate != null)
        {
            _delegate.didSelectProfile(_index);
        }
    }

    public void setSelected(bool isSelect)
    {
        setSelected(isSelect,false);
    }

    /// <summary>
    /// A selected row's button is enabled only when isEnable is true, so it normally cannot be
    /// re-clicked. Unselected rows are always clickable.
    /// </summary>
    public void setSelected(bool isSelect, bool isEnable)
    {
        if (isSelect)
        {
            _imgProfileBG.sprite = Resources.Load<Sprite>("Data/ProfileSetting/WhiteCircleButton78H");
            if (isEnable)
            {
                _btnProfileName.enabled = true;
            } else
            {
                _btnProfileName.enabled = false;
            }
        }
        else
        {
             _imgProfileBG.sprite = Resources.Load<Sprite>("Data/ProfileSetting/WhiteCircleButton101H");
            _btnProfileName.enabled = true;

        }
    }
}
