/*
 * Runs one fill-in-the-blank exercise cell. setExampleContentCell parses "word|index|choices" and
 * builds a row of target cells for the word. Every target except the one at index is pre-filled
 * with its own tile; a shuffled row of candidate tiles, including the blank's correct tile, sits
 * below. Drag callbacks test each drop against the empty targets: a match locks the tile, while a
 * miss reports to the delegate and sends the tile back to its start position from
 * helperObjPositionDict. When every target holds a tile, the delegate gets CompletedAnimation then
 * Completed. Touches stay blocked until the first spoken clip finishes, which also starts the
 * demo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TestContentCell : MonoBehaviour, AudioManagerDelegate, FileManager.AudioDelegate, StringDragDropHelperDelegate, StringDragDropTargetDelegate
{

    /// <summary>
    /// Sent to the delegate in the order CompletedAnimation, then Completed.
    /// </summary>
    public enum status
    {
        Playing,
        CompletedAnimation,
        Completed
    }

    /// <summary>
    /// Set by setDelegate; the index passed with it is not kept.
    /// </summary>
    private TestContentCellDelegate _delegate;

    private CanvasGroup _canvaGroup;

    public Image _imgBackground;

    public bool isEnableHelperDrag = true;

    private List<StringDragDropTarget> targetObjList;
    private List<StringDragDropHelper> helperObjList;
    private List<StringDragDropHelper> borderObjList;
    /// <summary>
    /// Start position of every tile, keyed by object name ("i_Helper" or "i_Choose"), recorded at
    /// the end of initTestContentCell.
    /// </summary>
    private Dictionary<string, Vector2> helperObjPositionDict;

    public GameObject _gamePanel;
    public GameObject _targetPanel;
    public GameObject _helperPanel;
    public GameObject _choosePanel;
    public GameObject _targetLocationPanel;
    public GameObject _chooseLocationPanel;


    public GameObject _defaultTargetCell;
    public GameObject _defaultHelperCell;
    public GameObject _defaultBorderCell;

    private Sprite _backgroundSource;

    //TestCell設定
    private string _exampleString;
    /// <summary>
    /// Position of the blank within _exampleString; _exampleStringChoose holds the candidate
    /// characters, one per tile.
    /// </summary>
    private int _exampleStringChooseIndex;
    private string _exampleStringChoose;

    /// <summary>
    /// Half-width and half-height of the target row, used as the zone that scattered tiles avoid.
    /// </summary>
    private Vector2 limitedPosition;

    public GameObject _gmActionPanel;
    /// <summary>
    /// Alpha that FixedUpdate eases the action panel toward: 1 after a wrong answer, 0 when a drag
    /// starts.
    /// </summary>
    private float _actionPanelAlpha;

    public Button _btnSpeakPutonghua;
    public Button _btnSpeakCantonese;

    /// <summary>
    /// Set after a mismatched drop; clicking a target then shows the action panel.
    /// </summary>
    public bool isWrong = false;
    public bool isPlayedAudioFirst = false;

    public ETAnimation_IdleTrigger idleTrigger;

    public TestDemo testDemo;

    //測試設定end
    public void setDelegate(TestContentCellDelegate _delegate, int index)
    {
        this._delegate = _delegate;
    }

    void Start()
    {
        // Raycasts stay blocked until didAudioPlayFinished, so the cell ignores touches while the
        // first clip plays.
        _canvaGroup = this.gameObject.AddComponent<CanvasGroup>();
        _canvaGroup.blocksRaycasts = false;

        ETMethod.setButtonText(_btnSpeakCantonese, TextLocalized.getText("STRING_GamePlay_Draw_Choose_HK"));
        ETMethod.setButtonText(_btnSpeakPutonghua, TextLocalized.getText("STRING_GamePlay_Draw_Choose_CN"));

        //Hide speak Cantonese or Putonghua button only
        if (Profile.selectedProfile.profileConfig.dualLang == ProfileConfig.DaulLanguage_Close)
        {
            Button deleteButton;
            Button remainButton;
            // Any speaking language other than Putonghua keeps the Cantonese button.
            if (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Putonghua)
            {
                deleteButton = _btnSpeakCantonese;
                remainButton = _btnSpeakPutonghua;
            }
            else
            {
                deleteButton = _btnSpeakPutonghua;
                remainButton = _btnSpeakCantonese;
            }
            //Move remainButton to center
            RectTransform remainButtonRectTransform = remainButton.gameObject.GetComponent<RectTransform>();
            Vector2 anchoredPosition = remainButtonRectTransform.anchoredPosition;
            anchoredPosition.x = 30;
            remainButtonRectTransform.anchoredPosition = anchoredPosition;

            deleteButton.gameObject.SetActive(false);
            // Drops the hidden button's animator so the idle trigger no longer drives it.
            List<Animator> animators = new List<Animator>(idleTrigger.animators);
            animators.Remove(deleteButton.gameObject.GetComponent<Animator>());
            idleTrigger.animators = animators.ToArray();

            //Reduce _gmActionPanel width
            RectTransform panelRect = _gmActionPanel.GetComponent<RectTransform>();
            Vector2 newSize = panelRect.sizeDelta;
            newSize.x = 180;
            panelRect.sizeDelta = newSize;
        }


        // The "Test" tag travels with the clip request and comes back to didAudioLoaded as the
        // play tag.
        _btnSpeakCantonese.onClick.AddListener(
            delegate {
                didButtonSpeakCantoneseClicked("Test"); }
        );
        _btnSpeakPutonghua.onClick.AddListener(
            delegate {
                didButtonSpeakPutonghuaClicked("Test"); }
        );

    }

    /// <summary>
    /// For "ABC|1|XY", the word is "ABC", the blank is at index 1 and the candidates are "X" and
    /// "Y". Fewer than three parts or a non-numeric index throws.
    /// </summary>
    public void setExampleContentCell(string exampleString)
    {
        string[] contentString = exampleString.Split('|');
        _exampleString = contentString[0];
        _backgroundSource = GameManager.currentManager.selectedBook.getExampleStorySprite(_exampleString);

        _exampleStringChooseIndex = int.Parse(contentString[1]);
        _exampleStringChoose = contentString[2];

        initTestContentCell();
    }

    public void initTestContentCell()
    {
        // Safe to call again: cells and borders from a previous word are destroyed and the lists
        // emptied before rebuilding.
        if (targetObjList == null)
        {
            targetObjList = new List<StringDragDropTarget>();
        }
        // Previous targets and tiles are destroyed immediately, so the rebuilt lists and lookups
        // below see only new objects.
        foreach (StringDragDropTarget targetObj in targetObjList)
        {
            DestroyImmediate(targetObj.gameObject);
        }
        targetObjList.Clear();
        // The panel itself is among the results, so only direct children whose names end in
        // "Border" are removed; that covers both "_TargetBorder" and "_HelperBorder".
        foreach (Transform borderObj in _targetPanel.GetComponentsInChildren<Transform>())
        {
            if (borderObj.parent == _targetPanel.transform && borderObj.name.EndsWith("Border"))
            {
                DestroyImmediate(borderObj.gameObject);
            }
        }

        if (helperObjList == null)
        {
            helperObjList = new List<StringDragDropHelper>();
        }
        foreach (StringDragDropHelper helperObj in helperObjList)
        {
            DestroyImmediate(helperObj.gameObject);
        }
        helperObjList.Clear();

        if (helperObjPositionDict == null)
        {
            helperObjPositionDict = new Dictionary<string, Vector2>();
        }
        helperObjPositionDict.Clear();

        _imgBackground.sprite = _backgroundSource;

        //生成target
        float spacing = 20;
        float objWidth = _defaultTargetCell.GetComponent<RectTransform>().sizeDelta.x;
        // Centres the row on zero. With 3 characters, spacing 20 and width 100, the offset is
        // (3-1)/2*120 = 120, giving x = -120, 0, 120.
        float fixedPosition = (_exampleString.Length - 1) / 2f * (spacing + objWidth);
        // For three characters, spacing 20 and width 100, this is (120, 60).
        limitedPosition = new Vector2(Mathf.Abs(fixedPosition), (objWidth + spacing) / 2f);

        for (int i = 0; i < _exampleString.Length; i++)
        {
            Vector2 newPosition = new Vector2(-fixedPosition + i * (spacing + objWidth), 0);
            // Shifts positions from the target-location panel's frame into the game panel's frame.
            Vector2 panelOffset = _gamePanel.GetComponent<RectTransform>().anchoredPosition - _targetLocationPanel.GetComponent<RectTransform>().anchoredPosition;
            newPosition -= panelOffset;


            string objString = _exampleString.Substring(i, 1);

            GameObject tempObj = GameObject.Instantiate(_defaultTargetCell);
            tempObj.transform.parent = _targetPanel.transform;
            tempObj.transform.localScale = new Vector3(1, 1, 1);
            tempObj.name = i + "_Target";
            tempObj.GetComponent<RectTransform>().anchoredPosition = newPosition;
            StringDragDropTarget targetObj = tempObj.GetComponent<StringDragDropTarget>();
            targetObj.setDelegate(this, i);
            targetObj.text = objString;
            targetObjList.Add(targetObj);

            GameObject tempHelper = GameObject.Instantiate(_defaultHelperCell);
            // The blank's own tile joins the candidates in the choose panel, with a border marking
            // the empty slot. Every other tile stays on the helper panel and is pre-attached to
            // its target, so only the blank starts empty.
            if (i == _exampleStringChooseIndex)
            {
                tempHelper.transform.parent = _choosePanel.transform;

                GameObject borderObj = GameObject.Instantiate(_defaultBorderCell);
                borderObj.transform.parent = _targetPanel.transform;
                borderObj.transform.localScale = new Vector3(1, 1, 1);
                borderObj.name = i + "_TargetBorder";
                borderObj.GetComponent<RectTransform>().anchoredPosition = newPosition;
                // First sibling, so the border draws behind the target cells.
                borderObj.GetComponent<RectTransform>().SetAsFirstSibling();
            }
            else
            {
                tempHelper.transform.SetParent(_helperPanel.transform);
            }

            tempHelper.transform.localScale = new Vector3(1, 1, 1);
            tempHelper.name = i + "_Helper";
            tempHelper.GetComponent<RectTransform>().anchoredPosition = newPosition;
            StringDragDropHelper helperObj = tempHelper.GetComponent<StringDragDropHelper>();
            helperObj.setDelegate(this);
            helperObj.text = objString;
            helperObj.enableTouchToSpeak = false;

            if (i == _exampleStringChooseIndex)
            {
                helperObj.enableDrag = true;
            }
            else
            {
                helperObj.enableDrag = false;
                targetObj._helper = helperObj;
            }
            helperObjList.Add(helperObj);
        }


        // Candidate tiles are black and draggable and belong to no target.
        for (int i = 0; i < _exampleStringChoose.Length; i++)
        {
            string objString = _exampleStringChoose.Substring(i, 1);

            GameObject tempObj = GameObject.Instantiate(_defaultHelperCell);
            tempObj.transform.parent = _choosePanel.transform;
            tempObj.transform.localScale = new Vector3(1, 1, 1);
            tempObj.name = i + "_Choose";

            StringDragDropHelper helperObj = tempObj.GetComponent<StringDragDropHelper>();
            helperObj.setDelegate(this);
            helperObj.text = objString;
            helperObj.enableDrag = true;
            helperObj.enableTouchToSpeak = false;
            helperObj.color = Color.black;
            helperObjList.Add(helperObj);
        }


        // Collects the candidates plus the blank's correct tile, one more than the number of
        // candidate characters.
        StringDragDropHelper[] choosedHelperObjArr = _choosePanel.GetComponentsInChildren<StringDragDropHelper>();

        List<StringDragDropHelper> choosedHelperList = new List<StringDragDropHelper>();
        List<int> choosedRandomList = new List<int>();
        // Draws indices until an unused one comes up, giving a random permutation; slot k receives
        // the tile drawn k-th.
        for (int i = 0; i < choosedHelperObjArr.Length; i++)
        {
            int choice = Random.Range(0, choosedHelperObjArr.Length);
            while (choosedRandomList.Contains(choice))
            {
                choice = Random.Range(0, choosedHelperObjArr.Length);
            }
            choosedRandomList.Add(choice);
            choosedHelperList.Add(choosedHelperObjArr[choice]);
        }

        spacing = 40;
        objWidth = _defaultTargetCell.GetComponent<RectTransform>().sizeDelta.x;
        // The divisor counts the extra correct tile. With 3 candidates there are 4 tiles; at width
        // 100 and spacing 40 this gives 210, placing tiles at -210, -70, 70 and 210.
        fixedPosition = _exampleStringChoose.Length / 2f * (spacing + objWidth);
        int grid_i = 0;
        foreach (StringDragDropHelper helperObj in choosedHelperObjArr)
        {

            Vector2 newPosition = new Vector2(-fixedPosition + choosedHelperList.IndexOf(helperObj) * (spacing + objWidth), 0);

            // Moves the row down by half the height difference between this cell and the
            // choose-location panel.
            Vector2 panelOffset = new Vector2(0, this.gameObject.GetComponent<RectTransform>().sizeDelta.y / 2 - _chooseLocationPanel.GetComponent<RectTransform>().sizeDelta.y / 2);
            newPosition -= panelOffset;

            helperObj.gameObject.GetComponent<RectTransform>().anchoredPosition = newPosition;

            // One border per slot, named "_HelperBorder" so the next rebuild removes it.
            GameObject tempObj = GameObject.Instantiate(_defaultBorderCell);
            tempObj.transform.parent = _targetPanel.transform;
            tempObj.transform.localScale = new Vector3(1, 1, 1);
            tempObj.name = grid_i + "_HelperBorder";
            tempObj.GetComponent<RectTransform>().anchoredPosition = newPosition;
            grid_i++;
        }

        // Recorded only after every tile is placed; names are unique within one build, so Add does
        // not meet a duplicate key.
        foreach (StringDragDropHelper helperObj in helperObjList)
        {
            helperObjPositionDict.Add(helperObj.gameObject.name, helperObj.GetComponent<RectTransform>().anchoredPosition);
        }

    }
    /// <summary>
    /// Returns a new, unparented copy of the target-cell prefab.
    /// </summary>
    public GameObject createBorderCell()
    {
        return GameObject.Instantiate(_defaultTargetCell);
    }

    public void playAnimation()
    {
        // Detaches matched tiles before scattering them.
        resetPosition();
        helperAnimation();
    }


    /// <summary>
    /// For each target, removes at most one matched helper. clearedTargets stops a target from being
    /// cleared twice in the same pass.
    /// </summary>
    public void resetPosition()
    {
        List<StringDragDropTarget> clearedTargets = new List<StringDragDropTarget>();
        foreach (StringDragDropHelper helperObj in helperObjList)
        {
            foreach (StringDragDropTarget targetObj in targetObjList)
            {
                if (clearedTargets.Contains(targetObj))
                    continue;
                if (targetObj.isComplete(helperObj, false) == StringDragDropTarget.Is_Complete_Match)
                {
                    targetObj.clearHelper();
                    clearedTargets.Add(targetObj);
                }
            }
        }
        clearedTargets.Clear();
    }

    /// <summary>
    /// Picks integer x in [-800, 800), y in [-500, 500) and z as a rotation in [0, 360). A point
    /// strictly inside the target-row box is rejected and redrawn recursively.
    /// </summary>
    public Vector3 getRandomPosition()
    {
        float limited_X = Mathf.Abs(limitedPosition.x);
        float limited_Y = Mathf.Abs(limitedPosition.y);
        float pos_X = Random.Range(-800, 800);
        float pos_Y = Random.Range(-500, 500);
        if (pos_X > -limited_X && pos_X < limited_X && pos_Y > -limited_Y && pos_Y < limited_Y)
        {
            return getRandomPosition();
        }
        else
        {
            return new Vector3(pos_X, pos_Y, Random.Range(0, 360));
        }
    }

    /// <summary>
    /// Every tile, pre-filled ones included, flies to its own random spot and becomes draggable.
    /// </summary>
    public void helperAnimation()
    {

        foreach (StringDragDropHelper helperObj in helperObjList)
        {
            Vector3 position = getRandomPosition();
            Vector2 newPosition = new Vector2(position.x, position.y);
            float rotation = position.z;
            helperObj.moveToPosition(newPosition, rotation);
            helperObj.enableDrag = true;
        }
    }


    void FixedUpdate()
    {
        CanvasGroup _actionPanelGroup = _gmActionPanel.GetComponent<CanvasGroup>();

        // Eases 5× deltaTime of the gap per step; at 0.5 toward 1 with deltaTime 0.02, the next
        // value is 0.55. Values beyond 0.01–0.99 are not written, so the alpha settles inside that
        // band.
        float lerpAlpha = Mathf.Lerp(_actionPanelGroup.alpha, _actionPanelAlpha, Time.deltaTime * 5);
        if ((lerpAlpha < 0.99) && (lerpAlpha > 0.01))
        {
            _actionPanelGroup.alpha = lerpAlpha;
        }

    }


    public void didStringExampleComplete(int index)
    {
        // Returns while any target still lacks a tile; index is not used.
        foreach (StringDragDropTarget targetCell in targetObjList)
        {
            if (targetCell._helper == null)
            {
                return;
            }
        }
        _delegate.didTestContentCellStatusChange(status.CompletedAnimation);
        _delegate.didTestContentCellStatusChange(status.Completed);

    }

    public void didTargetClicked(StringDragDropTarget target)
    {
        if (isWrong)
        {
            // Places the panel under the clicked target at a fixed y of -244 and fades it in.
            Vector2 newPosition = target.gameObject.GetComponent<RectTransform>().anchoredPosition;
            newPosition.y = -244;
            _gmActionPanel.GetComponent<RectTransform>().anchoredPosition = newPosition;
            _actionPanelAlpha = 1;
        }
    }

    public void didFinishMoveToAction(StringDragDropHelper helper)
    {
        // After a tile finishes moving, the panel is shown at the blank target, but only while no
        // drag is in progress.
        if (isEnableHelperDrag)
        {
            didTargetClicked(targetObjList[_exampleStringChooseIndex]);
        }
    }

    public void didFinishDragDrop(StringDragDropHelper helper)
    {
        // A finished drag lifts the block that didOnDragDrop set.
        isEnableHelperDrag = true;

        bool hasNotMatch = false;
        foreach (StringDragDropTarget targetObj in targetObjList)
        {
            if (targetObj._helper != null)
                continue;
            // Only empty targets are tested. A match locks the tile and ends the method; each
            // mismatching target reports a failure and sets isWrong.
            int result = targetObj.isComplete(helper, true);
            if (result == StringDragDropTarget.Is_Complete_Match)
            {
                helper.enableDrag = false;
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveSuccess);
                return;
            }
            else if (result == StringDragDropTarget.Is_complete_NotMatch)
            {
                _delegate.didHelperFailMatch();
                isWrong = true;
                hasNotMatch = true;
            }
        }
        // An unmatched tile returns to its recorded start position. The sound depends on whether a
        // target rejected it; hasNotMatch is passed to the move.
        if (helperObjPositionDict.ContainsKey(helper.gameObject.name))
        {
            if (hasNotMatch)
            {
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveFailWithTest);
            }
            else
            {
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveFailWithExample);
            }
            Vector2 position = helperObjPositionDict[helper.gameObject.name];
            helper.moveToPosition(position, 0, hasNotMatch);
        }
    }

    public void didOnDragDrop(StringDragDropHelper helper)
    {
        _actionPanelAlpha = 0;
        // While false, getAllowDragDrop reports that dragging is not allowed, until
        // didFinishDragDrop sets it back.
        isEnableHelperDrag = false;
    }

    public bool getAllowDragDrop()
    {
        return isEnableHelperDrag;
    }

    //發音
    void didButtonSpeakCantoneseClicked(string tag)
    {
        StartCoroutine(playSoundWaitSecond(0.5f, tag, "HK"));
    }

    void didButtonSpeakPutonghuaClicked(string tag)
    {
        StartCoroutine(playSoundWaitSecond(0.5f, tag, "CN"));
    }

    IEnumerator playSoundWaitSecond(float sec, string tag, string lang)
    {
        // Half-second delay before speaking; "HK" selects Cantonese and "CN" selects Putonghua.
        yield return new WaitForSeconds(sec);
        if (lang == "HK")
        {
            speakCantonese(tag);
        }
        if (lang == "CN")
        {
            speakPutonghua(tag);
        }
    }

    void speakCantonese(string tag)
    {
        // The "|0.6" suffix is split off in didAudioLoaded and sets the Cantonese playback volume
        // to 0.6.
        GameManager.currentManager.selectedBook.getExampleClip(this, tag + "|0.6", _exampleString, "HK");
    }

    void speakPutonghua(string tag)
    {
        GameManager.currentManager.selectedBook.getExampleClip(this, tag, _exampleString, "CN");
    }

    public void didButtonSpeakInDefaultLanguage(string tag)
    {
        // A speaking language other than Cantonese falls back to Putonghua.
        if (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Cantonese)
        {
            speakCantonese(tag);
        }
        else
        {
            speakPutonghua(tag);
        }
    }

    public void didAudioPlayFinished(string tag)
    {
        // After the clip the demo starts at the blank's index, and the cell begins accepting
        // touches.
        testDemo.startDemo(_exampleStringChooseIndex);
        _canvaGroup.blocksRaycasts = true;
    }

    public void didAudioLoaded(string tag, string path, AudioClip clip)
    {
        float _volume = 1.0f;
        // "Test|0.6" becomes tag "Test" at volume 0.6. The invariant culture makes "." parse as
        // the decimal point under any locale, and a tag without "|" keeps volume 1.
        string[] splitTag = tag.Split('|');
        if (splitTag.Length > 1)
        {
            tag = splitTag[0];
            _volume = float.Parse(splitTag[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        AudioManager.currentManager().play(tag, this, clip, false, _volume);
    }

    public void didAudioNotFound(string tag, string path)
    {
        // A missing clip is still passed to play with a null clip under the same tag.
        AudioManager.currentManager().play(tag, this, null, false);
    }

}
