/*
 * Marks a slot that a dragged word tile can be dropped on. isComplete decides from the tile's
 * position and text whether the drop matches. A match claims the slot, and Update then pulls the
 * tile onto it and reports completion by index to the delegate. Start picks the border sprite from
 * the selected profile and, unless disableButton is set, forwards clicks to the delegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringDragDropTarget : MonoBehaviour {

	private StringDragDropTargetDelegate _delegate;
	private int _index;
	public Image _imgBorder;
	public GameObject _adjustPanel;
	public Color textColor;

	private string _text;
	private bool autoMoveHelper;

	public StringDragDropHelper _helper;
	public bool disableButton;

	//State
	public static readonly int Is_Complete_Match = 0;
	/// <summary>
	/// Return codes of isComplete.
	/// </summary>
	public static readonly int Is_complete_NotMatch = 1;
	public static readonly int Is_Complete_PositionNotReach = 2;
	public static readonly int Is_Complete_PositionReachButCompeleted = 3;

	private float finishMoveSensitivity = 320f;
	private float finishMoveSpeed = 10f;

	public void setDelegate(StringDragDropTargetDelegate _delegate, int index)
	{
		this._delegate = _delegate;
		_index = index;
	}

	public string text
	{
		get
		{
			return _text;
		}
		set
		{
			_text = value;
			Image image = _adjustPanel.GetComponent<Image> ();
			if (image != null) {
				image.sprite = GameManager.currentManager.getWordSprite (_text, 250);
				image.color = textColor;
			}
		}
	}

	/// <summary>
	/// Uses the same scaled ±320 square as the helper's isPositionReach. An occupied slot returns 3
	/// whatever the text. Otherwise equal text returns 0 and locks the tile, unequal text returns
	/// 1, and a tile outside the square returns 2.
	/// </summary>
	public int isComplete(StringDragDropHelper helper,bool animation)
	{
		Vector2 di = gameObject.transform.localPosition - helper.gameObject.transform.localPosition;

		float deltaX = di.x * helper.draggingScaleSize ;
		float deltaY = di.y * helper.draggingScaleSize - helper.draggingOffset * helper.draggingScaleSize;

		if (deltaX > -finishMoveSensitivity && deltaX < finishMoveSensitivity && deltaY > -finishMoveSensitivity && deltaY < finishMoveSensitivity) {
			if (_helper != null) {
				return Is_Complete_PositionReachButCompeleted;
			}
			if (text.Equals (helper.text)) {
				helper.enableDrag = false;
				_helper = helper;
				autoMoveHelper = true;

				return Is_Complete_Match;
			} else {
				return Is_complete_NotMatch;
			} 
		} else {
			return Is_Complete_PositionNotReach;
		}
	}

	/// <summary>
	/// Frees the slot so isComplete can accept a tile again.
	/// </summary>
	public void clearHelper()
	{
		_helper = null;
	}

	public void enablePartBorder(bool enable){
		_imgBorder.gameObject.SetActive (enable);
	}

	// Use this for initialization
	void Start () {
		if (Profile.selectedProfile.profileConfig.border == ProfileConfig.Border_8Path) {
			_imgBorder.sprite = Resources.Load<Sprite>("Data/GamePlay/Gird_Wilte_8Path");
		} else if(Profile.selectedProfile.profileConfig.border == ProfileConfig.Border_9Path) {
			_imgBorder.sprite = Resources.Load<Sprite>("Data/GamePlay/Gird_Wilte_9Part");
		} else {
			_imgBorder.sprite = Resources.Load<Sprite>("Data/GamePlay/Grid_NoPart");
		}

		if (disableButton) {
			return;
		}

		Button button = gameObject.GetComponent<Button> ();
		if (button == null) {
			button = gameObject.AddComponent<Button> ();
		}
		button.onClick.AddListener (() => {
			onClicked();
		});
	}
	
	private void onClicked(){
		_delegate.didTargetClicked (this);
	}

	// Update is called once per frame
	void Update () {
		if (autoMoveHelper && _helper != null) {
			// Stopping the tile's own auto move each frame keeps it from pulling against this
			// lerp.
			_helper.isEnableAutoMove = false;
			Transform _transform = _helper.gameObject.transform;
			Vector2 di = _transform.localPosition - gameObject.transform.localPosition;

			// The lerp never arrives exactly, so within 0.05 units the tile is snapped in place
			// and the delegate is told once. The tile is then put first among its siblings, which
			// in a UI canvas draws it behind them.
			if (Mathf.Abs(di.x) < 0.05f && Mathf.Abs(di.y) < 0.05f) {
				_transform.localPosition = gameObject.transform.localPosition;
				autoMoveHelper = false;
				_delegate.didStringExampleComplete(_index);
				_helper.transform.SetSiblingIndex(0);
			} else {
				_transform.localPosition = Vector3.Lerp (_transform.localPosition, gameObject.transform.localPosition, Time.deltaTime * finishMoveSpeed);

			}
		}
	}
}
