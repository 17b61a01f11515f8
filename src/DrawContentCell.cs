/*
 * Drives one character-writing cell. Start wires and lays out the action buttons from the selected
 * profile and shows the phonetic text. It then loads the word's scene additively and moves that
 * scene's canvas parts into this cell's draw panel. Auto-draw plays an Animator with a pen
 * overlay; when it finishes, the cell can speak, fade the white cover and pass control to manual
 * drawing through DrawPanel. Speech clips arrive through didAudioLoaded and are queued in
 * _soundArray so each plays after the earlier ones, while didAudioPlayFinished dequeues them and
 * moves the flow on. The flags animatorDrawing, isSpeakAfter and isTextAnimating coordinate these
 * coroutines, and completion goes out through _delegate.didAnimationComplete.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class DrawContentCell : MonoBehaviour, AudioManagerDelegate, FileManager.AudioDelegate, FileManager.SceneLoaderDelegate, LoadingManagerDelegate {

	/// <summary>
	/// Besides receiving didAnimationComplete, this object is cast to DrawPanel.DrawPanelDelegate
	/// in loadAutoDraw, so whatever is passed to setDelegate must implement that interface too or
	/// the cast throws InvalidCastException.
	/// </summary>
	private DrawContentCellDelegate _delegate;

	public Canvas _canvas;
	public ETAnimation_IdleTrigger _etAnimation_IdleTrigger;
	public GameObject _gmActionButtonPanel;
	public Button _btnNormal;
	public Button _btnAuto;
	public Button _btnSpeakPutonghua;
	public Button _btnSpeakCantonese;
	public GameObject _drawPanel;
	public Image _imgDraw;
	public Text _txtPhonetic;
	public GameObject _gmLeftPanel;
	public GameObject _gmRightPanel;

	/// <summary>
	/// Set from the scene child named "wordPanel" and reparented under _drawPanel once loading
	/// ends.
	/// </summary>
	private GameObject autoDrawPanel;
	public Animator animatorDraw;
	public Animator animatorHint;
	public GameObject wordOtherPanel;
	public DrawPanel drawPanel;
	public MyPanUI myPanUI;
	public MyPanUIValue myPanUIValue;
	/// <summary>
	/// Gates didButtonNormalDrawClicked; false while auto-draw is open until drawAnimation
	/// finishes, or set true at load when auto-draw is closed.
	/// </summary>
	public bool canNormalDraw = false;

	/// <summary>
	/// Keeps didButtonAutoDrawClicked from starting a second drawAnimation; cleared by
	/// didButtonStopDrawClicked and at the end of drawAnimation.
	/// </summary>
	private bool animatorDrawing = false;
	/// <summary>
	/// While true, drawAnimation keeps waiting; didAudioPlayFinished clears it once every queued
	/// "DrawFinished" clip has played.
	/// </summary>
	private bool isSpeakAfter = false;

	public ETAnimation_IdleTrigger idleTrigger;

	/// <summary>
	/// Clips queued for the current speech request; their lengths set the delay for the next clip,
	/// and each new speak request clears the queue.
	/// </summary>
	public ArrayList _soundArray;
	/// <summary>
	/// Held true during the colour flash in delayPlayFile so only one flash runs at a time and
	/// drawAnimation waits for it.
	/// </summary>
	public bool isTextAnimating = false;

	/// <summary>
	/// Set by didSceneLoaded and polled every 0.1 s by loadAutoDraw.
	/// </summary>
	private bool isSceneLoaded;

	#region panel delegate
	void FileManager.SceneLoaderDelegate.didSceneLoaded(string path) {
		isSceneLoaded = true;
	}

	/// <summary>
	/// With no scene for the word, completion is reported at once so the caller can move on.
	/// </summary>
	void FileManager.SceneLoaderDelegate.didSceneNotFound(string path) {
		_delegate.didAnimationComplete ();
	}

	/// <summary>
	/// Speaks the "StartGame" tag; when that clip ends, didAudioPlayFinished starts either manual
	/// or auto drawing. The idle trigger stays off until drawAnimation turns it back on.
	/// </summary>
	public void didEndingAnimationFinished() {
		didButtonSpeakInDefaultLanguage ("StartGame");
		idleTrigger.enable = false;
	}
	#endregion
	public void setDelegate(DrawContentCellDelegate _delegate) {
		this._delegate = _delegate;
	}

	/// <summary>
	/// Runs as a coroutine; each yield return 0 spreads the setup over separate frames.
	/// </summary>
	IEnumerator Start () {
		_soundArray = new ArrayList ();
		_btnNormal.onClick.AddListener (() => didButtonNormalDrawClicked ());
		_btnAuto.onClick.AddListener (() => didButtonAutoDrawClicked (false));
		_btnSpeakCantonese.onClick.AddListener (() => didButtonSpeakCantoneseClicked ("SpeakButton"));
		_btnSpeakPutonghua.onClick.AddListener (() => didButtonSpeakPutonghuaClicked ("SpeakButton"));

		ETMethod.setButtonText (_btnNormal, TextLocalized.getText ("STRING_Gameplay_NormalDraw"));
		ETMethod.setButtonText (_btnAuto, TextLocalized.getText ("STRING_Gameplay_AutoDraw"));
		ETMethod.setButtonText (_btnSpeakCantonese, TextLocalized.getText ("STRING_Gameplay_Cantonese"));
		ETMethod.setButtonText (_btnSpeakPutonghua, TextLocalized.getText ("STRING_Gameplay_Putonghua"));

		yield return 0;
		// For left-side writers the panels swap sides: the left panel covers x 0.543 to 1, pinned
		// at its right edge, and the right panel covers x 0 to 0.645.
		if (Profile.selectedProfile.profileConfig.writeSide == ProfileConfig.Write_Side_Left) {
			RectTransform leftRect = _gmLeftPanel.GetComponent<RectTransform>();
			leftRect.anchorMin = new Vector2 (0.543f, 0f);
			leftRect.anchorMax = new Vector2 (1f, 1f);
			leftRect.pivot = new Vector2 (1f, 0.5f);

			RectTransform rightRect = _gmRightPanel.GetComponent<RectTransform> ();
			rightRect.anchorMin = new Vector2 (0f, 0f);
			rightRect.anchorMax = new Vector2 (0.645f, 1f);
		}

		// With dual language closed only one speak button stays: Putonghua when that is the speak
		// language, otherwise Cantonese.
		if (Profile.selectedProfile.profileConfig.dualLang == ProfileConfig.DaulLanguage_Close) {
			_btnSpeakCantonese.gameObject.SetActive (Profile.selectedProfile.profileConfig.speakLang != ProfileConfig.SpeakLanguage_Putonghua);
			_btnSpeakPutonghua.gameObject.SetActive (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Putonghua);
		}

		bool isAutoDrawOpen = Profile.selectedProfile.profileConfig.autoDraw == ProfileConfig.AutoDraw_Open;

		_btnNormal.gameObject.SetActive (Profile.selectedProfile.profileConfig.tranning == ProfileConfig.Tranning_Open);
		_btnAuto.gameObject.SetActive (isAutoDrawOpen);

		// When auto-draw is open, the button panel ignores clicks until drawAnimation ends and
		// sets blocksRaycasts back to true.
		_gmActionButtonPanel.GetComponent<CanvasGroup> ().blocksRaycasts = !isAutoDrawOpen;
		canNormalDraw = !isAutoDrawOpen;
		yield return 0;
		// Only buttons still active are laid out, in the order auto, normal, Cantonese, Putonghua.
		List<Button> actionButtonList = new List<Button> ();
		if (_btnAuto.IsActive ()) {
			actionButtonList.Add (_btnAuto);
		}
		if (_btnNormal.IsActive ()) {
			actionButtonList.Add (_btnNormal);
		}
		if (_btnSpeakCantonese.IsActive ()) {
			actionButtonList.Add (_btnSpeakCantonese);
		}
		if (_btnSpeakPutonghua.IsActive ()) {
			actionButtonList.Add (_btnSpeakPutonghua);
		}

		List<Animator> newAnimatorList = new List<Animator> ();
		float space = 300f;
		// Centres the row at 300 units apart: with 3 buttons leftX starts at -(2)*300/2 = -300,
		// giving -300, 0 and 300; a single button sits at 0.
		float leftX = -(actionButtonList.Count - 1) * space / 2;
		foreach (Button actionButton in actionButtonList) {
			newAnimatorList.Add(actionButton.GetComponent<Animator> ());
			RectTransform buttonRect = actionButton.GetComponent<RectTransform> ();
			buttonRect.anchoredPosition = new Vector2 (leftX, 0f);
			leftX += space;
		}


		yield return 0;
		// Phonetic region is HK by default; Putonghua speech selects TW when the text language is
		// Taiwan and CN otherwise.
		string phoneticLang = "HK";
		if (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Putonghua) {
			if (Profile.selectedProfile.profileConfig.textLang == ProfileConfig.TextLanguage_Taiwan) {
				phoneticLang = "TW";
			} else {
				phoneticLang = "CN";
			}
		}

		_txtPhonetic.text = GameManager.currentManager.findTextPhonetic (GameManager.currentManager.selectedBookLevel.text, phoneticLang);
		yield return 0;
		// The scene name is the hex form of the word text; OnDestroy converts the text the same
		// way to unload it.
		StartCoroutine(loadAutoDraw(FileManager.ConvertStringToHex(GameManager.currentManager.selectedBookLevel.text)));
	}

	void OnDestroy() {
		Debug.Log ("OnDestroy");
		// Uses the same hex name as loadAutoDraw, so the word scene requested there is the one
		// released here.
		string wordName = FileManager.ConvertStringToHex (GameManager.currentManager.selectedBookLevel.text);
		GameManager.currentManager.unloadWordAnimationScene(wordName);

		GameManager.currentManager.selectedBook.unloadRunningAnimation();
	}

	public void loadSceneData() {

	}

	/// <summary>
	/// Asks GameManager for the word scene and polls until didSceneLoaded sets isSceneLoaded. If
	/// Unity cannot load a scene of that name, completion is reported instead.
	/// </summary>
	public IEnumerator loadAutoDraw(string wordName) {
		GameManager.currentManager.getWordAnimationScene(this, wordName);
		while (!isSceneLoaded) {
			yield return new WaitForSeconds (0.1f);
		}
		if (Application.CanStreamedLevelBeLoaded (wordName)) {
			// The additive load finishes in later frames, so "wordCanvas" is polled every 0.1 s
			// until it exists.
			SceneManager.LoadSceneAsync (wordName, LoadSceneMode.Additive);
			yield return null;

			GameObject wordCanvas = GameObject.Find ("wordCanvas");
			while (wordCanvas == null) {
				yield return new WaitForSeconds (0.1f);
				wordCanvas = GameObject.Find ("wordCanvas");
			}

			// GetComponentsInChildren includes wordCanvas itself; each part is picked by its exact
			// object name.
			Transform[] ts = wordCanvas.transform.GetComponentsInChildren<Transform> ();
			bool addEmptyDrawPanel = false;
			foreach(Transform t in ts) {
				if(t.gameObject.name.Equals("wordPanel")) {
					autoDrawPanel = t.gameObject;
				}else if(t.gameObject.name.Equals("white")) {
					_imgDraw = t.gameObject.GetComponent<Image> ();
				}else if(t.gameObject.name.Equals("wordDraw")) {
					myPanUIValue = t.gameObject.GetComponent<MyPanUIValue>();
					// A wordDraw whose book differs from the selected one and is not purchased
					// sends the player to the Home scene.
					if(!myPanUIValue.bookID.Equals(GameManager.currentManager.selectedBook.bookID) && ! GameManager.currentManager.getBook(myPanUIValue.bookID).isPurchased) {
						SceneManager.LoadScene("Home");
					}
					animatorDraw = t.gameObject.GetComponent<Animator> ();

					// With auto-draw closed the draw animator is disabled and manual drawing is
					// allowed at once; otherwise a MyPanUI pen is added, set up from MyPanUIValue,
					// then stopped and hidden until drawAnimation shows it.
					if(Profile.selectedProfile.profileConfig.autoDraw == ProfileConfig.AutoDraw_Close) {

						animatorDraw.enabled = false;
						canNormalDraw = true;
					}else {
						myPanUI = t.gameObject.AddComponent<MyPanUI> ();
						myPanUI.listenObject = myPanUIValue.listenObject;
						myPanUI.masks = myPanUIValue.masks;
						myPanUI.spriteScale = myPanUIValue.spriteScale;
						myPanUI.panImage = Resources.Load<Sprite>("Pen01");
						myPanUI.Start_Manual ();
						myPanUI.isStop = true;
						myPanUI.showPan (false);
					}
				}else if (t.gameObject.name.Equals("wordHint")) {
					animatorHint = t.gameObject.GetComponent<Animator> ();

					// The hint layer is made non-interactive so it does not catch touches meant
					// for the draw panel below.
					CanvasGroup cg = t.gameObject.GetComponent<CanvasGroup> ();
					if(cg == null) {
						cg = t.gameObject.AddComponent<CanvasGroup> ();
					}
					cg.interactable = false;
					cg.blocksRaycasts = false;
				}else if(t.gameObject.name.Equals("wordOther")) {
					wordOtherPanel = t.gameObject;
				}else if(t.gameObject.name.Equals("wordDrawNormal")) {
					drawPanel = t.gameObject.GetComponent<DrawPanel> ();
					// When wordDrawNormal has no DrawPanel, one is added, with the first
					// RectTransform other than the object itself as its outline.
					// GetComponentsInChildren returns the object too, hence the check;
					// addEmptyDrawPanel later gives it the hint animator.
					if(drawPanel == null) {
						addEmptyDrawPanel = true;
						drawPanel = t.gameObject.AddComponent<DrawPanel> ();
						RectTransform[] rectTrans = t.gameObject.GetComponentsInChildren<RectTransform> ();
						foreach (RectTransform childRect in rectTrans) {
							if(childRect.gameObject != t.gameObject) {
								drawPanel.outlinePanel = childRect.gameObject;
								break;
							}
						}

					}
					drawPanel._delegate = (DrawPanel.DrawPanelDelegate)_delegate;
					drawPanel.loadDrawOutlinePosition(GameManager.currentManager.selectedBookLevel.text);
				}else if(t.gameObject.name.Equals("wordGird")) {
					// Only the 9-path and 8-path borders swap the grid sprite, shown at half
					// alpha; any other border leaves the scene's grid as it is.
					if(Profile.selectedProfile.profileConfig.border == ProfileConfig.Border_9Path) {
						t.gameObject.GetComponent<Image>().sprite = ETMethod.loadImageFromResource("Data/9PathB");
						t.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
					}else if(Profile.selectedProfile.profileConfig.border == ProfileConfig.Border_8Path) {
						t.gameObject.GetComponent<Image>().sprite = ETMethod.loadImageFromResource("Data/8PathB");
						t.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
					}
				}
			}

			if(Profile.selectedProfile.profileConfig.autoDraw == ProfileConfig.AutoDraw_Close) {
				_imgDraw.color = Color.white;
			}else {
				_imgDraw.color = Color.black;
			}

			if (addEmptyDrawPanel) {
				drawPanel.hintAnimator = animatorHint;
			}

			RectTransform rt = autoDrawPanel.GetComponent<RectTransform>();
			RectTransform drawRT = _drawPanel.GetComponent<RectTransform>();

			rt.SetParent(drawRT);
			// Scales the word panel to fill the cell's draw panel; for example a 600×600 draw
			// panel and a 1000×1000 word panel give a scale of 0.6×0.6.
			float scaleX = drawRT.sizeDelta.x / rt.sizeDelta.x;
			float scaleY = drawRT.sizeDelta.y / rt.sizeDelta.y; 
			Vector3 newScale = new Vector3(scaleX, scaleY, rt.localScale.z);
			rt.localScale = newScale;
			rt.anchoredPosition = Vector2.zero;

			// CrossFade with 0 duration jumps both animators straight to their "stop" state.
			animatorHint.CrossFade("stop", 0f);
			if(Profile.selectedProfile.profileConfig.autoDraw == ProfileConfig.AutoDraw_Open) {
				animatorDraw.CrossFade("stop", 0f);
			}

			if (drawPanel != null) {
				drawPanel.setScale(Vector3.one * myPanUIValue.spriteScale);
			}

			// wordCanvas is destroyed only after wordPanel has been moved out of it, and then
			// LoadingManager is told loading has ended.
			Destroy (wordCanvas);
			LoadingManager.sharedManager.setLoadLevelEnd(this);
			yield return null;
		}else {
			_delegate.didAnimationComplete();
			yield return null;
		}

	}

	/// <summary>
	/// Ignored when training is closed. When allowed, it stops the applause, clears and resets
	/// drawing and asks DrawPanel for the next stroke; the white image turns black either way.
	/// </summary>
	private void didButtonNormalDrawClicked() {
		if(Profile.selectedProfile.profileConfig.tranning == ProfileConfig.Tranning_Close) {
			return;
		}
		if (canNormalDraw) {
			AudioManager.SoundEffect.stopSoundEffect(AudioManager.SoundEffect.convertTypeName("Applause"));

			clearNormalDrawPanel();

			didButtonStopDrawClicked (false);

			drawPanel.drawNext ();
			StopCoroutine(drawAnimation (animatorDraw));

		}
		_imgDraw.color = Color.black;

	}



	public void clearNormalDrawPanel() {
		if(drawPanel != null) {
			drawPanel.clearDrawPanel();
		}
	}

	/// <summary>
	/// Retries after 1 s when animatorDraw is not yet set; because it calls back into the same
	/// methods, it keeps retrying each second until loading has finished.
	/// </summary>
	IEnumerator WaittingDrawAnimation(bool isPlay, bool speakAfter) {
		yield return new WaitForSeconds(1);

		if(isPlay) {
			didButtonAutoDrawClicked(speakAfter);
		}else {
			didButtonStopDrawClicked(speakAfter);
		}


		clearNormalDrawPanel ();

	}
	/// <summary>
	/// Speed is drawSpeed + 2, so a drawSpeed of 1 plays at 3×. didButtonStopDrawClicked may call
	/// StopAllCoroutines, which is why it runs before the new drawAnimation is started.
	/// </summary>
	public void didButtonAutoDrawClicked(bool speakAfter) {
		_imgDraw.color = Color.white;
		drawPanel.clearDrawPanel();

		if (animatorDraw == null) {
			StartCoroutine(WaittingDrawAnimation(true, speakAfter));
			return;
		}


		if (!animatorDrawing) {
			clearNormalDrawPanel ();

			didButtonStopDrawClicked (false);
			animatorDrawing = true;
			isSpeakAfter = speakAfter;
			animatorDraw.speed = Profile.selectedProfile.profileConfig.drawSpeed + 2;
			StartCoroutine(drawAnimation(animatorDraw));
		}
	}
	/// <summary>
	/// Holds the animation at "stop" with speed 0 for 0.5 s, shows the pen, then plays "draw" and
	/// waits 0.5 s plus the current state's length before stopping and disabling the animator.
	/// </summary>
	IEnumerator drawAnimation(Animator animator) {

		animatorDraw.CrossFade("stop", 0f);
		animatorDraw.enabled = true;
		animatorDraw.speed = 0f;
		yield return new WaitForSeconds(0.5f);
		MyPanUI pen = animatorDraw.GetComponent<MyPanUI>();
		pen.initPosition();
		pen.isStop = false;
		pen.showPan(true);
		animatorDraw.speed = Profile.selectedProfile.profileConfig.drawSpeed + 2;
		animatorDraw.CrossFade("draw", 0f);

		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
		animator.speed = 0f;
		animatorDraw.CrossFade("stop", 0f);
		animatorDraw.enabled = false;

		// When speech is requested, the pen is hidden and "DrawFinished" is spoken; the loop below
		// waits until that speech has cleared isSpeakAfter and no flash is running.
		if(isSpeakAfter) {
			animator.GetComponent<MyPanUI> ().showPan (false);
			didButtonSpeakInDefaultLanguage ("DrawFinished");
		}

		while(isSpeakAfter || isTextAnimating) {
			yield return new WaitForSeconds(0.5f);
		}

		myPanUI.clearAll();

		// With training open, the white cover fades after 0.5 s by 0.05 alpha per frame, so going
		// from 1 to 0 takes 20 frames.
		if(Profile.selectedProfile.profileConfig.tranning == ProfileConfig.Tranning_Close) {
			_imgDraw.color = Color.white;
		}else {

			GameObject whiteBG = GameObject.Find("white");
			if(whiteBG != null) {
				Image image = whiteBG.GetComponent<Image>();
				if(image != null) {

					yield return new WaitForSeconds(0.5f);
					while (image.color.a > 0) {
						Color iColor = image.color;
						iColor.a = Mathf.MoveTowards(image.color.a, 0, 0.05f);
						image.color = iColor;
						yield return 0;
					}
				}

			}
		}
		// Restores the idle state, reports completion, moves straight into manual drawing and
		// reopens the action buttons.
		canNormalDraw = true;
		animatorDrawing = false;
		idleTrigger.enable = true;

		animator.GetComponent<MyPanUI> ().isStop = true;
		animator.GetComponent<MyPanUI> ().showPan (false);
		_delegate.didAnimationComplete ();
		didButtonNormalDrawClicked ();
		_gmActionButtonPanel.GetComponent<CanvasGroup> ().blocksRaycasts = true;
	}

	/// <summary>
	/// Sets the white cover fully opaque, fades it out at 0.05 alpha per frame, then enters manual
	/// drawing.
	/// </summary>
	IEnumerator whiteToManualDraw() {
		GameObject whiteBG = GameObject.Find("white");
		if(whiteBG != null) {
			Image image = whiteBG.GetComponent<Image>();
			Color nColor = Color.white;
			nColor.a = 1;
			image.color = nColor;
			if(image != null) {

				yield return new WaitForSeconds(0.5f);
				while (image.color.a > 0) {
					Color iColor = image.color;
					iColor.a = Mathf.MoveTowards(image.color.a, 0, 0.05f);
					image.color = iColor;
					yield return 0;
				}
			}
			
		}

		didButtonNormalDrawClicked ();
	}



	/// <summary>
	/// When the animator is not found yet, the stop is retried later. Otherwise the speakAfter flag
	/// is stored, and only if a pen exists is the animation reset, the pen cleared and every
	/// coroutine on this behaviour stopped, including pending speech delays and fades.
	/// </summary>
	public void didButtonStopDrawClicked(bool speakAfter) {
		if (animatorDraw == null) {
			StartCoroutine(WaittingDrawAnimation(false, speakAfter));
			return;
		}

		isSpeakAfter = speakAfter;
			if (myPanUI != null) {
				animatorDraw.CrossFade("stop", 0f);

				animatorDraw.gameObject.GetComponent<MyPanUI> ().clearAll ();
				animatorDrawing = false;
				StopAllCoroutines();
			}
	}


	private void didButtonSpeakCantoneseClicked(string tag) {
		StartCoroutine(playSoundWaitSecond (0.5f, tag, "HK"));

	}

	private void didButtonSpeakPutonghuaClicked(string tag) {
		StartCoroutine(playSoundWaitSecond (0.5f, tag, "CN"));
	}

	/// <summary>
	/// Delays by sec seconds, then routes the tag to the speaker for "HK" or "CN".
	/// </summary>
	private IEnumerator playSoundWaitSecond(float sec, string tag, string lang) {
		yield return new WaitForSeconds(sec);

		if (lang == "HK") {
			speakCantonese (tag);
		}
		if (lang == "CN") {
			speakPutonghua (tag);
		}
	}

	private void speakCantonese(string tag){
		_soundArray.Clear ();
		// The "|0.6" suffix is split off by didAudioLoaded into a volume of 0.6 for Cantonese
		// clips.
		GameManager.currentManager.getWordClipDemo (this, tag + "|0.6", GameManager.currentManager.selectedBookLevel.text, "HK");
	}

	private void speakPutonghua(string tag){
		_soundArray.Clear ();
		GameManager.currentManager.getWordClipDemo (this, tag, GameManager.currentManager.selectedBookLevel.text, "CN");
	}

	public void didButtonSpeakInDefaultLanguage(string tag){
		if(Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Cantonese) {
			speakCantonese(tag);
		}else {
			speakPutonghua(tag);
		}
	}

	#region AudioManagerDelegate
	/// <summary>
	/// After "StartGame" with auto-draw closed, manual drawing begins if training is open,
	/// otherwise completion is reported; with auto-draw open, one clip is dequeued and auto-draw
	/// with speech starts when the queue is empty. After "DrawFinished", one clip is dequeued and
	/// isSpeakAfter clears when the queue is empty.
	/// </summary>
	public void didAudioPlayFinished(string tag) {
		if (tag.Equals("StartGame")) {

			if(Profile.selectedProfile.profileConfig.autoDraw == ProfileConfig.AutoDraw_Close) {
				if(Profile.selectedProfile.profileConfig.tranning == ProfileConfig.Tranning_Open) {
					StartCoroutine(whiteToManualDraw());
				}else {
					_delegate.didAnimationComplete();
				}
			}else {
				if(_soundArray.Count > 0) {
					_soundArray.RemoveAt(0);
				}
				if (_soundArray.Count == 0) {
					didButtonAutoDrawClicked(true);
				}
			}
		}else if (tag.Equals("DrawFinished")) {

			if(_soundArray.Count > 0) {
				_soundArray.RemoveAt(0);
			}
			if (_soundArray.Count == 0) {
				isSpeakAfter = false;
			}
		}
	}
	#endregion
	#region FileManager.AudioDelegate
	public void didAudioLoaded(string tag, string path, AudioClip clip) {

		float newVolume = 1f;
		// A tag like "SpeakButton|0.6" becomes tag "SpeakButton" with volume 0.6, parsed in the
		// invariant culture so the decimal point is read the same in every locale.
		string[] tagArray = tag.Split(new char[] { '|'});
		if(tagArray.Length > 1) {
			tag = tagArray[0];
			newVolume = float.Parse(tagArray[1], System.Globalization.CultureInfo.InvariantCulture);
		}

		// Each earlier clip adds its length plus 1 s; with queued clips of 2 s and 1.5 s, the new
		// clip starts after 5.5 s.
		float delayTime = 0f;
		for (int i = 0; i < _soundArray.Count; i++) {
			AudioClip _autoClip = (AudioClip)_soundArray [i];
			delayTime += _autoClip.length + 1f;
		}

		_soundArray.Add (clip);
			
		StartCoroutine (delayPlayFile(tag, clip, newVolume, delayTime));
	}

	IEnumerator delayPlayFile(string tag, AudioClip autoClip, float newVolume, float delayTime) {
		yield return new WaitForSeconds (delayTime);
		// "DrawFinished" flashes the white image toward orange (216, 149, 0) over 7 frames,
		// playing the clip on frame 5, then fades back to white over another 7; any other tag
		// plays right away.
		if (tag.Equals ("DrawFinished")) {
			GameObject whiteBG = GameObject.Find("white");
			if(whiteBG != null) {
				Image image = whiteBG.GetComponent<Image>();
				if(image != null) {
					while(isTextAnimating) {
						yield return 0;
					}
					isTextAnimating = true;
					Color targetColor = new Color(216f / 255f, 149f / 255f, 0, 1);
					Color originColor = image.color;
					int loopCount = 0;
					int splitCount = 7;
					int speakCount = 5;
					// Per-frame step toward the target; the last step assigns the target exactly
					// so rounding leaves no residue.
					float rd = (targetColor.r - originColor.r) / splitCount;
					float gd = (targetColor.g - originColor.g) / splitCount;
					float bd = (targetColor.b - originColor.b) / splitCount;
					float ad = (targetColor.a - originColor.a) / splitCount;
					while(loopCount <= splitCount) {
						float r = originColor.r + rd * loopCount;
						float g = originColor.g + gd * loopCount;
						float b = originColor.b + bd * loopCount;
						float a = originColor.a + ad * loopCount;
						if (loopCount == splitCount) {
							image.color = targetColor;
						} else {
							image.color = new Color(r, g, b, a);
						}
						if(loopCount == speakCount) {
							AudioManager.currentManager().play(tag, this, autoClip, false, newVolume);
						}
						loopCount ++;
						yield return 0;
					}

					originColor = image.color;
					targetColor = Color.white;
					loopCount = 0;
					splitCount = 7;
					// Yielding a float value waits a single frame, the same as yield return 0.
					yield return 0.1f;
					rd = (targetColor.r - originColor.r) / splitCount;
					gd = (targetColor.g - originColor.g) / splitCount;
					bd = (targetColor.b - originColor.b) / splitCount;
					ad = (targetColor.a - originColor.a) / splitCount;
					while(loopCount <= splitCount) {
						float r = originColor.r + rd * loopCount;
						float g = originColor.g + gd * loopCount;
						float b = originColor.b + bd * loopCount;
						float a = originColor.a + ad * loopCount;
						if (loopCount == splitCount) {
							image.color = targetColor;
						} else {
							image.color = new Color(r, g, b, a);
						}
						
						loopCount ++;
						yield return 0;
					}
					isTextAnimating = false;

				}
			}
		}else {
			AudioManager.currentManager().play(tag, this, autoClip, false, newVolume);
		}
	}

	public void didAudioNotFound(string tag, string path) {
		// A missing clip is still passed to AudioManager under its tag, with a null clip, and is
		// not added to _soundArray, so it adds no delay for later clips.
		AudioManager.currentManager().play(tag, this, null, false);
	}
	#endregion
}
