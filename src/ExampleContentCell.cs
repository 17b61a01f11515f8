/*
 * Builds a character-matching puzzle from an example string, where each '|' separates rows. Every
 * character gets a target slot and a draggable helper tile that starts on top of it. The helpers
 * are then scattered to random spots outside the box around the rows. Drops are judged against the
 * targets in didFinishDragDrop, and once every target holds a helper the delegate gets
 * CompletedAnimation; Update then fades in the background and slides the game panel before
 * reporting Completed. setExampleContentCell must run before the reset, scatter and drop methods,
 * because they read the lists and the bounds it fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExampleContentCell : MonoBehaviour, AudioManagerDelegate, FileManager.AudioDelegate, StringDragDropHelperDelegate, StringDragDropTargetDelegate {

    /// <summary>
    /// CompletedAnimation is sent when the last target is filled, and Completed when the end
    /// animation has settled.
    /// </summary>
    public enum status {
        Playing,
        CompletedAnimation,
        Completed
    }

    ExampleContentCellDelegate _delegate;

    public Image _imgBackground;

    /// <summary>
    /// targetObjList and helperObjList are parallel: index k of each was built from the same
    /// character, and resetGameClicked relies on this to put each helper back on its own target.
    /// </summary>
    List<StringDragDropTarget> targetObjList;
    List<StringDragDropHelper> helperObjList;

    public Button _btnSpeakPutonghua;
    public Button _btnSpeakCantonese;

    public GameObject _topImagePanel;
    
    public GameObject _gamePanel;    
    public GameObject _targetPanel;
    public GameObject _helperPanel;

    public GameObject _defaultTargetCell;
    public GameObject _defaultHelperCell;

    public ETAnimation_IdleTrigger idleTrigger;

    Sprite _backgroundSource;
    string _exampleString;
    /// <summary>
    /// Holds every non-separator character of the example, in order, rebuilt on each init.
    /// </summary>
    List<string> _exampleStringList;

    /// <summary>
    /// Box around the laid-out rows plus one cell of margin: x is right, y is top, z is left, w is
    /// bottom. Scattered and dropped helpers are rejected inside it.
    /// </summary>
    Vector4 limitedPosition;
    public BookInfo levelInfo;
    public DrawDemo drawDemo;

    /// <summary>
    /// Scatter points accepted since the last resetPosition; isCoverPosition tests new points
    /// against these and appends the ones it accepts.
    /// </summary>
    public List<Vector2> savedPosition;


    /// <summary>
    /// Both flags are set together in didStringExampleComplete, and Update runs the end animation
    /// only while both are true; resetGameClicked clears only _isComplete.
    /// </summary>
    bool _isComplete;
    bool _isRunningCompleteAnimation;
    public GameObject lookingGameObject;
    public bool isCompleteAnimation;
    /// <summary>
    /// Helpers Update has already scattered in the current round, so each one moves once until
    /// resetGameClicked clears the list.
    /// </summary>
    List<StringDragDropHelper> completeAnimationHelper;


    public void setDelegate(ExampleContentCellDelegate _delegate, int index) {
        this._delegate = _delegate;
    }

	// Use this for initialization
	void Start () {
        // Created here because Update reads it whenever lookingGameObject is set.
        completeAnimationHelper = new List<StringDragDropHelper>();

        ETMethod.setButtonText(_btnSpeakCantonese, TextLocalized.getText("STRING_GamePlay_Draw_Choose_HK"));
        ETMethod.setButtonText(_btnSpeakPutonghua, TextLocalized.getText("STRING_GamePlay_Draw_Choose_CN"));

        // setup ticked/unticked button
        if(Profile.selectedProfile.profileConfig.dualLang == ProfileConfig.DaulLanguage_Close) {
            // With dual language off, only the button for the profile's speaking language stays
            // visible; for Cantonese, its button takes the Putonghua button's place. The hidden
            // button's Animator is also removed from idleTrigger so the idle animation no longer
            // drives it.
            Button unsetButton;
            if(Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Putonghua) {
                unsetButton = _btnSpeakCantonese;
            } else {
                unsetButton = _btnSpeakPutonghua;
                _btnSpeakCantonese.gameObject.transform.localPosition = _btnSpeakPutonghua.gameObject.transform.localPosition;
            }

            unsetButton.gameObject.SetActive(false);
            List<Animator> animators = new List<Animator>(idleTrigger.animators);
            animators.Remove(unsetButton.gameObject.GetComponent<Animator>());
            idleTrigger.animators = animators.ToArray();
        }

        // The "GamePlay" tag travels through the audio callbacks and comes back to the delegate in
        // didAudioPlayFinished.
        _btnSpeakCantonese.onClick.AddListener(() => {didButtonSpeakCantoneseClicked("GamePlay");});
        _btnSpeakPutonghua.onClick.AddListener(() => {didButtonSpeakPutonghuaClicked("GamePlay");});
    }

    public void setExampleContentCell(Sprite spriteSource, string exampleString) {
        // The background is looked up from the selected book by the example string.
        _backgroundSource = GameManager.currentManager.selectedBook.getExampleStorySprite(exampleString);
        _exampleString = exampleString;

        initExampleContentCell();
    }

    void didButtonSpeakCantoneseClicked(string tag) {
        StartCoroutine(playSoundWaitSecond(0.5f, tag, "HK"));
    }
    
    void didButtonSpeakPutonghuaClicked(string tag) {
        StartCoroutine(playSoundWaitSecond(0.5f, tag, "CN"));
    }

    /// <summary>
    /// Waits sec seconds, then speaks in the language given; a lang other than "HK" or "CN" plays
    /// nothing.
    /// </summary>
    private IEnumerator playSoundWaitSecond(float sec, string tag, string lang) {
        yield return new WaitForSeconds (sec);
        
        if (lang == "HK") {
                speakCantonese(tag);
        }

        if (lang == "CN") {
            speakPutonghua(tag);
        }

    }
    
    void speakCantonese(string tag) {
        // The "|0.6" suffix is split off in didAudioLoaded and used as the playback volume, so
        // Cantonese plays at 0.6 while Putonghua plays at 1.
        GameManager.currentManager.selectedBook.getExampleClip(this, tag + "|0.6", _exampleString, "HK");
    }

    void speakPutonghua(string tag) {
        GameManager.currentManager.selectedBook.getExampleClip(this, tag, _exampleString, "CN");
    }
    
    public void didButtonSpeakInDefaultLanguage(string tag) {
        // Any speak language other than Cantonese falls through to Putonghua.
        if(Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Cantonese) {
            speakCantonese(tag);
        } else {
            speakPutonghua(tag);
        }
    }
    
    public void didAudioPlayFinished(string tag)  {
        if (_delegate != null) _delegate.didExampleContentCellPlaySoundFinished(tag);
    }
    
    // override audio interface
    public void didAudioLoaded(string tag, string path, AudioClip clip) {
        float vol = 1;
        // For example, "GamePlay|0.6" plays under the tag "GamePlay" at volume 0.6, while a tag
        // without '|' plays at 1. InvariantCulture makes the '.' parse the same in every locale.
        string[] strArr = tag.Split('|');
        if(strArr.Length > 1) {
            tag = strArr[0];
            vol = float.Parse(strArr[1], System.Globalization.CultureInfo.InvariantCulture);
        }
        AudioManager.currentManager().play(tag, this, clip, false, vol);
    }

    public void didAudioNotFound(string tag, string path) {
        // A missing clip is still passed to play with null, under its tag without the volume,
        // so the finish callback still fires with the tag the controller waits for.
        AudioManager.currentManager().play(tag.Split('|')[0], this, null, false);
    }

    /// <summary>
    /// Returns the board to its pre-play state: background transparent, game panel at the origin,
    /// every helper stopped, unrotated and back on its own target, and all targets emptied. It
    /// needs initExampleContentCell to have run so the lists exist.
    /// </summary>
    public void resetGameClicked() {
        _isComplete = false;
        idleTrigger.enable = false;

        Color _alphaColor = _imgBackground.color;
        _alphaColor.a = 0;
        _imgBackground.color = _alphaColor;

        RectTransform _gamePanelRect = _gamePanel.GetComponent<RectTransform> ();
        Vector2 _gamePanelAnchor = new Vector2(0,0);
        _gamePanelRect.anchoredPosition = _gamePanelAnchor;

        foreach (StringDragDropHelper helper in helperObjList) {
            helper.stopMove();

            helper.enableDrag = true;

            // IndexOf gives the matching target because both lists were filled in the same order.
            int _helperIndex = helperObjList.IndexOf(helper);
            StringDragDropTarget _targetCell = targetObjList[_helperIndex];

            RectTransform targetRect = _targetCell.GetComponent<RectTransform>();

            Vector2 targetPosition = new Vector2(targetRect.anchoredPosition.x, targetRect.anchoredPosition.y);

            RectTransform helperRect = helper.GetComponent<RectTransform>();
            helperRect.anchoredPosition = targetPosition;

            helperRect.transform.localEulerAngles = Vector3.zero;
        }

        foreach (StringDragDropTarget target in targetObjList) {
            target.clearHelper();
        }

        isCompleteAnimation = false;
        completeAnimationHelper.Clear();
    }

    /// <summary>
    /// Destroys the cells from any earlier call, then lays out one target and one helper per
    /// character. Each row is centred on x = 0 and placed one cell height plus spacing below the
    /// row before it.
    /// </summary>
    public void initExampleContentCell() {
        if(targetObjList == null) {
            targetObjList = new List<StringDragDropTarget>();
        }

        foreach(StringDragDropTarget target in targetObjList) {
            Destroy(target.gameObject);
        }
        
        targetObjList.Clear();

        if(helperObjList == null) {
            helperObjList = new List<StringDragDropHelper>();
        }

        foreach(StringDragDropHelper helper in helperObjList) {
            Destroy(helper.gameObject);
        }
        
        helperObjList.Clear();

        if(_exampleStringList == null) {
            _exampleStringList = new List<string>();
        }
        _exampleStringList.Clear();

        _imgBackground.sprite = _backgroundSource;

        // cell space
        float spaceX = 20;

        // target / helper width
        float width = _defaultTargetCell.GetComponent<RectTransform>().sizeDelta.x;

        // target / helper width + space
        float space2 = spaceX + width;

        // set the current example to center
        float tempX = (_exampleString.Split('|')[0].Length - 1) / 2.0f * (width + spaceX);

        // tempX + cell space
        limitedPosition = new Vector4(tempX + space2, space2);

        // With width 100 and a first row "ABC", tempX = (3-1)/2*120 = 120, so the box is x 240, y
        // 120, z -240, w -120. Columns sit at -120, 0 and 120.
        limitedPosition.z = -limitedPosition.x;
        limitedPosition.w = -limitedPosition.y;

        Vector2 targetRectPosition;
        Vector2 helperRectPosition;


        float y = 0;
        float eachLineStartIndex = 0;

        int exampleIndex = 0;

        for (int i = 0; i < _exampleString.Length; i++) {
            string charactorString = _exampleString.Substring(i, 1);

            if(charactorString.Equals("|")) {
                // A separator moves down one row, recentres using the next segment's length, and
                // restarts the column count at the following character.
                y -= _defaultTargetCell.GetComponent<RectTransform>().sizeDelta.y + spaceX;

                // two, three, four... characters
                tempX = (_exampleString.Split('|')[++exampleIndex].Length - 1) / 2.0f * (width + spaceX);
                eachLineStartIndex = i + 1;

                // if 2, 3, 4, ... characters line, need add more space
                if(tempX + space2 > limitedPosition.x) {
                    // A wider later row pushes both sides of the box outwards, keeping it
                    // symmetric.
                    limitedPosition.x = tempX + space2;
                    limitedPosition.z = -limitedPosition.x;     
                }
                // Each extra row lowers the bottom of the box by one cell step.
                limitedPosition.w -= space2;
            }
            else {
                // The column is i minus the row's start index, so separators do not take up a
                // slot.
                targetRectPosition = new Vector2(-tempX + (i - eachLineStartIndex) * (spaceX + width), y);
                
                _exampleStringList.Add(charactorString);

                // Set Target
                GameObject newTargetObj = Instantiate (_defaultTargetCell);

                newTargetObj.transform.SetParent(_targetPanel.transform);
                newTargetObj.transform.localScale = new Vector3(1, 1, 1);

                // Names and the target's delegate index use i across the whole string, separators
                // included, so they skip numbers after each '|'.
                newTargetObj.name = i+"_Target";
                newTargetObj.GetComponent<RectTransform> ().anchoredPosition = targetRectPosition;

                StringDragDropTarget _target = newTargetObj.GetComponent<StringDragDropTarget>();
                _target.setDelegate(this, i);
                _target.text = charactorString;

                targetObjList.Add(_target);

                // Set Helper
                GameObject newHelperObj = Instantiate (_defaultHelperCell);

                newHelperObj.transform.SetParent(_helperPanel.transform);
                newHelperObj.transform.localScale = new Vector3(1, 1, 1);

                newHelperObj.name = i+"_Helper";
                // A helper starts exactly on its target's position.
                newHelperObj.GetComponent<RectTransform> ().anchoredPosition = targetRectPosition;

                StringDragDropHelper _helper = newHelperObj.GetComponent<StringDragDropHelper>();
                _helper.setDelegate(this);
                _helper.text = charactorString;

                // A helper is coloured dark red when its character equals any trimmed
                // '|'-separated entry of the level's text or sametext; otherwise it is black.
                string tempText = GameManager.currentManager.selectedBookLevel.text;
                
                if(GameManager.currentManager.selectedBookLevel.sametext != null && GameManager.currentManager.selectedBookLevel.sametext.Trim() != string.Empty) {
                    tempText += "|" + GameManager.currentManager.selectedBookLevel.sametext;
                }
                
                string[] tempTextArr = tempText.Split('|');
                
                bool needToSetColor = false;
                
                foreach(string str in tempTextArr) {
                    if(str.Trim() != string.Empty && charactorString.Equals(str.Trim())) {
                        needToSetColor = true;
                        break;
                    }
                }
                
                if(needToSetColor) {
                    _helper.color = new Color(128.0f/255, 0, 0);
                } else {
                    _helper.color = Color.black;
                }
                
                _helper.enableTouchToSpeak = true;

                helperObjList.Add(_helper);
            }
            
        }

        foreach(StringDragDropHelper _helper in helperObjList) {
            // Moves each helper after any other children of the helper panel, keeping their
            // creation order among themselves.
            _helper.gameObject.transform.SetAsLastSibling ();
        }

        // Resize
        RectTransform _topImagePanelRect = _topImagePanel.GetComponent<RectTransform> ();
        Vector2 _topImagePanelSize = _topImagePanelRect.sizeDelta;
        
        if (_exampleString.Split('|').Length == 1) {
            // One row gives the top image panel a height of 1010; more than one row gives 755.
            _topImagePanelSize.y = 1010;
        } else {
            _topImagePanelSize.y = 755;
        }
        
        _topImagePanelRect.sizeDelta = _topImagePanelSize;
    }


    /// <summary>
    /// Scatters the helpers, then calls the completion hook at once without waiting for the moves.
    /// </summary>
    void playStartAnimation() {
        helperAnimation();
        
        didPlayStartAnimationComplete();
    }

    void didPlayStartAnimationComplete() {
    }

    void didPlayEndAnimationComplete() {
        _delegate.didExampleContentCellStatusChange(ExampleContentCell.status.Completed);
    }


    /// <summary>
    /// Returns true when newSize lies strictly within half a helper cell of a saved point on both
    /// axes. Otherwise it records the point and returns false, so a call both tests a spot and
    /// claims it. With a 100x100 cell and a saved (0,0), the point (49,10) is covered but (50,0) is
    /// not.
    /// </summary>
    public bool isCoverPosition (Vector2 newSize) {
        if(savedPosition == null) {
            savedPosition = new List<Vector2>();
        }

        Vector2 gap = _defaultHelperCell.GetComponent<RectTransform>().sizeDelta / 2;
        
        foreach (Vector2 oldSize in savedPosition) {
            if(newSize.x < oldSize.x + gap.x && newSize.x > oldSize.x - gap.x && newSize.y < oldSize.y + gap.y && newSize.y > oldSize.y - gap.y) {
                return true;
            }
        }
        
        savedPosition.Add (newSize);

        return false;
    }


    /// <summary>
    /// Picks a point inside this object's rect, inset by half a helper, and retries by recursion in
    /// three cases: it falls in the row box, it falls in the corner where x &gt; 450 and y &gt;
    /// 415, or it overlaps a saved point. Only points that reach isCoverPosition get saved.
    /// </summary>
    public Vector3 getRandomPosition() {
        // since anchorPoint (0, 0.5), width ranges from (-width/2 to width/2); height (-height/2 to height/2)
        float maxWidth = base.gameObject.GetComponent<RectTransform>().sizeDelta.x/2 - _defaultHelperCell.GetComponent<RectTransform>().sizeDelta.x/2;
        float maxHeight = base.gameObject.GetComponent<RectTransform>().sizeDelta.y/2 - _defaultHelperCell.GetComponent<RectTransform>().sizeDelta.y/2;

        float x = UnityEngine.Random.Range(-maxWidth, maxWidth);
        float y = UnityEngine.Random.Range(-maxHeight, maxHeight);

        // use try and error
        if(x < limitedPosition.x && x > limitedPosition.z && y < limitedPosition.y && y > limitedPosition.w) {
            return getRandomPosition();
        }

        // it is unkown what the maximum width of the first line
        if(x > 450 && y > 415) {
            return getRandomPosition();
        }

        // position should be unique
        if(isCoverPosition(new Vector2(x, y))) {
            return getRandomPosition();
        }

        // Random.Range with ints excludes 425, so z is 295..424; the %360 wraps this to 295..359
        // or 0..64 degrees of rotation.
        return new Vector3(x, y, UnityEngine.Random.Range(295, 425)%360);
    }

    /// <summary>
    /// Each helper gets its own scatter point and rotation, moves there, and can be dragged.
    /// </summary>
    public void helperAnimation() {
        foreach (StringDragDropHelper helper in helperObjList) {
            // reposition the st
            Vector3 tempPosition = getRandomPosition();
            Vector2 position = new Vector2(tempPosition.x, tempPosition.y);
            float rotate = tempPosition.z;

            helper.moveToPosition(position, rotate);
            helper.enableDrag = true;
        }
    }

    /// <summary>
    /// Clears the helper of each target whose held helper does not match it, checking each target
    /// at most once and against its own helper only, then forgets saved scatter positions.
    /// </summary>
    public void resetPosition() {
        List<StringDragDropTarget> savedTarget = new List<StringDragDropTarget>();

        foreach(StringDragDropHelper helper in helperObjList) {
            foreach(StringDragDropTarget target in targetObjList) {
                if(!savedTarget.Contains(target) && target._helper == helper) {
                    
                    if(!target.text.Equals(helper.text)) {
                        target.clearHelper();
                        savedTarget.Add (target);
                    }
                }
            }
        }

        savedTarget.Clear();
        // Forgetting the saved points lets the next scatter reuse the whole board.
        savedPosition.Clear ();
    }

    void Update () {
        
        // While lookingGameObject is set, any helper not yet moved this round is scattered once
        // its world x exceeds that object's.
        if(lookingGameObject != null) {
            foreach(StringDragDropHelper helper in helperObjList) {
                if(!completeAnimationHelper.Contains (helper)) {
                    if(lookingGameObject.transform.position.x < helper.transform.position.x) {
                        Vector3 tempPosition = getRandomPosition();
                        Vector2 position = new Vector2(tempPosition.x, tempPosition.y);
                        float rotate = tempPosition.z;
                        helper.moveToPosition(position, rotate);
                        helper.enableDrag = true;
                        
                        completeAnimationHelper.Add(helper);
                    }
                }

            }
        }
        

        if(_isComplete && _isRunningCompleteAnimation) {

            // fade in background image
            Color _alphaColor = _imgBackground.color;
            // Alpha rises by the frame time and is not clamped, so it passes 1 after about a
            // second.
            _alphaColor.a += Time.deltaTime;
            _imgBackground.color = _alphaColor;

            // shif up content
            RectTransform _gamePanelRect = _gamePanel.GetComponent<RectTransform> ();

            float length = _exampleString.Split('|').Length;

            Vector2 _gamePanelAnchor = new Vector2(0, -220);

            if(length == 1) {
                _gamePanelAnchor.y = -523;
            } else {
                _gamePanelAnchor.y = -275;
            }

            // Lerping by deltaTime*3 eases the panel towards the goal, moving a fraction of the
            // remaining gap each frame.
            _gamePanelRect.anchoredPosition = Vector2.Lerp(_gamePanelRect.anchoredPosition, _gamePanelAnchor, Time.deltaTime * 3);
            
            Vector2 diff = _gamePanelRect.anchoredPosition - _gamePanelAnchor;

            float max = Mathf.Max (diff.x, diff.y);

            // The animation ends only when the panel is within 0.1 of its goal and the fade has
            // passed full opacity; then the Completed status is sent.
            if(max < 0.1f && _alphaColor.a > 1) {
                _isRunningCompleteAnimation = false;
                didPlayEndAnimationComplete();
            }
        }
	}

    /// <summary>
    /// Called by the targets; it returns at the first empty target. When all are filled, it plays
    /// applause and starts the end animation in Update.
    /// </summary>
    public void didStringExampleComplete(int index) {
        foreach(StringDragDropTarget _target in targetObjList) {
            if(_target._helper == null) {
                return;
            }
        }

        AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.Applause);

        _isComplete = _isRunningCompleteAnimation = true;

        _delegate.didExampleContentCellStatusChange(ExampleContentCell.status.CompletedAnimation);
    }

    public void didTargetClicked(StringDragDropTarget target) {
    }
    
    public void didFinishMoveToAction(StringDragDropHelper helper) {
    }
    
    /// <summary>
    /// Each target in order judges the drop. A match locks the helper, plays the success sound and
    /// returns. A mismatch, or a drop on an already completed target, sends the helper back with
    /// the MoveFailWithTest sound. Otherwise, landing on a helper, in the top-right zone or inside
    /// the row box sends it back with the MoveFailWithExample sound. A drop that passes all these
    /// checks stays where it is but still plays MoveFailWithExample.
    /// </summary>
    public void didFinishDragDrop(StringDragDropHelper helper) {
        bool loseOldPlace = false;
        bool needPlaySpeak = true;

        foreach(StringDragDropTarget _target in targetObjList) {
            int result = _target.isComplete(helper, true);

            if(result == StringDragDropTarget.Is_Complete_Match) {
                helper.enableDrag = false;
                loseOldPlace = false;
                
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveSuccess);
                return;
            } else if (result == StringDragDropTarget.Is_complete_NotMatch) {
                loseOldPlace = true;
            } else if (result == StringDragDropTarget.Is_Complete_PositionReachButCompeleted) {
                loseOldPlace = true;
            }
        }

        if(!loseOldPlace) {
            foreach(StringDragDropHelper _helper in helperObjList) {
                if(_helper.isPositionReach(helper)) {
                    loseOldPlace = true;
                    needPlaySpeak = false;
                    break;
                }
            }
            
            
            if(helper.GetComponent<RectTransform>().anchoredPosition.x > 430) {
                if(helper.GetComponent<RectTransform>().anchoredPosition.y > 420) {
                    loseOldPlace = true;
                    needPlaySpeak = false;
                }
            }

            if(!loseOldPlace) {
                Vector2 helperPosition = helper.GetComponent<RectTransform>().anchoredPosition;
                if(helperPosition.x < limitedPosition.x && helperPosition.x > limitedPosition.z && helperPosition.y < limitedPosition.y && helperPosition.y > limitedPosition.w) {
                    loseOldPlace = true;
                    needPlaySpeak = false;
                }
            }
        }

        if(loseOldPlace) {
            if(needPlaySpeak) {
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveFailWithTest);
            } else {
                AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveFailWithExample);
            }

            // needPlaySpeak is passed on, so only a wrong-target drop asks the helper to speak as
            // it returns.
            helper.moveToStartPosition(needPlaySpeak);
        } else {
            AudioManager.SoundEffect.playSoundEffect(AudioManager.SoundEffect.Type.MoveFailWithExample);
        }
    }
    
    public void didOnDragDrop(StringDragDropHelper helper) {
        
    }
    
    /// <summary>
    /// Dragging is always allowed.
    /// </summary>
    public bool getAllowDragDrop() {
        return true;
    }

    /// <summary>
    /// Hands the demo off to drawDemo.
    /// </summary>
    public void startDemo() {
        drawDemo.startDemo();
    }
}
