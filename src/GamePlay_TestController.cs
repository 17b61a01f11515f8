/*
 * Runs a quiz or test in which each page asks the player to place a letter in a short example.
 * Items are built from the selected levels as "example|index|wrong letters", shuffled, and limited
 * to quizCount or testCount cells. A correct answer shows the next or finish alert with applause;
 * each failed match empties a heart, and the fail alert appears at zero. Alert buttons call
 * didButtonCompleteClicked with -1 to leave, 0 to restart, 1 to go to the next page, or 2 to
 * record the score and leave. Update scrolls to `_page` and, once loading has ended, speaks each
 * page's "First" audio one time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class GamePlay_TestController : MonoBehaviour, LoadingManagerDelegate, NavigationBarDelegate, TestContentCellDelegate
{
	public static bool DisableUpdateScore;
	/// <summary>
	/// Set by didEndingAnimationFinished; Update turns it into LevelManagerLoadFlag, which gates
	/// the first-audio speak.
	/// </summary>
	bool isLoadingAnimationFinished = false;
	public static string ComeFromViewName;
	/// <summary>
	/// When true, the page limit is always quizCount and results are keyed by NonLevelFileDataName
	/// rather than the selected level; leaving through -1 or navigation resets it.
	/// </summary>
	public static bool NonLevelFileData;
	public static string NonLevelFileDataName;

	/// <summary>
	/// Page limits for quiz levels (text containing "Quiz", or non-level data) and for other
	/// levels; both are capped by the number of items built.
	/// </summary>
	public static int quizCount = 5;
	public static int testCount = 10;

	public GameObject _canvas;
	public NavigationBar _navigationBar;
	public GameObject _contentPanel;
	public GameObject _scrollabelPanel;
	private Vector2 newPageSize;
	/// <summary>
	/// `_page` is the current page from 0. `_pageAccessCount` starts at 0 and becomes `_page`+1 on
	/// CompletedAnimation; it is compared with `_pageMaxCount` to choose between the finish alert
	/// and the next-question alert.
	/// </summary>
	private int _page, _pageMaxCount, _pageAccessCount;

	// ExampleContentCell
	public GameObject _defaultExampleCell;
	private List<GameObject> _exampleCellList;
	private float scrollableSpeed = 5f;

	public GameObject _gm_Alert, _gm_Alert_Finish;
	public Button _btn_Alert_Finish;
	public GameObject _gm_Alert_Right;
	public Button _btn_Alert_Right;
	public GameObject _gm_Alert_Fail;
	public Button _btn_Alert_Fail_Try, _btn_Alert_Fail_Cancel;

	private int startTime;

	private List<string> _exampleList;

	public bool LevelManagerLoadFlag = false;

	// HUD count;
	private int heartCount = 5;
	private int currentHeartCount = 5;

	public void didEndingAnimationFinished()
	{
		this.isLoadingAnimationFinished = true;
	}

	// Use this for initialization
	void Start ()
	{
		AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic (1);
		this._exampleCellList = new List<GameObject> ();
		this._navigationBar._delegate = this;

		List<string> navigationBarIndex = new List<string>();
		if (ComeFromViewName == "Vocabulary") {
			navigationBarIndex.Add (TextLocalized.getText ("STRING_Vocabulary_Title"));
		} else {
			navigationBarIndex.Add (TextLocalized.getText ("STRING_GamePlay_Mission"));
		}
		navigationBarIndex.Add (GameManager.currentManager.selectedBook.bookName);
		this._navigationBar.setIndex (navigationBarIndex);
		this._navigationBar.initHeartWithCount (heartCount);

		RectTransform _canvasRect = this._canvas.GetComponent<RectTransform> ();
		RectTransform _contentRect = this._contentPanel.GetComponent<RectTransform> ();
		this.newPageSize = _canvasRect.sizeDelta + _contentRect.sizeDelta;
		// Examples;
		this.loadExampleContent ();

		// _btn_Alert_Finish;
		this._btn_Alert_Finish.onClick.AddListener(() => {
			this.didButtonCompleteClicked(2);
		});
		ETMethod.setButtonText(this._btn_Alert_Finish, TextLocalized.getText("STRING_GamePlay_Comfirm"));
		this._gm_Alert_Finish.SetActive (false);
		// _btn_Alert_Right
		this._btn_Alert_Right.onClick.AddListener(() => {
			this.didButtonCompleteClicked(1);
		});
		ETMethod.setButtonText(this._btn_Alert_Right, TextLocalized.getText("STRING_GamePlay_NextQuestion"));
		this._gm_Alert_Right.SetActive (false);
		// _btn_Alert_Fail_Try
		this._btn_Alert_Fail_Try.onClick.AddListener(() => {
			this.didButtonCompleteClicked(0);
		});
		ETMethod.setButtonText(this._btn_Alert_Fail_Try, TextLocalized.getText("STRING_GamePlay_TryAgain"));
		// _btn_Alert_Fail_Cancel
		this._btn_Alert_Fail_Cancel.onClick.AddListener(() => {
			this.didButtonCompleteClicked(-1);
		});
		ETMethod.setButtonText (this._btn_Alert_Fail_Cancel, TextLocalized.getText ("STRING_GamePlay_Exit"));
		this._gm_Alert_Fail.SetActive (false);

		startTime = (int)Time.time;
	}

	void OnDestroy() {
		AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Applause);
	}

	/// <summary>
	/// Builds the item list only while it is null. wordDict uses keys 0..n-1 in insertion order, so
	/// Random.Range(0, Count) always hits a key. Only selected levels whose text is at most one
	/// character are used, and only examples of 2 to 7 characters without "|". For level text "b"
	/// and example "bus", the item is "bus|0|" plus three other letters; the index is -1 if the
	/// text is absent.
	/// </summary>
	private void loadExample ()
	{

		if (this._exampleList == null) {
			this._exampleList = new List<string> ();
			Dictionary<int, string> wordDict = new Dictionary<int, string> ();

			if (GameManager.currentManager.selectedTestIsChooseAll) {
				// Choose-all draws wrong letters from every key in the manager's word dictionary;
				// otherwise only the selected single-character level texts are used.
				foreach (KeyValuePair<string, string> item in GameManager.currentManager.wordDict) {
					wordDict.Add (wordDict.Count, item.Key);
				}
			} else {
				foreach (KeyValuePair<string, int> selectBookItem in GameManager.currentManager.selectedTestList) {
					BookInfo book = GameManager.currentManager.getBook (selectBookItem.Key);
					BookLevelInfo level = book.advancedInfo.levels [selectBookItem.Value];
					if (level.text.Length > 1) {
						continue;
					}
					wordDict.Add (wordDict.Count, level.text);
				}
			}

			int wrongWordNum = 3;
			foreach (KeyValuePair<string, int> selectBookItem in GameManager.currentManager.selectedTestList) {
				BookInfo book = GameManager.currentManager.getBook (selectBookItem.Key);
				BookLevelInfo level = book.advancedInfo.levels [selectBookItem.Value];
				if (level.text.Length > 1) {
					continue;
				}
				foreach (string example in level.examples) {
					if (example.Length >= 8
						|| example.Length <= 1 
						|| example.Contains ("|")) {
						continue;
					}
					int obsIndex = example.IndexOf (level.text);
					string wordWrong = string.Empty;
					HashSet<string> candidates = new HashSet<string> (wordDict.Values);
					candidates.RemoveWhere (w => w.Length == 0 || level.text.Contains (w));

					// Collects candidates until the string holds at least 3 characters, skipping
					// duplicates, empty strings and parts of the answer. A pool of fewer such words
					// gives as many as it has.
					while (wordWrong.Length < Mathf.Min (wrongWordNum, candidates.Count)) {
						int _index = Random.Range (0, wordDict.Count);
						string _wrongWord = wordDict [_index];
						if (_wrongWord.Length == 0 || wordWrong.Contains (_wrongWord) || level.text.Contains (_wrongWord)) {
							continue;
						}
						wordWrong += _wrongWord;
					}
					_exampleList.Add (example + "|" + obsIndex + "|" + wordWrong);
				}
			}
		}
		// Called whether or not the list was just built, so the loading manager is always told
		// that loading has ended.
		LoadingManager.sharedManager.setLoadLevelEnd (this);
	}

	/// <summary>
	/// Shuffles by repeatedly taking a random entry into a new list. Remove drops the first equal
	/// string, so duplicate items still move over one at a time.
	/// </summary>
	private void reSortingList()
	{
		List<string> newList = new List<string> ();
		while (_exampleList.Count > 0) {
			int _index = Random.Range (0, _exampleList.Count);
			string _item = _exampleList [_index];
			newList.Add (_item);
			_exampleList.Remove (_item);
		}
		_exampleList = newList;
	}

	private void loadExampleContent() {
		// Reset before building, so CompletedAnimation on page 0 is what first raises it to 1.
		this._pageAccessCount = 0;
		this.loadExample ();
		this.reSortingList ();

		List<string> exampleContentList = this._exampleList;
		if (NonLevelFileData) {
			this._pageMaxCount = quizCount;
			Device.logHistory ("GamePlay_Test:" + GameManager.currentManager.selectedBook.bookID + ":" + NonLevelFileDataName);
		} else {
			BookInfo book = GameManager.currentManager.selectedBook;
			BookLevelInfo level = GameManager.currentManager.selectedBookLevel;
			if (level.text.Contains ("Quiz")) {
				this._pageMaxCount = quizCount;
				Device.logHistory ("GamePlay_Quiz:" + book.bookID + ":" + level.text);
			} else {
				this._pageMaxCount = testCount;
				Device.logHistory ("GamePlay_Test:" + book.bookID + ":" + level.text);
			}
		}

		// With 12 items and a test, the limit is min(10, 12) = 10. With no usable items it becomes
		// 0, and no cells are created.
		this._pageMaxCount = Mathf.Min (this._pageMaxCount, exampleContentList.Count);
		this._navigationBar.setTestLevel (1, this._pageMaxCount);

		int _page = 0;
		foreach (string content in exampleContentList) {
			GameObject _oItem = GameObject.Instantiate (this._defaultExampleCell);
			_oItem.name = _page.ToString() + "_ExampleContent";

			TestContentCell _cell = _oItem.GetComponent<TestContentCell> ();
			_cell.setDelegate (this, _page);
			_cell.setExampleContentCell (content);
			this._exampleCellList.Add (_oItem);
			
			RectTransform _oItemRect = _oItem.GetComponent<RectTransform> ();
			_oItemRect.SetParent (this._scrollabelPanel.transform);
			_oItemRect.localScale = Vector3.one;
			Vector2 pos;
			// Pages sit back to back at x = page·w with no gap; the loop stops after
			// `_pageMaxCount` cells, so extra shuffled items get no page.
			pos.x = _page * newPageSize.x;
			pos.y = 0;
			_oItemRect.anchoredPosition = pos;
			_oItemRect.sizeDelta = this.newPageSize;
			_page++;
			if (_page >= this._pageMaxCount) {
				break;
			}
		}
		RectTransform _scrollableRect = this._scrollabelPanel.GetComponent<RectTransform> ();
		_scrollableRect.sizeDelta = new Vector2((_page + 1) * this.newPageSize.x, this.newPageSize.y);
	}

	void Update() {
		if (this.isLoadingAnimationFinished) {
			LevelManagerLoadFlag = true;
		}

		RectTransform _scrollableRect = this._scrollabelPanel.GetComponent<RectTransform> ();
		Vector2 destinationAnchorPos = new Vector2 (-_page * newPageSize.x, 0);

		// No snap here: the lerp only approaches the target, so the speak check below allows a
		// 1-unit margin.
		_scrollableRect.anchoredPosition = Vector2.Lerp (_scrollableRect.anchoredPosition, destinationAnchorPos, (Time.deltaTime * scrollableSpeed));

		if(LevelManagerLoadFlag && this._exampleCellList.Count > 0){
			// _page must index a created cell, which the clamp in didButtonCompleteClicked keeps
			// true; a level with no usable example has none.
			GameObject addedPanel = this._exampleCellList[_page];
			TestContentCell _oPanelItem = addedPanel.GetComponent<TestContentCell> ();
			float distance = destinationAnchorPos.x - _scrollableRect.anchoredPosition.x;
			// While scrolling left the distance is negative. For page 1 with w = 1000, the target
			// is -1000, and at -900 the distance is -100. The speak happens once the panel is
			// within 1 unit, at most once per cell.
			if (_oPanelItem.isPlayedAudioFirst == false && distance > -1 && isLoadingAnimationFinished) {
				_oPanelItem.isPlayedAudioFirst = true;
				_oPanelItem.didButtonSpeakInDefaultLanguage("First");
			}
		}
	}

	#region NavigationBarDelegate

	private void didButtonCompleteClicked (int command) {
		
		AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Applause);
		
		if (command == -1) {
			NonLevelFileData = false;
			LoadingManager.sharedManager.loadLevel ("MissionMap");
		} else if (command == 0) {
			LoadingManager.sharedManager.loadLevel ("GamePlay_Test");
		} else if (command == 1) {
			// Clamped between 0 and `_pageAccessCount`; setTestLevel receives the 1-based page
			// number.
			this._page++;
			if (this._page < 0) {
				this._page = 0;
			} else if (this._page > this._pageAccessCount) {
				this._page = this._pageAccessCount - 1;
			}
			this._navigationBar.setTestLevel (this._page + 1, this._pageMaxCount);
		} else if (command == 2) {
			// Non-level data saves only a quiz result, keyed by NonLevelFileDataName with the
			// remaining hearts. A level saves its completion and elapsed seconds, plus the hearts
			// for quizzes, unless DisableUpdateScore is set.
			if (NonLevelFileData) {
				if (NonLevelFileDataName.Contains ("Quiz")) {
					BookInfo book = GameManager.currentManager.selectedBook;
					Profile.selectedProfile.missionRecordInfo.completeQuizWithBookID (book.bookID, NonLevelFileDataName, this.currentHeartCount);
				}
				this.didNavigationIndexClicked (0);
			} else {
				BookInfo book = GameManager.currentManager.selectedBook;
				BookLevelInfo level = GameManager.currentManager.selectedBookLevel;
				int currentLevelIndex = book.advancedInfo.levels.IndexOf (level);

				if (!DisableUpdateScore) {
					if (level.text.Contains ("Quiz")) {
						Profile.selectedProfile.missionRecordInfo.completeQuizWithBookID (book.bookID, level.text, this.currentHeartCount);
						Profile.selectedProfile.completeMissionLevel (book.bookID, level.text, (int)Time.time - startTime, this.currentHeartCount);
					} else {
						Profile.selectedProfile.completeMissionLevel (book.bookID, level.text, (int)Time.time - startTime);
					}
				}

				if (ComeFromViewName == null) {
					MissionMap.finishedLevel = currentLevelIndex - 1;
				}
				this.didNavigationIndexClicked (0);
			}
		}
		// Every command ends by hiding all alerts and setting their CanvasGroup alpha to 0, even
		// the ones that also load a scene.
		this._gm_Alert.SetActive (false);
		this._gm_Alert_Fail.SetActive (false);
		this._gm_Alert_Finish.SetActive (false);
		this._gm_Alert_Right.SetActive (false);

		this._gm_Alert_Fail.GetComponent<CanvasGroup> ().alpha = 0f;
		this._gm_Alert_Finish.GetComponent<CanvasGroup> ().alpha = 0f;
		this._gm_Alert_Right.GetComponent<CanvasGroup> ().alpha = 0f;
	}

	public void didNavigationIndexClicked (int index)
	{
		// Index -1 or 0 returns to ComeFromViewName, or to "MissionMap" when that is null; other
		// indices are ignored.
		if (index == -1 || index == 0) {
			string nextScene = string.Empty;
			if (ComeFromViewName != null) {
				nextScene = ComeFromViewName;
			} else {
				nextScene = "MissionMap";
			}
			AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Applause);
			NonLevelFileData = false;
			LoadingManager.sharedManager.loadLevel (nextScene);
		}
	}

	#endregion NavigationBarDelegate

	#region TestContentCellDelegate

	public void didTestContentCellStatusChange (TestContentCell.status status)
	{
		if (status == TestContentCell.status.Completed) {
			this._gm_Alert.SetActive (true);
			// Compares against the count last set by CompletedAnimation. With a limit of 5,
			// finishing page 4 sets it to 5, so the finish alert replaces the next-question alert.
			if (this._pageAccessCount >= this._pageMaxCount) {
				this._gm_Alert_Finish.SetActive (true);
			} else {
				this._gm_Alert_Right.SetActive (true);
			}
			AudioManager.SoundEffect.playSoundEffect (AudioManager.SoundEffect.Type.Applause);
		} else if (status == TestContentCell.status.CompletedAnimation) {
			this._pageAccessCount = this._page + 1;
		}
	}

	/// <summary>
	/// Hearts empty from index 0 upward: with 5 hearts, the first fail empties heart 0 and the
	/// fifth empties heart 4. The fifth fail brings currentHeartCount to 0 and shows the fail
	/// alert.
	/// </summary>
	public void didHelperFailMatch ()
	{
		this.currentHeartCount--;
		this._navigationBar.setHeartFill (heartCount - currentHeartCount - 1, false);
		if (currentHeartCount > 0) {
			return;
		}
		this._gm_Alert.SetActive (true);

		this._gm_Alert_Fail.SetActive (true);
	}
	#endregion TestContentCellDelegate

}
