/*
 * Makes a word tile on a UI canvas draggable and reports each touch to a delegate. A touch down
 * records the start position and may speak the word. The end of the drag or tap then reports
 * didFinishDragDrop once. Callers move the tile with moveToPosition, which either eases it there
 * frame by frame or first plays an Animator state and waits for it to end. While the tile is held,
 * an inner panel is scaled up and raised, and isPositionReach measures overlap with that
 * enlargement taken into account.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StringDragDropHelper : MonoBehaviour, FileManager.AudioDelegate, IDragHandler, IEndDragHandler,IPointerDownHandler,IPointerUpHandler
{
	public StringDragDropHelperDelegate _delegate;
	private string _text;
	private Color _color;
	private Vector3 startPosition;
	public bool enableDrag = true;
	private bool isClicked;
	
	private Vector2 _autoMovePosition;
	private float _autoMoveSpeed = 10f;
	
	private Vector3 _autoMoveRotation;
	private float _autoMoveRotationSpeed = 3f;

	public bool isEnableAutoMove;
	private bool isOnDrag;
	private bool isDragging;
	public float draggingScaleSize = 1.5f;
	public float draggingOffset = 100f;
	public GameObject _adjustPanel;
	/// <summary>
	/// Half-width, in scaled units, of the square within which two tiles count as overlapping.
	/// </summary>
	private float finishMoveSensitivity = 320f;

	public Image _imageText;
	public Animator _animator;
	/// <summary>
	/// isWaitAnimation holds off the auto move until the Animator has entered moving_text, which
	/// sets isPlayedAnimation, and then reached stop.
	/// </summary>
	private bool isWaitAnimation;
	private bool isPlayedAnimation;

	public bool enableTouchToSpeak;

	public void setDelegate(StringDragDropHelperDelegate _delegate)
	{
		this._delegate = _delegate;
	}

	public string text {
		get {
			return _text;
		}
		set {
			_text = value;
			_imageText.sprite = GameManager.currentManager.getWordSprite (_text, 250);
		}
	}

	public Color color
	{
		get{
			return _color;
		}
		set{
			_color = value;
			_imageText.color = _color;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Only a delegate that disallows drag-drop ends the touch here.
		if (_delegate != null && !(_delegate.getAllowDragDrop())) {
			return;
		}

		if (enableDrag) {
			touchToSpeak ();
			_delegate.didOnDragDrop (this);
			// Recorded before the tile jumps under the pointer, so moveToStartPosition returns it
			// to where it rested.
			startPosition = GetComponent<RectTransform> ().anchoredPosition;

			isEnableAutoMove = false;
			isClicked = true;
			isOnDrag = true;
			// A new touch starts with no drag, whatever a drag made while dragging was off left.
			isDragging = false;

			gameObject.transform.position = eventData.position;
		}

	}

    public void OnDrag(PointerEventData eventData)
	{
		isDragging = true;
		if (enableDrag && isOnDrag) {
			gameObject.transform.position = eventData.position;
		}
	}

	/// <summary>
	/// Reports the end of a real drag; clearing isOnDrag keeps OnPointerUp from reporting the same
	/// touch again.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData)
	{
		if (isDragging && enableDrag && isOnDrag) {
			isDragging = false;
			isOnDrag = false;
			_delegate.didFinishDragDrop (this);
		}
	}

	public void OnPointerUp(PointerEventData eventData){
		// isDragging is reset in OnEndDrag and at each touch down, so a tap after an interrupted
		// drag still ends here.
		if (!isDragging && enableDrag && isOnDrag) {
			isOnDrag = false;
			_delegate.didFinishDragDrop (this);
		} 
	}

	public void moveToStartPosition()
	{
		moveToStartPosition (false);
	}

	public void moveToStartPosition(bool animation)
	{
		moveToPosition (startPosition, 0f,animation);
	}

	public void moveToPosition (Vector2 position, float rotation)
	{
		moveToPosition (position, rotation, false);
	}

	/// <summary>
	/// Without an Animator the animated path falls back to the direct move. With one, drag is
	/// turned off, the target is stored, and Update starts the move only after the animation has
	/// played through.
	/// </summary>
	public void moveToPosition (Vector2 position, float rotation,bool animation)
	{
		if (_animator == null) {
			animation = false;
		}
			
		if (animation) {
			enableDrag = false;
			_animator.enabled = true;
			_animator.CrossFade ("moving_text",0);
			isWaitAnimation = true;
			_autoMovePosition = position;
			_autoMoveRotation = new Vector3 (0f, 0f, rotation);
		} else {
			isEnableAutoMove = true;
			_autoMovePosition = position;
			_autoMoveRotation = new Vector3(0f,0f,rotation);
		}
	}

	public void stopMove()
	{
		isEnableAutoMove = false;
		isClicked = false;
	}

	/// <summary>
	/// Measures this tile against helper as if helper were enlarged and raised while dragged, with
	/// the offset scaled and taken off y. Example: a difference of (100, 250) with scale 1.5 and
	/// offset 100 gives deltaX 150 and deltaY 375 − 150 = 225, both inside ±320, so true. A tile
	/// never reaches itself.
	/// </summary>
	public bool isPositionReach(StringDragDropHelper helper)
	{
		if (this == helper) {
			return false;
		}

		Vector2 di = gameObject.transform.localPosition - helper.gameObject.transform.localPosition;

		float deltaX = di.x * helper.draggingScaleSize ;
		float deltaY = di.y * helper.draggingScaleSize - helper.draggingOffset * helper.draggingScaleSize;

		if (deltaX > -finishMoveSensitivity && deltaX < finishMoveSensitivity && deltaY > -finishMoveSensitivity && deltaY < finishMoveSensitivity) {
			return true;
		}
		return false;
	}

    private void Update()
    {
		// With a factor of 75 × deltaTime the lerp is clamped to 1 at frame rates up to 75 per
		// second, so the color follows _color almost at once.
		_imageText.color = Color.Lerp (_imageText.color, _color, Time.deltaTime * 75f);
		if (isWaitAnimation) { //start and finish animation
			if (_animator.GetCurrentAnimatorStateInfo (0).IsName ("stop")) {
				if (isPlayedAnimation) {
					isEnableAutoMove = true;
					isWaitAnimation = false;
					isPlayedAnimation = false;
					_animator.enabled = false;
				}
			}else if(_animator.GetCurrentAnimatorStateInfo(0).IsName("moving_text")){
				isPlayedAnimation = true;
			}
		}
		else
		{
			if (isEnableAutoMove) {
				RectTransform _transform = gameObject.GetComponent<RectTransform> ();
				// Each frame covers a fixed share of the remaining distance, so the tile never
				// lands exactly. The 3-unit window below ends the move, turns drag back on and
				// notifies the delegate.
				_transform.anchoredPosition = Vector2.Lerp (_transform.anchoredPosition, _autoMovePosition, Time.deltaTime * _autoMoveSpeed);
				_transform.eulerAngles = Vector3.Slerp (_transform.eulerAngles, _autoMoveRotation, Time.deltaTime * _autoMoveRotationSpeed);
				Vector2 di = _transform.anchoredPosition - _autoMovePosition;

				if (Mathf.Abs(di.x) < 3f && Mathf.Abs(di.y) < 3f) {
					isEnableAutoMove = false;
					enableDrag = true;
					if (_delegate != null) {
						_delegate.didFinishMoveToAction (this);
					}
				}
			}

			if (isClicked){
				float rotation = gameObject.transform.localEulerAngles.z;
				// Euler z wraps to 0..360, so small negative tilts read near 360 and are lerped
				// up to 360, the short way round.
				if (rotation > 0.1f) {
					gameObject.transform.localEulerAngles = Vector3.Lerp (gameObject.transform.localEulerAngles, rotation > 180f ? new Vector3 (0f, 0f, 360f) : Vector3.zero, Time.deltaTime * 10f);
				}
			}

			RectTransform adjustPanel = _adjustPanel.GetComponent<RectTransform> ();

			// This enlargement and raise are what draggingScaleSize and draggingOffset stand for
			// in isPositionReach and in the target's isComplete.
			if (isOnDrag) {
				adjustPanel.localScale = Vector3.Lerp (adjustPanel.localScale, Vector3.one * draggingScaleSize, Time.deltaTime * 10f);
				adjustPanel.anchoredPosition = Vector2.Lerp (adjustPanel.anchoredPosition, Vector2.zero + new Vector2(0f,draggingOffset), Time.deltaTime * 10f);
			}else{
				adjustPanel.localScale = Vector3.Lerp (adjustPanel.localScale, Vector3.one, Time.deltaTime * 10f);
				adjustPanel.anchoredPosition = Vector2.Lerp (adjustPanel.anchoredPosition, Vector2.zero, Time.deltaTime * 10f);
			}
		}
    }

	/// <summary>
	/// Requests the word's clip in HK when the profile speaks Cantonese and in CN otherwise, tagged
	/// with the object name plus the text; the reply comes back through didAudioLoaded or
	/// didAudioNotFound.
	/// </summary>
	public void touchToSpeak(){
		if (enableTouchToSpeak) {
			if (Profile.selectedProfile.profileConfig.speakLang == ProfileConfig.SpeakLanguage_Cantonese) {
				GameManager.currentManager.getWordClip (this, gameObject.name + text, text, "HK");
			} else {
				GameManager.currentManager.getWordClip (this, gameObject.name + text, text, "CN");
			}
		}
	}

	public void didAudioLoaded(string tag,string path,AudioClip clip){
		AudioManager.currentManager ().play (tag, null, clip, false);
	}

	public void didAudioNotFound(string tag,string path){
		AudioManager.currentManager ().play (tag, null, null, false);
	}
}
