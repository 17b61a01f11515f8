/*
 * One story page: an image above, and the sentence laid out character by character below, with
 * buttons to hear it in Cantonese or Putonghua. StoryBook calls initWithText to fill the cell and
 * didButtonSpeakInDefaultLanguage to read it. A reading asks the selected book for a clip, whose
 * callback plays it through AudioManager, and the callback for finished playback passes the tag on
 * to _delegate. A '|' in the text starts a new line of characters, and listed learning characters
 * are drawn in dark red.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoryBookCell : MonoBehaviour,AudioManagerDelegate,FileManager.AudioDelegate {

    /// <summary>
    /// Receives didPlaySoundFinished, so it must be set before any reading ends.
    /// </summary>
    public StoryBookCellDelegate _delegate;

    public BookInfo _bookInfo;
    public Image _topImage;
    public GameObject _topPanel;
    public GameObject _bottomPanel;
    public Button _btnSpeakPutonghua;
    public Button _btnSpeakCantonese;
    public GameObject _helperCell;

    string _storyText;
    List<StringDragDropHelper> _helperList;

    public ETAnimation_IdleTrigger idleTrigger;

    /// <summary>
    /// When the profile turns dual language off, only the button for the speaking language stays. A
    /// kept Cantonese button moves into the Putonghua button's place, and the hidden button's
    /// animator is removed from the idle trigger.
    /// </summary>
    void Start()
    {
        ETMethod.setButtonText(this._btnSpeakCantonese,TextLocalized.getText("STRING_GamePlay_Draw_Choose_HK"));
        ETMethod.setButtonText(this._btnSpeakPutonghua,TextLocalized.getText("STRING_GamePlay_Draw_Choose_CN"));
		if (Profile.selectedProfile.profileConfig.dualLang == ProfileConfig.DaulLanguage_Close) {
			Button hiddenBtn;
			if (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Putonghua) {
				hiddenBtn = this._btnSpeakCantonese;
			} else {
				hiddenBtn = this._btnSpeakPutonghua;

				this._btnSpeakCantonese.gameObject.transform.localPosition = this._btnSpeakPutonghua.gameObject.transform.localPosition;
			}
			hiddenBtn.gameObject.SetActive (false);

			List<Animator> animators = new List<Animator> (idleTrigger.animators);
			animators.Remove(hiddenBtn.gameObject.GetComponent<Animator> ());
			idleTrigger.animators = animators.ToArray ();
		}
        
		// Button readings use the tag "GamePlay", so they don't bring back StoryBook's page
		// buttons.
		this._btnSpeakCantonese.onClick.AddListener (() => {
			this.didButtonSpeakCantoneseClicked ("GamePlay");
		});
		this._btnSpeakPutonghua.onClick.AddListener (() => {
			this.didButtonSpeakPutonghuaClicked ("GamePlay");
		});
    }

    public void clear()
    {
        // Gives back the 225 units that a text of more than one line took, so the next text
        // starts from the same layout.
        if(_storyText != null && _storyText.Split('|').Length>1)
        {
            this._topPanel.GetComponent<RectTransform>().sizeDelta += new Vector2(0, 225);
            this._bottomPanel.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 225);
        }
        _storyText = string.Empty;
        _topImage.sprite = null;
        if(_helperList == null)
        {
            _helperList = new List<StringDragDropHelper>();
        }else{
            foreach(var helper in _helperList)
            {
                GameObject.DestroyObject(helper.gameObject);
            }
            _helperList.Clear();
        }
    }

    /// <summary>
    /// Each character becomes a helper cell, and a line of n characters is centred by starting at
    /// -(n-1)/2 cell widths. A line of 5 characters with cells 100 wide starts at x = -200 and
    /// steps by 100. Each '|' moves down one cell height and recentres on the next segment.
    /// </summary>
    public void initWithText(string text, string learningText)
    {
        // Clearing first undoes any layout shift from a previous text with more than one line,
        // before this text is applied.
        clear();
        _storyText = text;

        _topImage.sprite = GameManager.currentManager.selectedBook.getExampleStorySprite(text);

        float offset = 0.0f;
        float size = _helperCell.GetComponent<RectTransform>().sizeDelta.x;
        float startPoint = (_storyText.Split('|')[0].Length - 1.0f) * 1.0f/2 * (size+offset);

        float lastIndex = 0;
        float heightSize = 0.0f;
        int lastPointIndex = 0;

        for(int i=0;i<_storyText.Length;i++)
        {
            string s = _storyText.Substring(i,1);
            if(s.Equals("|"))
            {
                heightSize -= _helperCell.GetComponent<RectTransform>().sizeDelta.y + offset;
                startPoint = (_storyText.Split('|')[++lastPointIndex].Length - 1.0f) * 1.0f/2 * (size+offset);
                lastIndex = i+1;
            }else{
				// i - lastIndex is the column within the current line.
				Vector2 point = new Vector2(-startPoint + (i-lastIndex) * (offset + size), heightSize);
			   
			    GameObject newGameObject = GameObject.Instantiate(_helperCell);
			    newGameObject.transform.SetParent(_bottomPanel.transform);
			    newGameObject.transform.localScale = Vector3.one;
			    newGameObject.name = i+"_Helper";

				newGameObject.GetComponent<RectTransform>().anchoredPosition = point;
				StringDragDropHelper helper = newGameObject.GetComponent<StringDragDropHelper>();
				helper.text = s;
				// A character is highlighted when it equals any non-empty entry of the learning
				// text, which is separated by '|'.
				string[] splitLearningText = learningText.Split('|');
                bool isLeaningText = false;
                foreach(string str in splitLearningText)
                {
                    if(str.Trim() != string.Empty && s.Equals(str.Trim()))
                    {
                        isLeaningText = true;
                        break;
                    }
                }
				if(isLeaningText)
				{
					helper.color = new Color(0.5019608f,0,0);
				}else{
					helper.color = Color.black;
				}
				// Story characters are for display only: touch-to-speak and dragging are both off.
				helper.enableTouchToSpeak = false;
				helper.enableDrag = false;
				_helperList.Add(helper);
			}
        }      

        RectTransform topRect = this._topPanel.GetComponent<RectTransform>();

        RectTransform bottomRect = this._bottomPanel.GetComponent<RectTransform>();
        Vector2 topSize = topRect.sizeDelta;
        Vector2 bottomPoint = bottomRect.anchoredPosition;
        // A text of more than one line shrinks the top panel and raises the bottom panel by 225
        // units, which clear later undoes.
        if(_storyText.Split('|').Length>1)
        {
            topSize.y -= 225;
            bottomPoint.y += 225;
        }
        topRect.sizeDelta = topSize;
        bottomRect.anchoredPosition = bottomPoint;
    }

	void speakCantonese(string tag)
	{
		// The "|0.6" suffix carries a volume, which didAudioLoaded splits back out of the tag.
		GameManager.currentManager.selectedBook.getExampleClip (this, tag+"|0.6", this._storyText, "HK");
	}

	void speakPutonghua(string tag)
	{
		GameManager.currentManager.selectedBook.getExampleClip (this, tag, this._storyText, "CN");
	}

	/// <summary>
	/// Reads in Cantonese only when the profile's speaking language says so; any other value reads
	/// in Putonghua.
	/// </summary>
	public void didButtonSpeakInDefaultLanguage(string tag)
	{
		if (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Cantonese) {
			speakCantonese (tag);
		} else {
			speakPutonghua (tag);
		}
	}

    void didButtonSpeakCantoneseClicked(string tag)
    {
		StartCoroutine(playSoundWaitSecond(0.5f,tag,"HK"));
    }

    void didButtonSpeakPutonghuaClicked(string tag)
    {
		StartCoroutine(playSoundWaitSecond(0.5f,tag,"CN"));
    }

	/// <summary>
	/// Waits sec seconds before requesting the clip; a lang other than "HK" or "CN" does nothing.
	/// </summary>
	IEnumerator playSoundWaitSecond(float sec, string tag, string lang)
	{
		yield return new WaitForSeconds(sec);
		if(lang == "HK")
		{
			speakCantonese (tag);
		}
		if(lang == "CN")
		{
			speakPutonghua (tag);
		}
	}

    #region Playing Audio

    public void didAudioLoaded(string tag, string path, AudioClip clip)
    {
		float volume = 1;
		// "GamePlay|0.6" plays with tag "GamePlay" at volume 0.6. A tag without '|' plays at volume
		// 1.
		string[] splitTag = tag.Split ('|');
		if (splitTag.Length > 1) {
			tag = splitTag [0];
			volume = float.Parse (splitTag [1], System.Globalization.CultureInfo.InvariantCulture);
		}
        AudioManager.currentManager().play(tag,this,clip,false,volume);
    }

    public void didAudioNotFound(string tag, string path)
    {
        // A missing clip is still passed on, with null, under the same tag without its volume.
        AudioManager.currentManager().play(tag.Split('|')[0],this,null,false);
    }

    /// <summary>
    /// Passes the tag on to StoryBook, where "StoryBookCall" brings the page buttons back.
    /// </summary>
    public void didAudioPlayFinished(string tag)
    {
		this._delegate.didPlaySoundFinished (tag);
    }
    #endregion
}
