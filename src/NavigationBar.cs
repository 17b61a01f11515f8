/*
 * Builds a navigation bar UI at runtime by creating GameObjects with RectTransform, Image, Button
 * and Text components under this component's object. It has several independent sections: a row of
 * index labels with separators, star and diamond digit counters, progress slots with a moving
 * marker, a title button, cloned heart icons, and a "left/right" test-level number. Public setters
 * such as setIndex, reloadScore, setProgress, setTitle, initHeartWithCount and setTestLevel
 * rebuild these sections. Layout works by adding each child's width plus a spacing to a running
 * offset field, then sizing the parent panel from the final offset. Index-button clicks and the
 * top-left button both go through onButtonIndexClicked, which either quits the application or
 * forwards the index to _delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NavigationBar : MonoBehaviour
{
    /// <summary>
    /// Receives didNavigationIndexClicked with the 0-based label index, or -1 from the top-left
    /// button, unless _isBackToExitApp is set.
    /// </summary>
    public NavigationBarDelegate _delegate;
    public GameObject _contentPanel;
    public Font _font;
    public Button _btnLeftTop;
    public bool _enableIndexList;
    /// <summary>
    /// When true, every index click and the top-left click call Application.Quit instead of
    /// notifying the delegate.
    /// </summary>
    public bool _isBackToExitApp;
    /// <summary>
    /// Labels in left-to-right order, read by initIndexList; setIndex stores the caller's list
    /// itself rather than a copy.
    /// </summary>
    public List<string> _indexString;
    private List<GameObject> _gmIndexList;
    /// <summary>
    /// Separator images between consecutive labels; when labels exist it holds one fewer entry than
    /// _gmIndexList.
    /// </summary>
    private List<GameObject> _gmIndexNextList;
    /// <summary>
    /// Items are placed at x = _positionLeftStart + _positionLeftNext, measured from the bar's
    /// left-middle anchor.
    /// </summary>
    private float _positionLeftStart = 367.0f;
    private float _positionPositionY = 10f;
    private float _positionSpace = 20.0f;
    /// <summary>
    /// Running offset. Each created label or separator advances it by its own width plus
    /// _positionSpace, and clearIndexList resets it to zero.
    /// </summary>
    private float _positionLeftNext = 0.0f;
    private Sprite _spBackground;
    private Sprite _spNext;
    private Color _colorIndexDefault = Color.white;
    private Color _colorIndexLast = new Color(0.972549f, 0.9372549f, 0.141176477f);
    //ScoreCounter
    public bool _enableScore;
    /// <summary>
    /// Right-anchored container built once by createScoreUI; it holds the star and diamond panels
    /// side by side.
    /// </summary>
    private GameObject _panelScore;
    private GameObject _panelStarCounter;
    private GameObject _panelStar;
    private GameObject _panelDiamondCounter;
    private GameObject _panelDiamond;
    /// <summary>
    /// Starting value of the star display; reloadScore shows this minus its argument, floored at 0.
    /// </summary>
    public int _counterStar;
    public int _counterDiamond;
    private GameObject _starObj;
    private GameObject _diamondObj;
    /// <summary>
    /// Progresses the count.
    /// </summary>
    public bool _enableProgressCount;
    public int _progressCount;
    public Sprite _spriteProgressEmpty;
    public Sprite _spriteProgressFill;
    public Sprite _spriteProgressPlaying;
    public Sprite _spriteProgressBackground;
    /// <summary>
    /// Right-anchored backing panel, created lazily by clearProgressCount and resized by
    /// initProgressCount to fit every slot.
    /// </summary>
    private GameObject _PanelProgressBackground;
    private List<GameObject> _gmProgressList;
    /// <summary>
    /// Marker that progressMove centres over one slot; it is recreated on every initProgressCount.
    /// </summary>
    private GameObject _gmProgressPlaying;
    private float _progressBackgroundHeight = 71;
    private float _progressBackgroundPosX = -50;
    private float _progressBackgroundPosY = 10;
    private float _progressNextPosStart = 20;
    private float _progressNextPosLeft;
    /// <summary>
    /// Largest width and height of the empty and fill sprites. Every slot uses this size, so slot
    /// spacing does not depend on which sprite a slot shows.
    /// </summary>
    private Vector2 _progressImageSize;
    private float _progressPosSpace = 13;
    /// <summary>
    /// Title
    /// </summary>
    public bool _enableTitle;
    /// <summary>
    /// Created once by createTittleButton; its Button component is disabled, so it only displays.
    /// </summary>
    private Button _btnTitle;
    private Sprite _spriteTitleBackground;
    private string _title;
    private Color _titleColor = new Color(0.28627452f, 0.086274508f, 0.133333337f);
    private int _titleSize = 90;
    /// <summary>
    /// Heart count
    /// </summary>
    public bool _enableHeartCount;
    public int _heartCount;
    public Sprite _spriteHeartEmpty;
    public Sprite _spriteHeartFill;
    /// <summary>
    /// Set back to null by clearHeartUI, which lets initHeartBaseUI build the hearts again.
    /// </summary>
    private GameObject _PanelHeartBackground;
    private List<GameObject> _gmHeartList;
    private GameObject _gmHeartPlaying;
    private float _heartBackgroundHeight = 71;
    private float _heartBackgroundPosX = -417;
    private float _heartBackgroundPosY = 10;
    private float _heartNextPosStart = 20;
    private float _heartNextPosLeft;
    private float _heartPosSpace = 13;
    /// <summary>
    /// Fixed layout step for hearts, because hearts are scene clones and their own size is never
    /// read.
    /// </summary>
    private float _heartImageWidth = 106f;
    /// <summary>
    /// testLevel
    /// </summary>
    public bool _enableTestLevel;
    /// <summary>
    /// Digit and slash images of the test-level display, destroyed and rebuilt by every
    /// setTestLevel call.
    /// </summary>
    public List<GameObject> _gmTestLevelList;
    private GameObject _PanelTestLevel;
    private float _testLevelBackgroundPosX = -79;
    private float _testLevelBackgroundPosY = 10;

    //clear and init navigation index list
    public void clearIndexList()
    {
        // Resetting the offset first makes a rebuild start again at _positionLeftStart. On first
        // use the lists are null and are only created; later calls destroy the old objects before
        // emptying the lists.
        _positionLeftNext = 0.0f;

        //index list
        if (_gmIndexList == null)
            _gmIndexList = new List<GameObject>();
        else
        {
            foreach (GameObject gm in _gmIndexList)
            {
                Destroy(gm);
            }
            // Destroy only takes effect at the end of the frame, but the list is emptied now, so
            // new items are named and indexed from 0.
            _gmIndexList.Clear();
        }

        //button list
        if (_gmIndexNextList == null)
            _gmIndexNextList = new List<GameObject>();
        else
        {
            foreach (GameObject gm in _gmIndexNextList)
            {
                DestroyObject(gm);
            }
            _gmIndexNextList.Clear();
        }
    }

    //new navigation item with image
    public void initIndexList()
    {
        // Clearing first keeps repeated calls from stacking a second row of buttons; both sprites
        // are reloaded on every call.
        clearIndexList();

        //load image from resource
        _spBackground = ETMethod.loadImageFromResource("Data/NavigationBar/NavigationPositionBG");
        _spNext = ETMethod.loadImageFromResource("Data/NavigationBar/NavigationPositionNext");

        // Labels A, B, C produce A, separator, B, separator, C, so no separator comes first or
        // last. An empty list builds nothing, and a null list throws at the foreach.
        foreach (string s in _indexString)
        {
            //init next
            if (_gmIndexList.Count != 0)
                _gmIndexNextList.Add(addButtonIndexNext());

            // The buttons made so far give this label's position, so only the final entry gets
            // the highlight colour, even when its label repeats.
            _gmIndexList.Add(addButtonIndex(s, _gmIndexList.Count == _indexString.Count - 1));
        }
    }

    //index button method
    public GameObject addButtonIndex(string indexString, bool isLast)
    {
        // Expects initIndexList to have loaded _spBackground already, because its rect sets the
        // minimum button size below.
        Sprite sptmp = _spBackground;

        // The current count is both this button's name prefix and the index its click reports.
        GameObject gmIndex = new GameObject(_gmIndexList.Count + "_ButtonIndex");
        gmIndex.transform.SetParent(gameObject.transform);
        gmIndex.transform.localScale = Vector3.one;

        Image image = gmIndex.AddComponent<Image>();
        image.type = Image.Type.Sliced;
        image.sprite = sptmp;

        Button buttonIndex = gmIndex.AddComponent<Button>();
        // Copying the count into a local freezes it per button; a lambda reading
        // _gmIndexList.Count would get the count at click time instead.
        int index = _gmIndexList.Count;
        buttonIndex.onClick.AddListener(() =>
        {
            onButtonIndexClicked(index);
        });

        ETButtonSoundEffect se = gmIndex.AddComponent<ETButtonSoundEffect>();
        se.PointerDownType = "OnClick";

        //find 
        RectTransform rt = gmIndex.GetComponent<RectTransform>();
        // With a left-middle pivot and anchor, anchoredPosition.x is the button's left edge, so
        // the running offset can place items side by side.
        rt.pivot = new Vector2(0, 0.5f);
        rt.anchorMin = rt.anchorMax = new Vector2(0, 0.5f);
        rt.anchoredPosition = new Vector2(_positionLeftStart + _positionLeftNext, _positionPositionY);
        //text setting
        {
            GameObject gmIndexText = new GameObject(_gmIndexList.Count + "_ButtonIndex_Text");
            gmIndexText.transform.SetParent(gmIndex.transform);
            gmIndexText.transform.localScale = Vector3.one;

            //adjust width
            ContentSizeFitter fitter = gmIndexText.AddComponent<ContentSizeFitter>();
            // Makes the text rect follow the label's preferred width.
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;


            //init text
            Text text = gmIndexText.AddComponent<Text>();
            text.text = indexString;
            text.fontSize = 45;
            text.font = _font;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = isLast ? _colorIndexLast : _colorIndexDefault;

            AppLanguageTextControl languageControl = gmIndexText.AddComponent<AppLanguageTextControl>();

            RectTransform rtText = gmIndexText.GetComponent<RectTransform>();
            rtText.anchoredPosition = Vector2.zero;
            rtText.sizeDelta = new Vector2(text.preferredWidth, rt.sizeDelta.y);

            // The width is text plus 30 padding, but never less than the background sprite. For a
            // 120-wide sprite, a 140-wide text gives 170 and a 60-wide text gives 120; the height
            // is always the sprite's height.
            float width = text.preferredWidth + 30; //go far
            Vector2 v = sptmp.rect.size;
            v.x = (width < v.x) ? v.x : width;
            rt.sizeDelta = v;


            // For example, a 170-wide button with the 20 spacing moves the next item 190 to the
            // right.
            _positionLeftNext += rt.sizeDelta.x + _positionSpace;
        }

        return gmIndex;

    }

    //next position method
    public GameObject addButtonIndexNext()
    {
        // Separators are named by their own count, which is one behind the label count at this
        // point.
        GameObject gm = new GameObject(_gmIndexNextList.Count + "_ButtonIndexNext");
        gm.transform.SetParent(gameObject.transform);
        gm.transform.localScale = Vector3.one;

        Image image = gm.AddComponent<Image>();
        image.type = Image.Type.Sliced;
        image.sprite = _spNext;

        //find 
        RectTransform rt = gm.GetComponent<RectTransform>();
        rt.pivot = new Vector2(0, 0.5f);
        rt.anchorMin = rt.anchorMax = new Vector2(0, 0.5f);
        rt.anchoredPosition = new Vector2(_positionLeftStart + _positionLeftNext, _positionPositionY);
        // A separator keeps its sprite's natural size and advances the shared offset exactly as a
        // label does.
        rt.sizeDelta = _spNext.rect.size;
        _positionLeftNext += rt.sizeDelta.x + _positionSpace;

        return gm;
    }

    /// <summary>
    /// Receives 0-based label indexes from index buttons and -1 from the top-left button wired in
    /// Start.
    /// </summary>
    public void onButtonIndexClicked(int index)
    {
        if (_isBackToExitApp)
        {
            Application.Quit();
        }
        else
        {
            _delegate.didNavigationIndexClicked(index);
        }
    }

    public void setIndex(List<string> indexString)
    {
        _enableIndexList = true;
        _indexString = indexString;
        // Rebuilds the whole row, so earlier labels and separators are destroyed.
        initIndexList();
    }

    #region ScoreCounter

    /// <summary>
    /// Null until createScoreUI has run.
    /// </summary>
    public GameObject getStarObj
    {
        get
        {
            return _starObj;
        }
    }

    public GameObject getDiamondObj
    {
        get
        {
            return _diamondObj;
        }
    }

    /// <summary>
    /// Builds the score UI if needed, shows or hides it, then copies the selected profile's totals
    /// into the counters. The digits on screen change only on the next reloadScore.
    /// </summary>
    public void enableScore(bool enable)
    {
        _enableScore = enable;
        createScoreUI();
        _panelScore.SetActive(enable);
        setStarScore(Profile.selectedProfile.star);
        setDiamondScore(Profile.selectedProfile.diamand);
    }

    /// <summary>
    /// Only stores the value; the display redraws on the next reloadScore.
    /// </summary>
    public void setStarScore(int Score)
    {
        _counterStar = Score;
    }

    public void setDiamondScore(int Score)
    {
        _counterDiamond = Score;
    }

    /// <summary>
    /// Create scoreUI.
    /// </summary>
    public void createScoreUI()
    {
        // The guard makes this idempotent, so every score method can call it before touching the
        // panels.
        if (_panelScore == null)
        {
            _panelScore = new GameObject("_panelScore");
            RectTransform panelScoreRectTransform = _panelScore.AddComponent<RectTransform>();
            panelScoreRectTransform.SetParent(gameObject.transform, false);
            panelScoreRectTransform.localScale = Vector3.one;
            panelScoreRectTransform.anchorMin = new Vector2(1, 0.5f);
            panelScoreRectTransform.anchorMax = new Vector2(1, 0.5f);
            panelScoreRectTransform.pivot = new Vector2(1, 0.5f);
            panelScoreRectTransform.sizeDelta = new Vector2(0, 0);
            // Zero-size box pinned to the bar's right-middle edge, 65 left and 17 up; its children
            // lay out leftward from its right edge.
            panelScoreRectTransform.anchoredPosition = new Vector2(-65, 17);

            GameObject starImage;
            GameObject diamondImage;

            _panelStar = new GameObject("_panelStar");
            RectTransform panelStarRectTransform = _panelStar.AddComponent<RectTransform>();
            panelStarRectTransform.SetParent(panelScoreRectTransform.gameObject.transform, false);
            panelStarRectTransform.localScale = Vector3.one;
            panelStarRectTransform.anchorMin = new Vector2(1, 0);
            // Vector3.one converts to (1,1), so with anchorMin (1,0) the panel spans the parent's
            // full height at its right edge.
            panelStarRectTransform.anchorMax = Vector3.one;
            panelStarRectTransform.pivot = new Vector2(1, 0.5f);
            panelStarRectTransform.sizeDelta = new Vector2(0, 0);
            {
                //index
                starImage = new GameObject("gameObjectImageStar");
                RectTransform starRectTransform = starImage.AddComponent<RectTransform>();
                starRectTransform.SetParent(panelStarRectTransform.gameObject.transform, false);
                starRectTransform.localScale = Vector3.one;
                starRectTransform.pivot = new Vector2(1, 0.5f);
                starRectTransform.anchorMin = starRectTransform.anchorMax = new Vector2(1, 0.5f);
                starRectTransform.anchoredPosition = new Vector2(0, 0);
                Sprite starSprite = ETMethod.loadImageFromResource("Data/NavigationBar/NavigationStar");
                starImage.AddComponent<Image>().sprite = starSprite;
                starRectTransform.sizeDelta = starSprite.rect.size;
                {
                    //score
                    _panelStarCounter = new GameObject("_panelStarCounter");
                    RectTransform counterRectTransform = _panelStarCounter.AddComponent<RectTransform>();
                    counterRectTransform.SetParent(panelStarRectTransform.gameObject.transform, false);
                    counterRectTransform.localScale = Vector3.one;
                    counterRectTransform.anchorMin = new Vector2(1, 0);
                    counterRectTransform.anchorMax = new Vector2(1, 1);
                    counterRectTransform.pivot = new Vector2(1, 0.5f);
                    counterRectTransform.sizeDelta = new Vector2(0, 0);
                    // Digits start 125 left of the panel's right edge and grow leftward, leaving
                    // the icon at the right.
                    counterRectTransform.anchoredPosition = new Vector2(-125, 0);
                }
            }

            // The diamond panel sits at the score panel's right edge; reloadScore then shifts the
            // star panel to the left of it.
            _panelDiamond = new GameObject("_panelDiamond");
            RectTransform panelDiamondRectTransform = _panelDiamond.AddComponent<RectTransform>();
            panelDiamondRectTransform.SetParent(panelScoreRectTransform.gameObject.transform, false);
            panelDiamondRectTransform.localScale = Vector3.one;
            panelDiamondRectTransform.anchorMin = new Vector2(1, 0);
            panelDiamondRectTransform.anchorMax = Vector3.one;
            panelDiamondRectTransform.pivot = new Vector2(1, 0.5f);
            panelDiamondRectTransform.sizeDelta = new Vector2(0, 0);
            panelDiamondRectTransform.pivot = new Vector2(1, 0.5f);
            {
                //index
                diamondImage = new GameObject("gameObjectImageDiamond");
                RectTransform diamondRectTransform = diamondImage.AddComponent<RectTransform>();
                diamondRectTransform.SetParent(panelDiamondRectTransform.gameObject.transform, false);
                diamondRectTransform.localScale = Vector3.one;
                diamondRectTransform.pivot = new Vector2(1, 0.5f);
                diamondRectTransform.anchorMin = diamondRectTransform.anchorMax = new Vector2(1, 0.5f);
                diamondRectTransform.anchoredPosition = new Vector2(0, 0);
                Sprite diamondSprite = ETMethod.loadImageFromResource("Data/NavigationBar/NavigationDiamond");
                diamondImage.AddComponent<Image>().sprite = diamondSprite;
                diamondRectTransform.sizeDelta = diamondSprite.rect.size;
                {
                    //score
                    _panelDiamondCounter = new GameObject("_panelDiamondCounter");
                    RectTransform counterRectTransform = _panelDiamondCounter.AddComponent<RectTransform>();
                    counterRectTransform.SetParent(panelDiamondRectTransform.gameObject.transform, false);
                    counterRectTransform.localScale = Vector3.one;
                    counterRectTransform.anchorMin = new Vector2(1, 0);
                    counterRectTransform.anchorMax = new Vector2(1, 1);
                    counterRectTransform.pivot = new Vector2(1, 0.5f);
                    counterRectTransform.sizeDelta = new Vector2(0, 0);
                    counterRectTransform.anchoredPosition = new Vector2(-125, 0);
                }
            }

            _starObj = starImage;
            _diamondObj = diamondImage;
        }
    }

    /// <summary>
    /// The diamond part runs first because the star panel's position is computed from the diamond
    /// panel's width.
    /// </summary>
    public void reloadScore(int starScore, int diamondScore)
    {
        createScoreUI();
        //diamond part
        {
            //Clear 
            foreach (Image img in _panelDiamondCounter.GetComponentsInChildren<Image>())
            {
                Destroy(img.gameObject);
            }

            float left = 0;

            // For example, a counter of 120 and an argument of 25 shows "95". The floor at 0 also
            // keeps a '-' out of the string, which int.Parse below would reject.
            int left_diamond = _counterDiamond - diamondScore;
            if (left_diamond < 0) left_diamond = 0;
            string scoreString = left_diamond.ToString();
            // Digits are placed right to left, each with its right edge at left. For "95", the "5"
            // goes at 0 and the "9" at minus the width of the "5", so the number still reads
            // normally.
            for (int i = scoreString.Length - 1; i >= 0; i--)
            {
                int number = int.Parse(scoreString.Substring(i, 1));
                // Diamonds use digit style 1 and stars use style 0.
                string spriteName = "Data/Number/NumberStyle_1_" + number;
                Sprite spriteNumber = Resources.Load<Sprite>(spriteName);

                //show left
                //create image for 
                GameObject Number = new GameObject("Number_" + number);
                Number.transform.SetParent(_panelDiamondCounter.transform);
                Number.transform.localScale = Vector3.one;
                RectTransform NumberRectTransform = Number.AddComponent<RectTransform>();
                NumberRectTransform.pivot = new Vector2(1, 0.5f);
                NumberRectTransform.anchorMin = NumberRectTransform.anchorMax = new Vector2(1, 0.5f);
                NumberRectTransform.anchoredPosition = new Vector2(left, 0);
                NumberRectTransform.sizeDelta = spriteNumber.rect.size;
                Image NumberImage = Number.AddComponent<Image>();
                NumberImage.sprite = spriteNumber;

                left -= NumberRectTransform.sizeDelta.x;// //move right position
            }

            //fit size
            Vector2 panelDiamondSize = new Vector2(Mathf.Abs(left) + 136, 0);
            _panelDiamond.GetComponent<RectTransform>().sizeDelta = panelDiamondSize;
            Vector2 panelStarPosition = new Vector2(-panelDiamondSize.x, 0);
            _panelStar.GetComponent<RectTransform>().anchoredPosition = panelStarPosition;



        }
        //Star Part
        {
            //Clear 
            foreach (Image img in _panelStarCounter.GetComponentsInChildren<Image>())
            {
                Destroy(img.gameObject);
            }

            float left = 0;
            int left_star = _counterStar - starScore;
            if (left_star < 0) left_star = 0;
            string scoreString = left_star.ToString();
            for (int i = scoreString.Length - 1; i >= 0; i--)
            {
                int number = int.Parse(scoreString.Substring(i, 1));
                string spriteName = "Data/Number/NumberStyle_0_" + number;
                Sprite spriteNumber = Resources.Load<Sprite>(spriteName);

                //show left
                //create image for 
                GameObject Number = new GameObject("Number_" + number);
                Number.transform.SetParent(_panelStarCounter.transform);
                Number.transform.localScale = Vector3.one;
                RectTransform NumberRectTransform = Number.AddComponent<RectTransform>();
                NumberRectTransform.pivot = new Vector2(1, 0.5f);
                NumberRectTransform.anchorMin = NumberRectTransform.anchorMax = new Vector2(1, 0.5f);
                NumberRectTransform.anchoredPosition = new Vector2(left, 0);
                NumberRectTransform.sizeDelta = spriteNumber.rect.size;
                Image NumberImage = Number.AddComponent<Image>();
                NumberImage.sprite = spriteNumber;

                left -= NumberRectTransform.sizeDelta.x;// //move right position
            }

            //fit size
            Vector2 panelStarSize = new Vector2(Mathf.Abs(left) + 133, 0);
            _panelStar.GetComponent<RectTransform>().sizeDelta = panelStarSize;

        }


    }

    /// <summary>
    /// Shows the stored counters unchanged.
    /// </summary>
    public void reloadScore()
    {
        reloadScore(0, 0);
    }
    #endregion

    #region Progress Counter

    public void clearProgressCount()
    {
        // The background sprite is read only when the panel is first created, so assigning a new
        // sprite later does not update the panel.
        if (_PanelProgressBackground == null)
        {
            _PanelProgressBackground = new GameObject("ProgressPanel");
            _PanelProgressBackground.transform.SetParent(gameObject.transform);
            _PanelProgressBackground.transform.localScale = Vector3.one;
            RectTransform rt = _PanelProgressBackground.AddComponent<RectTransform>();
            rt.anchorMin = rt.anchorMax = new Vector2(1, 0.5f);
            rt.pivot = new Vector2(1, 0.5f);
            rt.anchoredPosition = new Vector2(_progressBackgroundPosX, _progressBackgroundPosY);
            Image img = _PanelProgressBackground.AddComponent<Image>();
            img.type = Image.Type.Sliced;
            img.sprite = _spriteProgressBackground;
        }

        if (_gmProgressPlaying != null)
            Destroy(_gmProgressPlaying);

        //button list
        if (_gmProgressList == null)
            _gmProgressList = new List<GameObject>();
        else
        {
            foreach (GameObject gm in _gmProgressList)
            {
                DestroyObject(gm);
            }
            _gmProgressList.Clear();
        }
    }

    /// <summary>
    /// Order matters: clear, reset the offset, measure the sprites, build the slots, build the
    /// marker, size the background, then place the marker on slot 0.
    /// </summary>
    public void initProgressCount()
    {
        clearProgressCount();
        this._progressNextPosLeft = 0;

        //find max size
        _progressImageSize.x = Mathf.Max(_spriteProgressEmpty.rect.width, _spriteProgressFill.rect.width);
        _progressImageSize.y = Mathf.Max(_spriteProgressEmpty.rect.height, _spriteProgressFill.rect.height);

        //create progress 
        for (int i = 0; i < _progressCount; i++)
        {
            // With 3 slots of width 40 and spacing 13, slots sit at 20, 73 and 126; the offset
            // ends at 159 and the background is 159 + 2×20 = 199 wide.
            this._gmProgressList.Add(this.createProgress(i));
        }

        //create play
        this._gmProgressPlaying = this.createProgressPlaying();

        //fit background size
        this._PanelProgressBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(
            this._progressNextPosLeft + (this._progressNextPosStart * 2),
            this._progressBackgroundHeight);

        // With zero slots, the bounds check in progressMove returns early and the marker stays at
        // its default position.
        this.progressMove(0, false);
    }

    /// <summary>
    /// Creates the progress.
    /// </summary>
    private GameObject createProgress(int index)
    {
        //index
        GameObject gmIndex = new GameObject(index + "_ProgressCounter");
        gmIndex.transform.SetParent(this._PanelProgressBackground.transform);
        gmIndex.transform.localScale = Vector3.one;
        RectTransform rt = gmIndex.AddComponent<RectTransform>();
        rt.pivot = new Vector2(0, 0.5f);
        rt.anchorMin = rt.anchorMax = new Vector2(0, 0.5f);
        // Left-middle pivot, so x is the slot's left edge inside the background, after the leading
        // _progressNextPosStart margin.
        rt.anchoredPosition = new Vector2(this._progressNextPosStart + this._progressNextPosLeft, 0);
        rt.sizeDelta = this._progressImageSize;
        {
            //score
            GameObject gmProgress = new GameObject("ProgressCounter");
            gmProgress.transform.SetParent(gmIndex.transform);
            gmProgress.transform.localScale = Vector3.one;
            RectTransform rts = gmProgress.AddComponent<RectTransform>();
            rts.anchoredPosition = Vector2.zero;
            // The inner image keeps the empty sprite's size, centred in the larger slot by the
            // default anchors; setProgressFill later swaps the sprite without resizing it.
            rts.sizeDelta = this._spriteProgressEmpty.rect.size;
            Image image = gmProgress.AddComponent<Image>();
            image.type = Image.Type.Simple;
            image.sprite = this._spriteProgressEmpty;
        }

        this._progressNextPosLeft += rt.sizeDelta.x + this._progressPosSpace;
        return gmIndex;
    }

    private GameObject createProgressPlaying()
    {
        // The anchor is left-middle but the pivot stays at its centre default, so progressMove
        // sets the marker's centre x.
        GameObject gmProgress = new GameObject("ProgressPlaying");
        gmProgress.transform.SetParent(this._PanelProgressBackground.transform);
        gmProgress.transform.localScale = Vector3.one;
        RectTransform rts = gmProgress.AddComponent<RectTransform>();
        rts.anchoredPosition = Vector2.zero;
        rts.sizeDelta = this._spriteProgressPlaying.rect.size;
        rts.anchorMin = rts.anchorMax = new Vector2(0, 0.5f);
        Image image = gmProgress.AddComponent<Image>();
        image.type = Image.Type.Simple;
        image.sprite = this._spriteProgressPlaying;


        return gmProgress;
    }

    /// <summary>
    /// An index past the last slot is ignored. Otherwise the marker goes to the slot's left edge
    /// plus half its width: a slot at 73 that is 40 wide puts the marker at 93.
    /// </summary>
    public void progressMove(int index, bool animation)
    {
        if (index > _gmProgressList.Count - 1)
            return;

        RectTransform rtIndex = _gmProgressList[index].GetComponent<RectTransform>();
        RectTransform rt = _gmProgressPlaying.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(rtIndex.anchoredPosition.x + rtIndex.sizeDelta.x / 2, 0);
    }

    public void setProgressFill(int index, bool fill)
    {
        if (index > _gmProgressList.Count - 1)
            return;

        GameObject gm = _gmProgressList[index];
        // "ProgressCounter" is the child created in createProgress.
        Image image = gm.transform.FindChild("ProgressCounter").GetComponent<Image>();
        image.sprite = fill ? _spriteProgressFill : _spriteProgressEmpty;


    }

    /// <summary>
    /// Rebuilds all slots, so every fill state resets to empty.
    /// </summary>
    public void setProgress(int indexCount)
    {
        _enableProgressCount = true;
        _progressCount = indexCount;
        initProgressCount();
    }


    #endregion

    #region Tittle

    /// <summary>
    /// Created only once; later calls just return, so the title settings take effect at first
    /// creation.
    /// </summary>
    private void createTittleButton()
    {
        if (_btnTitle == null)
        {
            //load image from resource
            if (_spriteTitleBackground == null)
                _spriteTitleBackground = ETMethod.loadImageFromResource("Data/NavigationBar/NavigationTitle");

            GameObject tittlePanel = new GameObject("ButtonTitle");
            RectTransform rtt = tittlePanel.AddComponent<RectTransform>();
            rtt.SetParent(this.gameObject.transform, false);
            rtt.localScale = Vector3.one;
            // The height is fixed at 135 and setTitle sets the width; the button keeps the
            // parent's default centre anchor, raised 17.
            rtt.sizeDelta = new Vector2(0, 135);
            Vector2 rttAnchoredPosition = rtt.anchoredPosition;
            rttAnchoredPosition.y = 17;
            rtt.anchoredPosition = rttAnchoredPosition;

            GameObject tittleText = new GameObject("TextTitle");
            RectTransform rttt = tittleText.AddComponent<RectTransform>();
            rttt.SetParent(tittlePanel.transform, false);
            rttt.localScale = Vector3.one;
            rttt.anchorMin = Vector2.zero;
            // The text stretches to fill the whole button rect.
            rttt.anchorMax = Vector2.one;
            rttt.anchoredPosition = Vector2.zero;
            rttt.sizeDelta = Vector2.zero;
            Text title = tittleText.AddComponent<Text>();
            title.alignment = TextAnchor.MiddleCenter;
            title.fontSize = _titleSize;
            title.color = _titleColor;
            title.font = _font;
            tittleText.AddComponent<AppLanguageTextControl>();

            Image image = tittlePanel.AddComponent<Image>();
            image.sprite = _spriteTitleBackground;
            image.type = Image.Type.Sliced;

            Button button = tittlePanel.AddComponent<Button>();
            _btnTitle = button;
            _btnTitle.enabled = false; //disable click event
        }
    }

    public void enableTitle(bool enable)
    {
        _enableTitle = enable;
        createTittleButton();
        _btnTitle.gameObject.SetActive(enable);
    }

    /// <summary>
    /// The font size is set before setTitle so that the width calculation uses the new size.
    /// </summary>
    public void setTitle(string title, int size)
    {
        createTittleButton();
        Text textObj = _btnTitle.gameObject.GetComponentInChildren<Text>();
        textObj.fontSize = size;
        setTitle(title);
    }

    public void setTitle(string title)
    {
        createTittleButton();
        ETMethod.setButtonText(_btnTitle, title);
        Text textObj = _btnTitle.gameObject.GetComponentInChildren<Text>();
        RectTransform rt = _btnTitle.gameObject.GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;
        // The width is text plus 150, with a minimum of 560: a 300-wide text gives 560 and a
        // 500-wide text gives 650.
        size.x = textObj.preferredWidth + 150;
        if (size.x < 560)
            size.x = 560;
        rt.sizeDelta = size;
    }
    #endregion

    #region Heart

    /// <summary>
    /// Destroys the hearts and their panel. Nulling the panel is what allows initHeartWithCount to
    /// build again.
    /// </summary>
    public void clearHeartUI()
    {
        //btn list
        if (_gmHeartList != null)
        {
            foreach (GameObject gm in _gmHeartList)
            {
                DestroyObject(gm);
            }
            _gmHeartList.Clear();
        }

        // Nen
        if (_PanelHeartBackground != null)
        {
            DestroyObject(_PanelHeartBackground);
            _PanelHeartBackground = null;
        }
    }

    //init heart
    private bool initHeartBaseUI()
    {
        // Returns true only when it has just created the panel, which limits heart building to
        // once per clearHeartUI.
        if (_PanelHeartBackground == null)
        {
            if (_gmHeartList == null)
                _gmHeartList = new List<GameObject>();

            GameObject gmBackground = new GameObject("HeartPanel");
            _PanelHeartBackground = gmBackground;
            RectTransform rt = _PanelHeartBackground.AddComponent<RectTransform>();
            rt.SetParent(this.gameObject.transform);
            rt.localScale = Vector3.one;
            rt.anchorMin = rt.anchorMax = new Vector2(1, 0.5f);
            rt.pivot = new Vector2(1, 0.5f);
            rt.anchoredPosition = new Vector2(_heartBackgroundPosX, _heartBackgroundPosY);

            return true;
        }

        return false;

    }

    /// <summary>
    /// Returns false and changes nothing if hearts already exist; call clearHeartUI first to
    /// rebuild with a different count.
    /// </summary>
    public bool initHeartWithCount(int count)
    {
        if (!initHeartBaseUI())
        {
            return false;
        }

        _enableHeartCount = true;
        this._heartCount = count;
        this._heartNextPosLeft = 0;


        //create hearts
        for (int i = 0; i < this._heartCount; i++)
        {
            this._gmHeartList.Add(this.createHeart(i));
        }

        //fit background size
        this._PanelHeartBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(
            this._heartNextPosLeft + (this._heartNextPosStart * 2),
            this._heartBackgroundHeight);

        return true;
    }

    /// <summary>
    /// Creates the heart.
    /// </summary>
    private GameObject createHeart(int index)
    {
        // Each heart is a clone of a scene object named "root_life", which GameObject.Find only
        // locates while it is active.
        GameObject rootLife = GameObject.Find("root_life");
        GameObject gm = MonoBehaviour.Instantiate(rootLife);
        gm.name = "Life_" + index;

        RectTransform rt = gm.GetComponent<RectTransform>();
        rt.SetParent(this._PanelHeartBackground.transform);
        rt.localScale = Vector3.one;
        rt.pivot = new Vector2(0, 0.5f);
        rt.anchorMin = rt.anchorMax = new Vector2(0, 0.5f);
        rt.anchoredPosition = new Vector2(this._heartNextPosStart + this._heartNextPosLeft, 0);

        // Hearts sit at 20, 139, 258 and so on, whatever size the clone has.
        this._heartNextPosLeft += this._heartImageWidth + this._heartPosSpace;
        return gm;
    }


    public void setHeartFill(int index, bool fill)
    {
        // An index past the last heart is ignored.
        if (index > _gmHeartList.Count - 1)
            return;

        GameObject gm = _gmHeartList[index];
        Animator animator = gm.GetComponent<Animator>();

        if (fill)
        {
            // A zero-length cross-fade jumps straight to "stop". Every child image is then put
            // back at its anchor with full opacity, whatever state the animation left it in.
            animator.CrossFade("stop", 0);

            Image[] images = gm.GetComponentsInChildren<Image>();
            foreach (Image img in images)
            {
                RectTransform rt = img.gameObject.GetComponent<RectTransform>();
                rt.anchoredPosition = Vector2.zero;
                Color c = img.color;
                c.a = 1;
                img.color = c;
            }
        }
        else
            if (animator != null)
        {
            // Plays "life_used" immediately for an unfilled heart.
            animator.CrossFade("life_used", 0);
        }
    }

    #endregion Heart

    #region TestLevel

    /// <summary>
    /// Creates the right-anchored panel on first use and destroys earlier digits on later calls.
    /// </summary>
    public void clearTestLevelCount()
    {
        if (_PanelTestLevel == null)
        {
            GameObject gmBackground = new GameObject("TestLevelPanel");
            _PanelTestLevel = gmBackground;
            _PanelTestLevel.transform.SetParent(gameObject.transform);
            _PanelTestLevel.transform.localScale = Vector3.one;
            RectTransform rt = _PanelTestLevel.AddComponent<RectTransform>();
            rt.anchorMin = rt.anchorMax = new Vector2(1, 0.5f);
            rt.pivot = new Vector2(1, 0.5f);
            rt.anchoredPosition = new Vector2(_testLevelBackgroundPosX, _testLevelBackgroundPosY);
        }

        //btn list
        if (_gmTestLevelList == null)
            _gmTestLevelList = new List<GameObject>();
        else
        {
            foreach (GameObject gm in _gmTestLevelList)
            {
                DestroyObject(gm);
            }
            _gmTestLevelList.Clear();
        }
    }

    public void setTestLevel(int left, int right)
    {
        _enableTestLevel = true;

        clearTestLevelCount();

        float left_space = 0;
        // For example, 3 and 10 give "3/10", which is drawn in the order "0", "1", "/", "3" from
        // the right edge leftward.
        string scoreString = left + "/" + right;

        float scale = 0.8f;
        for (int i = scoreString.Length - 1; i >= 0; i--)
        {
            string item = scoreString.Substring(i, 1);
            Sprite spriteNumber;
            // The slash uses its own sprite. A negative argument would put a '-' in the string,
            // and int.Parse rejects that with a FormatException.
            if (item.Equals("/"))
            {
                spriteNumber = Resources.Load<Sprite>("Data/Number/NumberSpace_3_A");
            }
            else
            {
                int number = int.Parse(item);
                string spriteName = "Data/Number/NumberStyle_1_" + number;
                spriteNumber = Resources.Load<Sprite>(spriteName);
            }
            //show left
            //create image for 
            GameObject Number = new GameObject("Number_" + item);
            Number.transform.SetParent(_PanelTestLevel.transform);
            Number.transform.localScale = Vector3.one * scale;
            RectTransform NumberRectTransform = Number.AddComponent<RectTransform>();
            NumberRectTransform.pivot = new Vector2(1, 0.5f);
            NumberRectTransform.anchorMin = NumberRectTransform.anchorMax = new Vector2(1, 0.5f);
            NumberRectTransform.anchoredPosition = new Vector2(left_space, 0);
            NumberRectTransform.sizeDelta = spriteNumber.rect.size * scale;
            Image NumberImage = Number.AddComponent<Image>();
            NumberImage.sprite = spriteNumber;

            // Steps left by the sprite width scaled by 0.8, the width stored in sizeDelta above.
            left_space -= NumberRectTransform.sizeDelta.x;// //move right position
            _gmTestLevelList.Add(Number);
        }
    }

    #endregion


    void Start()
    {
        // The top-left button reports -1 through the same path as the index buttons, so
        // _isBackToExitApp also applies to it.
        _btnLeftTop.onClick.AddListener(() =>
        {
            onButtonIndexClicked(-1);
        });

        // Adds a NavigationPanel to this object and gives it a reference back to this bar.
        gameObject.AddComponent<NavigationPanel>()._navBar = this;
    }

}
