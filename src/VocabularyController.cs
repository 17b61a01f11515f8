/*
 * Builds the vocabulary screen as a horizontal strip with one cell per book, and routes taps on a
 * cell to gameplay, story book or purchase scenes. VocabularyController creates a cell for each
 * book from a template, places the cells side by side, and pages between them with buttons or by
 * dragging. Each VocabularyCell receives its book through setContentWithMission, works out a lock
 * status and which panels to show from purchase and progress records, and wires up its text, quiz,
 * diamond and book buttons. Every tap goes back to the controller through the delegate, and the
 * static loadedMissionID survives scene loads so the strip reopens on the book last played.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

/// <summary>
/// Represents one book's card. status holds one of the Status_ constants, which decides which
/// overlays show and what a tap on a lock button does.
/// </summary>
public class VocabularyCell : MonoBehaviour
{
    public static readonly int Status_Ready = 0;

    public static readonly int Status_FreeTrial = 1;
    public static readonly int Status_PurchaseLock = 2;
    public static readonly int Status_ComingSoon = 3;
    public static readonly int Status_Preparing = 4;

    public static readonly int Status_LevelLock = 5;

    VocabularyCellDelegate _delegate;
    public void setDelegate(VocabularyCellDelegate _delegate)
    {
        this._delegate = _delegate;
    }


    public GameObject _gmMainContentPanel;
    public GameObject _gmStarBallPanel;

    public Image _imgContent;
    public List<Button> _btnTextList;
    public List<Button> _btnQuizList;
    public List<Image> _imgQuizLockList;

    public Button _btnDiamond;
    public Button _btnBook;

    public GameObject _gmFullDimPanel;
    public Button _btnPurchaseLock;
    public Button _btnPreparingLock;

    public GameObject _gmFreeTrialDimPanel;
    public Button _btnFreeTrialLock;

    public GameObject _gmOtherFullDimPanel;
    public Button _btnComingSoon;

    //Other Variable
    public int status = Status_Ready;


    /// <summary>
    /// Holds the book shown by this cell. It is set by setContentWithMission, and every button
    /// listener reads it at click time.
    /// </summary>
    BookInfo _mission;

    void Start()
    {
        AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0);
        
        // All four lock buttons report the same way, and the controller decides from status
        // whether anything happens.
        _btnFreeTrialLock.onClick.AddListener(() =>
        {
            this.didButtonClicked();
        });
        _btnPurchaseLock.onClick.AddListener(() =>
        {
            this.didButtonClicked();
        });
        _btnPreparingLock.onClick.AddListener(() =>
        {
            this.didButtonClicked();
        });
        _btnComingSoon.onClick.AddListener(() =>
        {
            this.didButtonClicked();
        });

        _btnDiamond.onClick.AddListener(() =>
        {
            // The diamond plays the last entry of the book's text list with score recording on, so
            // that list must not be empty.
            this.didButtonLevelClicked(_mission.basicInfo.text[_mission.basicInfo.text.Count - 1], true);
        });
        _btnBook.onClick.AddListener(() =>
        {
            this.didStoryBookClicked();
        });

        ETMethod.setButtonText(_btnPurchaseLock, TextLocalized.getText("STRING_Vocabulary_Purchase"));
        ETMethod.setButtonText(_btnFreeTrialLock, TextLocalized.getText("STRING_Vocabulary_Purchase"));
    }

    void didButtonClicked()
    {
        this._delegate.didButtonClicked(this._mission, status);
    }

    void didButtonLevelClicked(string text,bool updateHistory)
    {
        // These are static flags on the gameplay controllers, so they stay set for the next scene.
        // Passing updateHistory true turns score recording back on after
        // VocabularyController.Start has switched it off.
        GamePlay_DrawController.DisableUpdateScore = !updateHistory;
        GamePlay_TestController.DisableUpdateScore = !updateHistory;
        this._delegate.didButtonLevelClciked(this._mission, text);
    }

    void didStoryBookClicked()
    {
        this._delegate.didButtonStoryBookClciked(this._mission);
    }

    public void setContentWithMission(BookInfo m)
    {
        _mission = m;
        // _mission is assigned before initCell because initCellStatus reads this field, not only
        // its argument, for the diamond and book checks.
        initCell();
    }

    void initCell()
    {
        this.initCellStatus(_mission);
        // A coming-soon cell has its main content hidden, so no image or buttons are filled in for
        // it.
        if (this.status != Status_ComingSoon)
        {
            setContent(_mission.getVocabularySprite(Profile.selectedProfile.profileConfig.textLang));
            setText(_mission);
        }
    }

    public void setContent(Sprite sprite)
    {
        _imgContent.sprite = sprite;
        _imgContent.SetNativeSize();
    }

    /// <summary>
    /// textList holds the single-character entries and needs at least as many items as
    /// _btnTextList. completedLevel indexes the full basicInfo.text list, and -1 means nothing has
    /// been completed.
    /// </summary>
    public void setText(List<string> textList, int completedLevel)
    {
        int index = 0;
        bool isNoram = true;
        string nextText = string.Empty;
        // With nothing completed, every text button is tinted and plays without recording a score.
        if (completedLevel < 0)
        {
            isNoram = false;
        }
        else
        {
            // For example, text ["A","B","Quiz-0-1","C"] with 2 completed gives completedLevel 1.
            // text[2] is a quiz name, so nextText falls back to "B".
            nextText = _mission.basicInfo.text[completedLevel + 1];
            if (nextText.Length > 1)
            {
                nextText = _mission.basicInfo.text[completedLevel];
            }
        }

        foreach (var item in _btnTextList)
        {
            string textString = textList[index];
            if (!isNoram)
            {
                item.targetGraphic.color = new Color(1.0f, 0.9647059f, 0.5372549f);
                item.onClick.AddListener(() =>
                {
                    this.didButtonLevelClicked(textString, false);
                });
            }
            else
            {
                // Buttons up to and including nextText record scores. Once it is matched, isNoram
                // turns false, and later buttons are tinted and play without recording. In the
                // example above, A and B record while C is tinted.
                if (textString.Equals(nextText) && nextText.Length > 0)
                {
                    isNoram = false;
                }
                item.onClick.AddListener(() =>
                {
                    this.didButtonLevelClicked(textString, true);
                });
            }
            index++;
        }

        int lastIndex = 0;
        int maxIndex = 0;
        int completedCount = Profile.selectedProfile.missionRecordInfo.completedLevel(_mission.bookID);
        // Each quiz button takes the next entry after lastIndex that contains "Quiz". While
        // scanning, maxIndex tracks the index of the last single-character entry.
        foreach (var item in _btnQuizList)
        {
            int cellIndex = _btnQuizList.IndexOf(item);

            bool needToQuit = false;
            for (int i = lastIndex; i < _mission.basicInfo.text.Count; i++)
            {
                string infoName = _mission.basicInfo.text[i];
                if (infoName.Contains("Quiz"))
                {
                    int finishedID = Profile.selectedProfile.missionRecordInfo.getQuizFinisedID(_mission.bookID, infoName);
                    // A positive finished ID selects the played star-ball sprite for that ID and
                    // lets the quiz record scores.
                    if (finishedID > 0)
                    {
                        _imgQuizLockList[cellIndex].sprite = ETMethod.loadImageFromResource("Data/DragBall/starBall_played_" + finishedID);
                        item.onClick.AddListener(() =>
                        {
                            this.didButtonLevelClicked(infoName, true);
                        });
                    }
                    else
                    {
                        string[] texts = infoName.Split('-');
                        // Quiz entries must split on '-' into at least three parts with an integer
                        // third part, or int.Parse throws; "Quiz-0-1" gives 1, for example. A quiz
                        // whose third part is above the completed count plays without recording.
                        maxIndex = int.Parse(texts[2]);
                        if (maxIndex > completedCount)
                        {
                            item.onClick.AddListener(() =>
                            {
                                this.didButtonLevelClicked(infoName, false);
                            });
                        }
                        else
                        {
                            item.onClick.AddListener(() =>
                            {
                                this.didButtonLevelClicked(infoName, true);
                            });
                        }
                    }

                    lastIndex = i + 1;
                    break;
                }
                else
                {
                    // Reaching the last entry without finding a quiz means there are no more quiz
                    // names for the remaining buttons.
                    if (i == _mission.basicInfo.text.Count - 1)
                        needToQuit = true;

                    if (infoName.Length == 1)
                    {
                        maxIndex = i;
                    }
                }
            }

            // The remaining buttons get a generated name made from the first index after the last
            // quiz and the last single-character index. For example, ["A","B","Quiz-0-1","C","D"]
            // with two quiz buttons gives the second button "Quiz-3-4". Such names need not exist
            // among the book's levels, and didButtonLevelClciked handles that case.
            if (needToQuit)
            {
                int lastCellIndex = this._btnQuizList.Count - cellIndex;

                int quizStartIndex = lastIndex;
                lastIndex = (_mission.basicInfo.text.Count - 1 - lastIndex) / lastCellIndex + lastIndex;

                for (int i = cellIndex; i < _btnQuizList.Count; i++)
                {
                    // The name is built from quizStartIndex and maxIndex, neither of which changes
                    // inside this loop, so each pass produces the same name.
                    string quizName = string.Format("Quiz-{0}-{1}", quizStartIndex, maxIndex);
                    int finishedID = Profile.selectedProfile.missionRecordInfo.getQuizFinisedID(_mission.bookID, quizName);
                    if (finishedID > 0)
                    {
                        _imgQuizLockList[i].sprite = ETMethod.loadImageFromResource("Data/DragBall/starBall_played_" + finishedID);
                        _btnQuizList[i].onClick.AddListener(() =>
                        {
                            this.didButtonLevelClicked(quizName, true);
                        });
                    }
                    else
                    {  
                        if (maxIndex > completedCount)
                        {
                            _btnQuizList[i].onClick.AddListener(() =>
                            {
                                this.didButtonLevelClicked(quizName, false);
                            });
                        }
                        else
                        {
                            _btnQuizList[i].onClick.AddListener(() =>
                            {
                                this.didButtonLevelClicked(quizName, true);
                            });
                        }
                    }
                }
                // Leaves the outer loop, since every remaining button has just been wired.
                break;
            }
        }
    }

    /// <summary>
    /// Keeps only single-character entries for the text buttons, and turns the completed count into
    /// the index of the last completed entry, so 0 completed becomes -1.
    /// </summary>
    public void setText(BookInfo m)
    {
        List<string> noramText = new List<string>();
        foreach (var item in m.basicInfo.text)
        {
            if (item.Length > 1)
            {
                continue;
            }
            noramText.Add(item);
        }
        int completedLevel = Profile.selectedProfile.missionRecordInfo.completedLevel(m.bookID);
        this.setText(noramText, completedLevel - 1);
    }

    #region CellStatus

    /// <summary>
    /// Runs first on every status pass so that overlays from an earlier book do not stay on.
    /// </summary>
    public void resetAllStatus()
    {
        _gmMainContentPanel.SetActive(true);
        _gmFreeTrialDimPanel.SetActive(false);
        _gmFullDimPanel.SetActive(false);
        _gmOtherFullDimPanel.SetActive(false);

        status = Status_Ready;
    }

    public void initCellStatus(BookInfo m)
    {
        this.resetAllStatus();

        int completedCount = Profile.selectedProfile.missionRecordInfo.completedLevel(m.bookID);
        // Preparing and coming-soon take precedence over purchase state; every other case depends
        // on purchase and the previous book.
        if (m.status == BookInfo.BookStatus.Preparing)
        {
            this.isPreparingLock();
            _gmStarBallPanel.SetActive(false);
        }
        else if (m.status == BookInfo.BookStatus.ComingSoon)
        {
            this.isComingSoonLock();
        }
        else
        {
            bool isPurchased = m.isPurchased;
            if (isPurchased)
            {
                // "-1" means there is no previous book. Otherwise, every entry of the previous
                // book must be completed, or isLevelLock runs.
                if (!m.basicInfo.previousMission.Equals("-1"))
                {
                    BookInfo previousBook = GameManager.currentManager.getBook(m.basicInfo.previousMission);
                    int previousCompletedCount = Profile.selectedProfile.missionRecordInfo.completedLevel(m.basicInfo.previousMission);
                    if (previousCompletedCount < previousBook.basicInfo.text.Count)
                    {
                        this.isLevelLock();
                    }
                }
            }
            else
            {
                if (m.hasFreeTrial)
                {
                    this.isFreeTrial();
                }
                else
                {
                    this.isPurchaseLock();
                }
            }
        }

        // With 10 entries, for example, the diamond stays an inactive slot until 8 are completed,
        // and the book button appears at 9.
        if (completedCount < _mission.basicInfo.text.Count - 2)
        {
            Sprite sprite = Resources.Load<Sprite>("Data/Vocabulary/VocabularyDiamond_slot");
            ETMethod.setButtonImage(this._btnDiamond, sprite);
            _btnDiamond.interactable = false;
        }

        bool isBookUnlocked = completedCount >= _mission.basicInfo.text.Count - 1;
        _btnBook.gameObject.SetActive(isBookUnlocked);
    }

    public void isFreeTrial()
    {
        this.status = Status_FreeTrial;
        _gmFreeTrialDimPanel.SetActive(true);
    }

    /// <summary>
    /// Purchase lock and preparing lock share the full dim panel and differ only in which button
    /// sits on it; both hide the diamond.
    /// </summary>
    public void isPurchaseLock()
    {
        this.status = Status_PurchaseLock;
        _gmFullDimPanel.SetActive(true);
        _btnDiamond.gameObject.SetActive(false);

        _btnPurchaseLock.gameObject.SetActive(true);
        _btnPreparingLock.gameObject.SetActive(false);
    }

    public void isPreparingLock()
    {
        this.status = Status_Preparing;
        _gmFullDimPanel.SetActive(true);
        _btnDiamond.gameObject.SetActive(false);

        _btnPurchaseLock.gameObject.SetActive(false);
        _btnPreparingLock.gameObject.SetActive(true);
    }

    public void isComingSoonLock()
    {
        this.status = Status_ComingSoon;
        _gmMainContentPanel.SetActive(false);
        _gmOtherFullDimPanel.SetActive(true);
    }

    /// <summary>
    /// Only hides the two lock buttons and leaves status as Status_Ready.
    /// </summary>
    public void isLevelLock()
    {
        _btnPurchaseLock.gameObject.SetActive(false);
        _btnPreparingLock.gameObject.SetActive(false);
    }

    #endregion
}

/// <summary>
/// Acts as the screen controller and as the delegate of every cell it creates.
/// </summary>
public class VocabularyController : MonoBehaviour, LoadingManagerDelegate, NavigationBarDelegate, VocabularyCellDelegate
{
    public NavigationBar _navigationBar;
    public GameObject _canvas;
    public GameObject _contentPanel;
    public GameObject _scrollabelPanel;
    public Button _btnNext;
    public Button _btnPrevious;
    /// <summary>
    /// Stays true while a page button's target is being animated. Any touch or mouse press clears
    /// it so that manual dragging takes over.
    /// </summary>
    bool isPageButtonClicked = false;
    /// <summary>
    /// Target page, which didButtonPageClicked keeps within 0.._pageMaxCount.
    /// </summary>
    int _page;
    int _pageMaxCount;

    public GameObject _defaultExampleCell;

    List<VocabularyCell> _exampleCellList;
    float scrollToPositionX;
    bool isScrolling;
    Vector2 position;
    
    void LoadingManagerDelegate.didEndingAnimationFinished()
    {
    }

    void NavigationBarDelegate.didNavigationIndexClicked(int index)
    {
        // Cleared so that coming back later starts at the first book.
        loadedMissionID = null;
        SceneManager.LoadScene("GameMenu");
    }

    /// <summary>
    /// Static, so it survives scene loads. It is set to a book's ID before leaving for a level or
    /// story book, so loadContent can scroll back to that book, and cleared when leaving for the
    /// menu or the purchase view.
    /// </summary>
    static string loadedMissionID = null;

    // Use this for initialization
    void Start()
    {
        // Gameplay opened from this screen records no score unless a cell click turns recording
        // back on.
        GamePlay_DrawController.DisableUpdateScore = true;
        GamePlay_TestController.DisableUpdateScore = true;

        Device.logHistory("Vocabulary");

        _navigationBar._delegate = this;
        _navigationBar.enableTitle(true);
        _navigationBar.setTitle(TextLocalized.getText("STRING_Vocabulary_Title"));
        _navigationBar.enableScore(true);
        _navigationBar.reloadScore();



        _exampleCellList = new List<VocabularyCell>();

        // -1 matches no page, so the first changeEnableScrollingButton call always sets the page
        // buttons.
        isScrollingPage = -1;

        _btnNext.onClick.AddListener(() =>
        {
            this.didButtonPageClicked(true);
        });

        _btnPrevious.onClick.AddListener(() =>
        {
            this.didButtonPageClicked(false);
        });

        _btnPrevious.gameObject.SetActive(false);
        _btnNext.gameObject.SetActive(false);

        this.loadContent();
    }

    void FixedUpdate()
    {
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            isPageButtonClicked = false;
        }

        Vector2 exampleCellSize = _defaultExampleCell.GetComponent<RectTransform>().sizeDelta;

        if (isPageButtonClicked)
        {
            // The page stride is the template cell's width plus the 90-unit gap, so a width of 600
            // and page 2 give x = -1380. Inside FixedUpdate, Time.deltaTime is the fixed step, so
            // each step covers a fixed share of the distance, and the snap within 1 unit ends the
            // approach.
            float moveToPosition = -_page * (exampleCellSize.x + 90);
            RectTransform scrollableRect = _scrollabelPanel.GetComponent<RectTransform>();
            float differenceX = moveToPosition - scrollableRect.anchoredPosition.x;
            if (differenceX <= 1 && differenceX >= -1)
                scrollableRect.anchoredPosition = new Vector2(moveToPosition, 0);
            else
                scrollableRect.anchoredPosition = Vector2.Lerp(scrollableRect.anchoredPosition, new Vector2(moveToPosition, 0), Time.deltaTime * 5);
        }

        // Runs on every fixed step; the coroutine's body runs straight up to its single yield.
        StartCoroutine(changeEnableScrollingButton());
    }

    int isScrollingPage;

    IEnumerator changeEnableScrollingButton()
    {
        Vector2 exampleCellSize = _defaultExampleCell.GetComponent<RectTransform>().sizeDelta;
        Vector2 scrollablePosition = _scrollabelPanel.GetComponent<RectTransform>().anchoredPosition;

        float pageSize = exampleCellSize.x + 90;
        // Rounds |x| divided by the stride to the nearest page. With stride 690 and x = -1000,
        // (1000+345)/690 = 1.95, which truncates to page 1.
        int currentPage_page = (int)((Mathf.Abs(scrollablePosition.x) + pageSize / 2) / pageSize);

        // The buttons are only changed when the page changes. Next hides on the last page and
        // Previous hides on page 0.
        if (isScrollingPage != currentPage_page)
        {
            _btnNext.gameObject.SetActive(currentPage_page >= _pageMaxCount ? false : true);
            _btnPrevious.gameObject.SetActive(currentPage_page <= 0 ? false : true);

            isScrollingPage = currentPage_page;
        }

        yield return 0;
    }

    void loadContent()
    {
        // Pages are numbered from 0, one per book.
        this._pageMaxCount = GameManager.currentManager.getBookCount() - 1;
        this._page = 0;
        RectTransform exampleRect = _defaultExampleCell.GetComponent<RectTransform>();

        RectTransform canvasRect = _canvas.GetComponent<RectTransform>();
        // The first cell is offset by half the canvas width left over beside one cell; a canvas of
        // 1920 and a cell of 600 give 660.
        float exampleCellInitPositionX = (canvasRect.sizeDelta.x - exampleRect.sizeDelta.x) / 2;
        float exampleCellDistanceX = 90;

        float exampleCellCurrentPositionX = exampleCellInitPositionX;

        for (int i = 0; i < GameManager.currentManager.getBookCount(); i++)
        {
            BookInfo book = GameManager.currentManager.getBook(i);
            GameObject instance = Instantiate(_defaultExampleCell);

            instance.transform.SetParent(_scrollabelPanel.transform);
            instance.transform.localScale = new Vector3(1, 1, 1);
            instance.name = i + "_Vocabulary";

            RectTransform rect = instance.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(exampleCellCurrentPositionX, 0);

            VocabularyCell new_BookCell = instance.GetComponent<VocabularyCell>();
            new_BookCell.setDelegate(this);
            new_BookCell.setContentWithMission(book);

            this._exampleCellList.Add(new_BookCell);

            // With a 600-wide cell, book i lands at x = -690*i, the same x that FixedUpdate uses
            // for page i.
            if (loadedMissionID != null && book.bookID == loadedMissionID)
            {
                // Restores the returning book's position, centred as the first cell is.
                _scrollabelPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-exampleCellCurrentPositionX + exampleCellInitPositionX, 0);
            }
            // Spacing uses each instance's width while paging uses the template's, so the two only
            // agree when every cell keeps the template width.
            exampleCellCurrentPositionX += rect.sizeDelta.x + exampleCellDistanceX;
        }

        RectTransform scrollableRect = _scrollabelPanel.GetComponent<RectTransform>();
        // Adding the initial offset again leaves the same margin after the last cell. Three
        // 600-wide cells on a 1920 canvas give 2730 + 660 = 3390.
        scrollableRect.sizeDelta = new Vector2(exampleCellCurrentPositionX + exampleCellInitPositionX, scrollableRect.sizeDelta.y);

        // Registers this controller with the loading manager; its didEndingAnimationFinished
        // callback does nothing.
        LoadingManager.sharedManager.setLoadLevelEnd(this);
    }

    void didButtonPageClicked(bool isNext)
    {
        Vector2 scrollablePosition = _scrollabelPanel.GetComponent<RectTransform>().anchoredPosition;
        Vector2 exampleCellSize = _defaultExampleCell.GetComponent<RectTransform>().sizeDelta;

        float pageSize = exampleCellSize.x + 90;
        // The page is read from the current position rather than from _page, so a tap after
        // dragging moves one page from where the strip actually is.
        int currentPage_page = (int)((Mathf.Abs(scrollablePosition.x) + pageSize / 2) / pageSize);

        // Stops the ScrollRect's inertia so it does not fight the approach in FixedUpdate.
        _contentPanel.GetComponent<ScrollRect>().StopMovement();

        if (isNext)
        {
            _page = currentPage_page + 1;
        }
        else
        {
            _page = currentPage_page - 1;
        }

        if (_page < 0)
        {
            _page = 0;
        }
        else if (_page > _pageMaxCount)
        {
            _page = _pageMaxCount;
        }
        this.isPageButtonClicked = true;
    }

    public void didButtonClicked(BookInfo mission, int status)
    {
        // Only taps on purchase-lock and free-trial cells do anything; preparing, coming-soon and
        // ready cells are ignored here.
        if (status == VocabularyCell.Status_PurchaseLock || status == VocabularyCell.Status_FreeTrial)
        {
            loadedMissionID = null;
            PurchaseXML.showPurhaseView();
        }
    }

    public void didButtonLevelClciked(BookInfo mission, string text)
    {
        string controllerName = string.Empty;

        GameManager.currentManager.selectedBook = mission;
        GameManager.currentManager.selectedBookLevel = null;

        mission.loadAdvancedInfo();
        // selectedBookLevel is cleared first, so a miss leaves it null. The loop has no break, so
        // when several levels share the text, the last one wins.
        for (int i = 0; i < mission.advancedInfo.levels.Count; i++)
        {
            if (mission.advancedInfo.levels[i].text.Equals(text))
            {
                GameManager.currentManager.selectedBookLevel = mission.advancedInfo.levels[i];
            }
        }

        if (GameManager.currentManager.selectedBookLevel != null)
        {
            BookLevelInfo level = GameManager.currentManager.selectedBookLevel;
            if (level.type == LevelType.Learning)
            {
                // ComeFromViewName tells the gameplay scene which view to return to.
                GamePlay_DrawController.ComeFromViewName = "Vocabulary";
                controllerName = "GamePlay_Draw";
            }
            else if (level.type == LevelType.Test)
            {
                GamePlay_TestController.ComeFromViewName = "Vocabulary";
                controllerName = "GamePlay_Test";
                GameManager.currentManager.selectedTestList.Clear();

                // Level text such as "Quiz-3-4" splits into start 3 and end 4, and the list gets
                // (bookID, 3) and (bookID, 4), since both ends are inclusive.
                string[] texts = level.text.Split('-');
                int start = int.Parse(texts[1]);
                int end = int.Parse(texts[2]);

                for (int i = start; i <= end; i++)
                {
                    GameManager.currentManager.selectedTestList.Add(new KeyValuePair<string, int>(GameManager.currentManager.selectedBook.bookID, i));
                }
            }
            else if (level.type == LevelType.Quiz)
            {
                GamePlay_TestController.ComeFromViewName = "Vocabulary";
                controllerName = "GamePlay_Test";
                GameManager.currentManager.selectedTestList.Clear();

                string[] texts = level.text.Split('-');
                int start = int.Parse(texts[1]);
                int end = int.Parse(texts[2]);

                for (int i = start; i <= end; i++)
                {
                    GameManager.currentManager.selectedTestList.Add(new KeyValuePair<string, int>(GameManager.currentManager.selectedBook.bookID, i));
                }
            }
        }
        else
        {
            // A quiz name with no matching level, such as one generated by VocabularyCell.setText,
            // is flagged as non-level data, and its range is built the same way. Any other
            // unmatched text leaves controllerName empty.
            if (text.Contains("Quiz"))
            {
                GamePlay_TestController.NonLevelFileData = true;
                GamePlay_TestController.NonLevelFileDataName = text;

                GamePlay_TestController.ComeFromViewName = "Vocabulary";
                controllerName = "GamePlay_Test";
                GameManager.currentManager.selectedTestList.Clear();

                string[] texts = text.Split('-');
                int start = int.Parse(texts[1]);
                int end = int.Parse(texts[2]);

                for (int i = start; i <= end; i++)
                {
                    GameManager.currentManager.selectedTestList.Add(new KeyValuePair<string, int>(GameManager.currentManager.selectedBook.bookID, i));
                }
            }
        }
        
        // Recorded before loading so that coming back reopens the strip at this book.
        loadedMissionID = mission.bookID;
        LoadingManager.sharedManager.loadLevel(controllerName);
    }

    public void didButtonStoryBookClciked(BookInfo mission)
    {
        // Remembers the book before leaving, the same way as for levels.
        loadedMissionID = mission.bookID;
        StoryBook.loadScene(mission.bookID, "Vocabulary", true);
    }

    public bool checkCompletePreviousLevel(int levelIndex)
    {
        // Checks progress in the currently selected book rather than a cell's book. If fewer
        // entries are completed than levelIndex, it shows the no-permission alert and returns
        // false.
        int completedCount = Profile.selectedProfile.missionRecordInfo.completedLevel(GameManager.currentManager.selectedBook.bookID);
        if (completedCount < levelIndex)
        {
            AlertController.showAlert(null,
                                        "NoPermission",
                                        TextLocalized.getText("Alert_StarBall_NoPermission_Title"),
                                        TextLocalized.getText("Alert_StarBall_NoPermission_Content"),
                                        false,
                                        false,
                                        TextLocalized.getText("Alert_StarBall_NoPermission_Confirm"),
                                        string.Empty);
            return false;
        }


        return true;
    }
}
