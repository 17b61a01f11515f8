/*
 * Shows a four-page tutorial image viewer. loadPage sets the page sprite, with a "_cn" variant for
 * Chinese text, and arranges the previous, next and finish buttons, while onNextButtonClicked
 * keeps pages within 1 to 4. Closing hides the panel, notifies onClickListener with 0 and stores a
 * PlayerPrefs key. showViewWithNonClose opens the viewer only when that key is absent and the
 * selected profile has no play time.
 */
using UnityEngine;
using UnityEngine.UI;

public class root_banner_info_controller : MonoBehaviour {

	public Image _imgContent;
	public Button _btnPrevious;
	public Button _btnNext;
	public Button _btnFinish;
	public Button _btnClose;
	public Button _btnBackground;
	public ButtonOnClickListener onClickListener;
	public Animator _animator;
	/// <summary>
	/// -1 means nothing is loaded yet, so the first loadPage(1) is never skipped.
	/// </summary>
	private int page = -1;
    private string AboutGameTag = "AboutGameTag";

	// Use this for initialization
	void Start () {

		_btnPrevious.onClick.AddListener(() => { onNextButtonClicked(false);});
		_btnNext.onClick.AddListener(() => { onNextButtonClicked(true);});
		_btnFinish.onClick.AddListener(() => { showView(false);});
		_btnClose.onClick.AddListener(() => { showView(false);});
		_btnBackground.onClick.AddListener(() => { showView(false);});
	}

    public void showViewWithNonClose()
    {
        if (PlayerPrefs.HasKey(AboutGameTag))
        {
            return;
        }

        if (Profile.selectedProfile.playTime > 0) {
            return;
        }

        // showView(true) re-enables close and background, so they are disabled after it, leaving
        // Finish on page 4 as the only exit.
        showView (true);
        _btnClose.gameObject.SetActive (false);
        _btnBackground.interactable = false;
    }
	
	public void showView(bool isShowView)
	{
		if (isShowView) 
		{
			_btnClose.gameObject.SetActive(true);
			_btnBackground.interactable = true;
			this.gameObject.SetActive (true);
			this.loadPage (1);
		} 
		else 
		{
            this.gameObject.SetActive (false);
            // Resets the animator's CanvasGroup alpha to 0 on every close.
            _animator.gameObject.GetComponent<CanvasGroup>().alpha = 0;

            if (onClickListener != null) {
                onClickListener.didButtonClicked(0);
            }

            // Any close marks the tutorial as seen, so showViewWithNonClose will not open it
            // again.
            UnityEngine.PlayerPrefs.SetString(AboutGameTag, "1");
            UnityEngine.PlayerPrefs.Save();
		}
	}

	public void loadPage(int index)
	{
		// page is not reset on close, so reopening while on page 1 keeps the current sprite and
		// button layout.
		if (page == index)
			return;

		page = index;
		string languageSuffix = string.Empty;
		if (Profile.selectedProfile.profileConfig.textLang == ProfileConfig.TextLanguage_China) {
			languageSuffix = "_cn";
		}
		// For example, index 2 with Chinese text loads
		// "Animation/banner_info/sprite/tutorial_2_cn".
		string file_path = "Animation/banner_info/sprite/tutorial_" + index + languageSuffix;
		_imgContent.sprite = Resources.Load<Sprite> (file_path);
		// Page 1 shows only next, pages 2 and 3 show previous and next, and page 4 shows previous
		// and finish.
		_btnPrevious.gameObject.SetActive (page > 1);
		_btnNext.gameObject.SetActive (page < 4);
		_btnFinish.gameObject.SetActive (page == 4);

		RectTransform rect_btnPrevious = _btnPrevious.GetComponent<RectTransform> ();
		RectTransform rect_btnNext = _btnNext.GetComponent<RectTransform> ();
		// On page 1, next is centred at x 0; otherwise previous sits at -175 and next at 175, both
		// using previous's y.
		if (page <= 1) {
			Vector2 pos_next = rect_btnNext.anchoredPosition;
			pos_next.x = 0;
			rect_btnNext.anchoredPosition = pos_next;
		} else {
			Vector2 pos_next = rect_btnPrevious.anchoredPosition;
			pos_next.x = -175;
			rect_btnPrevious.anchoredPosition = pos_next;
			pos_next.x = 175;
			rect_btnNext.anchoredPosition = pos_next;
		}
	}

	public void onNextButtonClicked(bool isNext)
	{
		// Clamps to 1..4. Next on page 4 gives 5, which is clamped to 4, and loadPage then returns
		// early.
		int index = page + (isNext ? 1 : -1);
		if (index < 1) 
		{
			index = 1;
		} 
		else if (index > 4) 
		{
			index = 4;
		}
		this.loadPage (index);
	}
}
