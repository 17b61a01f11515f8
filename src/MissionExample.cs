/*
 * Shows one book as a tappable tile. setContent stores the BookInfo and fills the title and
 * mini-map image, the set methods toggle the lock, completion and coming-soon overlays, and a tap
 * hands the stored BookInfo to the delegate. setDelegate and setContent must run before any click,
 * since both click handlers read the stored values.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionExample : MonoBehaviour
{
    private BookInfo _mInfo;

    public Button _btnSelf;

    public Text _txtTitle;

    public Image _imgContent;

    public GameObject _imgComplete;

    public Image _imgLockImage;
    public Image _imgComingSoon;
    public Image _imgPreparing;
    public void setDelegate(MissionExampleDelegate _delegate)
    {
        this._delegate = _delegate;
    }

    MissionExampleDelegate _delegate;

	void Start()
    {
		_btnSelf.onClick.AddListener(delegate() {
			didSelfClicked ();
		});


        // The completion overlay is a button of its own; it opens the book into the
        // MissionSelection scene instead of going through the delegate.
        _imgComplete.GetComponent<Button>().onClick.AddListener(
            delegate() {
                StoryBook.loadScene(_mInfo.bookID,"MissionSelection", true);
            }
        );
    }

    public void setContent(BookInfo info)
    {
        _mInfo = info;
        loadContent();
    }

    public void loadContent()
    {
        _txtTitle.text = _mInfo.bookName;
        _imgContent.sprite = _mInfo.getBookMiniMapSprite();
    }

	public void setIsComplete(bool isComplete) 
	{		
		_imgComplete.SetActive (isComplete);
	}

    public void setMissionIsPurchaseLocked(bool isLocked)
    {
        _imgLockImage.gameObject.SetActive(isLocked);
    }

    public void setMissionIsLevelLocked(bool isLocked)
    {
    }

    public void setMissionIsComingSoon(bool isComingSoon, string title)
    {
        // Both states dim the content image to half brightness; title is not used, and the flag
        // only picks which of the two overlays shows.
        this._imgContent.color = new Color(0.5f, 0.5f, 0.5f);
        this._imgComingSoon.gameObject.SetActive(isComingSoon);
        this._imgPreparing.gameObject.SetActive(!isComingSoon);
    }

    private void didSelfClicked() {
        this._delegate.didMissionExampleSelected(this._mInfo);
    }
}
