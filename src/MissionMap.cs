/*
 * Drives the scrolling mission map for the selected book. Start builds one cell for each non-None
 * level entry, stacks the map background sprites and places the player avatar at the end of the
 * Bezier curve for the level it last stayed at. FixedUpdate then works through its states in
 * priority order: the reward flight after returning from a finished level, the first-visit scroll
 * intro, and walking the avatar curve by curve toward moveToLevel, loading the chosen game scene
 * once it arrives. A finished flight unlocks the next cell in a coroutine and sets a new walking
 * target; cell clicks set that target after purchase, trial and progress checks. Overlay panels
 * lead to the next book, downloading its files first if needed, or to the purchase view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class MissionMap : MonoBehaviour, AppFileDownloaderDelegate, LoadingManagerDelegate, NavigationBarDelegate, FlyAnimationDelegate, MissionLevelSelectorDelegate
{
    /// <summary>
    /// Index of the level just finished, read when the map starts; -1 means nothing was just
    /// finished, so no reward flight or unlock runs. It is reset to -1 after the unlock step and
    /// before every reload of this scene.
    /// </summary>
    public static int finishedLevel = -1;
	/// <summary>
	/// Stars earned on the quiz just finished. Start loads it from the profile, and each starball
	/// piece reaching the bar lowers it by one.
	/// </summary>
	public static int finishedLevelStarCount = 0;
    public GameObject _canvas = null;
    
    public NavigationBar _navigationBar = null;

    public ScrollRect _scrollRect = null;
    public GameObject _viewBackground = null;
    public GameObject _gmContent = null;
    public GameObject _gmScrollable = null;

    public GameObject _gPlayer = null;
    public Animator _gPlayerAnimator = null;
    public GameObject _gmLevelPanel = null;
    /// <summary>
    /// One instantiated cell for each level entry whose type is not None. Its index therefore
    /// differs from the levels index by the number of None entries skipped before it.
    /// </summary>
    private List<GameObject> _cells = null;

    public GameObject _completeCell = null;
    public GameObject _nextPlayCell = null;
    public GameObject _levelLockedCell = null;
    public GameObject _purchaseLockedCell = null;
    public GameObject _diamondCell = null;

    public GameObject _dragBallCell = null;
    public GameObject _dragBallLockedCell = null;

    /// <summary>
    /// Holds the path segment currently being walked. Curve k leads from level k-1 (t = 0) to level
    /// k (t = 1).
    /// </summary>
    public BezierCurve _curve = null;

    /// <summary>
    /// Map level where the avatar stands, counted as the index in advancedInfo.levels minus one. -1
    /// means no level has been completed yet.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// Level the avatar walks toward. FixedUpdate moves currentLevel toward it one segment at a
    /// time.
    /// </summary>
    private int moveToLevel;
    /// <summary>
    /// Curve parameter in [0,1]. Walking up starts it at 0 and raises it; walking down starts it at
    /// 1 and lowers it.
    /// </summary>
    private float movingCounter;
    private bool isSt = true;

    private bool isMovingUp = true;
    private bool isMoving = false;
    /// <summary>
    /// Set by a cell click so that loadGame runs once the avatar has reached moveToLevel.
    /// </summary>
    private bool waittingMoving = false;

    public GameObject _gmBlockPanel = null;

    public GameObject _gmCompleteMission = null;
    public Button _btnCompleteAndNextMission = null;
    public Button _btnCompleteMission = null;

    public GameObject _gmPurchaseMission = null;
    public Button _btnPurchaseAndNextMission = null;
    public Button _btnPurchaseBack = null;

    public FlyAnimation_Diamond _flyDiamond;
    public FlyAnimation_Star _flyStar;
    public FlyAnimation_StarBall _flyStarball;
    public GameObject _gmStarAnimation;
    public GameObject _gmDiamondAnimation;
    public Animator _starAnimator;
    public Animator _diamondAnimator;
    public GameObject _gmFlyingPanel;

    private GameObject _gmFlyingTarget_Star = null;
    private GameObject _gmFlyingTarget_Diamond = null;

    private GameObject _gmFlyingObject = null;
    private GameObject _gmFlyingTarget = null;
    /// <summary>
    /// True from the start of a reward flight until FlyAnimation_Finish runs; cell clicks are
    /// ignored while it is set.
    /// </summary>
    private bool _isFlyingAnimating = false;

    /// <summary>
    /// Set in Start when a level was just finished, so FixedUpdate starts the reward flight only
    /// after the loading screen has finished.
    /// </summary>
    private bool _isWaitLoading = false;
    /// <summary>
    /// Level type of the finished level, which picks between the star, diamond and starball
    /// flights.
    /// </summary>
    private int _isWaitLoadingType = -1;

    private GameObject _gmFlyingFromCell = null;

    /// <summary>
    /// True on a book with no completed level, until the intro scroll in FixedUpdate finishes.
    /// </summary>
    private bool _isFirstPlay = false;
    /// <summary>
    /// Intro state: 0 jumps to the bottom offset, 3 waits, 1 and 2 glide the scroll.
    /// </summary>
    private int _isFirstPlayStep = 0;
    /// <summary>
    /// Time.time value at which step 3 hands over to step 2.
    /// </summary>
    private float _isFirstPlaySleepToTime = 0;

    /// <summary>
    /// Guards the one-time Start_LevelManager call, which FixedUpdate makes once loading has ended.
    /// </summary>
    private bool LevelManagerLoadFlag = false;

    public FingerIdleAnimation fingerAnimation;

    public AppFileDownloader downloader = null;

    /// <summary>
    /// Stays true until the loading manager reports that its ending animation is done; the reward
    /// flight and the walking logic both wait on it.
    /// </summary>
    private bool isLoadingFlag = true;

    #region LoadingManagerDelegate
    void LoadingManagerDelegate.didEndingAnimationFinished()
    {
        this.isLoadingFlag = false;
    }
    #endregion
    #region AppFileDownloaderDelegate
    /// <summary>
    /// With new files, the download starts and this object is told the outcome through
    /// didAppFileDownloaderEnd. Without new files, the words are reloaded and the map scene reloads
    /// at once for the newly selected book.
    /// </summary>
    void AppFileDownloaderDelegate.didAppFileDownloaderHasNewFiles(AppFileDownloader downloader, bool hasFile)
    {
        if (hasFile)
        {
            downloader.startDownload();
        }
        else
        {
            if (downloader != null)
            {
                downloader.gameObject.SetActive(false);
            }

            GameManager.currentManager.reloadWords();
            MissionMap.finishedLevel = -1;
            SceneManager.LoadScene("MissionMap");
        }
    }
    #endregion
    #region FlyAnimationDelegate
    public void FlyAnimation_Start(FlyAnimation animation)
    {

    }
    /// <summary>
    /// Called as each flying piece lands. A starball piece lowers the remaining star count and
    /// redraws the score with it, using the same argument layout Start used for quizzes; star and
    /// diamond flights only refresh the score.
    /// </summary>
    public void FlyAnimation_Reach(FlyAnimation animation)
    {
        AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.convertTypeName("StarReach"), false, finishedLevelStarCount.ToString(), null, 0.75f);
        if (animation == _flyStarball)
        {
            finishedLevelStarCount--;
            _navigationBar.reloadScore(finishedLevelStarCount, 0);
        }
        else
        {
            _navigationBar.reloadScore();
        }
    }

    /// <summary>
    /// The flight has ended, so clicks are accepted again, and the next cell's unlock animation
    /// plays before the avatar is sent onward.
    /// </summary>
    public void FlyAnimation_Finish(FlyAnimation animation)
    {
        this._isFlyingAnimating = false;
        StartCoroutine(appearNewLevelObject());
    }

    /// <summary>
    /// Plays the unlock animation of the cell after the finished one, but only if the finished
    /// level was the newest completed one and that cell exists. It then hands over to
    /// finishedLevelOnLoadMap.
    /// </summary>
    IEnumerator appearNewLevelObject()
    {
        int completedLevel = Profile.selectedProfile.missionRecordInfo.completedLevel(GameManager.currentManager.selectedBook.bookID);

        // Example: with finishedLevel 4, the record must say 5, which means the finished level was
        // the newest, so _cells[5] is unlocked. Replaying an older level leaves the cells as they
        // are.
        if (completedLevel == MissionMap.finishedLevel + 1 && MissionMap.finishedLevel+1 < this._cells.Count)
        {
            Animator unlock = this._cells[MissionMap.finishedLevel+1].GetComponent<Animator>();

            // The state that assignLevelIcon gave the cell picks the animation: a locked starball,
            // a closed storybook, or otherwise a star cell whose animator was disabled.
            if (unlock.GetCurrentAnimatorStateInfo(0).IsName("starball_idle_locked"))
            {
                unlock.CrossFade("starball_unlock", 0.0f);
                // The zero-second wait lets the CrossFade take effect, so that the state length
                // read next belongs to the unlock animation and not to the idle state.
                yield return new WaitForSeconds(0.0f);
                yield return new WaitForSeconds(unlock.GetCurrentAnimatorStateInfo(0).length);
                unlock.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            else if (unlock.GetCurrentAnimatorStateInfo(0).IsName("storybook_idle"))
            {
                unlock.CrossFade("storybook_open", 0.0f);
                yield return new WaitForSeconds(0.0f);
                yield return new WaitForSeconds(unlock.GetCurrentAnimatorStateInfo(0).length);
                unlock.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            else
            {
                unlock.enabled = true;
                unlock.CrossFade("star_unlock", 0.0f);
                yield return new WaitForSeconds(0.0f);
                yield return new WaitForSeconds(unlock.GetCurrentAnimatorStateInfo(0).length);
                unlock.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }

        }

        this.finishedLevelOnLoadMap();
    }
    #endregion

    /// <summary>
    /// Builds the whole map in one pass: navigation bar, score, flight targets, panel buttons,
    /// level cells, background, and the avatar position and scroll position. Input stays blocked
    /// until a later step releases it.
    /// </summary>
    private void Start()
    {
        Device.logHistory("GamePlay_Map:" + GameManager.currentManager.selectedBook.bookID);
        GameManager.currentManager.selectedBook.loadAdvancedInfo();
        LoadingManager.sharedManager.setLoadLevelEnd(this);

        // Map input is blocked while the scene loads; it is released below for a plain visit, or
        // later by FixedUpdate.
        this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = false;

        AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0);
        this._navigationBar._delegate = this;
        List<string> indexArray = new List<string>();
        indexArray.Add(TextLocalized.getText("STRING_GamePlay_Mission"));
        this._navigationBar.setIndex(indexArray);
        this._navigationBar.setTitle(GameManager.currentManager.selectedBook.bookName);
        this._navigationBar.enableScore(true);

        // Freezes the avatar animation until it has a pose to show.
        this._gPlayerAnimator.speed = 0;

        this.currentLevel = Profile.selectedProfile.missionRecordInfo.stayLevel(GameManager.currentManager.selectedBook.bookID);
        // With no level completed, the avatar counts as standing before level 0, so the walk and
        // first-play logic start from -1.
        if (Profile.selectedProfile.missionRecordInfo.completedLevel(GameManager.currentManager.selectedBook.bookID) < 0)
        {
            this.currentLevel = -1;
        }
        this.moveToLevel = this.currentLevel;
        

        int missionLevelType = LevelType.Learning;
        // Coming back from a finished level, levels[currentLevel + 1] is taken as the level just
        // played. Its type decides what the score shows before the reward flight: (1,0) for
        // learning, (0,1) for tests, and the earned star count for quizzes.
        if (MissionMap.finishedLevel >= 0)
        {
            BookInfo book = GameManager.currentManager.selectedBook;
            BookLevelInfo level = book.advancedInfo.levels[this.currentLevel + 1];
            missionLevelType = level.type;
            if (missionLevelType == LevelType.Learning)
            {
                this._navigationBar.reloadScore(1, 0);
            }
            else if (missionLevelType == LevelType.Test)
            {
                this._navigationBar.reloadScore(0, 1);
            }
            else if (missionLevelType == LevelType.Quiz)
            {
                //starball add quiz type
                MissionMap.finishedLevelStarCount = Profile.selectedProfile.missionRecordInfo.getQuizFinisedID(book.bookID, level.text);
                this._navigationBar.reloadScore(MissionMap.finishedLevelStarCount, 0);
            }
        }
        else
        {
            this._navigationBar.reloadScore();
        }


        //targer's initialize

        this._gmFlyingTarget_Star = new GameObject("TargetStar");//initalize target star
        // Builds an invisible landing point for flying stars. It copies the star icon's layout,
        // switches to a centred pivot and anchors, and then moves under the flying panel.
        RectTransform target_star = this._gmFlyingTarget_Star.AddComponent<RectTransform>();
        RectTransform star = _navigationBar.getStarObj.GetComponent<RectTransform>();

        target_star.SetParent(star.transform);
        target_star.localScale = star.localScale;
        target_star.anchorMin = star.anchorMin;
        target_star.anchorMax = star.anchorMax;
        target_star.pivot = star.pivot;
        target_star.anchoredPosition = star.anchoredPosition;
        target_star.sizeDelta = star.sizeDelta;
        target_star.pivot = target_star.anchorMax = target_star.anchorMin = new Vector2(0.5f, 0.5f);
        // SetParent keeps the world position, so the target stays over the star icon while the
        // flying panel becomes its parent. Scale and a small offset are then adjusted for the
        // panel.
        target_star.SetParent(this._gmFlyingPanel.transform);
        target_star.localScale = new Vector3(0.68f, 0.68f, 1.0f);
        target_star.anchoredPosition -= new Vector2(2.0f, -3.0f);


        // Same landing point construction for diamonds, with its own scale and no offset.
        this._gmFlyingTarget_Diamond = new GameObject("TargetDiamond");//initalize target diamond
        RectTransform target_diamond = this._gmFlyingTarget_Diamond.AddComponent<RectTransform>();
        RectTransform diamond = this._navigationBar.getDiamondObj.GetComponent<RectTransform>();
        target_diamond.SetParent(diamond.transform);
        target_diamond.localScale = diamond.localScale;
        target_diamond.anchorMin = diamond.anchorMin;
        target_diamond.anchorMax = diamond.anchorMax;
        target_diamond.pivot = diamond.pivot;
        target_diamond.anchoredPosition = diamond.anchoredPosition;
        target_diamond.sizeDelta = diamond.sizeDelta;
        target_diamond.pivot = target_diamond.anchorMax = target_diamond.anchorMin = new Vector2(0.5f, 0.5f);
        target_diamond.SetParent(this._gmFlyingPanel.transform);
        target_diamond.localScale = new Vector3(0.58f, 0.58f, 1.0f);
       
        // The panel buttons route to two handlers; the bool picks between going forward and
        // closing.
        this._btnCompleteAndNextMission.onClick.AddListener(() => { this.buttonCompleteClicked(true); });
        this._btnCompleteMission.onClick.AddListener(() => { this.buttonCompleteClicked(false); });
        this._btnPurchaseAndNextMission.onClick.AddListener(() => { this.buttonPurchaseClicked(true); });
        this._btnPurchaseBack.onClick.AddListener(() => { this.buttonPurchaseClicked(false); });
        // All overlay panels start hidden and transparent.
        this.hiddenCompletBlock();

        //initalize level buttons.
        this._cells = new List<GameObject>();
        this.assignLevelIcon();
        
        //initalize background image.
        float sizeX = 0;
        float sizeY = 0;
        // Stacks the map sprites from the top down, centred horizontally. Each sprite overlaps the
        // one above it by one unit. Example: two 1000-high sprites sit at y 0 and -999, giving a
        // total height of 1998.
        List<Sprite> sprites = GameManager.currentManager.selectedBook.getFullMap();
        foreach (Sprite s in sprites)
        {
            GameObject newImg = new GameObject();
            newImg.transform.SetParent(this._viewBackground.transform);
            newImg.transform.localScale = Vector3.one;
            RectTransform newImg_transform = newImg.AddComponent<RectTransform>();
            newImg_transform.pivot = newImg_transform.anchorMax = newImg_transform.anchorMin = new Vector2(0.5f, 1.0f);
            newImg_transform.sizeDelta = s.rect.size;
            newImg_transform.anchoredPosition = new Vector2(0, -sizeY);

            Image imgCompoment = newImg.AddComponent<Image>();
            imgCompoment.sprite = s;

            sizeX = Mathf.Max(sizeX, newImg_transform.sizeDelta.x);
            sizeY += newImg_transform.sizeDelta.y - 1;
        }
        // The scrollable content takes the widest sprite's width and the stacked height.
        this._gmScrollable.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeX, sizeY);

        RectTransform _gPlayer_transform = this._gPlayer.GetComponent<RectTransform>();

        // A first-time visit has currentLevel -1, but curves start at index 0, so the curve lookup
        // is clamped to 0.
        if (this.moveToLevel < 0)
        {
            this.moveToLevel = 0;
        }
        string curvesPath = GameManager.currentManager.selectedBook.advancedInfo.curves1[this.moveToLevel];
        this._curve.setCurve(curvesPath);
        // The avatar stands at the end point (t = 1) of the curve leading to its level.
        _gPlayer_transform.anchoredPosition = this._curve.GetPoint(1);

        this.movePlayerToScrollViewCenter();

		// After a finished level, the flight waits for loading to end; otherwise the avatar
		// smiles, the finger hint shows and the map becomes scrollable at once.
		if (MissionMap.finishedLevel >= 0)
        {
		    this._isWaitLoading = true;
            this._isWaitLoadingType = missionLevelType;
        }
        else
        {
            this._gPlayerAnimator.CrossFade("girl_front_smile", 0f);
            this._gPlayerAnimator.speed = 1f;
            this.fingerAnimation.enableAnimation = true;
            this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        //first play
        if (Profile.selectedProfile.missionRecordInfo.completedLevel(GameManager.currentManager.selectedBook.bookID) < 0)
        {
            // On a first visit the avatar moves back to the start of curve 0, and input and the
            // finger hint stay off until the intro scroll in FixedUpdate ends.
            this._isFirstPlay = true;

            BezierCurve curve = new BezierCurve();
            curve.setCurve(GameManager.currentManager.selectedBook.advancedInfo.curves1[this.moveToLevel]);
            this._gPlayer.GetComponent<RectTransform>().anchoredPosition = curve.GetPoint(0f);

            this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = false;
            this.fingerAnimation.enableAnimation = false;
        }

        LoadingManager.sharedManager.setLoadLevelEnd(this);
    }

    private void Start_LevelManager()
    {
    }

    private void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Runs after the unlock animation. If the finished level was the second-to-last levels entry,
    /// which is the last map level, the book is done and the completion panel opens. Otherwise the
    /// avatar is sent one level ahead. Example: with 20 entries, finishedLevel 18 opens the panel.
    /// </summary>
    public void finishedLevelOnLoadMap()
    {
        if (MissionMap.finishedLevel == GameManager.currentManager.selectedBook.advancedInfo.levels.Count - 2)
        {
            this.showCompleteBlock(0);
        }
        else
        {
            this.moveToLevel = MissionMap.finishedLevel+1;
        }
        MissionMap.finishedLevel = -1;
    }
    /// <summary>
    /// Starts the reward flight from the finished level's cell toward the score bar. The level type
    /// picks star, diamond or starball, and only the starball flight is given the earned star
    /// count.
    /// </summary>
    public void flyingAnimationStart(int type, int fromLevel)
    {
        if (this.isLoadingFlag)
        {
            WaitForSeconds w = new WaitForSeconds(1);
            this.flyingAnimationStart(type, fromLevel);
            
            return;
        }
        this._isFlyingAnimating = true;

        if (type == LevelType.Test)
        {
            this._flyDiamond._delegate = this;
            this._flyDiamond.startAnimation(this._cells[fromLevel], this._gmFlyingTarget_Diamond);
        }
        else if (type == LevelType.Learning)
        {
            this._flyStar._delegate = this;
            this._flyStar.startAnimation(this._cells[fromLevel], this._gmFlyingTarget_Star);
        }
        else if (type == LevelType.Quiz)
        {
            this._flyStarball._delegate = this;
            this._flyStarball.startAnimation(this._cells[fromLevel], this._gmFlyingTarget_Star, MissionMap.finishedLevelStarCount);
        }
    }

    /// <summary>
    /// Scrolls so the avatar sits mid-view. Its y is first turned into a distance from the content
    /// top, which is how the scroll offset is measured.
    /// </summary>
    private void movePlayerToScrollViewCenter()
    {
        RectTransform _scrollRect_transform = this._scrollRect.GetComponent<RectTransform>();
        RectTransform _content_transform = this._scrollRect.content;
        RectTransform _gPlayer_transform = this._gPlayer.GetComponent<RectTransform>();

        Vector2 scrollSize = ETMethod.getNatSize(_scrollRect_transform);
        Vector2 scrollAnchoredPosition = _content_transform.anchoredPosition;

        Vector2 playerAnchoredPosition = _gPlayer_transform.anchoredPosition;
        playerAnchoredPosition.y = this._scrollRect.content.sizeDelta.y - playerAnchoredPosition.y;
        scrollAnchoredPosition.y = playerAnchoredPosition.y - scrollSize.y / 2;
        // Offsets under 200 snap to the top, and offsets past the end clamp to content height
        // minus view height. Example: content 4000, view 1000, avatar at y 1000 gives distance
        // 3000 and offset 2500, which is within the 3000 limit.
        if (scrollAnchoredPosition.y < 200)
        {
            scrollAnchoredPosition.y = 0;
        }
        else if (scrollAnchoredPosition.y > this._scrollRect.content.sizeDelta.y - scrollSize.y)
        {
            scrollAnchoredPosition.y = this._scrollRect.content.sizeDelta.y - scrollSize.y;
        }

        _content_transform.anchoredPosition = scrollAnchoredPosition;
    }

    /// <summary>
    /// Scrolls only when needed while walking. The caller passes isMovingUp as isDown. When false,
    /// the avatar is kept at least 500 below the view's top edge; when true, at most 1100 below it.
    /// </summary>
    private void followPlayer(bool isDown)
    {
        float above = 500;
        float under = 1100;

        RectTransform _scrollRect_transform = this._scrollRect.GetComponent<RectTransform>();
        RectTransform _content_transform = this._scrollRect.content;
        RectTransform _gPlayer_transform = this._gPlayer.GetComponent<RectTransform>();

        Vector2 scrollSize = ETMethod.getNatSize(_scrollRect_transform);
        Vector2 scrollAnchoredPosition = _content_transform.anchoredPosition;

        Vector2 playerAnchoredPosition = _gPlayer_transform.anchoredPosition;
        playerAnchoredPosition.y = this._scrollRect.content.sizeDelta.y - playerAnchoredPosition.y;
        
        bool moveScrollToPlayer = false;
        if (scrollAnchoredPosition.y + above > playerAnchoredPosition.y && !isDown)
        {
            scrollAnchoredPosition.y = playerAnchoredPosition.y - above;
            moveScrollToPlayer = true;
        }
        else if (scrollAnchoredPosition.y + under < playerAnchoredPosition.y && isDown)
        {
            // Example: offset 1000, avatar distance 2300 with isDown true. Since 1000 + 1100 <
            // 2300, the offset becomes 1200.
            scrollAnchoredPosition.y = playerAnchoredPosition.y - under;
            moveScrollToPlayer = true;
        }

        if(moveScrollToPlayer)
        {
            // The new offset is clamped to the scrollable range before it is applied.
            if (scrollAnchoredPosition.y < 0)
            {
                scrollAnchoredPosition.y = 0;
            }
            else if (scrollAnchoredPosition.y > this._scrollRect.content.sizeDelta.y - scrollSize.y)
            {
                scrollAnchoredPosition.y = this._scrollRect.content.sizeDelta.y - scrollSize.y;
            }
            _content_transform.anchoredPosition = scrollAnchoredPosition;
        }
    }

    private void paymentCheck()
    {
        bool isFirstMission = GameManager.currentManager.selectedBook.basicInfo.previousMission.Equals("-1");
        if (isFirstMission)
        {
            return;
        }
        if (GameManager.currentManager.selectedBook.isPurchased)
        {
            return;
        }
        this.showCompleteBlock(1);
    }

    #region animation control
    /// <summary>
    /// Runs one state per step, in priority order: the pending reward flight, the first-visit
    /// intro, the one-time level manager start, then walking. Each earlier state returns before the
    /// later ones.
    /// </summary>
    void FixedUpdate()
    {
        // The flight waits until the loading screen is gone and starts only once, from the cell of
        // currentLevel.
        if (this._isWaitLoading)
        {
            if (!this.isLoadingFlag)
            {
                this.flyingAnimationStart(this._isWaitLoadingType, this.currentLevel);
                this._isWaitLoading = false;
            }
            return;
        }

        if (this._isFirstPlay) //first play
        {
            // Jumps the content to its bottom offset, which is content height minus (canvas height
            // - 220), then holds for 1.5 seconds in step 3.
            if (this._isFirstPlayStep == 0) 
            {
                this._gmScrollable.GetComponent<CanvasGroup>().blocksRaycasts = false;

                Vector2 v = this._gmScrollable.GetComponent<RectTransform>().anchoredPosition;
                Vector2 v2 = v;
                v2.y = this._gmScrollable.GetComponent<RectTransform>().sizeDelta.y - (this._canvas.GetComponent<RectTransform>().sizeDelta.y - 220);
                this._gmScrollable.GetComponent<RectTransform>().anchoredPosition = v2;

                this._isFirstPlaySleepToTime = Time.time + 1.5f;
                this._isFirstPlayStep = 3;
            }
            
            // Moves the scroll 35 units per step toward the target, snapping once within 3.5.
            // Example: from offset 3940 to 0 this takes about 113 steps. Step 1 aims at the bottom
            // offset and then hands over to step 2.
            if (this._isFirstPlayStep == 1 || this._isFirstPlayStep == 2)
            {
                float y;
                if (this._isFirstPlayStep == 1)
                {
                    y = this._gmScrollable.GetComponent<RectTransform>().sizeDelta.y - (this._canvas.GetComponent<RectTransform>().sizeDelta.y - 220);

                }
                else
                {
                    y = 0;
                }

                Vector2 v = this._gmScrollable.GetComponent<RectTransform>().anchoredPosition;
                Vector2 v2 = v;
                v2.y = y;

                Vector2 v3 = Vector2.MoveTowards(v, v2, 35);
                if (Mathf.Abs(v2.y - v3.y) >= 3.5f)
                {
                    this._gmScrollable.GetComponent<RectTransform>().anchoredPosition = v3;
                }
                else
                {
                    this._gmScrollable.GetComponent<RectTransform>().anchoredPosition = v2;
                    if (this._isFirstPlayStep == 1)
                    {
                        this._isFirstPlayStep = 2;
                    }
                    else
                    {
                        // The intro is over, so both scroll layers accept input again.
                        this._isFirstPlay = false;
                        this._gmScrollable.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    }
                }

            }
            else if (this._isFirstPlayStep == 3)
            {
                // Step 3 is the pause after the jump; once it expires, step 2 scrolls back to the
                // top.
                if (Time.time > this._isFirstPlaySleepToTime)
                {
                    this._isFirstPlayStep = 2;
                }
            }
            return;
        }

        if (!this.LevelManagerLoadFlag)
        {
            if (!this.isLoadingFlag)
            {
                this.Start_LevelManager();
                this.LevelManagerLoadFlag = true;
            }
            return;
        }

        // Idle: if the target differs, pick the next segment. Walking up uses the new level's
        // curve from t = 0; walking down uses the current level's curve from t = 1 before
        // decrementing.
        if (!this.isMoving)
        {
            if (this.currentLevel != this.moveToLevel)
            {
				int iCurrentLevel = this.currentLevel;
				if (this.moveToLevel > this.currentLevel)
                {
					iCurrentLevel += 1;
                    this.currentLevel += 1;
					this.isMovingUp = true;
					this.movingCounter = 0;
				}
                else if (this.moveToLevel < this.currentLevel)
                {
					iCurrentLevel = this.currentLevel;
                    this.currentLevel -= 1;
					this.isMovingUp = false;
                    this.movingCounter = 1;
                }

				// Without a curve for the step, the avatar stays put and goes idle with input
				// enabled. currentLevel keeps its changed value, so later steps continue toward
				// moveToLevel.
				if (iCurrentLevel < GameManager.currentManager.selectedBook.advancedInfo.curves1.Count)
				{
					string curvesPath = GameManager.currentManager.selectedBook.advancedInfo.curves1[iCurrentLevel];
					this._curve.setCurve(curvesPath);
					RectTransform _gPlayer_transform = this._gPlayer.GetComponent<RectTransform>();
                	_gPlayer_transform.anchoredPosition = this._curve.GetPoint(this.movingCounter);
                	this.isMoving = true;
				}
				else 
				{
					iCurrentLevel -= 1;
					this._gPlayerAnimator.CrossFade("girl_front_smile", 0);
					this._gPlayerAnimator.speed = 1;
					this.fingerAnimation.enableAnimation = true;
					this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = true;
				}
            }
            else 
            {
                // At the target with a click pending, the chosen level's scene is loaded exactly
                // once.
                if (this.waittingMoving)
                {
                    this.waittingMoving = false;
                    this.loadGame();
                }
            }
        }
        else
        {
            // Walking. The avatar's top and bottom are measured from the content top, with 50
            // units of padding, so they can be compared with the visible range.
            float topPadding = 50;
            float scrollPadding = 500;

            RectTransform _scrollRect_transform = this._scrollRect.GetComponent<RectTransform>();
            RectTransform _content_transform = this._scrollRect.content;
            RectTransform _gPlayer_transform = this._gPlayer.GetComponent<RectTransform>();

            Vector2 scrollSize = ETMethod.getNatSize(_scrollRect_transform);
            Vector2 scrollAnchoredPosition = _content_transform.anchoredPosition;

            Vector2 playerAnchoredPosition = _gPlayer_transform.anchoredPosition;
            playerAnchoredPosition.y = this._scrollRect.content.sizeDelta.y + topPadding - playerAnchoredPosition.y;
            float target = playerAnchoredPosition.y - _gPlayer_transform.sizeDelta.y;
            float current = playerAnchoredPosition.y;

            // If the avatar is more than 500 units outside the view in the direction of travel,
            // this segment stops at once without moving the avatar or switching to the idle pose.
            if (target - scrollPadding > (_content_transform.anchoredPosition.y + scrollSize.y) && !this.isMovingUp)
            {
                this.isMoving = false;
                return;
            }
            else if (current + scrollPadding < _content_transform.anchoredPosition.y && this.isMovingUp)
            {
                this.isMoving = false;
                return;
            }

            // The step is 0.30 while the avatar is outside the view on its way toward it, and 0.03
            // otherwise, so a visible segment takes about 34 steps.
            if (this.isMovingUp)
            {
                if (current < _content_transform.anchoredPosition.y)
                {
                    this.movingCounter += 0.30f;
                }
                else
                {
                    this.movingCounter += 0.03f;
                }


            }
            else
            {
                if (target - 50 > (_content_transform.anchoredPosition.y + scrollSize.y))
                {
                    this.movingCounter -= 0.30f;
                }
                else
                {
                    this.movingCounter -= 0.03f;
                }
            }

            // The parameter is clamped to [0,1], and reaching either end finishes the segment.
            if (this.movingCounter < 0)
            {
                this.movingCounter = 0;
                this.isMoving = false;
            }
            else if (this.movingCounter > 1)
            {
                this.movingCounter = 1;
                this.isMoving = false;
            }


            // Only the last segment ends in the smile pose, with footsteps stopped and input
            // restored; intermediate stops go straight to the next segment.
            if (this.isMoving == false)
            {
                if (this.currentLevel == this.moveToLevel)
                {
                    this._gPlayerAnimator.CrossFade("girl_front_smile", 0);
                    this._gPlayerAnimator.speed = 1;
                    this.fingerAnimation.enableAnimation = true;
                    AudioManager.SoundEffect.stopSoundEffect(AudioManager.SoundEffect.Type.FootStep);
                    this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
            else
            {
                // The walk animation faces the way the next x position lies along the curve.
                float old = _gPlayer_transform.anchoredPosition.x;
                float to = this._curve.GetPoint(this.movingCounter).x;
                if (old < to)//to right
                {
                    this._gPlayerAnimator.enabled = true;
                    this._gPlayerAnimator.CrossFade("girl_toR_walk", 0);
                }
                else      // to left
                {
                    this._gPlayerAnimator.enabled = true;
                    this._gPlayerAnimator.CrossFade("girl_toL_walk", 0);
                }
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.FootStep, false);

                // On intermediate segments, stopping within 0.03 of an end avoids one extra step
                // before the next segment starts.
                if (currentLevel != moveToLevel)
                {
                    if (this.movingCounter < 0.03f)
                    {
                        this.isMoving = false;
                    }
                    else if (this.movingCounter > 0.97f)
                    {
                        this.isMoving = false;
                    }
                }
            }

            // The avatar is placed at the curve point and the scroll is then updated to follow it.
            _gPlayer_transform.anchoredPosition = this._curve.GetPoint(this.movingCounter);
            this.followPlayer(this.isMovingUp);
        }
    }
    #endregion

    #region Assign Level Icon
    /// <summary>
    /// Builds a cell for every level entry except None types. A prefab is picked from type, lock
    /// and progress, given its animation state and clickability, placed at the level's position,
    /// and linked to this object through its MissionLevelSelector.
    /// </summary>
    private void assignLevelIcon()
    {
        BookInfo book = GameManager.currentManager.selectedBook;
        int completedLevel = Profile.selectedProfile.missionRecordInfo.completedLevel(book.bookID);
        if (completedLevel < 0)
        {
            completedLevel = 0;
        }
        // The next-play index is the completed record clamped to 0, plus one. Example: a record of
        // -1 or 0 makes index 1 next; a record of 4 makes index 5 next.
        completedLevel += 1;
        bool isPurchased = GameManager.currentManager.selectedBook.isPurchased;
        for (int i = 0; i < GameManager.currentManager.selectedBook.advancedInfo.levels.Count; i++)
        {
            BookLevelInfo level = GameManager.currentManager.selectedBook.advancedInfo.levels[i];
            if (level.type == LevelType.None)
            {
                continue;
            }
            GameObject newObj = this._purchaseLockedCell;
            bool isLocked = false;
            //check is lock?
            if (!isPurchased)
            {
                // An unpurchased book locks entries above index 6 when it has a free trial, and
                // every entry above 0 when it does not.
                if (book.hasFreeTrial && i > 6)
                {
                    isLocked = true;
                }
                else if (!book.hasFreeTrial && i > 0)
                {
                    isLocked = true;
                }
            }
            // An unlocked learning level uses the complete prefab before the next-play index, and
            // the next-play prefab from there on. A locked one keeps the purchase-locked prefab.
            if (level.type == LevelType.Learning)
            {
                if (!isLocked)
                {
                    if (i < completedLevel)
                    {
                        newObj = this._completeCell;
                    }
                    else if (i == completedLevel)
                    {
                        newObj = this._nextPlayCell;
                    }
                    else
                    {
                        //keep next play icon display even from f-storybook
                        newObj = this._nextPlayCell;
                    }
                }
            }
            else if (level.type == LevelType.Test)
            {
                // Test levels always use the diamond prefab, whatever their lock state.
                newObj = this._diamondCell;
            }
            else if (level.type == LevelType.Quiz)
            {
                if (isLocked)
                {
                    newObj = this._dragBallLockedCell;
                }
                else
                {
                    newObj = this._dragBallCell;
                }
            }



            //assign finger animation
            if (i == completedLevel)
            {
                // The finger hint points at the next-play level, shifted 60 right and 60 down.
                // Example: position (100,-300) gives (160,-360).
                this.fingerAnimation.gameObject.GetComponent<RectTransform>().anchoredPosition = level.positionVector2-new Vector2(-60.0f,60.0f);
            }

            //instantiate a new button
            GameObject gmLevelCell = GameObject.Instantiate(newObj);
            // Cell names are the levels index plus a suffix for the state chosen below.
            string gmLevelCellName = i.ToString() + "Cell";

            if (level.type == LevelType.Learning)
            {
                if (!isLocked)
                {
                    if (i < completedLevel)
                    {
                        gmLevelCellName += "_complete";
                    }
                    else if (i == completedLevel)
                    {
                        gmLevelCellName += "_nextPlay";
                        // On a plain visit, the next-play star sparkles and is clickable. It also
                        // does when an older level was replayed: finishedLevel 3 with record 5
                        // gives 5 < 6.
                        if(MissionMap.finishedLevel == -1)
                        {
                            gmLevelCell.GetComponent<Animator>().CrossFade("star_sparkle01", 0.0f);
                            gmLevelCell.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        }
                        else if (MissionMap.finishedLevel+2 < completedLevel)
                        {
                            gmLevelCell.GetComponent<Animator>().CrossFade("star_sparkle01", 0.0f);
                            gmLevelCell.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        }
                        else
                        {
                            // When the newest level was just finished (record = finishedLevel +
                            // 1), the animator stays off until appearNewLevelObject enables it and
                            // plays the unlock.
                            gmLevelCell.GetComponent<Animator>().enabled = false;
                        }
                    }
                    else
                    {
                        // Learning levels past the next one stay still and do not take clicks.
                        gmLevelCellName += "_levelLocked";
                        gmLevelCell.GetComponent<Animator>().enabled = false;
                        gmLevelCell.GetComponent<CanvasGroup >().blocksRaycasts = false;
                    }
                }
            }
            else if (level.type == LevelType.Test)
            {
                gmLevelCellName += "_diamond";
                Animator anim = gmLevelCell.GetComponent<Animator>();
                // Finished tests show a diamond on a plain visit and a storybook diamond after a
                // level, while the next test opens directly only on a plain visit.
                if (i < completedLevel)
                {
                    if(MissionMap.finishedLevel == -1)
                    {
                        anim.CrossFade("diamond", 0.0f);
                    }
                    else
                    {
                        anim.CrossFade("storybook_diamond", 0.0f);
                    }
                }
                else if (i == completedLevel)
                {
                    // After a finished level, the next test stays a closed, unclickable storybook
                    // until appearNewLevelObject opens it.
                    if(MissionMap.finishedLevel == -1)
                    {
                        anim.CrossFade("storybook_diamond",0.0f);
                    }
                    else
                    {
                        anim.CrossFade("storybook_idle", 0.0f);
                        gmLevelCell.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                }
                else
                {
                    anim.CrossFade("storybook_idle",0.0f);
                    gmLevelCell.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
            }
            else if (level.type == LevelType.Quiz)
            {
                gmLevelCellName += "_DragBall";
                Animator anim = gmLevelCell.GetComponent<Animator>();
                if (!isLocked)
                {
                    if (i < completedLevel)
                    {
                        BookInfo info = GameManager.currentManager.selectedBook;
                        // This index is read even on a plain visit, in which case finishedLevel +
                        // 1 is 0.
                        BookLevelInfo finishedLevelInfo = info.advancedInfo.levels[MissionMap.finishedLevel + 1];


                        // Only the quiz just finished waits unlocked for its stars to fly in.
                        if (finishedLevelInfo.type == LevelType.Quiz && i == MissionMap.finishedLevel + 1)
                        {
                            anim.CrossFade("starball_idle_unlocked", 0.0f);
                        }
                        else
                        {
                            /*
                             * 1: one star
                             * 2: two star
                             * 3: three star
                            */
                            int star = Profile.selectedProfile.missionRecordInfo.getQuizFinisedID(book.bookID, level.text);
                            // A saved star count of 1 to 3 plays that count's appear animation at
                            // its end (normalized time 1) and freezes it with speed 0. A count of
                            // 0 shows the plain unlocked ball.
                            if (star == 0)
                            {
                                anim.CrossFade("starball_idle_unlocked", 0.0f);
                            }
                            else 
                            {
                                anim.CrossFade("starball_" + star + "_appear", 0.0f, 0, 1);
                                anim.speed = 0;
                            }
						}
                    }
                    else if (i == completedLevel)
                    {
                        // The next quiz sparkles on a plain visit, but stays locked after a
                        // finished level until the unlock coroutine runs.
                        if(MissionMap.finishedLevel == -1)
                        {
                            anim.CrossFade("starball_sparkle", 0.0f);
                        }
                        else
                        {
                            anim.CrossFade("starball_idle_locked", 0.0f);
                        }
                    }
                    else
                    {
                        anim.CrossFade("starball_idle_locked", 0);
                    }
                }
            }

            gmLevelCell.name = gmLevelCellName;
            RectTransform gmLevelCellR = gmLevelCell.GetComponent<RectTransform>();
            gmLevelCellR.SetParent(this._gmLevelPanel.transform);
            gmLevelCellR.localScale = Vector3.one;
            gmLevelCellR.anchoredPosition = level.positionVector2;

            // The selector may be on the cell itself or on a child. setContent hands it this
            // object and the level, so clicks come back to didETDelegateButtonClicked.
            MissionLevelSelector selector = gmLevelCell.GetComponent<MissionLevelSelector>();
            if (selector == null)
            {
                selector = gmLevelCell.GetComponentInChildren<MissionLevelSelector>();
            }

            // Cells are added in levels order, which is what the indexes used by the flight and
            // unlock code rely on.
            selector.setContent(this, level);
            this._cells.Add(gmLevelCell);
        }
    }

    #region MissionLevelSelectorDelegate
    /// <summary>
    /// Handles a cell click, ignored during a flight. The level must be purchasable and already
    /// reached; then the avatar walks there and loadGame runs on arrival.
    /// </summary>
    public void didETDelegateButtonClicked(MissionLevelSelector button, BookLevelInfo level)
    {
        if (_isFlyingAnimating == true)
        {
            return;
        }
        // Map level numbers are the levels index minus one, matching currentLevel and the curve
        // indexes.
        int moveToLevel = GameManager.currentManager.selectedBook.advancedInfo.levels.IndexOf(level) - 1;
        bool canPlay = false;//ture: can play , false: can't play

        // Purchased books allow every level. Trial books allow map levels below 6, the same
        // entries assignLevelIcon leaves unlocked. Books with neither allow none.
        if (!GameManager.currentManager.selectedBook.isPurchased)
            {
                if (GameManager.currentManager.selectedBook.hasFreeTrial)
                {
                    if (moveToLevel < 6)
                    {
                        canPlay = true;
                    }
                    else
                    {
                        canPlay = false;
                    }
                }
            }
            else
            {
                canPlay = true;
            }


        if (canPlay)
        {
            int completedLevel = Profile.selectedProfile.missionRecordInfo.completedLevel(GameManager.currentManager.selectedBook.bookID);
            if (completedLevel < 0)
            {
                completedLevel = 0;
            }
            completedLevel += 1;
            // Only reached levels may be played. Example: a record of 4 allows map levels 0 to 4.
            // Later ones are ignored without any panel.
            if (moveToLevel < completedLevel)
            {
                canPlay = true;
            }
            else
            {
                canPlay = false;
            }
        }
        else
        {
            // Levels blocked by purchase open the purchase panel.
            this.showCompleteBlock(1);
        }


        if (canPlay)
        {
            this.moveToLevel = GameManager.currentManager.selectedBook.advancedInfo.levels.IndexOf(level) - 1;
            GameManager.currentManager.selectedBookLevel = level;
            this.waittingMoving = true;

            // The stay level is saved before walking, so the next map visit starts the avatar at
            // the chosen level.
            Profile.selectedProfile.missionRecordInfo.setStay(GameManager.currentManager.selectedBook.bookID, this.moveToLevel);
            Profile.save();

            this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }
    #endregion

    #endregion

    #region loadGame
    /// <summary>
    /// Loads the scene for selectedBookLevel. Learning levels go to the drawing scene; tests and
    /// quizzes both go to the test scene with a freshly built item list.
    /// </summary>
    public void loadGame()
    {
        BookLevelInfo blevel = GameManager.currentManager.selectedBookLevel;

        string loadLevelName = string.Empty;
        if (blevel.type == LevelType.Learning)
        {
            GamePlay_DrawController.ComeFromViewName = null;
            loadLevelName = "GamePlay_Draw";
        }
        else if (blevel.type == LevelType.Test)
        {
            GamePlay_TestController.ComeFromViewName = null;
            loadLevelName = "GamePlay_Test";
            GameManager.currentManager.selectedTestList.Clear();
            
            // The level text is split on '-', and parts 1 and 2 give an inclusive range of item
            // numbers. Example: "T-3-5" adds items 3, 4 and 5, each paired with the book ID.
            // int.Parse throws if those parts are not numbers.
            string[] slist = blevel.text.Split('-');
            int start = int.Parse(slist[1]);
            int end = int.Parse(slist[2]);
            for (int i = start; i <= end; i++)
            {
                GameManager.currentManager.selectedTestList.Add(new KeyValuePair<string, int>(GameManager.currentManager.selectedBook.bookID, i));
            }
        }
        else if (blevel.type == LevelType.Quiz)
        {
            GamePlay_TestController.ComeFromViewName = null;
            loadLevelName = "GamePlay_Test";
            GameManager.currentManager.selectedTestList.Clear();

            string[] slist = blevel.text.Split('-');
            int start = int.Parse(slist[1]);
            int end = int.Parse(slist[2]);
            for (int i = start; i <= end; i++)
            {
                GameManager.currentManager.selectedTestList.Add(new KeyValuePair<string, int>(GameManager.currentManager.selectedBook.bookID, i));
            }
        }
        // Loading goes through the loading manager, which also shows its loading screen.
        LoadingManager.sharedManager.loadLevel(loadLevelName);
    }
    #endregion
    #region CompleteBlock
    /// <summary>
    /// Deactivates the blocker and both panels and resets their alpha to 0. showCompleteBlock calls
    /// it first, so at most one panel is ever active.
    /// </summary>
    public void hiddenCompletBlock()
    {
        this._gmBlockPanel.SetActive(false);

        this._gmCompleteMission.SetActive(false);
        this._gmCompleteMission.GetComponent<CanvasGroup>().alpha = 0f;

        this._gmPurchaseMission.SetActive(false);
        this._gmPurchaseMission.GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Type 0 shows the book-complete panel and type 1 the purchase panel, both behind the input
    /// blocker.
    /// </summary>
    public void showCompleteBlock(int type)
    {
        this.hiddenCompletBlock();
        this._gmBlockPanel.SetActive(true);
        if (type == 0)
        {
            this._gmCompleteMission.SetActive(true);
        }
        else if (type == 1)
        {
            this._gmPurchaseMission.SetActive(true);
        }
    }

    void completeAndNextClicked() { this.buttonCompleteClicked(true); }
    void completeCloseClicked() { this.buttonCompleteClicked(false); }

    /// <summary>
    /// Forward selects the following book unless it is coming soon or being prepared, in which case
    /// an alert says every mission is done. Close restores map input and hides the panels.
    /// </summary>
    private void buttonCompleteClicked(bool isNext)
    {
        if (isNext)
        {
            // getBook is called with the index after the current book; that book's status decides
            // between the alert and the switch.
            int bookIndex = GameManager.currentManager.getBookIndex(GameManager.currentManager.selectedBook);
            BookInfo book = GameManager.currentManager.getBook(bookIndex + 1);
            if (book.status == BookInfo.BookStatus.ComingSoon || book.status == BookInfo.BookStatus.Preparing)
            {
                AlertController.showAlert(null, "alertTag", TextLocalized.getText("Alert_Finished_All_Mission_Title"), TextLocalized.getText("Alert_Finished_All_Mission_Content"), false, false, TextLocalized.getText("Alert_Finished_All_Mission_Confirm"), string.Empty);
            }
            else
            {
                GameManager.currentManager.selectedBook = book;
                this.doDownloadNewBook(book);
            }
        }
        else
        {
            this._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.hiddenCompletBlock();
        }
    }
    /// <summary>
    /// Opens the map for a newly selected book. A purchased book without its advanced info or with
    /// missing text is downloaded first, and the reload then happens in the downloader callbacks.
    /// Otherwise the scene reloads at once.
    /// </summary>
    private void doDownloadNewBook(BookInfo bookInfo)
    {
        // Without an assigned downloader, the shared one from AppManager is used.
        if (this.downloader == null)
        {
            this.downloader = AppManager.sharedManager._dataDownloader;
        }
        if (bookInfo.isPurchased)
        {
            if (!bookInfo.isDownloadedAdvancedInfo || bookInfo.getMissingText().Length > 0)
            {
                this.downloader._delegate = this;
                this.downloader.gameObject.SetActive(true);
                // When the OBB file is not downloaded yet, the downloader is told to include it.
                if (!AppManager.sharedManager.obbFileDownloaded)
                {
                    this.downloader.isOBBFileInclude = true;
                }
                this.downloader.setDownloadBookID(bookInfo.bookID);
                return;
            }
        }
        // finishedLevel is cleared so the reloaded map does not replay a reward or unlock for the
        // previous book.
        MissionMap.finishedLevel = -1;
        SceneManager.LoadScene("MissionMap");
    }
    #endregion

    void purchaseAndNextClicked() { this.buttonPurchaseClicked(true); }
    void purchaseBackClicked() { this.buttonPurchaseClicked(false); }

    /// <summary>
    /// Buying saves the current target level as the stay point and then opens the purchase view.
    /// Going back only hides the panels.
    /// </summary>
    private void buttonPurchaseClicked(bool isPurchase)
    {
        if (isPurchase)
        {
            Profile.selectedProfile.missionRecordInfo.setStay(GameManager.currentManager.selectedBook.bookID, this.moveToLevel);
            PurchaseXML.showPurhaseView();
        }
        else
        {
            this.hiddenCompletBlock();
        }
    }

    //MARK : NavigationBarDelegate
    public void didNavigationIndexClicked(int index)
    {
        // The back index saves the stay point and returns to the mission selection scene.
        if (index <= 0)
        {
            Profile.selectedProfile.missionRecordInfo.setStay(GameManager.currentManager.selectedBook.bookID, this.moveToLevel);
            SceneManager.LoadScene("MissionSelection");
        }
    }

    public void didAppFileDownloaderProgress(AppFileDownloader downloader, float progress, int fileCount, int fileTotalCount)
    {
    }
    /// <summary>
    /// Once the download ends, the downloader is hidden, the words are reloaded and the map reopens
    /// for the selected book with no pending reward.
    /// </summary>
    public void didAppFileDownloaderEnd(AppFileDownloader downloader)
    {
        if (downloader != null)
        {
            downloader.gameObject.SetActive(false);
        }
        GameManager.currentManager.reloadWords();
        MissionMap.finishedLevel = -1;
        SceneManager.LoadScene("MissionMap");
    }
}
