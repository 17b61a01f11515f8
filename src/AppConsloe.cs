/*
 * Builds an on-screen debug console in code at Start. It creates an overlay canvas with a hidden
 * main panel, which holds a translucent scrolling text log, an input field and a send button, plus
 * a separate draggable green toggle button. The toggle button shows or hides the panel. The drag
 * delegate callbacks raise a flag that stops the toggle while a drag is in progress. The static
 * log and showButton reach the instance through currentConsloe and use the objects Start creates,
 * so they need Start to have run first. Sending appends the input text to the log and clears the
 * field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AppConsloe : MonoBehaviour,DragDropObjectDelegate {

	private static AppConsloe _AppConsloe;
	/// <summary>
	/// Looks the component up on AppManager.sharedManager's object the first time it is needed and
	/// caches it, so this component must sit on that same object.
	/// </summary>
	private static AppConsloe currentConsloe{
		get{
			if( _AppConsloe == null ){
				_AppConsloe = AppManager.sharedManager.gameObject.GetComponent<AppConsloe>();
			}
			return _AppConsloe;
		}
	}

	/// <summary>
	/// Assigned in the inspector and used only for the log text; the input text uses AppManager's
	/// system font instead.
	/// </summary>
	public Font _font;

	private GameObject _Main;
	private GameObject _Canvas;
	private GameObject _Panel;
	private GameObject _Text;
	private GameObject _Button;
	private GameObject _Input;
	private GameObject _Send;

	void Start () {
		_Canvas = new GameObject("AppConsloe_Canvas");
		RectTransform tRect = _Canvas.AddComponent<RectTransform>();
		tRect.SetParent( this.gameObject.transform );
		Canvas canvas = _Canvas.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		// A high sorting order draws this overlay above canvases that have lower orders.
		canvas.sortingOrder = 999;
		CanvasScaler scaler = _Canvas.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		// All sizes below are in units of this 2048x1536 reference, scaled to the real screen.
		scaler.referenceResolution = new Vector2(2048, 1536);
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		scaler.referencePixelsPerUnit = 100;
		GraphicRaycaster graphicRaycaster = _Canvas.AddComponent<GraphicRaycaster>();
		graphicRaycaster.ignoreReversedGraphics = true;
		graphicRaycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;
		_Main = new GameObject("AppConsloe_MainPanel");
		// The console panel starts hidden, and only activeConsloe toggles it.
		_Main.SetActive(false);
		RectTransform tRectMain = _Main.AddComponent<RectTransform>();
		tRectMain.SetParent( _Canvas.transform );
		tRectMain.localScale = Vector3.one;
		tRectMain.anchorMin = Vector2.zero;
		tRectMain.anchorMax = Vector2.one;
		tRectMain.sizeDelta = Vector2.zero;
		tRectMain.anchoredPosition = Vector2.zero;

		_Panel = new GameObject("AppConsloe_ScrollPanel");
		RectTransform tRectPanel = _Panel.AddComponent<RectTransform>();
		tRectPanel.SetParent( _Main.transform );
		tRectPanel.localScale = Vector3.one;
		tRectPanel.anchorMin = Vector2.zero;
		tRectPanel.anchorMax = Vector2.one;
		// With stretched anchors and a centre pivot, a height 200 less than the parent, shifted up
		// by 100, spans from 200 above the bottom to the top. This leaves a 200-unit strip for the
		// input and send button.
		tRectPanel.sizeDelta = new Vector2(0,-200);
		tRectPanel.anchoredPosition = new Vector2(0,100);
		Mask panai_mask = _Panel.AddComponent<Mask>();
		ScrollRect scrollRect = _Panel.AddComponent<ScrollRect>();
		// The Image gives the Mask a graphic to clip against and gives the ScrollRect a surface to
		// receive drags.
		Image ima1 = _Panel.AddComponent<Image>();
		Color color1 = Color.white;
		color1.a = 0.5f;
		ima1.color = color1;

		_Text = new GameObject("AppConsloe_Text");
		RectTransform tRectText = _Text.AddComponent<RectTransform>();
		tRectText.SetParent( _Panel.transform );
		tRectText.localScale = Vector3.one;
		tRectText.anchorMin = Vector2.zero;
		tRectText.anchorMax = Vector2.one;
		// A top-left pivot anchors the text at the top, so extra height grows downward.
		tRectText.pivot = new Vector2(0,1);
		tRectText.sizeDelta = Vector2.zero;
		tRectText.anchoredPosition = Vector2.zero;
		Text text= _Text.AddComponent<Text>();
		text.font = _font;
		text.color = Color.black;
		text.fontSize = 72;
		text.text = "Conslos Ready" + System.Environment.NewLine;
		ContentSizeFitter fitter = _Text.AddComponent<ContentSizeFitter>();
		// Vertical size follows the text's preferred height, so long logs outgrow the panel and
		// become scrollable.
		fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		scrollRect.content = tRectText;

		_Button = new GameObject("AppConsloe_Button");
		// The toggle button stays hidden until showButton(true) is called, for example by
		// LongPressObject after its hold timer.
		_Button.SetActive(false);
		RectTransform tRect_B = _Button.AddComponent<RectTransform>();
		tRect_B.SetParent( _Canvas.transform );
		tRect_B.localScale = Vector3.one;
		tRect_B.sizeDelta = new Vector2(300,300);
		Image image = _Button.AddComponent<Image>();
		image.color = Color.green;
		Button button = _Button.AddComponent<Button>();
		button.onClick.AddListener(()=>{
			activeConsloe();
		});
		DragDropObject dragdrop = _Button.AddComponent<DragDropObject>();
		// Registering this object as the delegate lets drag start and end set isDisableButton1.
		dragdrop._delegate = this;


		_Input = new GameObject("AppConsloe_Input");
		RectTransform tRectInput = _Input.AddComponent<RectTransform>();
		tRectInput.SetParent( _Main.transform );
		tRectInput.localScale = Vector3.one;
		tRectInput.anchorMin = Vector2.zero;
		tRectInput.anchorMax = new Vector2(1,0);
		tRectInput.pivot = new Vector2(0.5f,0);
		tRectInput.sizeDelta = new Vector2(-200,200);
		// Width is the parent minus 200, shifted left by 100, so the field runs from the left edge
		// to 200 short of the right edge, and it is 200 tall.
		tRectInput.anchoredPosition = new Vector2(-100,0);
		InputField input= _Input.AddComponent<InputField>();
		Image image2 = _Input.AddComponent<Image>();

		GameObject textinput1 = new GameObject("AppConsloe_Input_Text");
		RectTransform tRectText_input = textinput1.AddComponent<RectTransform>();
		tRectText_input.SetParent( _Input.transform );
		tRectText_input.localScale = Vector3.one;
		tRectText_input.anchorMin = Vector2.zero;
		tRectText_input.anchorMax = Vector2.one;
		tRectText_input.sizeDelta = Vector2.zero;
		tRectText_input.anchoredPosition = Vector2.zero;
		Text text_input= textinput1.AddComponent<Text>();
		text_input.font = AppManager.sharedManager._systemFont;
		text_input.fontSize = 64;
		text_input.color = Color.black;
		input.textComponent = text_input;

		_Send = new GameObject("AppConsloe_Button");
		RectTransform tRect_BB = _Send.AddComponent<RectTransform>();
		tRect_BB.SetParent( _Main.transform );
		tRect_BB.localScale = Vector3.one;
		// A pivot and anchors at the bottom-right corner put this 200x200 button in the gap that
		// the input field leaves.
		tRect_BB.pivot = new Vector2(1,0);
		tRect_BB.anchorMin = tRect_BB.pivot;
		tRect_BB.anchorMax = tRect_BB.pivot;
		tRect_BB.sizeDelta = new Vector2(200,200);
		tRect_BB.anchoredPosition = Vector2.zero;
		Button button_BB = _Send.AddComponent<Button>();
		button_BB.onClick.AddListener(()=>{
			pressedEnter();
		});
		Image image_BB = _Send.gameObject.AddComponent<Image>();
		image_BB.color = Color.green;
	}

	public void didDragDropObjectMovingStart (GameObject gameobject) {
		if (gameobject == _Button) {
			isDisableButton1 = true;
		}
	}

	public void didDragDropObjectMovingComplete (GameObject gameobject) {
		if (gameobject == _Button) {
			isDisableButton1 = false;
		}
	}

	/// <summary>
	/// True between drag start and drag end of the toggle button; while set, a click does not
	/// toggle the panel.
	/// </summary>
	bool isDisableButton1 = false;
	void activeConsloe()
	{
		if (isDisableButton1)
			return;
		_Main.SetActive (!_Main.activeSelf);
	}

	public static void showButton(bool isEnable)
	{
		currentConsloe._Button.SetActive (isEnable);
	}

	/// <summary>
	/// Reads and clears the input field, then appends the text as a new log line without clearing
	/// the existing log.
	/// </summary>
	void pressedEnter()
	{
		InputField input = _Input.GetComponent<InputField> ();
		string msg = input.text;
		input.text = string.Empty;
		log (msg, false);
	}

	/// <summary>
	/// Appends the text plus a newline, emptying the log first when clear is true. For example,
	/// log("a", true) leaves exactly "a" and a newline.
	/// </summary>
	public static void log(string log , bool clear)
	{
		GameObject textObj = currentConsloe._Text;
		if( clear ){
			textObj.GetComponent<Text>().text = string.Empty;
		}
		textObj.GetComponent<Text>().text += log + System.Environment.NewLine;
		Text text = textObj.GetComponent<Text>();
		RectTransform textRect = text.gameObject.GetComponent<RectTransform>();
		// When the text needs more height than the scroll panel's size, it is shifted up by its
		// sizeDelta.y. With stretched anchors, that is the height it exceeds the panel by as last
		// laid out, which brings the newest lines into view.
		if( text.preferredHeight > ETMethod.getNatSize(textRect.parent.GetComponent<RectTransform>()).y ){
			textRect.anchoredPosition = new Vector2(0,textRect.sizeDelta.y);
		}
	}

	/// <summary>
	/// Replaces the whole log text with the entries returned by FileManager.listDirectory for the
	/// persistent data path, one per line.
	/// </summary>
	void printData()
	{
		string data = string.Empty;
		string[] filepaths = FileManager.listDirectory (Application.persistentDataPath, false, false, false).ToArray();
		foreach (string path in filepaths){
			data += path + System.Environment.NewLine;
		}
	
		_Text.GetComponent<Text>().text = data;
	}
}
