/*
 * Runs a drawing level: a draw panel is page 0, and each level example gets its own cell laid out
 * to the right on one horizontally scrolling panel. `_page` names the target page. FixedUpdate
 * eases the panel toward that page, and once it settles it starts a delayed "StartAudio" speak,
 * then the running animation, which ends by starting the cell's demo. Cell and draw-panel
 * callbacks reveal Next, Replay or Finish; Next advances `_page` and resets the per-page audio
 * flags. A running-animation scene is loaded additively at start and its panel is moved under
 * `_gmAnimationRunningPanel`. `exitGamePlay` records completion and loads the scene to return to.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SceneLoaderDelegate = FileManager.SceneLoaderDelegate;

public class GamePlay_DrawController : MonoBehaviour, SceneLoaderDelegate, NavigationBarDelegate, DrawPanel.DrawPanelDelegate, DrawContentCellDelegate, ExampleContentCellDelegate
{
	/// <summary>
	/// Static and set from outside this class. Null sends the player back to "MissionMap" and lets
	/// `exitGamePlay` update `MissionMap.finishedLevel`; "Vocabulary" skips the level progress
	/// setup in Start.
	/// </summary>
	public static string ComeFromViewName;
	/// <summary>
	/// When true, finishing with Finish does not record the level in the profile.
	/// </summary>
	public static bool DisableUpdateScore;

	public GameObject _canvas;
	public NavigationBar _navigationBar;
	public GameObject _contentPanel;
	public GameObject _scrollabelPanel;
	public GameObject _gmDrawPanel;
	public Button _btnNext, _btnReplay, _btnFinish;
	/// <summary>
	/// Size and horizontal stride of every page: the canvas sizeDelta plus the content panel
	/// sizeDelta.
	/// </summary>
	private Vector2 newPageSize;
	/// <summary>
	/// `_page` 0 is the draw panel and `_page` n (n ≥ 1) shows example cell n-1. `_pageAccessCount`
	/// starts at 1 and becomes `_page`+1 on CompletedAnimation, so it exceeds `_pageMaxCount` only
	/// after the last example.
	/// </summary>
	private int _page, _pageMaxCount, _pageAccessCount;
	/// <summary>
	/// waittingPlayExampleAudio stays true until the "StartAudio" clip reports finished.
	/// isSentToPlayExampleAudio is set when the delayed speak call is started, and both flags are
	/// reset on every Next.
	/// </summary>
	private bool replayGame, waittingPlayExampleAudio = true, isSentToPlayExampleAudio;

	// ExampleContentCell
	public GameObject _defaultExampleCell;
	private List<ExampleContentCell> _exampleCellList;
	/// <summary>
	/// Lerp factor per second used by FixedUpdate when scrolling toward the target page.
	/// </summary>
	private float scrollableSpeed = 5f;
	/// <summary>
	/// Gap inserted between consecutive pages, both when placing cells and when computing the
	/// scroll target.
	/// </summary>
	private float pageBreakWidth = 400f;
	/// <summary>
	/// Whole seconds of Time.time at Start; `exitGamePlay` subtracts it to report play duration.
	/// </summary>
	private int startTime;

	// BackgroundAnimation
	public GameObject _gmAnimationRunningPanel;
	public GameObject _gmCoverAnimationPanel;
	public bool isPlayAnimationStar = false;
	public GameObject _gmAnimationPanel;
	public GameObject[] _gmAnimationStar;
	/// <summary>
	/// Accumulates deltaTime while stars are active; each time it passes 0.5 s a new batch is
	/// spawned and 0.5 is subtracted.
	/// </summary>
	private float animationStarCounter;
	private List<GameObject> _ListAnimationStar;

	// RunningAnimation
	public FingerIdleAnimation fingerIdleAnimation;
	private bool isPlayingRunningAnimation = false;
	/// <summary>
	/// Time.time deadline set by playStarAnimation, after which AnimationStarUpdate stops star
	/// spawning.
	/// </summary>
	private float playTime;
	/// <summary>
	/// Polled by loadRunningAnimatioFile, which waits until this is true before loading the
	/// running-animation scene.
	/// </summary>
	private bool isSceneLoaded = false;

	/// <summary>
	/// Releases the wait loop in loadRunningAnimatioFile.
	/// </summary>
	void SceneLoaderDelegate.didSceneLoaded(string path) {
		this.isSceneLoaded = true;
	}

	void SceneLoaderDelegate.didSceneNotFound(string path) {
	}

	// Use this for initialization
	void Start () 
	{
		Device.logHistory ("GamePlay_Draw:" + GameManager.currentManager.selectedBook.bookID + GameManager.currentManager.selectedBookLevel.text);
		// Started first so the running panel is parked off-screen and hidden before any page can
		// request it.
		StartCoroutine (loadRunningAnimatioFile ());

		AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic (1);
		this._exampleCellList = new List<ExampleContentCell> ();
		this._ListAnimationStar = new List<GameObject> ();
		this._navigationBar._delegate = this;

		List<string> navigationBarIndex = new List<string>();
		if (ComeFromViewName != "Vocabulary") {
			this._navigationBar.setProgress (GameManager.currentManager.selectedBook.advancedInfo.levels.Count - 2);
			int currentLevelIndex = GameManager.currentManager.selectedBook.advancedInfo.levels.IndexOf (GameManager.currentManager.selectedBookLevel);
			this._navigationBar.progressMove (currentLevelIndex - 1, false);
			int completeLvelCount =Profile.selectedProfile.missionRecordInfo.completedLevel (GameManager.currentManager.selectedBook.bookID);
			// Fills one progress segment per level this profile has completed in the selected
			// book, from segment 0 upward.
			for (int i = 0; i < completeLvelCount; i++) {
				this._navigationBar.setProgressFill (i, true);
			}
		}
		navigationBarIndex.Add (GameManager.currentManager.selectedBook.bookName);
		this._navigationBar.setIndex (navigationBarIndex);

		RectTransform _canvasRect = this._canvas.GetComponent<RectTransform> ();
		RectTransform _contentRect = this._contentPanel.GetComponent<RectTransform> ();
		// Every page, the draw panel included, is sized to this, so page offsets are multiples of
		// its x.
		this.newPageSize = _canvasRect.sizeDelta + _contentRect.sizeDelta;

		// _btnNext;
		ETMethod.setButtonText (this._btnNext, TextLocalized.getText ("STRING_GamePlay_Draw_Next"));
		this._btnNext.onClick.AddListener(() => {
			this.didButtonNextClicked();
		});
		// Each button stays hidden until a draw-panel or cell callback reveals it.
		this._btnNext.gameObject.SetActive(false);
		// _btnReplay;
		ETMethod.setButtonText (this._btnReplay, TextLocalized.getText ("STRING_GamePlay_Draw_Replay"));
		this._btnReplay.onClick.AddListener(() => {
			this.didButtonReplayClicked();
		});
		this._btnReplay.gameObject.SetActive(false);
		// _btnFinish;
		ETMethod.setButtonText (this._btnFinish, TextLocalized.getText ("STRING_GamePlay_Draw_Finish"));
		this._btnFinish.onClick.AddListener(() => {
			this.didButtonCompleteClicked();
		});
		this._btnFinish.gameObject.SetActive(false);

		// Examples;
		this._pageMaxCount = GameManager.currentManager.selectedBookLevel.examples.Count;
		this._pageAccessCount = 1;
		startTime = (int)Time.time;

		// Makes this controller receive the draw panel's begin and finish callbacks, which toggle
		// Next and the finger hint.
		this._gmDrawPanel.GetComponent<DrawContentCell> ().setDelegate (this);

		// Hidden at start so the draw panel on page 0 can be used; Next shows it again and
		// playAnimation hides it when the run ends.
		this._gmCoverAnimationPanel.SetActive (false);

		loadExampleContent();
	}

	/// <summary>
	/// Places cell k at x = (k+1)·w + k·gap, where w is newPageSize.x. For w = 1000 and gap 400,
	/// cells sit at 1000, 2400 and 3800. FixedUpdate's target for page p is -(p·w + (p-1)·gap), so
	/// page 2 scrolls to -2400, which brings cell 1 to the origin.
	/// </summary>
	private void loadExampleContent() {
		RectTransform _drawRect = this._gmDrawPanel.GetComponent<RectTransform> ();
		_drawRect.sizeDelta = this.newPageSize;

		List<string> exampleContentList = GameManager.currentManager.selectedBookLevel.examples;
		// Local counter that shadows the field; it numbers cells from 0 and is passed to each cell
		// as its index.
		int _page = 0;
		foreach (string content in exampleContentList) {
			GameObject _oItem = GameObject.Instantiate (this._defaultExampleCell);
			_oItem.name = _page.ToString() + "_ExampleContent";
			RectTransform _oItemRect = _oItem.GetComponent<RectTransform> ();
			_oItemRect.SetParent (this._scrollabelPanel.transform);
			_oItemRect.localScale = Vector3.one;
			_oItemRect.sizeDelta = this.newPageSize;
			_oItemRect.anchoredPosition = new Vector2(((_page + 1) * this.newPageSize.x + (_page * pageBreakWidth)), 0);

			ExampleContentCell _cell = _oItem.GetComponent<ExampleContentCell>();
			_cell.setDelegate (this, _page);
			_cell.setExampleContentCell (GameManager.currentManager.selectedBook.getExampleStorySprite (content), content);
			this._exampleCellList.Add (_cell);
			_page++;
		}

		RectTransform _scrollableRect = this._scrollabelPanel.GetComponent<RectTransform> ();
		// Widens the scroll panel to (examples + 1) times its own current width, so the draw panel
		// is counted as a page.
		_scrollableRect.sizeDelta = new Vector2((_page + 1) * _scrollableRect.sizeDelta.x, _scrollableRect.sizeDelta.y);
	}

	void FixedUpdate() {
		RectTransform _scrollableRect = this._scrollabelPanel.GetComponent<RectTransform> ();
		Vector2 destinationAnchorPos = new Vector2 (-_page * newPageSize.x, 0);
		if (_page - 1 >= 0) {
			destinationAnchorPos.x = destinationAnchorPos.x - ((_page - 1) * pageBreakWidth);
		}

		float distance = destinationAnchorPos.x - _scrollableRect.anchoredPosition.x;
		// Within 5 units it snaps exactly onto the target. Lerp alone only approaches the target,
		// and the settled-page logic below needs isAutoMoving to become false.
		bool isAutoMoving = (Mathf.Abs(distance) > 5f);
		if (isAutoMoving) {
			_scrollableRect.anchoredPosition = Vector2.Lerp (_scrollableRect.anchoredPosition, destinationAnchorPos, (Time.deltaTime * scrollableSpeed));
		} else {
			_scrollableRect.anchoredPosition = destinationAnchorPos;
		}

		if (_page == 0) {
			// check replay ending animation;
			if (((destinationAnchorPos - _scrollableRect.anchoredPosition).x < 1) && replayGame) {
				this._gmDrawPanel.GetComponent<DrawContentCell> ().didEndingAnimationFinished ();
				replayGame = false;
			}
			
		} else if ((_page - 1) >= 0 && isAutoMoving == false) {
			
			// Reached only when a page at or after 1 has stopped moving, so the audio and
			// animation never start mid-scroll.
			ExampleContentCell currentCell = this._exampleCellList [_page - 1];
			// The flag makes the delayed speak start once per page visit; didButtonNextClicked
			// clears it for the next page.
			if (!this.isSentToPlayExampleAudio) {
				this.isSentToPlayExampleAudio = true;
				StartCoroutine(this.updateEnumeratorPlayExample());
			}
			// The running animation waits until "StartAudio" has reported finished. It is skipped
			// for a cell already animated, and playAnimation sets `isPlayingRunningAnimation`
			// before its first yield, so later steps cannot start a second run.
			if (this.isSentToPlayExampleAudio && !this.waittingPlayExampleAudio && !currentCell.isCompleteAnimation && !this.isPlayingRunningAnimation) {
				StartCoroutine (this.playAnimation ());
			}
		}

		this.AnimationStarUpdate ();
	}

	private IEnumerator updateEnumeratorPlayExample() {
		// Half-second pause after the page settles; `_page` is read after the wait, when the speak
		// is issued.
		yield return new WaitForSeconds (0.5f);
		ExampleContentCell cell = this._exampleCellList[_page - 1];
		cell.didButtonSpeakInDefaultLanguage ("StartAudio");
	}

	/// <summary>
	/// Moves the running panel from the canvas's right edge leftward by 50 units per frame, until
	/// it sits at minus the width of the object named "RunningAnimation". For a canvas 1000 wide
	/// and a width of 800, it travels from 1000 to -800 in 36 frames. It then marks the cell
	/// animated, hides the panels, re-enables the cell's idle trigger and starts its demo.
	/// </summary>
	IEnumerator playAnimation() {
		this._gmCoverAnimationPanel.SetActive (true);
		this._gmAnimationRunningPanel.SetActive (true);
		this.isPlayingRunningAnimation = true;

		AudioManager.SoundEffect.playSoundEffect (AudioManager.SoundEffect.Type.Kids);
		ExampleContentCell cell = this._exampleCellList [_page - 1];
		cell.lookingGameObject = this._gmAnimationRunningPanel;
		RectTransform _panelRect = this._gmAnimationRunningPanel.GetComponent<RectTransform>();
		_panelRect.anchoredPosition = new Vector2 (_canvas.GetComponent<RectTransform> ().sizeDelta.x, 0);

		float finalX = - GameObject.Find ("RunningAnimation").GetComponent<RectTransform>().sizeDelta.x;
		while (_panelRect.anchoredPosition.x > finalX) {
			Vector2 position = _panelRect.anchoredPosition;
			position.x = Mathf.MoveTowards (position.x, finalX, 50f);
			_panelRect.anchoredPosition = position;
			yield return 0f;
		}

		cell.isCompleteAnimation = true;
		this._gmCoverAnimationPanel.SetActive (false);
		this._gmAnimationRunningPanel.SetActive (false);
		this.isPlayingRunningAnimation = false;
		cell.lookingGameObject = null;
		cell.idleTrigger.enable = true;

		AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Kids);
		cell.startDemo ();
	}

	/// <summary>
	/// Shows Next; this is its only effect.
	/// </summary>
	public void didAnimationComplete() {
		this._btnNext.gameObject.SetActive (true);
	}

	#region Next function

	/// <summary>
	/// Stops and clears drawing on the draw panel, then advances `_page`. FixedUpdate scrolls to
	/// the new page and, because both audio flags are reset here, reruns the speak-then-animate
	/// sequence there. The cover stays shown until that page's running animation ends.
	/// </summary>
	private void didButtonNextClicked() {
		this._gmDrawPanel.GetComponent<DrawContentCell> ().didButtonStopDrawClicked (false);
		this._gmDrawPanel.GetComponent<DrawContentCell>().clearNormalDrawPanel();

		this._page++;
		this.waittingPlayExampleAudio = true;
		this.isSentToPlayExampleAudio = false;
		this._gmCoverAnimationPanel.SetActive (true);
		this._btnNext.gameObject.SetActive (false);
		this.fingerIdleAnimation.enableAnimation = false;
		this.stopStarAnimation ();
		AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Applause);
	}

	#endregion Next function

	#region Replay function
	/// <summary>
	/// Resets every example cell, hides all three buttons and the cover, and returns to page 0.
	/// `replayGame` lets FixedUpdate tell the draw panel once the scroll has arrived back.
	/// </summary>
	private void didButtonReplayClicked() {
		foreach (ExampleContentCell cell in this._exampleCellList) {
			cell.resetGameClicked ();
		}
		this._btnNext.gameObject.SetActive (false);
		this._btnReplay.gameObject.SetActive (false);
		this._btnFinish.gameObject.SetActive (false);
		this._gmCoverAnimationPanel.SetActive (false);

		this._page = 0;
		this.replayGame = true;
		this.stopStarAnimation ();
		AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Applause);
	}
	#endregion Replay function

	#region Finish function

	private void didButtonCompleteClicked() {
		this.exitGamePlay (true);
	}

	#endregion Finish function

	#region NavigationBarDelegate

	/// <summary>
	/// Called with true by Finish and with false by navigation. Only a completed level with scoring
	/// enabled is saved, with the elapsed seconds. Inside that branch the conditional term is 0, so
	/// finishedLevel is currentLevelIndex - 1; for example, level index 4 gives 3. The next scene
	/// is ComeFromViewName, or "MissionMap" when that is null.
	/// </summary>
	public void exitGamePlay (bool isCompletedLevel)
	{
		string levelText = GameManager.currentManager.selectedBookLevel.text;
		int currentLevelIndex = GameManager.currentManager.selectedBook.advancedInfo.levels.IndexOf (GameManager.currentManager.selectedBookLevel);
		if (isCompletedLevel && !DisableUpdateScore) {
			Profile.selectedProfile.completeMissionLevel (GameManager.currentManager.selectedBook.bookID, levelText, (int)Time.time - startTime);
			if (ComeFromViewName == null) {
				MissionMap.finishedLevel = currentLevelIndex - (isCompletedLevel ? 0 : 1) - 1;
			}
		}
		string nextScene = string.Empty;
		if (ComeFromViewName != null) {
			nextScene = ComeFromViewName;
		} else {
			nextScene = "MissionMap";
		}
		LoadingManager.sharedManager.loadLevel (nextScene);
		AudioManager.SoundEffect.stopSoundEffect (AudioManager.SoundEffect.Type.Applause);
	}

	public void didNavigationIndexClicked (int index)
	{
		// Index -1 or 0 leaves without marking the level completed; other indices are ignored.
		if(index == -1 || index == 0) {
			this.exitGamePlay (false);
		}
	}

	#endregion NavigationBarDelegate

	#region ExampleContentCellDelegate

	public void didExampleContentCellStatusChange (ExampleContentCell.status status)
	{
		// On the last example `_pageAccessCount` exceeds `_pageMaxCount`: with 3 examples,
		// finishing page 3 gives 4 > 3, so Finish and Replay appear instead of Next.
		if (status == ExampleContentCell.status.Completed) {
			if (this._pageAccessCount > this._pageMaxCount) {
				this._btnFinish.gameObject.SetActive (true);
				this._btnReplay.gameObject.SetActive (true);
			} else {
				this._btnNext.gameObject.SetActive (true);
			}
		} else if (status == ExampleContentCell.status.CompletedAnimation) {
			// Records the highest page reached and starts 3.5 s of star spawning.
			this._pageAccessCount = this._page + 1;
			this.playStarAnimation ();
		}
	}

	public void didExampleContentCellPlaySoundFinished (string tag)
	{
		// Only the "StartAudio" clip, requested by updateEnumeratorPlayExample, unblocks the
		// running animation in FixedUpdate.
		if ("StartAudio".Equals(tag)) {
			this.waittingPlayExampleAudio = false;
			StartCoroutine(this.updateEnumeratorWaittingPlayExampleFlag());
		}
	}

	private IEnumerator updateEnumeratorWaittingPlayExampleFlag() {
		yield return new WaitForSeconds (1f);
		this.waittingPlayExampleAudio = false;
	}
	#endregion ExampleContentCellDelegate

	#region SoundEffectPlayAnimation

	public void playStarAnimation(){
		#region BackGroundMusic
		this.isPlayAnimationStar = true;
		#endregion BackGroundMusic
		// AnimationStarUpdate keeps spawning until Time.time passes this deadline.
		this.playTime = Time.time + 3.5f;
	}

	public void stopStarAnimation() {
		this.isPlayAnimationStar = false;
	}

	/// <summary>
	/// Runs every FixedUpdate. Past the deadline it clears `isPlayAnimationStar` and returns. While
	/// active, it spawns a batch every 0.5 s and removes only the stars that have finished; when
	/// inactive, it removes all of them.
	/// </summary>
	public void AnimationStarUpdate()
	{
		if (this.playTime < Time.time) {
			this.stopStarAnimation ();
			return;
		}
		float generateStarInterval = 0.5f;

		if (isPlayAnimationStar) {
			animationStarCounter += Time.deltaTime;

			if (animationStarCounter > generateStarInterval) {
				animationStarCounter -= generateStarInterval;

				// The bound is redrawn on each iteration; the first draw is always at least 1 and
				// no draw exceeds 3, so each batch has one to three stars.
				for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++) {
					int index = UnityEngine.Random.Range (0, _gmAnimationStar.Length);
					GameObject gmAnimationStarObject = _gmAnimationStar [index];
					Vector2 parentRect = _canvas.GetComponent<RectTransform>().sizeDelta;
					// Stars land within ±(half width - 300) by ±(half height - 500) around the
					// center. A 1920×1080 canvas gives x in ±660 and y in ±40.
					float randomX = (parentRect.x / 2) - 300;
					float randomY = (parentRect.y / 2) - 500;

					GameObject AnimationStar;
					AnimationStar = GameObject.Instantiate (gmAnimationStarObject);
					RectTransform rtAnimationStar = AnimationStar.GetComponent<RectTransform> ();
					rtAnimationStar.SetParent (_gmAnimationPanel.transform);
					rtAnimationStar.localScale = Vector3.one;
					Vector2 pos;
					pos.x = UnityEngine.Random.Range (-randomX, randomX);
					pos.y = UnityEngine.Random.Range (-randomY, randomY);
					rtAnimationStar.anchoredPosition = pos;
					rtAnimationStar.eulerAngles = new Vector3 (0f, 0f, UnityEngine.Random.Range (0f, 360f));
					_ListAnimationStar.Add (AnimationStar);
				}
			}
			this.clearAnimationStar (true);
		} else {
			this.clearAnimationStar (false);
		}
	}

	/// <summary>
	/// Iterates backward so removing an entry never skips the next one. With `isStoped` true, stars
	/// without an Animator, or not yet in the "stop" state, are kept.
	/// </summary>
	public void clearAnimationStar (bool isStoped)
	{
		if (_ListAnimationStar.Count > 0) {
			for (int i = _ListAnimationStar.Count - 1; i >= 0; i--) {
				GameObject star = _ListAnimationStar [i];
				Animator AnimationRef = star.GetComponent<Animator> ();
				if (isStoped) {
					if (AnimationRef != null) {
						if (AnimationRef.GetCurrentAnimatorStateInfo (0).IsName ("stop")) {
							Destroy (star);
							_ListAnimationStar.Remove (star);
						}
					}
				} else {
					Destroy (star);
					_ListAnimationStar.Remove (star);
				}
			}
		}
	}
	#endregion SoundEffectPlayAnimation

	#region DrawPanelDelegate

	/// <summary>
	/// While the player draws, Next and the finger hint are hidden; didDrawPanelFinished restores
	/// both.
	/// </summary>
	public void didDrawPanelBegin ()
	{
		this._btnNext.gameObject.SetActive (false);
		this.fingerIdleAnimation.enableAnimation = false;
	}

	public void didDrawPanelFinished ()
	{
		this._btnNext.gameObject.SetActive (true);
		this.fingerIdleAnimation.enableAnimation = true;
	}

	#endregion DrawPanelDelegate

	public void loadSceneData()
	{
	}

	#region RemoveRunningAnimation

	/// <summary>
	/// Parks the running panel off-screen right and hidden, then gets the scene name from the book,
	/// passing this controller. It polls every 0.1 s until didSceneLoaded has run. If that scene
	/// can be loaded, it is loaded additively, and its panel is moved under the running panel at
	/// the origin with scale 1.
	/// </summary>
	public IEnumerator loadRunningAnimatioFile() {

		RectTransform _panelRect = this._gmAnimationRunningPanel.GetComponent<RectTransform>();
		_panelRect.anchoredPosition = new Vector2 (_canvas.GetComponent<RectTransform> ().sizeDelta.x, 0);
		this._gmAnimationRunningPanel.SetActive (false);
		string sceneName = GameManager.currentManager.selectedBook.getRunningAnimation (this);
		while (!this.isSceneLoaded) {
			yield return new WaitForSeconds (0.1f);
		}
		if (Application.CanStreamedLevelBeLoaded (sceneName)) {
			AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
			while (!async.isDone)
				yield return 0;
			GameObject animationCanvas = GameObject.Find ("RunningAniationCanvas");
			GameObject animationPanel = GameObject.Find ("RunningAniationPanel");
			animationPanel.transform.SetParent (this._gmAnimationRunningPanel.transform);

			animationPanel.transform.localScale = Vector3.one;
			RectTransform ts = animationPanel.GetComponent<RectTransform> ();
			ts.anchoredPosition = Vector2.zero;
			// The panel was reparented before this, so destroying the loaded canvas a frame later
			// does not take the panel with it.
			yield return 0;
			Destroy (animationCanvas);

		}
	}

	#endregion RemoveRunningAnimation
}
