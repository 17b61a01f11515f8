/*
 * Shows a book's stories as horizontally paged cells in a scroll view, reads each page aloud once
 * it stops moving, and lets the reader step back, go forward or finish. loadScene stores the
 * mission and the view to return to in static fields before the scene loads. Start then looks up
 * the book, sets up the navigation bar and buttons, and calls readStory, which builds one entry
 * per story and passes the list to loadCellWithString to create the cells. Update does nothing
 * until the loading manager reports that its ending animation has finished. After that, it slides
 * the content toward the current page and starts the reading when movement stops, and a finished
 * reading tagged "StoryBookCall" brings the buttons back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryBook : MonoBehaviour, LoadingManagerDelegate,NavigationBarDelegate,StoryBookCellDelegate
{
	/// <summary>
	/// Stays false until didEndingAnimationFinished runs; until then Update skips all paging and
	/// reading.
	/// </summary>
	bool isLoaded = false;
	/// <summary>
	/// Names the scene loaded on exit and also chooses the navigation bar label; loadScene sets it
	/// before this scene starts.
	/// </summary>
	public static string ComeFromView;
	/// <summary>
	/// The key that Start passes to getBook; like ComeFromView, it must be set before the scene
	/// loads.
	/// </summary>
	public static string MissionID;

	public Canvas _canvas;
    public NavigationBar _navigationBar;
    public GameObject _contentPanel;

    public Button _btnNext;
    public Button _btnBack;
	public Button _btnFinish;
    public GameObject _cellContent;
    private List<GameObject> _cellContentList;

    /// <summary>
    /// Set when a page should be read aloud; Update clears it and starts the reading once paging
    /// has stopped.
    /// </summary>
    bool isWaittingForRead = false;
    BookInfo _bookInfo;
	/// <summary>
	/// Number of story cells built by readStory; getMaxPage derives the last page index from it.
	/// </summary>
	int _maxPage = 0;

	/// <summary>
	/// Holds the last state passed to updateButtonActive, so repeated calls each frame change
	/// nothing.
	/// </summary>
	bool isCurrentActiveButton = false;

    void LoadingManagerDelegate.didEndingAnimationFinished()
	{
		isLoaded = true;
	}

    void StoryBookCellDelegate.didPlaySoundFinished(string tag)
    {
        // Only readings started by Update carry this tag; readings from the cell's own buttons use
        // "GamePlay" and leave the page buttons as they are.
        if(tag.Equals("StoryBookCall"))
        {
            updateButtonActive(true);
        }
    }

    /// <summary>
    /// The target page. Only x steps, and moveToPage clamps y to 0 because getMaxPage().y is 0.
    /// </summary>
    Vector2 _page = Vector2.zero;
    /// <summary>
    /// Gap added after each cell; loadCellWithString sets it to 300.
    /// </summary>
    Vector2 _paggingOffset;
	/// <summary>
	/// True while the content is still sliding toward _page; updatePagging clears it when the
	/// target is reached.
	/// </summary>
	bool _isMoving = false;
    public ScrollRect _scrContent;
    /// <summary>
    /// Scales the step per frame in setScrollViewPosition, which is 100 units times this value.
    /// </summary>
    float defaultScrollSpeed = 1f;
    /// <summary>
    /// With left-to-right paging, page n sits at content x = -n times the page width.
    /// </summary>
    bool isLeftToRight = true;
    bool isTopToDown = true;

    /// <summary>
    /// Both statics must be written before loading, because Start reads them in the new scene.
    /// </summary>
    public static void loadScene(string missionID, string comeFromView, bool showLoadingScene)
	{
		ComeFromView = comeFromView;
		MissionID = missionID;
		if (showLoadingScene) {
			LoadingManager.sharedManager.loadLevel ("StoryBook");
		} else {
			SceneManager.LoadScene ("StoryBook", LoadSceneMode.Single);
		}
	}

	/// <summary>
	/// Runs as a coroutine, yielding one frame before fetching the book and one more before
	/// building the cells.
	/// </summary>
	IEnumerator Start()
	{
        Device.logHistory("StoryBook");

        AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(1);
		yield return 0f;
		this._bookInfo = GameManager.currentManager.getBook(MissionID);
		GameManager.currentManager.selectedBook = this._bookInfo;

		this._navigationBar._delegate = this;
		List<string> indexString = new List<string> ();
		// The navigation bar's only index entry is labelled after the view the book was opened
		// from; clicking it exits to that view.
		if (ComeFromView == "Vocabulary") {
			indexString.Add (TextLocalized.getText ("STRING_Vocabulary_Title"));
		}else {
			indexString.Add (TextLocalized.getText ("String_MissionSelection_Title"));
		}

		this._navigationBar.setIndex (indexString);
		this._navigationBar.setTitle (this._bookInfo.bookName);

		ETMethod.setButtonText (this._btnBack, TextLocalized.getText ("String_StoryBook_Button_Back"));
		ETMethod.setButtonText (this._btnNext, TextLocalized.getText ("String_StoryBook_Button_Next"));
		ETMethod.setButtonText (this._btnFinish, TextLocalized.getText ("String_StoryBook_Button_Finish"));

		this._btnNext.onClick.AddListener (() => {
            buttonNextClicked();
		});

        this._btnBack.onClick.AddListener (() => {
            buttonBackClicked();
        });

		this._btnFinish.onClick.AddListener(()=>{
            buttonFinshClicked();
		});

		// Queues a reading of the first page; Update starts it once loading has ended and no
		// paging is under way.
		this.isWaittingForRead = true;
		yield return 0f;
		this.readStory ();
	}

    void Update()
    {
        if(!this.isLoaded)
        {
            return;
        }

		//Update Pagging
		updatePagging(true);

		// Buttons stay hidden while paging; the next branch reads the settled page aloud once, and
		// the buttons show again when that reading ends.
		if (this._isMoving) {
			updateButtonActive (false);
		}

		if (!this._isMoving && this.isWaittingForRead)
        {
            this.isWaittingForRead = false;
			// Reads the cell at the current page index with the tag that lets didPlaySoundFinished
			// show the buttons again.
			this._cellContentList [(int)_page.x].GetComponent<StoryBookCell> ().didButtonSpeakInDefaultLanguage ("StoryBookCall");
		}
    }

	void exitStoryBook()
	{
		LoadingManager.sharedManager.loadLevel (ComeFromView);
	}

    /// <summary>
    /// Every index leaves the book, since Start gives the bar only one entry.
    /// </summary>
    public void didNavigationIndexClicked (int index)
    {
		exitStoryBook ();
    }

    /// <summary>
    /// Each story entry is two numbers joined by '-': a level index and an example index within
    /// that level. For each entry, it finds the offset of every non-empty sametext word in the
    /// example, then the offset of the level text, and joins the offsets with '|'. With no sametext
    /// and the level text at offset 2, the entry becomes "example,2".
    /// </summary>
    void readStory()
    {
		_maxPage = 0;
        List<string> exampleStringList = new List<string>();
		// Advanced info is loaded only on first use.
		if(!this._bookInfo.isLoadedAdvancedInfo)
		{
			this._bookInfo.loadAdvancedInfo ();
		}
		foreach(string story in this._bookInfo.advancedInfo.storys)
		{
			string[] storyIndex = story.Split ('-');
			BookLevelInfo bookLevelInfo = this._bookInfo.advancedInfo.levels[int.Parse (storyIndex[0])];
			string exampleString = bookLevelInfo.examples[int.Parse(storyIndex[1])];
            // "-1" also serves as an empty marker: while it holds, the next offset replaces it
            // rather than being appended.
            string indexString = "-1";
            if(bookLevelInfo.sametext != null && bookLevelInfo.sametext.Trim() != string.Empty)
            {
                string[] sametext = bookLevelInfo.sametext.Split('|');
                for(int i=0; i < sametext.Length;i++)
                {
                    if(sametext[i].Trim() != string.Empty)
                    {
                        if(indexString == "-1")
                        {
                            indexString = exampleString.IndexOf(sametext[i].Trim()).ToString();
                        }else{
                            indexString = indexString + "|" +exampleString.IndexOf(sametext[i].Trim()).ToString();
                        }
                    }
                }
            }
            if(indexString == "-1")
            {
                indexString = exampleString.IndexOf(bookLevelInfo.text).ToString();
            }else{
                indexString = indexString + "|" + exampleString.IndexOf(bookLevelInfo.text).ToString();
            }
            // The sentence and its positions are joined by ','. The positions hold no comma, so
            // the last one splits the entry back, whatever commas the sentence has.
            exampleStringList.Add(exampleString+","+indexString);
			_maxPage ++;
        }
        // _maxPage is already final here, so the paging bounds are known before the cells are
        // built over the following frames.
        StartCoroutine(loadCellWithString(exampleStringList));
    }

    /// <summary>
    /// Destroys the cells from an earlier build, or creates the list on the first call.
    /// </summary>
    void clear()
    {
        if(this._cellContentList == null)
        {
            this._cellContentList = new List<GameObject>();
        }else{
            foreach(GameObject cell in this._cellContentList)
            {
                Destroy(cell);
            }
            this._cellContentList.Clear();
        }
    }

    /// <summary>
    /// Yields one frame per cell. Each entry is split at its last comma into the sentence and its
    /// offsets, and each offset picks one character of the sentence to highlight; "ABCD,1|3"
    /// highlights "B|D".
    /// </summary>
    IEnumerator loadCellWithString(List<string> stringList)
    {
        clear();
		this._paggingOffset = new Vector2(300,0);
        yield return 0f;
        foreach(string str in stringList)
        {
            int index = this._cellContentList.Count;

            string exampleString = str.Substring(0, str.LastIndexOf(','));

            string leaningText = string.Empty;
            string[] splitLeaningText = str.Substring(str.LastIndexOf(',') + 1).Split('|');
            foreach(string strLeaningText in splitLeaningText)
            {
                if(strLeaningText.Trim() != string.Empty)
                {
                    if(strLeaningText.Trim().Equals("-1"))
                    {
                        // For these two exact sentences only, a -1 offset sets the highlighted
                        // character, replacing whatever was gathered so far; for any other
                        // sentence, -1 adds nothing.
                        if (exampleString.Equals("爸爸\uF001\uF003很高")) {
							leaningText = "\uF003";
						} else if (exampleString.Equals("爸爸\uF002\uF003很高")) {
							leaningText = "\uF003";
						}
                    }else{
                        if(leaningText == string.Empty)
                        {
                            leaningText = exampleString.Substring(int.Parse(strLeaningText.Trim()),1);
                        }else{
                            leaningText = leaningText + "|" + exampleString.Substring(int.Parse(strLeaningText.Trim()),1);
                        }
                    }
                }
            }

            GameObject newGameObject = GameObject.Instantiate(this._cellContent);
            newGameObject.name = "StoryCell_"+index;
            newGameObject.transform.SetParent(this._scrContent.content);
            newGameObject.transform.localScale = Vector3.one;

            RectTransform rect = newGameObject.GetComponent<RectTransform>();

			// Each cell takes the canvas size, reduced by 220 units in height.
			Vector2 cellSize = this._canvas.gameObject.GetComponent<RectTransform>().sizeDelta;
			cellSize.y -= 220;
			rect.sizeDelta = cellSize;
            
			// Cell n sits at x = n × (cell width + 300); with a canvas 1000 wide, cell 2 is at x =
			// 2600.
			rect.anchoredPosition = new Vector2(index*(rect.sizeDelta.x + this._paggingOffset.x),0);
			StoryBookCell storyBookCell = newGameObject.GetComponent<StoryBookCell> ();

			storyBookCell.initWithText (exampleString, leaningText);
			storyBookCell._delegate = this;
			this._cellContentList.Add(newGameObject);
            yield return 0f;
        }

		RectTransform scrContentRect = this._scrContent.content.GetComponent<RectTransform> ();
		Vector2 size = scrContentRect.sizeDelta;
		// The content width covers every cell and its gap, so the scroll rect can reach the last
		// page.
		size.x = stringList.Count*(this._canvas.gameObject.GetComponent<RectTransform>().sizeDelta.x+this._paggingOffset.x);
		scrContentRect.sizeDelta = size;
        yield return 0f;
        // Reports that loading is done; the loading manager's ending animation later calls
        // didEndingAnimationFinished, which lets Update run.
        LoadingManager.sharedManager.setLoadLevelEnd(this);
    }

    /// <summary>
    /// Showing puts Finish instead of Next on the last page and adds Back only after page 0; hiding
    /// turns off all three buttons.
    /// </summary>
    void updateButtonActive(bool isActive)
    {
        if(this.isCurrentActiveButton == isActive)
        {
            return;
        }

        this.isCurrentActiveButton = isActive;
        if(isActive)
        {
			// With 3 stories, getMaxPage().x is 2, so page 2 shows Finish.
			if ((int)_page.x >= (int)getMaxPage().x) {
				this._btnFinish.gameObject.SetActive (true);
			} else {
				this._btnNext.gameObject.SetActive (true);
			}
			if (((int)_page.x) > 0) {
				this._btnBack.gameObject.SetActive(true);
			}
        }
        else
        {
			this._btnBack.gameObject.SetActive(false);
			this._btnNext.gameObject.SetActive(false);
			this._btnFinish.gameObject.SetActive(false);
        }
    }

	void buttonFinshClicked()
	{
		exitStoryBook ();
	}

	/// <summary>
	/// Resets the speed, moves one page, and queues a reading of the new page for when the slide
	/// ends.
	/// </summary>
	void buttonNextClicked()
	{
        this.defaultScrollSpeed = 1f;
		moveToNextPageH (true);
        this.isWaittingForRead = true;
    }

	void buttonBackClicked()
	{
        this.defaultScrollSpeed = 1f;
		moveToPreviousPageH (true);
        this.isWaittingForRead = true;
    }

	#region 滑动逻辑

	/** 根据滑动改变页面 */
	void updatePagging(bool animation)
	{
		// Moves one step toward the current page each frame and keeps _isMoving true until the
		// position lands on it exactly.
		if (_isMoving)
        {
            _isMoving = !setScrollViewPositionWithPage(new Vector2((int)_page.x, 0), animation);
		}
	}

	/** 往右边移动一页 xPage*/
	void moveToNextPageH(bool animation)
	{
		moveToPage (new Vector2 ((int)_page.x + 1, _page.y), animation);
	}

	/** 往左边移动一页 xPage*/
	void moveToPreviousPageH(bool animation)
	{
		moveToPage (new Vector2 ((int)_page.x - 1, _page.y), animation);
	}

	/** 移动到指定页面 */
	void moveToPage(Vector2 moveToPage, bool animation)
	{
		// The check runs before clamping, so a request past either end still sets _isMoving, even
		// though the clamped page is unchanged.
		if (moveToPage == _page) {
			return;
		}

		Vector2 maxPage = getMaxPage ();

		if (moveToPage.x <= 0) {
			moveToPage.x = 0;
		} else {
			if (moveToPage.x > maxPage.x) {
				moveToPage.x = maxPage.x;
			}
		}

		if (moveToPage.y <= 0) {
			moveToPage.y = 0;
		} else {
			if (moveToPage.y > maxPage.y) {
				moveToPage.y = maxPage.y;
			}
		}

		_page = moveToPage;		
		this._isMoving = true;
	}

	/** 返回最大页数, 从 0 开始算起*/
	Vector2 getMaxPage()
	{
		// With 5 stories this returns (4, 0): the last x index is 4 and y is fixed at 0.
		return new Vector2 (this._maxPage,1)-Vector2.one;
	}

	/// <summary>
	/// Turns the content offset back into fractional page numbers, using the same page size as
	/// setScrollViewPositionWithPage.
	/// </summary>
	Vector2 getCurrentPage()
	{
        Vector2 contentOffset = this._scrContent.content.anchoredPosition;
		Vector2 pageSize = ETMethod.getNatSize (this._scrContent.gameObject.GetComponent<RectTransform>())+this._paggingOffset;
        return new Vector2 (Mathf.Abs (contentOffset.x) / pageSize.x, Mathf.Abs (contentOffset.y) / pageSize.y);
	}

	/** 根据冲浪位置, 设置Scroll的位置 */
	bool setScrollViewPositionWithPage(Vector2 page, bool animation)
	{
		return setScrollViewPositionWithPage (page, animation, defaultScrollSpeed);
	}

	/** 根据冲浪位置, 设置Scroll的位置 */
	bool setScrollViewPositionWithPage (Vector2 page, bool animation, float speed)
	{
		// Page size is the scroll view's size plus the gap; with a view 1000 wide, page 2 maps to
		// content x = -2600.
		Vector2 pageSize = ETMethod.getNatSize (this._scrContent.gameObject.GetComponent<RectTransform>())+this._paggingOffset;

		Vector2 position = new Vector2 (pageSize.x * page.x, pageSize.y * page.y);


		if (isLeftToRight) {
			position.x *= -1;
		}

		if (!isTopToDown) {
			position.y *= -1;
		}

		return setScrollViewPosition (position, animation);
	}

	bool setScrollViewPosition(Vector2 position, bool animation)
	{
		return setScrollViewPosition (position, animation, defaultScrollSpeed);
	}

	bool setScrollViewPosition(Vector2 position, bool animation, float speed)
	{
		RectTransform contentRect = this._scrContent.content.GetComponent<RectTransform>();
		Vector2 endPos = position;

		if (animation)
        {
            Vector2 diffPosV2 = position - contentRect.anchoredPosition;
            // Within 2 units on both axes, the content snaps straight to the target, so the exact
            // equality check below can succeed.
            if (Mathf.Abs(diffPosV2.x) < 2 && Mathf.Abs(diffPosV2.y) < 2)
            {
            }else{
		       // Otherwise it moves at most 100 × speed units this frame; at speed 1, a page of
		       // 1300 units takes 13 frames.
		       endPos = Vector2.MoveTowards(contentRect.anchoredPosition, position, 100*speed);
            }
		}
		contentRect.anchoredPosition = endPos;
		// True only once the content sits exactly on the target; updatePagging relies on this to
		// end the movement.
		return (endPos == position);
	}
    #endregion

}
